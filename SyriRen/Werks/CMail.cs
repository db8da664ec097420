/*
 * Manages outgoing e-mail for the application. It holds the account, server and recipient settings
 * and validates them, configures a single SmtpClient from an XML list of known servers, and sends
 * messages on a background worker thread. QueueUpMessageToSend splits each request into one
 * message per recipient, pushes them onto a locked queue and signals a static wake event. The
 * worker takes one message per wake, sends it, reports the outcome through OnSendMessageResult
 * and, for the first failure of a group, shows an error dialog on the UI thread. The property
 * setters revalidate after a change and raise OnEmailValidationStateChanged only when the result
 * differs from the last one. SaveState and RestoreState write and read the settings as
 * colon-separated lines in a fixed order, with the password encrypted through DPAPI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Sockets;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.Reflection;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks
{
    /// <summary>
    /// Each instance owns one SmtpClient, one message queue and one worker thread, all created in
    /// the constructor. The thread runs until G.WerksTerminatingEvent is signaled.
    /// </summary>
    public class CMail
    {
        // Resource name to look for XML mail server config file
        private const string _xmlFileResourceName = @"SyriRen.Werks.Configuration.EmailServers.xml";

        // URL where potentially updated xml config file may be fetched
        private const string _xmlFileRemoteUrl = @"http://content.example/alert/commander/config/EmailServers.xml";

        // Local on disk cached copy of emailservers config file
        private const string _xmlFileLocalName = @"EmailServers.xml";

        // Schema url ems for returned XML documents
        private const string _selectionNamespacePrefix = @"ems";

        // Schema uri for returned XML documents
        private const string _selectionNamespaceUri = @"urn:syriren-com:configuration:e-mail:servers";

        //*****************************************************************************************
        // These constants can be assigned in SendMessageResult handler to help determine the nature
        // of a message send failure.
        // When using System.Web, these constants are defined in CdoSys dll.
        // For now, just copy them here so we don't add more dependencies.

        // CDO_E_RECIPIENTS_REJECTED (0x8004020F) has been defined as 2147746319 in decimal.
        // Specified recipient address failed syntax check. 
        private const uint CDO_E_RECIPIENTS_REJECTED = (uint)0x8004020F;

        // CDO_E_SMTP_SEND_FAILED (0x80040211) has been defined as 2147746321 in decimal.
        // The SMTP transport service could not send the message.
        private const uint CDO_E_SMTP_SEND_FAILED = (uint)0x80040211;

        // CDO_E_CONNECTION_DROPPED (0x80040212) has been defined as 2147746322 in decimal.
        // The connection to the server was terminated unexpectedly.
        private const uint CDO_E_CONNECTION_DROPPED = (uint)0x80040212;

        // CDO_E_FAILED_TO_CONNECT (0x80040213) has been defined as 2147746323 in decimal.
        // The SMTP transport service could not connect to the server specified.
        private const uint CDO_E_FAILED_TO_CONNECT = (uint)0x80040213;

        // CDO_E_LOGON_FAILURE (0x80040217) has been defined as 2147746327 in decimal.
        // The service provider could not log on to the SMTP server.
        private const uint CDO_E_LOGON_FAILURE = (uint)0x80040217;

        //*****************************************************************************************

        public enum EmailSetupResult
        {
            /// <summary>
            /// This is the starting value of m_LastEmailSetupResult, so the first validation always
            /// differs from it and raises OnEmailValidationStateChanged.
            /// </summary>
            Undefined = -1,
            NoErrors = 0,
            BadMyEmailAddress = 1,
            BadAccountName = 2,
            BadPassword = 3,
            BadServerName = 4,
            BadRecipientsList = 5,
            EmptyRecipientsList = 6,
            UnspecifiedError = 7,
        }

        /// <summary>
        /// This class only stores this choice and exposes it through MyItemToSendToRecipient;
        /// SaveState does not write it.
        /// </summary>
        public enum ItemToSendToRecipient
        {
            StillFrame = 0,
            Excerpt = 1,
            EntireSegment = 2,
        }

        /// <summary>
        /// These tags name each line that SaveState writes. RestoreState takes values by their
        /// position in the stream and reads these tags without checking them.
        /// </summary>
        private enum PersSubObj
        {
            ServerName = 0,
            AccountName = 1,
            EmailAddress = 2,
            EmailPassword = 3,
            NumDestinations = 4,
            Destination = 5,
            SendToRecipients_Type = 6,
            SendToRecipients_Count = 7,
            SendToRecipients_email = 8,
        }

        /// <summary>
        /// Selects which recipient list the first ValidateEmailValues overload checks. It is saved
        /// as the SendToRecipients_Type line and parsed back by name.
        /// </summary>
        public enum RecipientsType
        {
            AlertsRecipients = 0,
            SendToRecipients = 1,
        }

        /// <summary>
        /// Raised from ValidateEmailValues only when the new result differs from
        /// m_LastEmailSetupResult, with null event arguments.
        /// </summary>
        public event EventHandler OnEmailValidationStateChanged;

        /// <summary>
        /// The worker thread builds these with the two-argument constructor, so ResultException is
        /// null in every result this class raises.
        /// </summary>
        public class SendMessageResultEventArgs : EventArgs
        {
            private bool m_bSuccess;
            private bool m_bIsLastRecipient;
            private System.Exception m_exception;
            public SendMessageResultEventArgs(bool bSuccess, bool bIsLastRecipient)
            {
                m_bSuccess = bSuccess;
                m_bIsLastRecipient = bIsLastRecipient;
                m_exception = null;
            }
            public SendMessageResultEventArgs(bool bSuccess, bool bIsLastRecipient, Exception ex)
            {
                m_bSuccess = bSuccess;
                m_bIsLastRecipient = bIsLastRecipient;
                m_exception = ex;
            }
            public bool bIsLastRecipient
            {
                get { return m_bIsLastRecipient; }
            }
            public bool Success
            {
                get { return m_bSuccess; }
            }
            public System.Exception ResultException
            {
                get { return m_exception; }
            }
        }
        public delegate void SendMessageResult(object sender, SendMessageResultEventArgs e);
        /// <summary>
        /// Raised from the worker's finally block once per dequeued message, whether Send succeeded
        /// or threw.
        /// </summary>
        public event SendMessageResult OnSendMessageResult;

        /// <summary>
        /// Written as the first field of every line produced by SaveState.
        /// </summary>
        PersObj m_PersObj;
        private string m_strEmailServerName;
        private string m_strEmailAccountName;
        private string m_strMyEmailAddress;
        private string m_strEmailPassword;
        private string m_strEmailComment;
        /// <summary>
        /// Created empty in the constructor and filled by RestoreState or through the property
        /// setter.
        /// </summary>
        private MailAddressCollection m_EmailDestinations_AlertsList;
        /// <summary>
        /// Stays null until it is assigned through EmailDestinations_SendToList or RestoreState
        /// reads a positive SendTo count.
        /// </summary>
        private MailAddressCollection m_EmailDestinations_SendToList;

        // Receive periodic push notification of updated or added email servers config changes
        private XmlConfigurationFile m_emailServersAutoConfig;

        private ItemToSendToRecipient m_ItemToSendToRecipient;
        private RecipientsType m_RecipientsType;

        /// <summary>
        /// Static, so a single event is shared by every CMail instance. A Set from any instance's
        /// QueueUpMessageToSend wakes every worker waiting on it.
        /// </summary>
        private static ManualResetEvent m_MessageToSend_WakeupEvent = new ManualResetEvent(false);
        /// <summary>
        /// Updated only inside ValidateEmailValues, and only when the result changes.
        /// </summary>
        private EmailSetupResult m_LastEmailSetupResult;

        /// <summary>
        /// Guards m_MessagesToSend, which is filled on the caller's thread and drained on the
        /// worker thread.
        /// </summary>
        private object m_MessageQueueLock;
        private Queue<SyriRenMailMessage> m_MessagesToSend;
        /// <summary>
        /// Set to null by the worker itself when it exits on the terminating event.
        /// </summary>
        private Thread m_MessageSender_WorkerThread;

        /// <summary>
        /// Reused for every send. Only the worker calls Send, while the property setters change
        /// Host, Port, SSL, Timeout and Credentials from the caller's thread.
        /// </summary>
        private SmtpClient m_SmtpClient;

        /// <summary>
        /// Touched only by the worker thread. It limits the error dialog to the first failure among
        /// the messages produced by one QueueUpMessageToSend call.
        /// </summary>
        private bool m_bErrorMessageSentForThisMessageGroup;

        public CMail()
        {
            // Advances the shared splash progress counter by one step while e-mail setup runs.
            if (G.bWantSplashScreen)
            {
                G.WerksSplashScreen.ChangeProgressText(Properties.Resources.SplashScreenMsg_InitEMail);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }

            // Tag used for this object's lines in the settings stream.
            m_PersObj = PersObj.Email;

            m_strEmailPassword = string.Empty;
            m_strEmailAccountName = string.Empty;
            m_strEmailServerName = string.Empty;
            m_strMyEmailAddress = string.Empty;
            m_ItemToSendToRecipient = ItemToSendToRecipient.StillFrame;
            m_RecipientsType = RecipientsType.AlertsRecipients;
            m_EmailDestinations_SendToList = null;
            // The alert list starts empty rather than null, so the alert validation that the
            // setters trigger always has a collection to count.
            m_EmailDestinations_AlertsList = new MailAddressCollection();
            // No async delegate needed - Explicitly call Validate() after mail setup state 
            // has changed to provide user feedback on mail setup state changes immediately.
            m_LastEmailSetupResult = EmailSetupResult.Undefined;

            // Set up Dictionary for xml namespace prefixes.
            Dictionary<string, string> NamespacePrefixes = new Dictionary<string, string>();
            // Maps the ems prefix to the schema URN so that XPath expressions such as
            // "/ems:EmailServers/ems:EmailServer" used below resolve against the document's
            // namespace.
            NamespacePrefixes.Add(_selectionNamespacePrefix, _selectionNamespaceUri);

            string loadedPath = System.IO.Path.Combine(
                G.GetSettingsPerApplicationFolder(),
                _xmlFileLocalName);
            // The remote address comes from the EmailServersConfigUrl app setting when it exists,
            // otherwise from the built-in constant. The cached copy lives in the per-application
            // settings folder.
            m_emailServersAutoConfig = new XmlConfigurationFile(NamespacePrefixes, _xmlFileResourceName, loadedPath,
                System.Configuration.ConfigurationManager.AppSettings["EmailServersConfigUrl"] ?? _xmlFileRemoteUrl);
            // Loaded before any setter can call AutoConfigureAdvancedSettings,
            // CheckIfEmailServerRequiresPayService or AutoDetectSmtpServer, all of which query
            // this document.
            m_emailServersAutoConfig.Load();

            m_MessageQueueLock = new object();

            // Initialize SmtpClient object
            m_SmtpClient = new SmtpClient();
            if (m_SmtpClient == null)
            {
                G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                            "Failure creating SMTP client"));
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Failure creating smtp client"));
            }
            // Credentials are supplied explicitly through UpdateCredentials from the stored
            // account name and password, not from the logged-on Windows user.
            m_SmtpClient.UseDefaultCredentials = false;
            m_SmtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;

            m_MessagesToSend = new Queue<SyriRenMailMessage>();

            // The worker is started last, after the queue and its lock exist, because its loop
            // uses both as soon as it wakes.
            m_MessageSender_WorkerThread = new Thread(new ThreadStart(MailMessageSender_WorkerThread));
            m_MessageSender_WorkerThread.Name = string.Format(CultureInfo.InvariantCulture,
                "MailMessageSender_WorkerThread");
            lock (G.Lock_ThreadCreation)
            {
                m_MessageSender_WorkerThread.Start();
            }
        }

        #region static

        /// <summary>
        /// Tests whether or not an email address is properly formed.
        /// 
        /// An email address is an email address until it is tested by being sent. On the other 
        /// hand, we can tell whether or not an email address has been properly formatted.
        /// </summary>
        /// <param name="strEmailAddress">The email address to test for proper form</param>
        /// <returns></returns>
        public static bool ValidateEmailAddress(string strEmailAddress)
        {
            if (strEmailAddress == null || strEmailAddress.Length < 5)
            {
                return false;
            }
            // Basic email address regex stolen directly from .NET reference.
            string strRegex = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            Regex regex = new Regex(strRegex);

            return (regex.IsMatch(strEmailAddress));
        }

        #endregion

        /// <summary>
        /// Consults properties in CMail class - Can be used for both Alert and SendTo emails.
        /// </summary>
        /// <param name="recipentsType"></param>
        /// <param name="bCheckRecipients">When true, also check that there is at lest one valid
        /// recipient in the list</param>
        /// <returns></returns>
        public EmailSetupResult ValidateEmailValues(RecipientsType recipentsType, bool bCheckRecipients)
        {
            // Dispatches to the full overload with the stored sender settings and the chosen list.
            // When bCheckRecipients is true the chosen list must be non-null, because its Count is
            // read; the SendTo list is null until it is assigned or restored.
            if (recipentsType == RecipientsType.AlertsRecipients)
            {
                return ValidateEmailValues(m_strMyEmailAddress,
                    m_strEmailAccountName,
                    m_strEmailPassword,
                    m_strEmailServerName,
                    EmailDestinations_AlertsList,
                    bCheckRecipients);
            }
            else if (recipentsType == RecipientsType.SendToRecipients)
            {
                return ValidateEmailValues(m_strMyEmailAddress,
                    m_strEmailAccountName,
                    m_strEmailPassword,
                    m_strEmailServerName,
                    EmailDestinations_SendToList,
                    bCheckRecipients);
            }
            else
            {
                // Reached only when the value is neither defined member, for example an integer 2
                // cast to RecipientsType. It logs and returns without touching
                // m_LastEmailSetupResult.
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                    "Mail.ValidateEmailValues(), unexpected recipients type!"), true);
                return EmailSetupResult.UnspecifiedError;
            }
        }

        /// <summary>
        /// Validate the setting for sending an email with all the standard properties of CMail class
        /// but specify recipients to check. - From address still uses of of the private variables of
        /// the mail class.
        /// </summary>
        /// <param name="recipients"></param>
        /// <returns></returns>
        public EmailSetupResult ValidateEmailValues(MailAddressCollection recipients, bool bCheckRecipients)
        {
            // Same checks as above, but against a caller-supplied list; QueueUpMessageToSend uses
            // this with each message's own To list.
            return ValidateEmailValues(m_strMyEmailAddress,
                m_strEmailAccountName,
                m_strEmailPassword,
                m_strEmailServerName,
                recipients,
                bCheckRecipients);
        }

        /// <summary>
        /// This describes the result of the last validation of the email settings.
        /// </summary>
        public EmailSetupResult LastEmailSetupResult
        {
            get { return m_LastEmailSetupResult; }
        }

        /// <summary>
        /// This performs a bunch of quick and easy validity checks of an email address. It doesn't 
        /// send an actual email to the address.
        /// </summary>
        /// <param name="strEmailAddress"></param>
        /// <param name="strEmailAccountName"></param>
        /// <param name="strEmailAccountPassword"></param>
        /// <param name="strEmailServer"></param>
        /// <returns></returns>
        public EmailSetupResult ValidateEmailValues(string strEmailAddress,
            string strEmailAccountName,
            string strEmailAccountPassword,
            string strEmailServer,
            MailAddressCollection recipients,
            bool bCheckRecipients)
        {
            // The checks run in a fixed order and the first failure decides the result. For
            // example, a well-formed address with a blank account name gives BadAccountName, and
            // the password and server are never looked at.
            EmailSetupResult eRetVal = EmailSetupResult.NoErrors;

            if (!ValidateEmailAddress(strEmailAddress))
            {
                eRetVal = EmailSetupResult.BadMyEmailAddress;
            }
            else if (strEmailAccountName.Trim().Length < 1)
            {
                eRetVal = EmailSetupResult.BadAccountName;
            }
            else if (strEmailAccountPassword.Trim().Length < 1)
            {
                eRetVal = EmailSetupResult.BadPassword;
            }
            else if (strEmailServer.Trim().Length < 1)
            {
                eRetVal = EmailSetupResult.BadServerName;
            }
            else if (bCheckRecipients)
            {
                // An empty list yields BadRecipientsList.
                if (recipients.Count < 1)
                {
                    eRetVal = EmailSetupResult.BadRecipientsList;
                }
                foreach (object oRecipient in recipients)
                {
                    if (oRecipient is string)
                    {
                        string strEmailAddressCurrent = oRecipient as string;
                        if (!ValidateEmailAddress(strEmailAddressCurrent))
                        {
                            return EmailSetupResult.BadRecipientsList;
                        }
                    }
                }
            }
            // Only a change of result is recorded and announced, so repeated validations with the
            // same outcome raise no event.
            if (m_LastEmailSetupResult != eRetVal)
            {
                m_LastEmailSetupResult = eRetVal;
                EventHelper.FireEventAsync<EventHandler, System.EventArgs>(OnEmailValidationStateChanged, this, null, G.WerksEventLog);
            }
            return eRetVal;
        }

        public void QueueUpMessageToSend(SyriRenMailMessageInfo MailMsgInfo)
        {
            // Validation uses the message's own recipients together with the stored sender,
            // account, password and server. Any failure throws before anything is queued, and the
            // validation may also update LastEmailSetupResult and raise the state-change event.
            EmailSetupResult result = ValidateEmailValues(MailMsgInfo.To, true);
            if (result != EmailSetupResult.NoErrors)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Email setup incomplete"));
            }

            // The subject is used only for this log line. The long subject is preferred, then the
            // short one, else an empty string.
            string CurrentSubject = "";
            if (!string.IsNullOrEmpty(MailMsgInfo.LongSubject))
            {
                CurrentSubject = MailMsgInfo.LongSubject;
            }
            else if (!string.IsNullOrEmpty(MailMsgInfo.ShortSubject))
            {
                CurrentSubject = MailMsgInfo.ShortSubject;
            }
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                    "MAIL:  sending message '{0}'", CurrentSubject));

            int iCurrentRecipient = 0;
            // One message per recipient lets each address get the subject and body that suit it,
            // and lets each send report its own result.
            foreach (MailAddress Destination in MailMsgInfo.To)
            {
                SyriRenMailMessage SyriRenMsg = new SyriRenMailMessage();
                
                //The body of the message is sent as plain text.
                SyriRenMsg.IsBodyHtml = false;
                SyriRenMsg.From = new MailAddress(G.Mail.strMyEmailAddress);
                SyriRenMsg.Sender = new MailAddress(G.Mail.strMyEmailAddress);
                SyriRenMsg.To.Add(Destination);
                // Every per-recipient message opens its own Attachment from the same file, so the
                // file is read once per recipient.
                if (!string.IsNullOrEmpty(MailMsgInfo.AttachmentFileName))
                {
                    // Build attachment from file name and content type indicated.
                    Attachment attachment = new Attachment(MailMsgInfo.AttachmentFileName,
                                                            MailMsgInfo.AttachmentContentType);
                    if (attachment != null)
                    {
                        attachment.ContentDisposition.DispositionType = DispositionTypeNames.Attachment;
                        // Copies the content type's name parameter into the disposition, so both
                        // headers carry the same file name.
                        attachment.ContentDisposition.FileName = attachment.ContentType.Parameters[@"name"];
                        SyriRenMsg.Attachments.Add(attachment);
                    }
                }
                //This first check does not destinguish cell phone addresses from other email addresses!
                //The recipient can still be a regular user's email address and then the short subject
                //will be sent.
                bool addressIsCellPhoneAddress = false;
                // Only the boolean result is used and the out values are discarded. For example,
                // "5551234567@host" gets the short subject and body, while "name@host" gets the
                // long ones.
                addressIsCellPhoneAddress = ParseMobilePhoneNumber(Destination.Address, 
                                                                          out string areaCode, out string firstPart, out string secondPart, out string wholePhoneNumber, out string domain, out bool bDomainRecognized);
                if( addressIsCellPhoneAddress )
                {
                    SyriRenMsg.Subject = MailMsgInfo.ShortSubject;
                    SyriRenMsg.Body = MailMsgInfo.ShortBody;
                }
                else
                {
                    SyriRenMsg.Subject = MailMsgInfo.LongSubject;
                    SyriRenMsg.Body = MailMsgInfo.LongBody;
                }

                // The body is always encoded as UTF-8. The subject encoding changes only when the
                // loop below finds a character above 127.
                SyriRenMsg.BodyEncoding = System.Text.Encoding.UTF8;
                // Subject will be set to UTF-8 when it contains any non-ASCII characters so that it
                // will appear properly on receiving side in non-english/utf-8 locales. Otherwise
                // SMS destinations etc... will appear with wide (utf-16, 2-byte) characters with
                // spaces when viewed in non-english locales.
                string strSubject = SyriRenMsg.Subject;
                // For example, a subject containing é (above 127) switches to UTF-8, while a pure
                // ASCII subject keeps the default encoding.
                foreach (char ch in strSubject)
                {
                    if (ch > 127)
                    {
                        SyriRenMsg.SubjectEncoding = System.Text.Encoding.UTF8;
                        break;
                    }
                }
                // With three recipients, the counter reaches 3 on the third message, so only that
                // message is marked as the last of its group.
                iCurrentRecipient++;
                if (iCurrentRecipient == MailMsgInfo.To.Count)
                {
                    SyriRenMsg.bIsLastRecipient = true;
                    // Only the last message of the group may delete the attachment. A single
                    // worker sends in FIFO order and disposes each message before the next, so the
                    // earlier copies have closed the file before it is deleted.
                    if (SyriRenMsg.Attachments != null &&
                        SyriRenMsg.Attachments.Count > 0 &&
                        MailMsgInfo.bDeleteAttachmentWhenComplete)
                    {
                        SyriRenMsg.bDeleteAttachmentAfterSend = true;
                    }
                }

                if (m_MessagesToSend != null)
                {
                    lock (m_MessageQueueLock)
                    {
                        // The message is enqueued under the lock and the wake event is set
                        // afterwards, so the worker finds the item when it looks at the queue.
                        m_MessagesToSend.Enqueue(SyriRenMsg);
                    }
                    // Wake up thread to process next message to be sent
                    m_MessageToSend_WakeupEvent.Set();
                }
            }
        }
        /// <summary>
        /// Loops forever on the worker thread, handling at most one queued message per wake, until
        /// the terminating event is signaled.
        /// </summary>
        private void MailMessageSender_WorkerThread()
        {
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                "MAIL:  MailMessageSender_WorkerThread starting"), false);

            // The terminating event is at index 0. When both handles are signaled, WaitAny returns
            // the lowest index, so shutdown takes priority over pending mail.
            WaitHandle[] m_waitHandles = new WaitHandle[2] { G.WerksTerminatingEvent, m_MessageToSend_WakeupEvent };

            m_MessageToSend_WakeupEvent.Reset();
            while (true)
            {
                int s32WakeupIndex = WaitHandle.WaitAny(m_waitHandles);
                if (s32WakeupIndex == 0)
                {
                    // We've been told to terminate
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                            "MAIL:  MailMessageSender_WorkerThread exiting"), false);
                    // Messages still in the queue at this point are left unsent.
                    m_MessageSender_WorkerThread = null;
                    return;
                }

                // The event is reset before the queue is inspected. A Set from
                // QueueUpMessageToSend after this point therefore leaves the event signaled for
                // the next pass instead of being lost.
                m_MessageToSend_WakeupEvent.Reset();

                SyriRenMailMessage mailMessage = null;
                lock (m_MessageQueueLock)
                {
                    if (m_MessagesToSend.Count > 0)
                    {
                        mailMessage = m_MessagesToSend.Dequeue();
                    }
                }
                if (mailMessage != null)
                {
                    bool bSuccess = false;
                    // Read up front because the finally block needs it after the message has been
                    // disposed.
                    bool bIsLastRecipient = mailMessage.bIsLastRecipient;
                    string AttachmentName = "";
                    if (mailMessage.Attachments != null &&
                        mailMessage.Attachments.Count > 0)
                    {
                        Attachment attachment = mailMessage.Attachments[0];
                        if (attachment != null)
                        {
                            // The cast holds because QueueUpMessageToSend builds every attachment
                            // from a file name. The path is captured before Send and Dispose
                            // because it is needed afterwards for deletion and logging.
                            AttachmentName = ((FileStream)attachment.ContentStream).Name;
                        }
                    }
                    try
                    {
                        m_SmtpClient.Send(mailMessage);
                        bSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // Only the first failure in a group reaches HandleEmailSendErrors. Later
                        // failures in the same group are still reported through
                        // OnSendMessageResult with Success false.
                        if (!m_bErrorMessageSentForThisMessageGroup)
                        {
                            m_bErrorMessageSentForThisMessageGroup = true;
                            HandleEmailSendErrors(ex, mailMessage.From.Address, mailMessage.To[0].Address,
                                mailMessage.Subject,
                                AttachmentName,
                                bIsLastRecipient);
                        }
                    }
                    finally
                    {
                        // Dispose releases the attachment streams, so the file is no longer held
                        // open when G.DeleteFile runs on the next line.
                        mailMessage.Dispose();
                        if (mailMessage.bDeleteAttachmentAfterSend)
                        {
                            G.DeleteFile(AttachmentName);
                        }
                        // Raised for success and failure alike; bSuccess stays false when Send
                        // threw.
                        EventHelper.FireEventAsync<SendMessageResult, SendMessageResultEventArgs>(OnSendMessageResult, this, 
                            new SendMessageResultEventArgs(bSuccess, 
                            bIsLastRecipient),
                            G.WerksEventLog);
                        // Clearing the flag after the group's last message lets the next group
                        // show its own error dialog.
                        if (bIsLastRecipient)
                        {
                            m_bErrorMessageSentForThisMessageGroup = false;
                        }
                    }
                }

                // Only one message is taken per pass. Setting the event again when items remain
                // makes the next WaitAny return at once, until the queue is drained.
                lock (m_MessageQueueLock)
                {
                    if (m_MessagesToSend.Count > 0)
                    {
                        // Keep looping until we've sent all messages out.
                        m_MessageToSend_WakeupEvent.Set();
                    }
                }
            }
        }

        private delegate void Delegate_HandleEmailSendErrors(System.Exception ex, string From, string To, string Subject, string AttachmentName, bool bIsLastRecipient);
        /// <summary>
        /// Builds a user-facing explanation of a send failure, shows it in G.MBox_EmailError and
        /// writes a detailed log entry.
        /// </summary>
        private void HandleEmailSendErrors(System.Exception ex, string From, string To, string Subject, string AttachmentName, bool bIsLastRecipient)
        {
            // Called from the worker thread, this re-posts the same call with the same arguments
            // to the UI thread via BeginInvoke and returns at once, so the worker is not blocked
            // by the dialog.
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new Delegate_HandleEmailSendErrors(this.HandleEmailSendErrors), new object[] { ex, From, To, Subject, AttachmentName, bIsLastRecipient });
                return;
            }
            // While the error box is already visible, further errors are dropped without being
            // shown or logged.
            if (!G.MBox_EmailError.Visible)
            {
                try
                {
                    StringBuilder ErrorMsg = new StringBuilder();
                    bool bErrorIsUserError = false;
                    string sMessageForUser = @"Not determined";

                    string sPayServiceName;
                    // Text about a required paid service, when the configured server is flagged
                    // for one, goes first, ahead of any exception text.
                    if (CheckIfEmailServerRequiresPayService(out sPayServiceName))
                    {
                        bErrorIsUserError = true;
                        ErrorMsg.AppendFormat(CultureInfo.CurrentCulture, "{0}", 
                            string.Format(CultureInfo.CurrentCulture, Properties.Resources.Mail_EmailCouldNotBeSent_PaidSubscriptionRequired_Format,
                                sPayServiceName));
                    }
                    if (ex != null)
                    {
                        // Adds a blank line between the paid-service text and the exception text.
                        if (ErrorMsg.Length > 0)
                        {
                            ErrorMsg.Append(Environment.NewLine + Environment.NewLine);
                        }
                        if (ex is System.Net.Mail.SmtpException)
                        {
                            SmtpException smtpEx = ex as SmtpException;
                            // A GeneralFailure wrapping a DNS NameResolutionFailure means the
                            // server could not be located. MustIssueStartTlsFirst,
                            // ClientNotPermitted and MailboxUnavailable all get the
                            // check-username-and-password text. Any other exception falls through
                            // to the generic message below.
                            if (smtpEx.StatusCode == SmtpStatusCode.GeneralFailure &&
                                smtpEx.InnerException is WebException &&
                                (smtpEx.InnerException as WebException).Status == WebExceptionStatus.NameResolutionFailure)
                            {
                                bErrorIsUserError = true;
                                ErrorMsg.Append(Properties.Resources.Mail_UnableToLocateOutgoingMailServer);
                            }
                            else if (smtpEx.StatusCode == SmtpStatusCode.MustIssueStartTlsFirst || // must send "STARTTLS" to negotiate SSL
                                     smtpEx.StatusCode == SmtpStatusCode.ClientNotPermitted) // non-SSL on an SSL port
                            {
                                bErrorIsUserError = true;
                                ErrorMsg.Append(Properties.Resources.Mail_AuthenticationFailure_CheckUsernameAndPassword);
                            }
                            else if (smtpEx.StatusCode == SmtpStatusCode.MailboxUnavailable)
                            {
                                bErrorIsUserError = true;
                                ErrorMsg.Append(Properties.Resources.Mail_AuthenticationFailure_CheckUsernameAndPassword);
                            }

                        }
                        // sMessageForUser keeps "Not determined" for non-user errors and is
                        // captured before the raw details are appended, so the log gets only the
                        // friendly part.
                        if (!bErrorIsUserError)
                        {
                            ErrorMsg.Append(Properties.Resources.Mail_EmailCouldNotBeSent_PleaseCheck);
                        }
                        else
                        {
                            // just display user-friendly message
                            sMessageForUser = ErrorMsg.ToString();
                        }
                        // The raw exception message, plus the inner exception's message when there
                        // is one, is appended for both user and non-user errors.
                        ErrorMsg.Append(Environment.NewLine + Environment.NewLine);                            
                        string sErrorText = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sErrorText += Environment.NewLine + ex.InnerException.Message;
                        }
                        ErrorMsg.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Mail_Error_Format, sErrorText);

                    }
                    // The dialog shows the friendly text and the raw details together.
                    G.MBox_EmailError.SetInstructionText(ErrorMsg.ToString());
                    G.MBox_EmailError.ShowMe();
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                            "MAIL:  Failure sending email message, Message to User: '{0}', From: '{1}', To: '{2}', Subject: '{3}', Attachment: '{4}', Exception Message: '{5}', Inner Exception Message: '{6}'",
                        sMessageForUser, From, To, Subject, AttachmentName, 
                        ex.Message, ex.InnerException != null ? ex.InnerException.Message : @"(no inner exception)"));
                }
                catch (Exception exHandling)
                {
                    // Any exception while building or showing the dialog is only logged, so it
                    // cannot escape a UI-thread BeginInvoke callback.
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                        "MAIL:  Unexpected exception in HandleEmailSendErrors.  {0}", exHandling.Message));
                }
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. A change revalidates against the alert list
        /// and rebuilds the SMTP credentials with the current password.
        /// </summary>
        public string strEmailAccountName
        {
            get { return m_strEmailAccountName; }
            set
            {
                if (m_strEmailAccountName != value)
                {
                    m_strEmailAccountName = value;
                    ValidateEmailValues(RecipientsType.AlertsRecipients, true);
                    UpdateCredentials();
                }
            }
        }
        /// <summary>
        /// Called after the account name, the password or the server changes. Each call replaces
        /// the NetworkCredential with one built from the current name and password.
        /// </summary>
        private void UpdateCredentials()
        {
            if (m_SmtpClient != null)
            {
                m_SmtpClient.UseDefaultCredentials = false;
                m_SmtpClient.Credentials = new NetworkCredential(m_strEmailAccountName, m_strEmailPassword);
            }
        }
        public string strEmailPassword
        {
            get { return m_strEmailPassword; }
            set
            {
                if (m_strEmailPassword != value)
                {
                    m_strEmailPassword = value;
                    ValidateEmailValues(RecipientsType.AlertsRecipients, true);
                    UpdateCredentials();
                }
            }
        }
        /// <summary>
        /// On a change, Host is set first, then AutoConfigureAdvancedSettings resets and reapplies
        /// port, SSL and timeout for the new name, then credentials are rebuilt. Validation runs
        /// last.
        /// </summary>
        public string strEmailServer
        {
            get { return m_strEmailServerName; }
            set
            {
                if (m_strEmailServerName != value)
                {
                    m_strEmailServerName = value;
                    if (m_SmtpClient != null)
                    {
                        m_SmtpClient.Host = value;
                        AutoConfigureAdvancedSettings(value);
                        UpdateCredentials();
                    }
                    ValidateEmailValues(RecipientsType.AlertsRecipients, true);
                }
            }
        }
        public string strMyEmailAddress
        {
            get { return m_strMyEmailAddress; }
            set
            {
                if (m_strMyEmailAddress != value)
                {
                    m_strMyEmailAddress = value;
                    ValidateEmailValues(RecipientsType.AlertsRecipients, true);
                }
            }
        }

        /// <summary>
        /// Unlike the string setters, this revalidates on every assignment, even when the same
        /// collection is assigned again.
        /// </summary>
        public MailAddressCollection EmailDestinations_AlertsList
        {
            get { return m_EmailDestinations_AlertsList; }
            set
            { 
                m_EmailDestinations_AlertsList = value;
                ValidateEmailValues(RecipientsType.AlertsRecipients, true);
            }
        }

        /// <summary>
        /// Returns true only when the XML contains an Smtp entry whose serverAddress exactly equals
        /// the stored server name and whose requiresPayService is 'true'. The service name comes
        /// from the optional payServiceName attribute, otherwise it is empty.
        /// </summary>
        public bool CheckIfEmailServerRequiresPayService( out string payServiceName )
        {
            payServiceName = string.Empty;
            bool retVal = false;
            if (m_strEmailServerName != null &&
                m_strEmailServerName.Length > 0 &&
                m_emailServersAutoConfig != null)
            {
                // The server name is placed between single quotes in the XPath, and
                // SelectSingleNode returns the first match in document order.
                string selectString = string.Format(CultureInfo.InvariantCulture, "/ems:EmailServers/ems:EmailServer/ems:Smtp[@serverAddress='{0}'][@requiresPayService='true']",
                    m_strEmailServerName);
                XmlNode selectedNode = m_emailServersAutoConfig.SelectSingleNode(selectString);
                if (selectedNode != null)
                {
                    retVal = true;
                    XmlAttribute xa = selectedNode.Attributes["payServiceName"];
                    if (xa != null)
                    {
                        payServiceName = xa.Value;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Logs and returns true for the four CDO codes named above. For CDO_E_SMTP_SEND_FAILED it
        /// extracts the hex code that follows the first "0x" in the message and classifies that
        /// code by calling itself. Any other code returns false.
        /// </summary>
        private bool SetLastSendErrorFromCDOException(string destinationAddress,
            UInt32 errorCode, string errorMessage)
        {
            // check known CDO scenarios
            bool retValue = false;
            switch (errorCode)
            {
                case CDO_E_RECIPIENTS_REJECTED:
                    // The recipient was rejected by the server, either because it is syntactically invalid or because it was 
                    // refused by the SMTP server.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "SetLastSendErrorFromCDOException: CDO_E_RECIPIENTS_REJECTED"), true);
                    retValue = true;
                    break;

                case CDO_E_SMTP_SEND_FAILED:
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "SetLastSendErrorFromCDOException: CDO_E_SMTP_SEND_FAILED"), true);
                    // try to parse the SMTP server error code from the error message
                    int pos = errorMessage.IndexOf("0x");
                    // With no "0x" in the message, retValue stays false and the send failure
                    // counts as unclassified.
                    if (pos >= 0)
                    {
                        StringBuilder errorCodeString = new StringBuilder(@"0x", 10);
                        bool bIsHexDigit = true;
                        // Copies characters after "0x" until the first non-hex one; after
                        // upper-casing, 0x41 to 0x46 are 'A' to 'F'. For example, "failed
                        // 0x80040213 here" yields "0x80040213", which the recursive call
                        // classifies as CDO_E_FAILED_TO_CONNECT and returns true.
                        for (int i = pos + 2; (bIsHexDigit && (i < errorMessage.Length)); i++)
                        {
                            char c = Char.ToUpper(errorMessage[i], CultureInfo.InvariantCulture);
                            bIsHexDigit = (Char.IsDigit(c) || (c >= 0x41 && c <= 0x46));
                            if (bIsHexDigit)
                            {
                                errorCodeString.Append(c);
                            }
                        }
                        string errCodeStr = errorCodeString.ToString();
                        UInt32 smtpErrorCode = Convert.ToUInt32(errCodeStr, 16);
                        retValue = SetLastSendErrorFromCDOException(destinationAddress, smtpErrorCode, errorMessage);
                    }
                    break;

                case CDO_E_CONNECTION_DROPPED:
                    // The SMTP server dropped the connection, either because of a time-out or because the message was too large.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "SetLastSendErrorFromCDOException: CDO_E_CONNECTION_DROPPED"), true);
                    retValue = true;
                    break;

                case CDO_E_FAILED_TO_CONNECT:
                    // The connection to the SMTP server failed. The server might be unavailable or incapable of providing the requested 
                    // service type.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "SetLastSendErrorFromCDOException: CDO_E_FAILED_TO_CONNECT"), true);
                    retValue = true;
                    break;

                case CDO_E_LOGON_FAILURE:
                    // Logon to the SMTP server failed. This error is normal if no password is supplied because authentication to the 
                    // SMTP server did not take place.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "SetLastSendErrorFromCDOException: CDO_E_LOGON_FAILURE"), true);
                    retValue = true;
                    break;

                default:
                    retValue = false;
                    break;
            }
            return retValue;
        }

        private enum AuthenticationMethod {Anonymous = 0, Basic = 1, NTLM = 2};
        /// <summary>
        /// Each call first restores port 25, no SSL and the default timeout, so settings from a
        /// previously chosen server never carry over. Only servers found in the XML get overrides.
        /// </summary>
        private void AutoConfigureAdvancedSettings(string emailServerName)
        {
            // SMTP native defaults.
            // Port 25
            // Send TimeOut 100 seconds.
            // No SSL
            // authenticated.
            // Servers listed in the EmailServers.xml configuration may override these defaults.
            m_SmtpClient.Port = 25;
            m_SmtpClient.EnableSsl = false;
            // 100 is the default count of seconds, scaled by the same constant that is applied to
            // sendTimeout below.
            m_SmtpClient.Timeout = 100 * C.s32_1MS_Per_Second;
            if (m_emailServersAutoConfig != null)
            {
                // SelectSingleNode must reference prefix in xml document and resolve it using
                // namespace uri by hooking up a device to resolve prefixes used in our selection
                // phrase.
                string selectingPath = string.Format(CultureInfo.InvariantCulture,
                    "/ems:EmailServers/ems:EmailServer/ems:Smtp[@serverAddress='{0}']", emailServerName);
                XmlElement smtpNode =  m_emailServersAutoConfig.SelectSingleNode(selectingPath) as XmlElement;
                if (smtpNode != null)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                        "MAIL:  Found SMTP server '{0}' in Email Servers auto-config file. Using advanced settings.",
                        emailServerName), false);

                    // A portTLS attribute wins over port; port is used only when portTLS is
                    // absent.
                    XmlAttribute portAttrib = smtpNode.GetAttributeNode("portTLS");
                    if (portAttrib == null)
                    {
                        portAttrib = smtpNode.GetAttributeNode("port");
                    }

                    XmlAttribute useSslAttrib = smtpNode.GetAttributeNode("useSsl");
                    XmlAttribute authAttrib = smtpNode.GetAttributeNode("authenticate");
                    XmlAttribute sendTimeoutAttrib = smtpNode.GetAttributeNode("sendTimeout");

                    StringBuilder message = new StringBuilder("MAIL: ");
                    if (portAttrib != null)
                    {
                        try
                        {
                            // A non-numeric value makes XmlConvert throw. The error is logged and
                            // the port stays at 25, but the raw value is still added to the
                            // summary message.
                            m_SmtpClient.Port = XmlConvert.ToInt32(portAttrib.Value);
                        }
                        catch (Exception ex)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Port exception in {0}, value={1}, {2}",
                                MethodBase.GetCurrentMethod().Name, portAttrib.Value, ex), true);
                        }
                        message.AppendFormat(" SMTP port: {0}.", portAttrib.Value);
                    }
                    if (useSslAttrib != null)
                    {
                        try
                        {
                            // XmlConvert accepts "true", "false", "1" and "0". Anything else is
                            // logged and leaves SSL off.
                            m_SmtpClient.EnableSsl = XmlConvert.ToBoolean(useSslAttrib.Value);
                        }
                        catch (Exception ex)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "SSL node exception in {0}, value={1}, {2}",
                                MethodBase.GetCurrentMethod().Name, useSslAttrib.Value, ex), true);
                        }
                        message.AppendFormat(" Use SSL: {0}.", useSslAttrib.Value);
                    }
                    if (authAttrib != null)
                    {
                        try
                        {
                            // The authenticate value is only parsed for the log summary and does
                            // not change the client. Enum.Parse here is case-sensitive and accepts
                            // a name such as "Basic" or a number such as "1".
                            AuthenticationMethod authMethod =
                                (AuthenticationMethod)Enum.Parse(typeof(AuthenticationMethod), authAttrib.Value);
                            message.AppendFormat(" Authentication Method: {0} ({1}).", authAttrib.Value, authMethod);
                        }
                        catch (Exception ex)
                        {
                            message.AppendFormat(" AutoConfigureAdvancedSettings, Unknown authenticate method: {0}.",
                                ex.Message);
                        }
                    }
                    if (sendTimeoutAttrib != null)
                    {
                        try
                        {
                            // For example, sendTimeout="60" sets Timeout to 60 times the same
                            // constant used for the 100 default. A bad value is logged and the
                            // default stays.
                            m_SmtpClient.Timeout = C.s32_1MS_Per_Second * 
                                XmlConvert.ToInt32(sendTimeoutAttrib.Value);
                            message.AppendFormat(" Send Timeout: {0}.", sendTimeoutAttrib.Value);
                        }
                        catch (Exception ex)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Timeout setting exception in {0}, value {1}, {2}",
                                MethodBase.GetCurrentMethod().Name, sendTimeoutAttrib.Value, ex), true);
                        }
                    }
                    // The summary line is written even when some attributes failed to parse.
                    G.MsgToEventLog(message.ToString(), false);
                }               
            }
        }


        /// <summary>
        /// Writes the e-mail section in the exact order RestoreState reads it: server, account,
        /// address, encrypted password, alert count, alert addresses, recipients type, SendTo
        /// count, SendTo addresses, then a "/" line.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            //
            // If encryption with the DPAPI fails, we will just save an  empty
            // string in place of the "protected" password which will cause the
            // user to simply re-enter the email password the next time the
            // software is run.  This way we don't need to catch exceptions
            // here and abort the entire options save operation which would
            // leave our storage file untouched in it's previous state and not
            // updated with any changes which had occurred during the previous
            // session.
            //
            string strEntropy = null;
            String strEncrypted = null;
            try
            {
                // The password is encrypted with the machine key. If DPAPI throws, an empty string
                // is stored, which RestoreState turns into a blank password.
                strEncrypted = DPAPI.Encrypt(DPAPI.KeyType.MachineKey, m_strEmailPassword,
                    strEntropy, "My Email Password");
            }
            catch (Exception ex)
            {
                string strMessage =
                    string.Format(CultureInfo.InvariantCulture,
                    "Mail:SaveState, exception using DPAPI to encrypt email password, {0}",
                    ex.Message);
                G.MsgToEventLog(strMessage, true);
                strEncrypted = "";
            }
            // Each line is "object:1:tag:value". For example, with server "smtp.host" the first
            // line ends in ":1:ServerName:smtp.host".
            string strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                m_PersObj,
                1,
                PersSubObj.ServerName,
                m_strEmailServerName);
            sw.WriteLine(strParamsOut);
            strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
        m_PersObj,
        1,
        PersSubObj.AccountName,
        m_strEmailAccountName);
            sw.WriteLine(strParamsOut);
            strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
       m_PersObj,
       1,
       PersSubObj.EmailAddress,
       m_strMyEmailAddress);
            sw.WriteLine(strParamsOut);
            strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
            m_PersObj,
            1,
            PersSubObj.EmailPassword,
            strEncrypted);
            sw.WriteLine(strParamsOut);
            strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
            m_PersObj,
            1,
            PersSubObj.NumDestinations, m_EmailDestinations_AlertsList.Count);
            // The count is written before the addresses so that RestoreState knows how many
            // Destination lines follow.
            sw.WriteLine(strParamsOut);
            foreach (MailAddress recipient in m_EmailDestinations_AlertsList)
            {
                strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                 m_PersObj,
                 1,
                 CMail.PersSubObj.Destination, recipient.Address);
                sw.WriteLine(strParamsOut);
            }
            // For now, don't store What Get's send to destination recipients.
            //
            // New lines added for .net 4.5, version 10.2.2 release
            //
            strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
             m_PersObj,
             1,
             CMail.PersSubObj.SendToRecipients_Type, m_RecipientsType);
            // Written by enum name, for example "AlertsRecipients", which RestoreState parses back
            // with Enum.Parse.
            sw.WriteLine(strParamsOut);
            {
                int alertDestCount = 0;
                // A null SendTo list is written as a count of 0 with no address lines.
                if (m_EmailDestinations_SendToList != null)
                {
                    alertDestCount = m_EmailDestinations_SendToList.Count;

                }
                strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                 m_PersObj,
                 1,
                 CMail.PersSubObj.SendToRecipients_Count, alertDestCount);
                sw.WriteLine(strParamsOut);
                if (alertDestCount > 0)
                {
                    foreach (MailAddress recipient in m_EmailDestinations_SendToList)
                    {
                        strParamsOut = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                         m_PersObj,
                         1,
                         CMail.PersSubObj.SendToRecipients_email, recipient.Address);
                        sw.WriteLine(strParamsOut);
                    }
                }
                // Closes the e-mail section of the stream.
                sw.WriteLine("/");
            }
        }
        /// <summary>
        /// Reads the lines written by SaveState. Assignments go through the public setters, so each
        /// one revalidates and, where relevant, reconfigures the SmtpClient and its credentials.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            string strObject;
            string strVersion;
            string strSubObject;
            string strValue;
            // Each GetParamsFromNextLine call consumes one line, and values are taken by position
            // regardless of strSubObject. The lines must therefore arrive in SaveState's order.
            if (CPers.GetParamsFromNextLine(sr, out
            strObject, out strVersion, out strSubObject, out strValue))
            {
                // Required order is: Server, AccountName, Email, Password
                strEmailServer = strValue;
            }
            if (CPers.GetParamsFromNextLine(sr, out
            strObject, out strVersion, out strSubObject, out strValue))
            {
                strEmailAccountName = strValue;
            }
            if (CPers.GetParamsFromNextLine(sr, out
            strObject, out strVersion, out strSubObject, out strValue))
            {
                strMyEmailAddress = strValue;
            }
            String strEncrypted = null;
            if (CPers.GetParamsFromNextLine(sr, out
            strObject, out strVersion, out strSubObject, out strValue))
            {
                strEncrypted = strValue;
            }
            //
            // If decryption fails, we ignore the error and use a blank
            // entry for the old password.  The user will just have to
            // re-enter the password the next time they run the software,
            // but that's pretty easy to do.
            //
            if ((strEncrypted != null) && (strEncrypted.Length > 0))
            {
                // An empty or missing encrypted value, or a decryption failure, leaves the
                // password blank; the user then has to enter it again.
                string strEntropy = null;
                string strDescrOut;
                try
                {
                    strEmailPassword = DPAPI.Decrypt(strEncrypted,
                    strEntropy, out strDescrOut);
                }
                catch (Exception)
                {
                    strEmailPassword = "";
                }
            }
            else
            {
                strEmailPassword = "";
            }
            // If the count line cannot be read, no alert destinations are read. Convert.ToInt32
            // throws on a non-numeric count.
            int s32NumDestinations = 0;
            if (CPers.GetParamsFromNextLine(sr, out
            strObject, out strVersion, out strSubObject, out strValue))
            {
                s32NumDestinations = Convert.ToInt32(strValue,
                CultureInfo.InvariantCulture);
            }
            for (int s32Index = 0; s32Index < s32NumDestinations; s32Index++)
            {
                if (CPers.GetParamsFromNextLine(sr, out
                strObject, out strVersion, out strSubObject, out strValue))
                {
                    if (strValue != null)
                    {
                        // Duplicates are judged with MailAddressCollection.Contains against the
                        // alert list and are logged and skipped.
                        if (DestinationAddressExists(strValue))
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                "Duplicate email destination {0} skipped in CMail:RestoreState.", strValue), true);
                        }
                        else
                        {
                            // Adds straight to the collection, so no validation event is raised
                            // per address.
                            m_EmailDestinations_AlertsList.Add(strValue);
                        }
                    }
                }
            }
            //
            // New components were added in version 2.00 of the CFG file format,
            // mostly using the SMS E-mail text messages library - v.10.2.0/1
            //
            if (CPers.CompareFileVersionToVersion(2, 0, 3) >= 0)
            {
                // The SendTo section is read only when CPers.CompareFileVersionToVersion(2, 0, 3)
                // returns zero or more.
                if (CPers.GetParamsFromNextLine(sr, out
                    strObject, out strVersion, out strSubObject, out strValue))
                {
                    // Parsing ignores case. A name that matches no RecipientsType member makes
                    // Enum.Parse throw.
                    m_RecipientsType = (RecipientsType)Enum.Parse(typeof(RecipientsType), strValue, true );
                    int recipientsCount = 0;
                    if (CPers.GetParamsFromNextLine(sr, out
                        strObject, out strVersion, out strSubObject, out strValue))
                    {
                        recipientsCount = Convert.ToInt32(strValue,
                            CultureInfo.InvariantCulture);
                    }
                    // With a count of 0 the existing SendTo list is left as it was, which is null
                    // on a fresh instance.
                    if (recipientsCount > 0)
                    {
                        m_EmailDestinations_SendToList = new MailAddressCollection();
                        for (int index = 0; index < recipientsCount; index++)
                        {
                            if (CPers.GetParamsFromNextLine(sr, out
                                strObject, out strVersion, out strSubObject, out strValue))
                            {
                                if (strValue != null)
                                {
                                    m_EmailDestinations_SendToList.Add(strValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        public RecipientsType MyRecipientsType
        {
            get { return m_RecipientsType; }
            set { m_RecipientsType = value; }
        }

        public ItemToSendToRecipient MyItemToSendToRecipient
        {
            get { return m_ItemToSendToRecipient; }
            set { m_ItemToSendToRecipient = value; }

        }


        public string strEmailComment
        {
            get { return m_strEmailComment; }
            set { m_strEmailComment = value; }
        }

        /// <summary>
        /// Unlike the alert list setter, this does not revalidate.
        /// </summary>
        public MailAddressCollection EmailDestinations_SendToList
        {
            get { return m_EmailDestinations_SendToList; }
            set
            {
                m_EmailDestinations_SendToList = value;
            }
        }

        /// <summary>
        /// Looks only at the alert list, never at the SendTo list.
        /// </summary>
        public bool DestinationAddressExists(MailAddress AddressToCheck)
        {
            return m_EmailDestinations_AlertsList.Contains(AddressToCheck);
        }

        public bool DestinationAddressExists(string AddressToCheck)
        {
            // The string is turned into a MailAddress first, so a malformed address throws a
            // FormatException from the MailAddress constructor before any lookup.
            return m_EmailDestinations_AlertsList.Contains(new MailAddress(AddressToCheck));
        }

        // Automatic Configuration Wizard Dialog should call this function.
        public void SendTestMessage()
        {
            string ShortSubject = Properties.Resources.Mail_SuccessfulTestMessageFromSyriRenCommandCenter;
            string LongSubject = ShortSubject;
            string LongBody = Properties.Resources.Mail_CongratulationsYourEmailAccountInformationIsSetUpProperly;
            string ShortBody = Properties.Resources.Mail_EmailIsSetUpProperly;

            // The message is addressed to the alert recipients and goes through the same queue and
            // worker as any other mail, so its outcome arrives through OnSendMessageResult.
            SyriRenMailMessageInfo MailInfo = new SyriRenMailMessageInfo(ShortSubject, LongSubject, LongBody, ShortBody,
                null, null, RecipientsType.AlertsRecipients, false);
            try
            {
                // This throws when setup validation fails. The catch below logs it and sends the
                // user to the settings, without waiting for a real send.
                QueueUpMessageToSend(MailInfo);
            }
            catch ( Exception ex )
            {
                G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "Mail:Exception in SendTestMessage, {0}", ex ), true );
                PromptUserToFixEmailSetupProblems();
            }
        }

        /// <summary>
        /// Returns the SMTP server listed for the domain of the given address, or null when the
        /// domain is not listed, the address has no '@', or no config is loaded.
        /// </summary>
        public string AutoDetectSmtpServer(string emailAddress)
        {
            string retVal = null;
            if (m_emailServersAutoConfig != null)
            {
                string[] split = emailAddress.Split('@');
                if (split.Length > 1)
                {
                    string emailDomain = split[1];
                    // SelectSingleNode must reference prefix in xml document and resolve it using
                    // namespace uri by hooking up a device to resolve prefixes used in our selection
                    // phrase.
                    string selectString = string.Format(CultureInfo.InvariantCulture,
                        "/ems:EmailServers/ems:EmailServer[@defaultDomain='{0}']/ems:Smtp[not(@requiresPayService) or @requiresPayService='false']/@serverAddress",
                        emailDomain);
                    // Picks the first Smtp entry under an EmailServer whose defaultDomain equals
                    // the domain and whose requiresPayService is absent or 'false', and reads its
                    // serverAddress attribute.
                    XmlNode emailServer = m_emailServersAutoConfig.SelectSingleNode(selectString);
                    if (emailServer != null)
                    {
                        retVal = emailServer.Value;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Treats an address as a phone gateway address when the part before '@' is at least seven
        /// characters, all of them digits. It splits the digits as 3-3-4 into the out parameters.
        /// </summary>
        public bool ParseMobilePhoneNumber(string emailAddress, out string areaCodeOut, out string firstPartOut, out string secondPartOut,
            out string wholePhoneNumberOut, out string domainOut, out bool bDomainRecognizedOut)
        {
            areaCodeOut = string.Empty;
            firstPartOut = string.Empty;
            secondPartOut = string.Empty;
            wholePhoneNumberOut = string.Empty;
            domainOut = string.Empty;
            bDomainRecognizedOut = false;

            // Null or empty input returns false with every out value left at its empty default.
            if (emailAddress == null || emailAddress.Length < 1)
            {
                // can't parse null.
                return false;
            }

            bool gotValidPhoneNumber = false;
            string[] split = emailAddress.Split('@');

            if (split.Length > 1)
            {
                string user = split[0];
                string domainSplit = split[1];
                // A local part under seven characters is never treated as a phone number.
                if (user != null && user.Length >= 7)
                {
                    bool bAllDigits = true;
                    foreach (char ch in user)
                    {
                        if (!char.IsDigit(ch))
                        {
                            bAllDigits = false;
                            break;
                        }
                    }
                    if (bAllDigits)
                    {
                        try
                        {
                            // For "5551234567" this gives "555", "123" and "4567". With 7 to 9
                            // digits, the last Substring throws; for example "5551234" keeps "555"
                            // and "123", leaves the second part empty, and still counts as a phone
                            // number.
                            areaCodeOut = user.Substring(0, 3);
                            firstPartOut = user.Substring(3, 3);
                            secondPartOut = user.Substring(6, 4);
                        }
                        catch
                        {
                            // Since we didn't bother to check the domain, users can accidentally enter a seven digit phone number followed by their regular domain.
                            // We ignore this case.
                            G.WerksEventLog.Write(LogLevel.Warning, string.Format(CultureInfo.InvariantCulture,
                                "User entered cell phone number '{0}' (less than 10 digits) as email address", user));
                        }
                        // The whole local part is kept as is, so for more than ten digits only the
                        // first ten are split, while this keeps all of them.
                        wholePhoneNumberOut = user;

                        domainOut = domainSplit;
                        gotValidPhoneNumber = true;
                    }
                }
                // Set for any input that contains '@'; the domain is not compared against any
                // list.
                bDomainRecognizedOut = true;
            }
            return gotValidPhoneNumber;
        }

        public bool EmailSettingsFormAlreadyUp()
        {
            bool bAlreadyUp = false;
            // Application.OpenForms holds the open forms, so this finds an EmailConfigurationForm
            // of any instance.
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm is EmailConfigurationForm)
                {
                    bAlreadyUp = true;
                    break;
                }
            }
            return bAlreadyUp;
        }

        // Let user know that we were unable to send email so they can fix any configuration errors.
        // Called when trying to send an email via the send test message button.
        public void PromptUserToFixEmailSetupProblems()
        {
            // Re-posts itself to the UI thread and returns, so callers on other threads are not
            // blocked.
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.BeginInvoke(new MethodInvoker(PromptUserToFixEmailSetupProblems));
                return;
            }
            G.MainForm.ShowModalMessageBox( SyriRen.Werks.Properties.Resources.Mail_EmailHasNotBeenSetUpPleaseEnterYourEmailAccountInformation, 
                 null, MessageBoxButtons.OK, MessageBoxIcon.None, 
                 MessageBoxDefaultButton.Button1);
            // Runs after the message box call returns, opening the settings at the Alerts page
            // where the account details are entered.
            G.Settings.ShowDialog(SettingsPageId.Alerts);
        }
    }
}
