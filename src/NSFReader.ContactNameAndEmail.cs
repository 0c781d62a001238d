/*
 * Copies fields of a Notes contact document into a ContactItem. One method fills the e-mail and
 * free/busy addresses, and the other fills the name, company, comment and job fields. Both read
 * every item the same way: they take the first entry of the object array returned by GetItemValue
 * as a string. So a value that is not an array, or an empty array, raises an exception. Address
 * values pass through getFormattedID and m_objSetSMTPFormat.checkLDAPAddress before they are
 * stored, while personal details are copied as read.
 */
using System;
using Logger;
using Domino;
using TORTEZA.SysMessagingItems;
using CheckLDAP;
namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Has no try block, so any failure reading an item propagates to the caller, and fields
        /// assigned before the failing read stay set on the item.
        /// </summary>
        private void InternetAddress(NotesDocument p_objContactDoc, ref ContactItem f_objContactItem)
        {
            string emailAddress = string.Empty;
            string internetAddress = (p_objContactDoc.GetItemValue("InternetAddress") as object[])[0] as string;
            f_objContactItem.InternetFreeBusyAddress = internetAddress;
            string mailAddress = (p_objContactDoc.GetItemValue("MailAddress") as object[])[0] as string;
            // MailAddress takes priority. For example, an empty MailAddress with InternetAddress
            // present makes InternetAddress the source of Email1Address after formatting by
            // getFormattedID.
            if (!string.IsNullOrEmpty(mailAddress))
            {
                emailAddress = getFormattedID(mailAddress);
            }
            else
            {
                emailAddress = getFormattedID(internetAddress);
            }
            f_objContactItem.Email1Address = m_objSetSMTPFormat.checkLDAPAddress(emailAddress);
            // The miscPhone1 and miscPhone2 items go through the same LDAP check and are stored as
            // the second and third e-mail addresses; getFormattedID is applied only to the first
            // address.
            f_objContactItem.Email2Address = m_objSetSMTPFormat.checkLDAPAddress((p_objContactDoc.GetItemValue("miscPhone1") as object[])[0] as string);
            f_objContactItem.Email3Address = m_objSetSMTPFormat.checkLDAPAddress((p_objContactDoc.GetItemValue("miscPhone2") as object[])[0] as string);
            string miscPhone3 = (p_objContactDoc.GetItemValue("miscPhone3") as object[])[0] as string;
            string MiscLabel1 = (p_objContactDoc.GetItemValue("MiscLabel1") as object[])[0] as string;
            string MiscLabel2 = (p_objContactDoc.GetItemValue("MiscLabel2") as object[])[0] as string;
            string MiscLabel3 = (p_objContactDoc.GetItemValue("MiscLabel3") as object[])[0] as string;
            string InternetAddress1 = (p_objContactDoc.GetItemValue("InternetAddress1") as object[])[0] as string;
        }
        private void PersonalDetails(NotesDocument p_objContactDoc, ref ContactItem f_objContactItem)
        {
            // An exception from any read here is logged and ends the method, so fields assigned
            // before the failing read keep their values and later ones stay unset.
            try
            {
                f_objContactItem.NickName = (p_objContactDoc.GetItemValue("AltFullName") as object[])[0] as string;


                f_objContactItem.FullName = (p_objContactDoc.GetItemValue("FullName") as object[])[0] as string;
                f_objContactItem.FirstName = (p_objContactDoc.GetItemValue("FirstName") as object[])[0] as string;
                f_objContactItem.MiddleName = (p_objContactDoc.GetItemValue("MiddleInitial") as object[])[0] as string;
                f_objContactItem.LastName = (p_objContactDoc.GetItemValue("LastName") as object[])[0] as string;
                f_objContactItem.Spouse = (p_objContactDoc.GetItemValue("Spouse") as object[])[0] as string;

                f_objContactItem.Custom1 = (p_objContactDoc.GetItemValue("SametimeLogin") as object[])[0] as string;
                f_objContactItem.Custom2 = (p_objContactDoc.GetItemValue("email_5") as object[])[0] as string;
                f_objContactItem.Custom3 = (p_objContactDoc.GetItemValue("work2email") as object[])[0] as string;

                f_objContactItem.Body = (p_objContactDoc.GetItemValue("Comment") as object[])[0] as string;
                f_objContactItem.CompanyName = (p_objContactDoc.GetItemValue("CompanyName") as object[])[0] as string;
                f_objContactItem.WebPage = (p_objContactDoc.GetItemValue("Website") as object[])[0] as string;
                f_objContactItem.ManagerName = (p_objContactDoc.GetItemValue("Manager") as object[])[0] as string;
                f_objContactItem.Children = (p_objContactDoc.GetItemValue("Children") as object[])[0] as string;
                f_objContactItem.Department = (p_objContactDoc.GetItemValue("Department") as object[])[0] as string;
                f_objContactItem.Suffix = (p_objContactDoc.GetItemValue("Suffix") as object[])[0] as string;

                f_objContactItem.Title = (p_objContactDoc.GetItemValue("Title") as object[])[0] as string;


                string jobTitle = (p_objContactDoc.GetItemValue("JobTitle") as object[])[0] as string;

                // A null or empty JobTitle falls back to the DisplyJobTitle item, whose value is
                // stored even if it is also empty.
                if (string.IsNullOrEmpty(jobTitle))
                {
                    jobTitle = (p_objContactDoc.GetItemValue("DisplyJobTitle") as object[])[0] as string;
                }

                f_objContactItem.JobTitle = jobTitle;
                // A separate try, so a failure reading ListDescription is logged on its own while
                // every field assigned above is kept.
                try
                {
                    string ListDescription = (p_objContactDoc.GetItemValue("ListDescription") as object[])[0] as string;
                    // Appends to the Comment text already stored as Body. With Comment "Call" and
                    // ListDescription "Team", Body becomes "Call" followed by a newline and "
                    // Description : Team".
                    if (!string.IsNullOrEmpty(ListDescription))
                        f_objContactItem.Body += "\n Description : " + ListDescription;
                }
                catch (Exception ex)
                {
                    NSFReader.m_objLogFile.LogError(CLASS_NAME, " PersonalDetails :", ex);
                }
            }
            catch (Exception ex)
            {
                NSFReader.m_objLogFile.LogError(CLASS_NAME, " PersonalDetails :", ex);
            }
        }
    }
}
