/*
 * Copies calendar details from a Domino Notes document onto an appointment item, translating the
 * document's short codes into the item's enum values, text labels and flags. Each value is read by
 * item name, either through ReadAttribute or directly with GetItemValue, and missing items often
 * fall back to a second item name. All steps run in a fixed order inside one try block. An
 * exception therefore skips the remaining steps but keeps the properties already set, and the
 * error goes to the shared log file under CLASS_NAME and the method name.
 */
using TORTEZA.SysMessagingItems;
using Domino;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using Chilkat;
using System.Diagnostics;
using TORTEZA.MessagingHelper;
using System.Windows.Forms;
using System.Media;
using TORTEZA.ICSWriter;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region Appointment
        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so GetCurrentMethod below reports
        /// this method's name for the log entries. The steps are independent of each other and may
        /// run in any order, except that each fallback read comes after its primary read.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)] private void MissingProperties(NotesDocument calendarDocument, TORTEZA.SysMessagingItems.AppointmentItem f_objAppoint)
        {
            string METHOD_NAME = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            try
            {
                StringBuilder objStrBuilder = new StringBuilder(1024);


                string strAppType = ReadAttribute(calendarDocument, "AppointmentType");
                if (!string.IsNullOrEmpty(strAppType))
                {
                    String AppointmentType = ReadAttribute(calendarDocument, "AppointmentType");

                    // Only the codes "0" to "4" are mapped, and each sets the same number in
                    // NetMeetingType along with its matching enum value. For example, "2" gives
                    // NetMeetingType 2 and AppAsAccepted. Any other non-empty code leaves both
                    // properties as they were.
                    switch (AppointmentType)
                    {


                        case "0":
                            f_objAppoint.NetMeetingType = 0;
                            f_objAppoint.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.AppInAndOut;
                            break;
                        case "1":
                            f_objAppoint.NetMeetingType = 1;
                            f_objAppoint.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.AppCancelled;
                            break;
                        case "2":
                            f_objAppoint.NetMeetingType = 2;
                            f_objAppoint.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.AppAsAccepted;

                            break;
                        case "3":
                            f_objAppoint.NetMeetingType = 3;
                            f_objAppoint.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.AppProposedNewTime;
                            break;
                        case "4":
                            f_objAppoint.NetMeetingType = 4;
                            f_objAppoint.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.AppAsTentative;
                            break;
                        default:
                            break;
                    }

                    objStrBuilder.AppendLine("\n Appointment Type is : " + strAppType);
                }
                string strNOTICETYPE = ReadAttribute(calendarDocument, "NOTICETYPE");
                if (!string.IsNullOrEmpty(strNOTICETYPE))
                {
                    String responseType = null;
                    // The code is lower-cased first, so "A" and "a" both give "Accepted". An
                    // unmatched code leaves responseType null, and that null is still assigned to
                    // ResponseType, replacing any earlier value.
                    switch (strNOTICETYPE?.ToLower())
                    {
                        case "i":
                            responseType = "Invitation";
                            break;
                        case "c":
                            responseType = "Cancelled";
                            break;
                        case "n":
                            responseType = "Confirmed";
                            break;
                        case "a":
                            responseType = "Accepted";
                            break;
                        case "r":
                            responseType = "Declined";
                            break;
                        case "d":
                            responseType = "Delegated";
                            break;
                        case "u":
                            responseType = "Rescheduled";
                            break;
                        case "p":
                            responseType = "Tentatively Accepted";
                            break;
                        case "t":
                            responseType = "Countered";
                            break;
                        case "l":
                            responseType = "Delegate Invited";
                            break;
                    }

                    f_objAppoint.ResponseType = responseType;
                }



                // Only the first value of the item is used. The "as string" cast turns a
                // non-string value into null. Here and in the other Yes/No blocks, only the text
                // "1" gives "Yes", and every other value gives " No " with a space on each side.
                if (calendarDocument.GetItemValue("BookFreeTime")[0] != null)
                {
                    var strBookFreeTime = calendarDocument.GetItemValue("BookFreeTime")[0] as string;
                    strBookFreeTime = strBookFreeTime == "1" ? "Yes" : " No ";
                    f_objAppoint.MarkAvailable = strBookFreeTime;
                }

                string strRoom = ReadAttribute(calendarDocument, "Room");

                // The fallback to RoomToReserve happens only when Room is null. An empty Room
                // string does not trigger the fallback, and the empty-string check below then
                // leaves RoomToReserve unset.
                if (strRoom == null)
                    strRoom = ReadAttribute(calendarDocument, "RoomToReserve");
                if (!string.IsNullOrEmpty(strRoom))
                {
                    f_objAppoint.RoomToReserve = strRoom;
                }

                string strResources = ReadAttribute(calendarDocument, "Resources");
                // Unlike the room lookup, an empty string also triggers the fallback to
                // RequiredResources.
                if (string.IsNullOrEmpty(strResources) || strResources == "")
                    strResources = ReadAttribute(calendarDocument, "RequiredResources");
                if (!string.IsNullOrEmpty(strResources))
                {
                    f_objAppoint.Resources = strResources;
                }

                if (calendarDocument.GetItemValue("ReturnReceipt")[0] != null)
                {
                    var strReturnReceipt = calendarDocument.GetItemValue("ReturnReceipt")[0] as string;
                    strReturnReceipt = strReturnReceipt == "1" ? "Yes" : " No ";
                    f_objAppoint.ReturnReceipt = strReturnReceipt;
                }

                // The online-meeting details are read only when the first value is a non-empty
                // string. IsOnlineMeeting is true only for "1", so a value such as "0" still sets
                // IsOnlineMeeting to false and still copies the room, password, phone and URL
                // fields.
                if (calendarDocument.GetItemValue("OnlineMeeting")[0] != null)
                {
                    string strIsOnlineMeeting = calendarDocument.GetItemValue("OnlineMeeting")[0] as string;
                    bool IsOnlineMeeting = strIsOnlineMeeting == "1" ? true : false;
                    if (!string.IsNullOrEmpty(strIsOnlineMeeting))
                    {

                        f_objAppoint.IsOnlineMeeting = IsOnlineMeeting;
                        string strMeetingRoomName = ReadAttribute(calendarDocument, "STRoomName");
                        if (!string.IsNullOrEmpty(strMeetingRoomName))
                            f_objAppoint.MeetingRoomName = strMeetingRoomName;

                        string strMeetingPassword = ReadAttribute(calendarDocument, "MeetingPassword");
                        // The fallback to dspMeetingPassword happens only on null. The result is
                        // assigned even when it is null or empty, so MeetingPassword is always
                        // overwritten inside this block.
                        if (strMeetingPassword == null)
                            strMeetingPassword = ReadAttribute(calendarDocument, "dspMeetingPassword");

                        f_objAppoint.MeetingPassword = strMeetingPassword;

                        string  strCallInInformation = ReadAttribute(calendarDocument, "STConfPhone");
                        // The call-in number falls back to StConfPhoneVal on null in the same way
                        // as the password. CallInInformation and ConferenceURL are assigned
                        // whatever was read, including null.
                        if (strCallInInformation == null)
                            strCallInInformation = ReadAttribute(calendarDocument, "StConfPhoneVal");

                        f_objAppoint.CallInInformation = strCallInInformation;

                        f_objAppoint.CallInInformation = strCallInInformation;

                        string ConfrUrl = ReadAttribute(calendarDocument, "STUnyteConferenceURL");
                        f_objAppoint.ConferenceURL = ConfrUrl;
                    }
                }

                if (calendarDocument.GetItemValue("Sign")[0] != null)
                {
                    var strSign = calendarDocument.GetItemValue("Sign")[0] as string;
                    strSign = strSign == "1" ? "Yes" : " No ";
                    f_objAppoint.Sign = strSign;
                }

                if (calendarDocument.GetItemValue("Encrypt")[0] != null)
                {
                    var strEncrypt = calendarDocument.GetItemValue("Encrypt")[0] as string;
                    strEncrypt = strEncrypt == "1" ? "Yes" : " No ";
                    f_objAppoint.Encrypt = strEncrypt;
                }

                var strDeliveryReport = ReadAttribute(calendarDocument, "DeliveryReport");
                // The code is upper-cased, so "t" and "T" both give "Trace entire path". A null
                // value (handled by ?.) or an unknown code gives "None", so DeliveryReport is
                // always assigned.
                switch (strDeliveryReport?.ToUpper())
                {
                    case "C":
                        strDeliveryReport = "Confirmed delivery";
                        break;
                    case "O":
                        strDeliveryReport = "Only on Failure";
                        break;
                    case "T":
                        strDeliveryReport = "Trace entire path";
                        break;
                    case "B":
                        strDeliveryReport = "Do not receive responses from invitees";
                        break;
                    default:
                        strDeliveryReport = "None";
                        break;
                }
                f_objAppoint.DeliveryReport = strDeliveryReport;

                var strDeliveryPriority = ReadAttribute(calendarDocument, "DeliveryPriority");
                // This follows the same pattern as the delivery report. L, N and H map to Low,
                // Normal and High in either case, and null or any other code gives "None".
                switch (strDeliveryPriority?.ToUpper())
                {
                    case "L":
                        strDeliveryPriority = "Low";
                        break;
                    case "N":
                        strDeliveryPriority = "Normal";
                        break;
                    case "H":
                        strDeliveryPriority = "High";
                        break;
                    default:
                        strDeliveryPriority = "None";
                        break;
                }
                f_objAppoint.DeliveryPriority = strDeliveryPriority;

                if (calendarDocument.GetItemValue("PreventCounter")[0] != null)
                {
                    var strPreventCounter = calendarDocument.GetItemValue("PreventCounter")[0] as string;
                    strPreventCounter = strPreventCounter == "1" ? "Yes" : " No ";
                    f_objAppoint.PreventCounter = strPreventCounter;
                }

                if (calendarDocument.GetItemValue("PreventDelegate")[0] != null)
                {
                    var strPreventDelegate = calendarDocument.GetItemValue("PreventDelegate")[0] as string;
                    strPreventDelegate = strPreventDelegate == "1" ? "Yes" : " No ";
                    f_objAppoint.PreventDelegate = strPreventDelegate;
                }
                // notifyMe starts as an empty string rather than null, so the Equals call below
                // cannot throw. It stays empty when neither alarm item has a non-empty first
                // value.
                string notifyMe = string.Empty;
                if (calendarDocument.GetItemValue("Alarms")[0] != null &&
                    calendarDocument.GetItemValue("Alarms")[0].ToString() != string.Empty)
                {
                    notifyMe = calendarDocument.GetItemValue("Alarms")[0].ToString();
                }

                // $Alarm is consulted only when Alarms gave nothing, so a non-empty Alarms value
                // wins even if it is not "1".
                if (string.IsNullOrEmpty(notifyMe))
                {
                    if (calendarDocument.GetItemValue("$Alarm")[0] != null &&
                         calendarDocument.GetItemValue("$Alarm")[0].ToString() != string.Empty)
                    {
                        notifyMe = calendarDocument.GetItemValue("$Alarm")[0].ToString();
                    }
                }

                


                // The comparison uses the ToString text of the item value. Only text exactly equal
                // to "1" gives "True". Any other value, and the case where no alarm item was
                // found, gives "False".
                if (notifyMe.Equals("1"))
                {
                    f_objAppoint.NotifyMe = "True";
                }
                else
                {
                    f_objAppoint.NotifyMe = "False";
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller continues with an
                // appointment that is only partly filled. The message and the stack trace are
                // written as two separate entries.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "MissingProperties() -> : " + ex.Message);
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "Stack Strace :: " + ex.StackTrace);
            }

        }
        #endregion
    }
}
