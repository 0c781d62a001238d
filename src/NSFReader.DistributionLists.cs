/*
 * Turns a Domino group document into a DistListItem. It fills the list's identifier from the
 * parent folder and the document's note ID, then reads timestamps, categories, comment, names and
 * title from the document's items. Member names are joined into one semicolon-separated string,
 * and getMemberList splits it again. Each name then passes through getFormattedID and the LDAP
 * address check before it becomes a DistListEntry. Errors are logged through m_objLogFile rather
 * than rethrown, so the caller still gets the item back, possibly only partly filled.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;
using log4net;

using Logger;
using TORTEZA;
using TORTEZA.SysMessagingItems;
using CheckLDAP;
using Domino;
using System.Runtime.CompilerServices;

namespace TORTEZA.NSFReader
{
	/// <summary>
    /// This class provide the functionality of reading .NSF file format 
    /// format. It will extract attachmenst and messages from the .NSF file format     
	/// </summary>
    public partial class  NSFReader 
	{
        /// <summary> This function populates Distribution List Item data </summary>
        /// <param name="p_objGroupDoc"> NSF group document</param>
        /// <param name="p_strAttachPath"> Path for the folder</param>
        /// <param name="p_objFolderId"> ID of the parent folder object </param>
        /// <returns> Returns the Distribution List Item with all properties populated. </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DistListItem addDistributionTableData(NotesDocument p_objGroupDoc, string p_strAttachPath, FolderID p_objFolderId)
        {
            // Used as the method label in every log entry written below.
            string METHOD_NAME = "addDistributionTableData";
            DistListItem l_objDistList = new DistListItem();
            DistributionListID l_objDistID = new DistributionListID();
            DistListEntry l_objEntry = null;

            string l_firstCategory = null;
            string l_category = null;
            //Now fill in Distribution List Data.
            string l_categories = null, l_firstMember = null, l_memberName = null, l_members = null;
            try
            {
                // The list's identifier pairs the parent folder with the Domino NoteID of the
                // group document.
                l_objDistList.DistList_ID = new DistributionListID();
                l_objDistList.DistList_ID.m_objFolderID = p_objFolderId;
                l_objDistList.DistList_ID.strDistributionListID = p_objGroupDoc.NoteID;
                
                l_objDistList.m_objIPMClassType = IPMClassType.eIPMDistributionList;

                // The timestamps get their own try block, so a failed DateTime cast loses only
                // these values and parsing goes on.
                try
                {
                    // DeferredDeliveryTime and LastModificationTime both take the document's
                    // LastModified value.
                    l_objDistList.DeferredDeliveryTime = l_objDistList.LastModificationTime = (DateTime)p_objGroupDoc.LastModified;
                    l_objDistList.CreationTime = (DateTime)p_objGroupDoc.Created;
                }
                catch (Exception e)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, e);
                }
                // GetItemValue is called again on each access. When the first value is a string,
                // every non-empty string value is joined with ";" and the trailing separator is
                // cut off. For example, ["Sales","","HR"] gives "Sales;HR;" and then "Sales;HR".
                // If no value survives, the result is "".
                if (((object[])p_objGroupDoc.GetItemValue("Categories")).Length != 0)
                {
                    l_firstCategory = ((object[])p_objGroupDoc.GetItemValue("Categories"))[0] as string;
                    if (l_firstCategory != null)
                    {
                        for (int i = 0; i < ((object[])p_objGroupDoc.GetItemValue("Categories")).Length ; i++)
                        {
                            l_category = ((object[])p_objGroupDoc.GetItemValue("Categories"))[i] as string;
                            if (l_category != null && l_category != "")
                            {
                                l_categories = l_categories + l_category + ";";
                            }
                        }
                        if (l_categories != null && l_categories != "")
                        {
                            l_categories = l_categories.Remove(l_categories.Length - 1);
                        }
                        else
                        {
                            l_categories = "";
                        }
                    }
                    else
                    {
                         // The first value is not a string here, so the as-cast yields null and
                         // Categories ends up null.
                         l_categories = ((object[])p_objGroupDoc.GetItemValue("Categories"))[0] as string;
                    }
                }
                else
                {
                    l_categories = "";
                }
                l_objDistList.Categories = l_categories;

                // Indexing [0] on an empty item array throws. That jumps to the outer catch, which
                // skips the members and Size.
                l_objDistList.Body = ((object[])p_objGroupDoc.GetItemValue("Comment"))[0] as string;

                l_objDistList.DLName = ((object[])p_objGroupDoc.GetItemValue("ListName"))[0] as string;
                l_objDistList.DisplayNamePrefix = ((object[])p_objGroupDoc.GetItemValue("DisplayName"))[0] as string;
                l_objDistList.Title = ((object[])p_objGroupDoc.GetItemValue("GroupTitle"))[0] as string;
                try
                {
                    // A null first description value appends only the label. An exception here,
                    // such as an empty ListDescription item, is logged and the rest of the method
                    // still runs.
                    l_objDistList.Body = l_objDistList.Body + "\n Description : " + ((object[])p_objGroupDoc.GetItemValue("ListDescription"))[0]?.ToString();
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " PersonalDetails :", ex);
                }

                // Members are joined with the same rules as categories: only non-empty strings,
                // separated by ";", with the last separator removed.
                if (((object[])p_objGroupDoc.GetItemValue("Members")).Length != 0)
                {
                    l_firstMember = ((object[])p_objGroupDoc.GetItemValue("Members"))[0] as string;
                    if (l_firstMember != null)
                    {
                        for (int i = 0; i < ((object[])p_objGroupDoc.GetItemValue("Members")).Length; i++)
                        {
                            l_memberName = ((object[])p_objGroupDoc.GetItemValue("Members"))[i] as string;
                            if (l_memberName != null && l_memberName != "")
                            {
                                l_members = l_members + l_memberName + ";";
                            }
                        }
                        if (l_members != null && l_members != "")
                        {
                            l_members = l_members.Remove(l_members.Length - 1);
                        }
                        else
                        {
                            l_members = "";
                        }
                    }
                    else
                    {
                        l_members = ((object[])p_objGroupDoc.GetItemValue("Members"))[0] as string;
                    }
                }
                else
                {
                    l_members = "";
                }
                // A member string that is null or empty leaves Members untouched, possibly null.
                if (!string.IsNullOrEmpty(l_members))
                {
                    // Splits the joined string back into single names. For example,
                    // "CN=User1/O=Org1;User2" gives two entries.
                    string[] MemberList = getMemberList(l_members);
                    // The list is created only when there is at least one member string to add.
                    if (l_objDistList.Members == null) l_objDistList.Members = new ArrayList();
                    for (int k = 0; k < MemberList.Length; k++)
                    {
                        string l_member = MemberList[k];
                        // Each name is formatted first and then checked against LDAP. A null or
                        // empty result from either step drops that member.
                        l_member = getFormattedID(l_member);
                        l_member = this.m_objSetSMTPFormat.checkLDAPAddress(l_member);
                        if (!string.IsNullOrEmpty(l_member))
                        {
                            // Directory-style prefixes are simplified. For example,
                            // "CN=User1/O=Org1" becomes "User1/Org1".
                            if (l_member.Contains("CN="))
                            { 
                                l_member = l_member.Replace("CN=", "");
                            }
                            if (l_member.Contains("/O="))
                            {
                                l_member = l_member.Replace("/O=", "/");
                            }


                            // The same string is stored as both the display name and the email
                            // address.
                            l_objEntry = new DistListEntry();
                            l_objEntry.Name = l_member;
                            l_objEntry.EmailID = l_member;

                            l_objDistList.Members.Add(l_objEntry);
                        }
                    }
                }
                // Size is set only when every earlier step inside the outer try has succeeded.
                l_objDistList.Size = p_objGroupDoc.Size;
            }
            catch (Exception ex)
            {
                // A failure anywhere above ends parsing, but the partly filled item is still
                // returned.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Main Method] :", ex);
            }
            return l_objDistList;
        }

        /// <summary>
        /// Splits on every ';' without trimming and keeps the empty pieces that sit between
        /// consecutive separators. If splitting throws, for example on a null argument, the
        /// exception is swallowed and null is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string[] getMemberList(string p_strMembers)
        {
            string[] strArrayMembers = null;

            try
            {
                strArrayMembers = p_strMembers.Split(';');
            }
            catch (Exception)
            {

            }
            return strArrayMembers;
        }
    }
    

}
