/*
 * Asks the remote-viewing service for a client message once at startup and then on a timer, and
 * shows any message in a modal notify form on the UI thread. StartupCheckForMessages runs the
 * first check under s_messageCheckLock and creates the timer; each tick runs the same check again
 * and resets the timer to the interval the service returned, or to seven days. The last shown
 * message ID, the user's "do not show again" choice and two test flags are static state shared by
 * these paths. SaveState writes that state as four lines plus a "/" terminator, and RestoreState
 * must read the lines back in that same order.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks.ClientMessage;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;


namespace SyriRen.Werks
{
    /// <summary>
    /// Handles messages we get from the hosted service
    /// </summary>
    /// 
    public class WerksMessages
    {
        /// <summary>
        /// ID string of the last message shown. When s_doNotShowClientMessageAgain is set, a new
        /// message with this same ID is not shown.
        /// </summary>
        static string s_messageid = null;
        static bool s_doNotShowClientMessageAgain = false;
        static bool s_testClientMessage = false;
        static bool s_testDoNotShowClientMessageAgain = false;

        /// <summary>
        /// Default check period in days; the service can override it through RecheckAfter.
        /// </summary>
        const int _daysToCheck = 7;
        /// <summary>
        /// 15000 ms, so 15 seconds. The periodic check waits this long before retrying while the
        /// main form cannot show a dialog.
        /// </summary>
        const int _updateRecheckTimerCountDownTime = 15 * 1000;
        /// <summary>
        /// Created in StartupCheckForApplicationMessages; the periodic path calls Change on it, so
        /// the startup check must run first.
        /// </summary>
        static System.Threading.Timer s_messageCheckTimer = null;
        static object s_messageCheckLock = new object();

        private enum PersSubObj
        {
            messageID,
            doNotShowClientMessage,
            testClientMessage,
            testDoNotShowClientMessageAgain
        }

        /// <summary>
        /// Each line reads MessageService:Both:&lt;field&gt;:&lt;value&gt;, e.g. a field
        /// testClientMessage with value False. A null message ID writes an empty value.
        /// </summary>
        public static void SaveState(StreamWriter sw)
        {
            string s = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.MessageService, RightSide.Both, PersSubObj.messageID, s_messageid);
            sw.WriteLine(s);

            s = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.MessageService, RightSide.Both, PersSubObj.doNotShowClientMessage, s_doNotShowClientMessageAgain);
            sw.WriteLine(s);

            s = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.MessageService, RightSide.Both, PersSubObj.testClientMessage, s_testClientMessage);
            sw.WriteLine(s);

            s = String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.MessageService, RightSide.Both, PersSubObj.testDoNotShowClientMessageAgain, s_testDoNotShowClientMessageAgain);
            sw.WriteLine(s);

            sw.WriteLine("/");
        }

        public static void RestoreState(StreamReader sr)
        {
            // Files older than 3.3.3 have no such lines, so all four fields keep their current
            // values.
            if (CPers.CompareFileVersionToVersion(3, 3, 3) >= 0)
            {
                // Client Message Id
                if (CPers.GetParamsFromNextLine(sr, out _, out _, out _, out string sMessageVersion))
                {
                    try
                    {
                        s_messageid = sMessageVersion;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Do Not Show Client Message
                if (CPers.GetParamsFromNextLine(sr, out _, out _, out _, out string sOneThreadOnlySetting))
                {
                    try
                    {
                        // Convert.ToBoolean throws on any text other than True or False, ignoring
                        // case; the empty catch then keeps the previous value.
                        s_doNotShowClientMessageAgain = System.Convert.ToBoolean(sOneThreadOnlySetting, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Always check for Client Message in test mode
                s_testClientMessage = false;
                // The test flags are cleared before each read, so a missing or unreadable line
                // turns them off. The first two fields keep their prior values instead.
                if (CPers.GetParamsFromNextLine(sr, out _, out _, out _, out string sTestClientMessage))
                {
                    try
                    {
                        s_testClientMessage = System.Convert.ToBoolean(sTestClientMessage, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }

                s_testDoNotShowClientMessageAgain = false;
                if (CPers.GetParamsFromNextLine(sr, out _, out _, out _, out string sTestDoNotShowClientMessageAgain))
                {
                    try
                    {
                        s_testDoNotShowClientMessageAgain = System.Convert.ToBoolean(sTestDoNotShowClientMessageAgain, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void StartupCheckForMessages()
        {
            G.WerksEventLog.Write(LogLevel.Informational, String.Format(CultureInfo.InvariantCulture, "Updating software from a startup check."));
            StartupCheckForApplicationMessages();
        }

        private static void StartupCheckForApplicationMessages()
        {
            // The default is 7 days. A nonzero RecheckAfter replaces it, e.g. 3600 gives a
            // one-hour period.
            TimeSpan updateCheckInterval = new TimeSpan(_daysToCheck, 0, 0, 0);

            int checkRetrySeconds;
            bool lockTaken = false;
            try
            {
                // The lockTaken overload lets the finally block release the lock only if it was
                // actually acquired.
                Monitor.Enter(s_messageCheckLock, ref lockTaken);

                checkRetrySeconds = CheckAndDisplayMessage();
                if (checkRetrySeconds != 0)
                {
                    updateCheckInterval = TimeSpan.FromSeconds(checkRetrySeconds);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(s_messageCheckLock);
            }

            // Testing under test mode
            if (s_testClientMessage) {
                // Test mode forces a 5-minute period, whatever the service returned.
                updateCheckInterval = new TimeSpan(0, 0, 5, 0);
            }

            // The same interval is used as both the first due time and the period.
            s_messageCheckTimer = new System.Threading.Timer(PeriodicCheckForMessagesCallback, null, updateCheckInterval, updateCheckInterval);
        }

        private static void PeriodicCheckForMessagesCallback(Object state)
        {
            // Timer callbacks run on pool threads, which is why the culture is set here before any
            // work.
            if (!G.bAppTerminating)
            {
                SyriRenCultureManager.SetThreadCulture();
                G.WerksEventLog.Write(LogLevel.Informational, String.Format(CultureInfo.InvariantCulture, "PeriodicCheckForMessagesCallback executing ({0} have passed).", _daysToCheck));
                PeriodicCheckForApplicationMessages();
            }
        }

        private static void PeriodicCheckForApplicationMessages()
        {
            // If another check holds the lock, this tick does nothing, and the timer keeps its
            // current schedule.
            if (Monitor.TryEnter(s_messageCheckLock))
            {
                try
                {
                    if (G.MainForm.IsOkToShowSpecialDialog == false)
                    {
                        // Not done with message presentation, so wait until a few seconds have passed before trying again.
                        s_messageCheckTimer.Change(_updateRecheckTimerCountDownTime, -1);
                        return;
                    }

                    TimeSpan updateCheckInterval = new TimeSpan(_daysToCheck, 0, 0, 0);

                    // Test mode is not applied on this path; the interval comes only from the
                    // service or the 7-day default.
                    int checkRetrySeconds = CheckAndDisplayMessage();
                    if (checkRetrySeconds != 0)
                    {
                        updateCheckInterval = TimeSpan.FromSeconds(checkRetrySeconds);
                    }

                    s_messageCheckTimer.Change(updateCheckInterval, updateCheckInterval);
                }
                finally
                {
                    Monitor.Exit(s_messageCheckLock);
                }
            }
        }

        /// <summary>
        /// Returns the service's RecheckAfter seconds, or 0 when the request throws, so callers
        /// fall back to 7 days. It also records success or failure in the background error checker.
        /// </summary>
        private static int CheckAndDisplayMessage()
        {
            // Get the lastest message
            RemoteViewingManager rvInst = G.RemoteViewing;
            ClientMessageInfo clientMessageInfo = new ClientMessageInfo();
            try
            {
                rvInst.GetClientMessage(clientMessageInfo, s_testClientMessage);
                G.BkgdErrorChecker.Test_ClientMessage.bTestResult = true;
            }
            catch (Exception ex)
            {
                G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
                G.BkgdErrorChecker.Test_ClientMessage.bTestResult = false;
                return 0;
            }
            int checkRetrySeconds = clientMessageInfo.RecheckAfter;

            string clientMessageId;
            // With "do not show again" set, a message with the same ID is skipped. If the test
            // flag is also set, any message is skipped. Without the setting, the message is shown
            // every time.
            if (s_doNotShowClientMessageAgain)
            {
                // Present this message if it is different than the last client message presented
                clientMessageId = clientMessageInfo.ID.ToString();
                if (s_messageid == clientMessageId)
                {
                    return checkRetrySeconds;
                }

                if (s_testDoNotShowClientMessageAgain)
                {
                    return checkRetrySeconds;
                }
            }

            // Display/Update the client message
            DisplayClientMessage(clientMessageInfo);
            return checkRetrySeconds;
        }

        private delegate void DisplayClientMessage_Delegate(ClientMessageInfo clientMessageInfo);
        private static void DisplayClientMessage(ClientMessageInfo clientMessageInfo)
        {
            // Invoke is synchronous, so the timer thread waits, still holding s_messageCheckLock,
            // until the dialog closes.
            if (G.MainForm.InvokeRequired)
            {
                G.MainForm.Invoke(new DisplayClientMessage_Delegate(DisplayClientMessage), new object[] { clientMessageInfo });
                return;
            }
            // Guid.Empty means there is no message. A message that has neither a title nor text is
            // also not shown.
            if (clientMessageInfo.ID != Guid.Empty)
            {
                // Ignore empty vistor facing text
                if (!String.IsNullOrEmpty(clientMessageInfo.Title) || !String.IsNullOrEmpty(clientMessageInfo.Text))
                {
                    String sid = clientMessageInfo.ID.ToString();

                    Icon icon = SystemIcons.Information;
                    // The severity strings are compared exactly and case-sensitively; any other
                    // value gets the Information icon.
                    if (clientMessageInfo.Severity == "Error")
                    {
                        icon = SystemIcons.Error;
                    }
                    else if (clientMessageInfo.Severity == "Warning")
                    {
                        icon = SystemIcons.Warning;
                    }

                    using (WerksMessageNotifyForm wmnf = new WerksMessageNotifyForm(sid, icon, clientMessageInfo.Title, clientMessageInfo.Text, clientMessageInfo.URL, clientMessageInfo.CanIgnore))
                    {
                        try
                        {
                            try
                            {
                                // This flag stays set while the dialog is open, and the finally
                                // block clears it even if ShowDialog throws.
                                G.MainForm.bMessageNotifyFormActive = true;
                                wmnf.ShowDialog(G.MainForm.FormInstance);

                                // The checkbox and ID are stored only when the dialog returns
                                // normally. On an exception the old values remain, yet SaveState
                                // at 543 still runs.
                                s_doNotShowClientMessageAgain = wmnf.BoxIsChecked;
                                s_messageid = sid;
                            }
                            catch (Exception ex)
                            {
                                G.WerksEventLog.Write(LogLevel.Error, "WerksMessageNotifyForm: " + ex);
                            }
                        }
                        finally
                        {
                            G.MainForm.bMessageNotifyFormActive = false;
                        }
                        G.MainForm.SaveState();
                    }
                }
            }
        }
    }
}
