/*
 * Copies phone numbers, their labels and other contact details from a Lotus Notes document into a
 * ContactItem for this partial NSFReader class. Each item is read as the first element of
 * GetItemValue cast with "as string", so an item value that is not a string comes through as null.
 * Most phone slots try a numbered item first and fall back to a differently named item when the
 * result is null or empty. All reads sit in one try block, so an exception is logged and any
 * fields assigned before it stay on the contact.
 */
using System;
using System.Linq;
using Domino;
using System.Text;
using TORTEZA.SysMessagingItems;
using System.Runtime.CompilerServices;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// class to read Lotus Notes data from a structured NSF file
    /// 
    /// The current NSF design that this file is built around is the 'OpenNTF Mail Archiving Template'
    /// 
    /// The designer has added a lot of new attribute fields, as well as other fields for 'Other Labels' etc
    /// and those attributes and letbiels have been hard-coded into this solution by reference to 
    /// a production .NSF file.
    /// </summary>
    public partial class NSFReader
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method, so it stays a separate frame.
        /// Because the contact is passed by ref, every assignment lands on the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetOtherContactProerties(NotesDocument sourceContact, ref ContactItem f_objContactItem)
        {
            // Wrapping every read lets the catch at the end log a failure instead of passing it to
            // the caller.
            try
            {
                var sbCustomMapped = new StringBuilder(1024);
                // get phone numbers and associated labels

                string strPager = sourceContact.GetItemValue("dspPager")[0] as string;
                // The dspPager value only decides whether this block runs; it is never written to
                // the contact itself.
                if (String.IsNullOrEmpty(strPager))
                {
                    // for current NSF design - look for other fields that may contain hiiden values..
                    f_objContactItem.PagerNumber = sourceContact.GetItemValue("phone_4")[0] as string;
                    f_objContactItem.PagerLabelName = sourceContact.GetItemValue("PhLabel_4")[0] as string;
                }
                // This check runs whether or not the block above ran. Example: dspPager and
                // phone_4 both empty leaves PagerNumber empty, so PhoneNumber_6 is used.
                if (String.IsNullOrEmpty(f_objContactItem.PagerNumber))
                {
                    strPager = sourceContact.GetItemValue("PhoneNumber_6")[0] as string;
                    f_objContactItem.PagerNumber = strPager;
                }
                // Slots 1 to 5 follow one pattern: numbered number, numbered label, then a
                // fallback item for the number only. The label is never replaced when the fallback
                // is used.
                f_objContactItem.Phone1Number = sourceContact.GetItemValue("phone_1")[0] as string;
                f_objContactItem.Phone1LabelName = sourceContact.GetItemValue("PhLabel_1")[0] as string;
                if (String.IsNullOrEmpty(f_objContactItem.Phone1Number))
                    f_objContactItem.Phone1Number = sourceContact.GetItemValue("OfficePhoneNumber")[0] as string;
                
                f_objContactItem.Phone2Number = sourceContact.GetItemValue("phone_2")[0] as string;
                f_objContactItem.Phone2LabelName = sourceContact.GetItemValue("PhLabel_2")[0] as string;
                if (String.IsNullOrEmpty(f_objContactItem.Phone2Number))
                    f_objContactItem.Phone2Number = sourceContact.GetItemValue("OfficeFAXPhoneNumber")[0] as string;
                
                f_objContactItem.Phone3Number = sourceContact.GetItemValue("phone_3")[0] as string;
                f_objContactItem.Phone3LabelName = sourceContact.GetItemValue("PhLabel_3")[0] as string;
                if (String.IsNullOrEmpty(f_objContactItem.Phone3Number))
                    f_objContactItem.Phone3Number = sourceContact.GetItemValue("CellPhoneNumber")[0] as string;
                
                // Slot 4 reads the same items as the pager path above. With phone_4 empty, both
                // PagerNumber and Phone4Number end up holding PhoneNumber_6.
                f_objContactItem.Phone4Number = sourceContact.GetItemValue("phone_4")[0] as string;
                f_objContactItem.Phone4LabelName = sourceContact.GetItemValue("PhLabel_4")[0] as string;
                if (String.IsNullOrEmpty(f_objContactItem.Phone4Number))
                    f_objContactItem.Phone4Number = sourceContact.GetItemValue("PhoneNumber_6")[0] as string;
                
                f_objContactItem.Phone5Number = sourceContact.GetItemValue("phone_5")[0] as string;
                f_objContactItem.Phone5LabelName = sourceContact.GetItemValue("PhLabel_5")[0] as string;
                if (String.IsNullOrEmpty(f_objContactItem.Phone5Number))
                    f_objContactItem.Phone5Number = sourceContact.GetItemValue("PhoneNumber")[0] as string;
                
                // Slot 6 reads the "6a" items and has no fallback.
                f_objContactItem.Phone6Number = sourceContact.GetItemValue("phone_6a")[0] as string;
                f_objContactItem.Phone6LabelName = sourceContact.GetItemValue("PhLabel_6a")[0] as string;

                // ReadAttribute is asked for the same item a second time only when the first call
                // returns null.
                var strOfficeFaxNumber = ReadAttribute(sourceContact, "OfficeFAXPhoneNumber");
                strOfficeFaxNumber = strOfficeFaxNumber ?? ReadAttribute(sourceContact, "OfficeFAXPhoneNumber");
                
                // The raw GetItemValue string decides the case. The property is set from the
                // ReadAttribute result when that string is non-empty, and is left as it was
                // otherwise.
                if (!String.IsNullOrEmpty(sourceContact.GetItemValue("OfficeFAXPhoneNumber")[0] as string))
                    f_objContactItem.OfficeFAXPhoneNumber = strOfficeFaxNumber;
                
                f_objContactItem.Phone7Number = sourceContact.GetItemValue("phone_7")[0] as string;
                f_objContactItem.Phone7LabelName = sourceContact.GetItemValue("PhLabel_7")[0] as string;
                f_objContactItem.Phone8Number = sourceContact.GetItemValue("phone_8")[0] as string;
                f_objContactItem.Phone8LabelName = sourceContact.GetItemValue("PhLabel_8")[0] as string;
                f_objContactItem.Phone9Number = sourceContact.GetItemValue("phone_9")[0] as string;
                // Unlike the IsNullOrEmpty checks above, this strict comparison with the empty
                // string does not treat null as empty. A null phone_9 therefore skips the
                // PhoneNumber_9 fallback.
                if (f_objContactItem.Phone9Number == "")
                    f_objContactItem.Phone9Number = sourceContact.GetItemValue("PhoneNumber_9")[0] as string;
                
                f_objContactItem.Phone9LabelName = sourceContact.GetItemValue("PhLabel_9")[0] as string;
                f_objContactItem.Phone10Number = sourceContact.GetItemValue("phone_10")[0] as string;
                f_objContactItem.Phone10LabelName = sourceContact.GetItemValue("PhLabel_10")[0] as string;

                // get ContactItem "mapped custom" fields
                f_objContactItem.ShortName = sourceContact.GetItemValue("ShortName")[0] as string;
                f_objContactItem.MailDomain = sourceContact.GetItemValue("MailDomain")[0] as string;
                f_objContactItem.ViewDisplayNameFormat = sourceContact.GetItemValue("dspNameDisplayPref")[0] as string;
                f_objContactItem.PhoneticName = sourceContact.GetItemValue("AltFullNameSort")[0] as string;
                f_objContactItem.MessagingID = sourceContact.GetItemValue("SametimeLogin")[0] as string;
                f_objContactItem.ListDescription = sourceContact.GetItemValue("ListDescription")[0] as string;
                // Each of the three custom slots is copied only when its label is non-empty. A
                // CustomN value with an empty CLabelN is not copied.
                if (!String.IsNullOrEmpty(sourceContact.GetItemValue("CLabel1")[0] as string))
                {
                    f_objContactItem.Custom1label = sourceContact.GetItemValue("CLabel1")[0] as string;// ** this IS mapped...
                    f_objContactItem.Custom1 = sourceContact.GetItemValue("Custom1")[0] as string;
                }
                if (!String.IsNullOrEmpty(sourceContact.GetItemValue("CLabel2")[0] as string))
                {
                    f_objContactItem.Custom2label = sourceContact.GetItemValue("CLabel2")[0] as string;
                    f_objContactItem.Custom2 = sourceContact.GetItemValue("Custom2")[0] as string;
                }
                if (!String.IsNullOrEmpty(sourceContact.GetItemValue("CLabel3")[0] as string))
                {
                    f_objContactItem.Custom3label = sourceContact.GetItemValue("CLabel3")[0] as string;
                    f_objContactItem.Custom3 = sourceContact.GetItemValue("Custom3")[0] as string;
                }
                // The fields from here down are copied directly, with no fallback items, so an
                // empty or non-string item yields an empty value or null.
                f_objContactItem.certificate = sourceContact.GetItemValue("Certificate")[0] as string;
                f_objContactItem.FlatNameKey = sourceContact.GetItemValue("PublicKey")[0] as string;
                f_objContactItem.Blogsite = sourceContact.GetItemValue("Blogsite")[0] as string;
                f_objContactItem.Briefcase = sourceContact.GetItemValue("Briefcase")[0] as string;
                f_objContactItem.Logo = sourceContact.GetItemValue("Logo")[0] as string;
                f_objContactItem.BusinessLabel = sourceContact.GetItemValue("BusinessLabel")[0] as string;
                f_objContactItem.OtherLabel = sourceContact.GetItemValue("OtherLabel")[0] as string;
                f_objContactItem.PersonalLabel = sourceContact.GetItemValue("PersonalLabel")[0] as string;
                // A value of "1" becomes "Contact is private", and any other non-empty value
                // becomes "None". A null or empty item leaves the property unchanged.
                if (!String.IsNullOrEmpty(sourceContact.GetItemValue("Confidential")[0] as string))
                {
                    f_objContactItem.Confidential = sourceContact.GetItemValue("Confidential")[0] as string;
                    if (f_objContactItem.Confidential == "1")
                        f_objContactItem.Confidential = "Contact is private";
                    else
                        f_objContactItem.Confidential = "None";
                }

                // write the 'hidden' custom data to body as we cannot map them to custom fields
                if (sbCustomMapped?.Length > 0)
                    f_objContactItem.Body += sbCustomMapped?.ToString();
            }
            catch (Exception ex)
            {
                // The exception is logged under CLASS_NAME and not rethrown, so the caller gets
                // back a contact filled up to the failing read.
                m_objLogFile.LogError(CLASS_NAME, " GetOtherContactProerties :", ex);
            }
        }
    }
}
