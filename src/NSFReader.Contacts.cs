/*
 * Builds a ContactItem from a Notes contact document and returns it, even when some steps fail.
 * The three timestamps are read first in their own try block. Everything else runs in the finally
 * block, so it runs whether or not the timestamps succeed. That block sets the contact's identity,
 * fills fields through the helper methods and direct item reads, and escapes the body text in the
 * style of quoted-printable. It then gathers attachments and builds the folder path. Each failure
 * is logged through m_objLogFile, and whatever was filled before the failure is still returned.
 */
using System;
using System.Collections;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using Logger;
using Domino;
using System.Runtime.CompilerServices;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region "NSFReader"

        #region "addContactTableData"

        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers, so it always runs
        /// as its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ContactItem addContactTableData(NotesDocument p_objContactDoc, string p_strAttachPath, FolderID p_objFolderId, Mode p_objMode)
        {
            string strMethodName = "addContactTableData()";

            ContactItem l_objContact = new ContactItem();
            ContactID l_objContactId = new ContactID();

            string strCategories = null;
            string strFirstCategory = null;
            string strCategory = null;

            // A failed cast here only skips the three timestamps; the catch logs it and the
            // finally block still fills in the rest of the contact.
            try
            {
                l_objContact.DeferredDeliveryTime = (DateTime)p_objContactDoc.LastAccessed;
                l_objContact.LastModificationTime = (DateTime)p_objContactDoc.LastModified;
                l_objContact.CreationTime = (DateTime)p_objContactDoc.Created;

            }
            catch (System.Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            finally
            {
                // This inner try has its own catch, so an exception part-way through leaves the
                // fields set so far and skips the rest.
                try
                {
                    l_objContactId.m_objFolderID = p_objFolderId;
                    l_objContactId.strContactID = p_objContactDoc.NoteID;

                    l_objContact.Contact_ID = l_objContactId;
                    l_objContact.m_objIPMClassType = IPMClassType.ContactClass;   // 2;

                    // Both helpers fill the contact through a ref parameter. Body must be non-null
                    // once they return, or the Replace below throws and control jumps to the catch
                    // near the end.
                    PersonalDetails(p_objContactDoc, ref l_objContact);
                    InternetAddress(p_objContactDoc, ref l_objContact);

                    // The "=" character is escaped before any other step, because the "=0D=0A="
                    // markers added below must not be escaped a second time.
                    l_objContact.Body = l_objContact.Body.Replace("=", "=3D");
                    l_objContact.Body = l_objContact.Body.Replace("®", "R");
                    l_objContact.Body = l_objContact.Body.Replace("—", "-");

                    // Each segment has its trailing '\0' characters removed (new char[1] holds a
                    // single '\0') and then gets "=0D=0A=" appended. The '\n' after each '\r'
                    // stays at the front of the next segment. For example, "Hi\r\nYo" becomes
                    // "Hi=0D=0A=\nYo=0D=0A=".
                    string[] l_strBody = l_objContact.Body.Split('\r');
                    for (int j = 0; j < l_strBody.Length; j++)
                    {
                        l_strBody[j] = l_strBody[j].TrimEnd(new char[1]) + "=0D=0A=";
                    }
                    l_objContact.Body = String.Join("", l_strBody);

                    // GetItemValue returns an array, and only element 0 is used. The "as string"
                    // cast gives null when that value is not a string, so an empty or null
                    // Assistant falls back to dspAssistant.
                    string assistant = ((object[])p_objContactDoc.GetItemValue("Assistant"))[0] as string;
                    if (string.IsNullOrEmpty(assistant))
                        assistant = ((object[])p_objContactDoc.GetItemValue("dspAssistant"))[0] as string;
                    l_objContact.AssistantName = assistant;
                    l_objContact.AssistantTelephoneNumber = ((object[])p_objContactDoc.GetItemValue("phone_8"))[0] as string;
                    l_objContact.Business2TelephoneNumber = ((object[])p_objContactDoc.GetItemValue("phone_9"))[0] as string;

                    // Only an exact empty string falls back to PhoneNumber_9; a null value from
                    // the cast is kept as it is.
                    if (l_objContact.Business2TelephoneNumber == "")
                    {
                        l_objContact.Business2TelephoneNumber = ((object[])p_objContactDoc.GetItemValue("PhoneNumber_9"))[0] as string;
                    }

                    l_objContact.Home2TelephoneNumber = ((object[])p_objContactDoc.GetItemValue("phone_10"))[0] as string;
                    l_objContact.Email4Address = ((object[])p_objContactDoc.GetItemValue("miscPhone3"))[0] as string;
                    l_objContact.Email5Address = ((object[])p_objContactDoc.GetItemValue("email_5"))[0] as string;
                    l_objContact.Email1LabelName = ((object[])p_objContactDoc.GetItemValue("ELabel1"))[0] as string;
                    l_objContact.Email2LabelName = ((object[])p_objContactDoc.GetItemValue("ELabel2"))[0] as string;
                    l_objContact.Email3LabelName = ((object[])p_objContactDoc.GetItemValue("ELabel3"))[0] as string;
                    l_objContact.Email4LabelName = ((object[])p_objContactDoc.GetItemValue("ELabel4"))[0] as string;
                    l_objContact.Email5LabelName = ((object[])p_objContactDoc.GetItemValue("ELabel5"))[0] as string;
                    l_objContact.primaryAddress = ((object[])p_objContactDoc.GetItemValue("primaryAddress"))[0] as string;

                    DateTime date = DateTime.MinValue;

                    // Anniversary takes whatever readDates returns. Birthday is set only when the
                    // result differs from DateTime.MinValue; otherwise it keeps the ContactItem's
                    // existing value.
                    l_objContact.Anniversary = readDates(p_objContactDoc, "Anniversary");
                    date = readDates(p_objContactDoc, "Birthday");

                    if (date != DateTime.MinValue)
                        l_objContact.Birthday = date;


                    // Non-empty string values are joined with ';', and the trailing separator is
                    // trimmed off. For example, ["Work", "", "VIP"] gives "Work;VIP". A null or
                    // empty first value gives "". A first value that is not a string reaches the
                    // else branch further down, where the "as string" cast stores null.
                    if (((object[])p_objContactDoc.GetItemValue("Categories"))[0] != null)
                    {
                        if (((object[])p_objContactDoc.GetItemValue("Categories"))[0].ToString().Length > 0)
                        {
                            strFirstCategory = ((object[])p_objContactDoc.GetItemValue("Categories"))[0] as string;
                            if (strFirstCategory != null)
                            {
                                for (int i = 0; i < ((object[])p_objContactDoc.GetItemValue("Categories")).Length; i++)
                                {
                                    strCategory = ((object[])p_objContactDoc.GetItemValue("Categories"))[i] as string;
                                    if (!String.IsNullOrEmpty(strCategory))
                                    {
                                        strCategories = strCategories + strCategory + ";";
                                    }
                                }

                                if (!String.IsNullOrEmpty(strCategories))
                                {
                                    strCategories = strCategories.TrimEnd(';');
                                }
                                else
                                {
                                    strCategories = "";
                                }

                            }
                            else
                            {
                                strCategories = ((object[])p_objContactDoc.GetItemValue("Categories"))[0] as string;
                            }
                        }
                        else
                        {
                            strCategories = "";
                        }
                    }
                    else
                    {
                        strCategories = "";

                    }

                    l_objContact.Categories = strCategories;

                    // The mobile number prefers CellPhoneNumber and uses dspCellPhone only when
                    // that is null or empty.
                    string phone = ((object[])p_objContactDoc.GetItemValue("CellPhoneNumber"))[0] as string;
                    string cellphone = ((object[])p_objContactDoc.GetItemValue("dspCellPhone"))[0] as string;

                    if (!String.IsNullOrEmpty(phone))
                    {
                        l_objContact.MobileTelephoneNumber = phone;
                    }
                    else
                    {
                        l_objContact.MobileTelephoneNumber = cellphone;
                    }

                    l_objContact.PrimaryTelephoneNumber = ((object[])p_objContactDoc.GetItemValue("primaryPhoneNumber"))[0] as string;
                    ContactAddress(p_objContactDoc, ref l_objContact);
                    OtherHashedProperties(p_objContactDoc, ref l_objContact);

                    // Location has its own try, so a failure here is logged under the [Location]
                    // tag and does not skip the attachment and folder-path steps.
                    try
                    {
                        string location = ((object[])p_objContactDoc.GetItemValue("Location"))[0] as string;
                        if (!string.IsNullOrEmpty(location))
                            l_objContact.Location = location;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Location] :", ex);
                    }

                    #region "Attachment"
                    // getAttachments is called only when the document's first item is a NotesItem.
                    // If that call is skipped or returns no entries, the DXL-based SaveAttachment
                    // is tried instead.
                    Object[] l_objDocItems = p_objContactDoc.Items as Object[];
                    NotesItem l_objFirstItem = l_objDocItems[0] as NotesItem;

                    ArrayList l_objAttachments = null;

                    if (l_objFirstItem != null)
                    {
                        l_objAttachments = getAttachments(p_objContactDoc, p_strAttachPath, p_objFolderId.m_strFolderID, p_objFolderId.m_objMailboxId.m_strMailboxID, l_objContactId.strContactID, IPMClassType.ContactClass);
                    }
                    if (l_objAttachments == null || l_objAttachments.Count == 0)
                    {
                        ReadDXLClass readDXLClass = new ReadDXLClass();
                        l_objAttachments = readDXLClass.SaveAttachment(NSFReader.m_lotusNotesSession, p_objContactDoc, p_strAttachPath, "");
                    }

                    #endregion

                    string attachNames = string.Empty;

                    // Attachments is never left null. It is replaced only when one of the two
                    // calls above produced at least one entry.
                    if (l_objContact.Attachments == null)
                        l_objContact.Attachments = new ArrayList();

                    if (l_objAttachments != null && l_objAttachments.Count > 0)
                    {
                        l_objContact.Attachments = l_objAttachments;
                    }

                    l_objContact.Size = p_objContactDoc.Size;
                    // The view name comes from the parent view when there is one, and from the
                    // folder ID otherwise. The "($People)" view is shown as "Contacts", so a
                    // database named names.nsf gives "names.nsf\Contacts".
                    string strViewName = p_objContactDoc.ParentView != null ? p_objContactDoc.ParentView.Name : p_objFolderId.m_strFolderID;
                    if (strViewName == "($People)")
                        l_objContact.FoldePath = p_objContactDoc.ParentDatabase.FileName + "\\Contacts";
                    else
                        l_objContact.FoldePath = p_objContactDoc.ParentDatabase.FileName + "\\" + strViewName;

                    // This call runs last, so it can overwrite any field that was set earlier in
                    // this method.
                    GetOtherContactProerties(p_objContactDoc, ref l_objContact);
                }
                catch (System.Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
                }


            }


            // The contact is returned even after a logged exception, with every field that was set
            // before the failure.
            return l_objContact;


        }
        #endregion

        # endregion
    }
}
