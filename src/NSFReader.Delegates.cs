/*
 * Declares the callback delegate types of the partial NSFReader class and a private
 * encryption-type enum. The delegates carry a progress percentage, folder-completion data, found
 * items typed as dynamic, attachments, and folders with a filter and view name.
 */
using System.Windows.Forms;

using Domino;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.NSFReader
    {
    public partial class NSFReader
        {
            public delegate void GetPercent(int p_obj);
            public delegate void FolderCompletion(ClsFolderCompletion p_obj);


        private enum ENCRYPTION_TYPE
            {
            /// <summary>
            /// NONE is 0, so an unassigned field of this enum reads as NONE.
            /// </summary>
            NONE = 0,
            RC2_40Bit = 1,
            DES3_168Bit = 2,
            AES_168Bit = 3,
            AES_256Bit = 4
        }


            /// <summary>
            /// With a dynamic parameter, member access on the item is resolved only at run time, so
            /// a wrong member fails there rather than at compile time.
            /// </summary>
            public delegate void NSFEmailFound(dynamic p_obj);

            public delegate void NSFContactFound(dynamic p_obj);

            public delegate void NSFTaskFound(dynamic p_obj);

            public delegate void NSFCalendarFound(dynamic p_obj);

            public delegate void NSFJournalFound(dynamic p_obj);

            public delegate void NSFDistListFound(dynamic p_obj);

            public delegate void AttachmentFound(Attachment p_obj);

            public delegate void FolderFound(dynamic p_obj, Filter p_objFilter, string strView);
    }
}
