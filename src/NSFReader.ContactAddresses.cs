/*
 * Copies address, phone and extra fields from a Domino contact document onto a ContactItem passed
 * by ref. ContactAddress reads named items into the business, home and other address and phone
 * properties, taking element 0 of each item's value array. It falls back to a second item when the
 * business phone or pager is empty, and reads element 1 for the second phone numbers.
 * OtherHashedProperties builds a new Hashtable holding only the selected items that have non-empty
 * text. Neither method reads what the other writes.
 */
#region Namespaces

using System;
using System.Collections;
using Domino;
using TORTEZA.SysMessagingItems;

#endregion

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region Contact Methods

        /// <summary>
        /// Each GetItemValue result is cast to object[] and element 0 is read, so every item must
        /// yield at least one element; this method has no try block, so an empty array or a
        /// non-array value throws to the caller. Using "as string" turns a non-string element into
        /// null.
        /// </summary>
        private void ContactAddress(NotesDocument p_objContactDoc, ref ContactItem f_objContactItem)
        {
            f_objContactItem.BusinessAddress = ((object[])p_objContactDoc.GetItemValue("BusinessAddress"))[0] as string;
            f_objContactItem.BusinessAddressCity = ((object[])p_objContactDoc.GetItemValue("OfficeCity"))[0] as string;
            f_objContactItem.BusinessAddressState = ((object[])p_objContactDoc.GetItemValue("OfficeState"))[0] as string;
            f_objContactItem.BusinessAddressStreet = ((object[])p_objContactDoc.GetItemValue("OfficeStreetAddress"))[0] as string;
            f_objContactItem.BusinessAddressPostalCode = ((object[])p_objContactDoc.GetItemValue("OfficeZip"))[0] as string;
            f_objContactItem.BusinessAddressCountry = ((object[])p_objContactDoc.GetItemValue("OfficeCountry"))[0] as string;
            f_objContactItem.BusinessFaxNumber = ((object[])p_objContactDoc.GetItemValue("OfficeFAXPhoneNumber"))[0] as string;
            // If OfficePhoneNumber's first value is null or empty, dspPhone is read instead, so an
            // empty office number still gives a business number when dspPhone has one.
            string strBusinessTelephoneNumber = ((object[])p_objContactDoc.GetItemValue("OfficePhoneNumber"))[0] as string;
            if (string.IsNullOrEmpty(strBusinessTelephoneNumber))
                strBusinessTelephoneNumber = ((object[])p_objContactDoc.GetItemValue("dspPhone"))[0] as string;
            f_objContactItem.BusinessTelephoneNumber = strBusinessTelephoneNumber;
            // The second business number comes from index 1, not 0, and is set only when the array
            // has two or more elements; with one element, Business2TelephoneNumber keeps whatever
            // value it already had.
            if (((object[])p_objContactDoc.GetItemValue("OfficePhoneNumber2")).Length > 1)
                f_objContactItem.Business2TelephoneNumber = ((object[])p_objContactDoc.GetItemValue("OfficePhoneNumber2"))[1] as string;
            f_objContactItem.HomeAddress = ((object[])p_objContactDoc.GetItemValue("HomeAddress"))[0] as string;
            f_objContactItem.HomeAddressStreet = ((object[])p_objContactDoc.GetItemValue("StreetAddress"))[0] as string;
            f_objContactItem.HomeAddressCity = ((object[])p_objContactDoc.GetItemValue("City"))[0] as string;
            f_objContactItem.HomeAddressState = ((object[])p_objContactDoc.GetItemValue("State"))[0] as string;
            f_objContactItem.HomeAddressCountry = ((object[])p_objContactDoc.GetItemValue("Country"))[0] as string;
            f_objContactItem.HomeAddressPostalCode = ((object[])p_objContactDoc.GetItemValue("Zip"))[0] as string;
            f_objContactItem.HomeFaxNumber = ((object[])p_objContactDoc.GetItemValue("HomeFaxPhoneNumber"))[0] as string;
            f_objContactItem.HomeTelephoneNumber = ((object[])p_objContactDoc.GetItemValue("PhoneNumber"))[0] as string;
            // The pager prefers dspPager and falls back to PhoneNumber_6 when dspPager is null or
            // empty, the reverse of the business-phone order above.
            string strPagerNumber = ((object[])p_objContactDoc.GetItemValue("dspPager"))[0] as string;
            if (string.IsNullOrEmpty(strPagerNumber))
                strPagerNumber = ((object[])p_objContactDoc.GetItemValue("PhoneNumber_6"))[0] as string;
            f_objContactItem.PagerNumber = strPagerNumber;
            // Same rule as OfficePhoneNumber2: index 1 is used only when there are at least two
            // values, otherwise Home2TelephoneNumber is left as it was.
            if (((object[])p_objContactDoc.GetItemValue("HomePhoneNumber2")).Length > 1)
                f_objContactItem.Home2TelephoneNumber = ((object[])p_objContactDoc.GetItemValue("HomePhoneNumber2"))[1] as string;
            // Unlike business and home, no combined address item is read for the other address,
            // only its parts.
            f_objContactItem.OtherAddressStreet = ((object[])p_objContactDoc.GetItemValue("OtherStreetAddress"))[0] as string;
            f_objContactItem.OtherAddressCity = ((object[])p_objContactDoc.GetItemValue("OtherCity"))[0] as string;
            f_objContactItem.OtherAddressState = ((object[])p_objContactDoc.GetItemValue("OtherState"))[0] as string;
            f_objContactItem.OtherAddressCountry = ((object[])p_objContactDoc.GetItemValue("OtherCountry"))[0] as string;
            f_objContactItem.OtherAddressPostalCode = ((object[])p_objContactDoc.GetItemValue("OtherZip"))[0] as string;
        }

        /// <summary>
        /// Each hash key is the same as the Domino item name, case included (for example
        /// "primaryAddress").
        /// </summary>
        private void OtherHashedProperties(NotesDocument p_objContactDoc, ref ContactItem p_objContactItem)
        {
            try
            {
                // A new table replaces any existing one, so entries from an earlier call are
                // dropped, and each key is added once per call, so Hashtable.Add never meets a
                // duplicate key.
                p_objContactItem.m_objCustomPropertiesHash = new Hashtable();
                string strcertificate = ((object[])p_objContactDoc.GetItemValue("Certificate"))[0] as string;
                // Null, empty or non-string values are skipped, so a missing value means an absent
                // key, never an empty entry.
                if (!string.IsNullOrEmpty(strcertificate)) p_objContactItem.m_objCustomPropertiesHash.Add("Certificate", strcertificate);
                string strshortName = ((object[])p_objContactDoc.GetItemValue("ShortName"))[0] as string;
                if (!string.IsNullOrEmpty(strshortName)) p_objContactItem.m_objCustomPropertiesHash.Add("ShortName", strshortName);
                string strmailDomain = ((object[])p_objContactDoc.GetItemValue("MailDomain"))[0] as string;
                if (!string.IsNullOrEmpty(strmailDomain)) p_objContactItem.m_objCustomPropertiesHash.Add("MailDomain", strmailDomain);
                string strAltFullNameSort = ((object[])p_objContactDoc.GetItemValue("AltFullNameSort"))[0] as string;
                if (!string.IsNullOrEmpty(strAltFullNameSort)) p_objContactItem.m_objCustomPropertiesHash.Add("AltFullNameSort", strAltFullNameSort);
                string strBlogSite = ((object[])p_objContactDoc.GetItemValue("Blogsite"))[0] as string;
                if (!string.IsNullOrEmpty(strBlogSite))
                {
                    p_objContactItem.m_objCustomPropertiesHash.Add("Blogsite", strBlogSite);
                }
                string strBriefcase = ((object[])p_objContactDoc.GetItemValue("Briefcase"))[0] as string;
                if (!string.IsNullOrEmpty(strBriefcase)) p_objContactItem.m_objCustomPropertiesHash.Add("Briefcase", strBriefcase);
                string strForm = ((object[])p_objContactDoc.GetItemValue("Form"))[0] as string;
                if (!string.IsNullOrEmpty(strForm)) p_objContactItem.m_objCustomPropertiesHash.Add("Form", strForm);
                string strMailSystem = ((object[])p_objContactDoc.GetItemValue("MailSystem"))[0] as string;
                if (!string.IsNullOrEmpty(strMailSystem)) p_objContactItem.m_objCustomPropertiesHash.Add("MailSystem", strMailSystem);
                string strLocation = ((object[])p_objContactDoc.GetItemValue("Location"))[0] as string;
                if (!string.IsNullOrEmpty(strLocation)) p_objContactItem.m_objCustomPropertiesHash.Add("Location", strLocation);
                string strLogo = ((object[])p_objContactDoc.GetItemValue("Logo"))[0] as string;
                if (!string.IsNullOrEmpty(strLogo)) p_objContactItem.m_objCustomPropertiesHash.Add("Logo", strLogo);
                string strPhoto = ((object[])p_objContactDoc.GetItemValue("Photo"))[0] as string;
                if (!string.IsNullOrEmpty(strPhoto)) p_objContactItem.m_objCustomPropertiesHash.Add("Photo", strPhoto);
                string strPhotoURL = ((object[])p_objContactDoc.GetItemValue("PhotoURL"))[0] as string;
                if (!string.IsNullOrEmpty(strPhotoURL)) p_objContactItem.m_objCustomPropertiesHash.Add("PhotoURL", strPhotoURL);
                string strprimaryAddress = ((object[])p_objContactDoc.GetItemValue("primaryAddress"))[0] as string;
                if (!string.IsNullOrEmpty(strprimaryAddress)) p_objContactItem.m_objCustomPropertiesHash.Add("primaryAddress", strprimaryAddress);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
