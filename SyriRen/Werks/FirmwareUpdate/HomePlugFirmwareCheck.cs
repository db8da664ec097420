/*
 * Schedules and runs a check of the HomePlug adapter and the remote HomePlug devices it can see.
 * When any of them reports a firmware version listed in
 * HomePlugFirmwareUpdateManager.HomePlugVersionsToUpdate, it asks the user on the main form's
 * thread whether to update them. CheckAndUpdateAsync arms a one-shot timer; its callback waits
 * while the main form refuses special dialogs, then calls CheckAndUpdateSync, which rescans,
 * counts matching devices and either queues ShowHomePlugUpdateDialog or counts a finished attempt.
 * All state is static and shared: UpdateInProgress is set true before the dialog is queued and
 * cleared only in that dialog's finally block, so no new check starts between the two.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirmwareUpdate
{
    /// <summary>
    /// Every member is static, so one set of check state and one timer serve the whole process.
    /// </summary>
    public class HomePlugFirmwareCheck
    {
        /// <summary>
        /// Matches ShowHomePlugUpdateDialog so that method can be handed to BeginInvoke with the
        /// device list as its single argument.
        /// </summary>
        private delegate void ShowHomePlugUpdateDialogDelegate(List<string> homePlugDevicesToUpdate);

        /// <summary>
        /// Delay in milliseconds before a scheduled check runs; each CheckAndUpdateAsync call
        /// before it fires restarts the countdown from this value.
        /// </summary>
        private const int _updateCheckTimerCountDownTime = 5000;
        /// <summary>
        /// Retry delay in milliseconds used by the timer callback while the main form says it is
        /// not OK to show a special dialog; the callback keeps rearming itself at this interval
        /// until it is.
        /// </summary>
        private const int _updateRecheckTimerCountDownTime = 15000;

        /// <summary>
        /// These are public static fields rather than events, so any code can assign or replace
        /// them; both are raised with a null sender and EventArgs.Empty.
        /// </summary>
        public static EventHandler UpdateInProgressChanged;
        public static EventHandler UpdateAttemptCountChanged;

        /// <summary>
        /// Created with only a callback, so it has no due time and stays idle until
        /// CheckAndUpdateAsync or the callback calls Change; every Change here is one-shot (period
        /// Infinite).
        /// </summary>
        private static System.Threading.Timer m_deviceUpdateCheckTimer;
        private static bool m_updateInProgress;
        private static int m_updateAttemptCount;

        /// <summary>
        /// Number of devices found needing an update by the last check that reached the HomePlug
        /// interface; returned unchanged when a check is skipped or cannot reach the interface.
        /// </summary>
        private static int m_devicesNeedingUpdateFromLastCheck;
        /// <summary>
        /// Serialises CheckAndUpdateSync; it is taken with TryEnter, so a second caller does not
        /// wait for the running check.
        /// </summary>
        private static object m_checkLock;

        static HomePlugFirmwareCheck()
        {
            m_deviceUpdateCheckTimer = new System.Threading.Timer(DeviceUpdateCheckTimerCallback);
            m_updateInProgress = false;
            m_updateAttemptCount = 0;
            m_devicesNeedingUpdateFromLastCheck = 0;
            m_checkLock = new object();
        }

        public static bool UpdateInProgress
        {
            get
            {
                return m_updateInProgress;
            }

            private set
            {
                // Only a real change raises UpdateInProgressChanged, so setting the same value
                // twice fires the event once.
                if (m_updateInProgress != value)
                {
                    m_updateInProgress = value;
                    EventHelper.FireEventAsync(UpdateInProgressChanged, null, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public static int UpdateAttemptCount
        {
            get
            {
                return m_updateAttemptCount;
            }
        }

        private static void IncrementUpdateAttemptCount()
        {
            // Interlocked keeps the increment atomic, since this is reached from
            // CheckAndUpdateSync on the timer's thread and from ShowHomePlugUpdateDialog on the
            // main form's thread.
            Interlocked.Increment(ref m_updateAttemptCount);
            EventHelper.FireEventAsync(UpdateAttemptCountChanged, null, EventArgs.Empty, G.WerksEventLog);
        }

        public static int DevicesNeedingUpdateFromLastCheck
        {
            get
            {
                return m_devicesNeedingUpdateFromLastCheck;
            }
        }

        public static void CheckAndUpdateAsync()
        {
            // While a dialog is pending or open the request is dropped, not queued; otherwise
            // Change(5000, Infinite) fires the callback once, five seconds from now, replacing any
            // earlier schedule.
            if (!UpdateInProgress)
            {
                m_deviceUpdateCheckTimer.Change(_updateCheckTimerCountDownTime, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs one check on the calling thread and returns the number of devices needing an
        /// update, with the current UpdateInProgress in updateInProgressOut. Example: two remote
        /// devices with one on a listed version, plus a local adapter on a listed version, give a
        /// count of 2, set UpdateInProgress and queue the dialog; with no matches the count is 0
        /// and UpdateAttemptCount rises by one.
        /// </summary>
        public static int CheckAndUpdateSync(out bool updateInProgressOut)
        {
            // If another check holds the lock, the call skips to the end and reports the previous
            // count and flag instead of blocking.
            if (Monitor.TryEnter(m_checkLock))
            {
                try
                {
                    // A dialog from an earlier check is still pending, so its state is reported
                    // without rescanning.
                    if (UpdateInProgress)
                    {
                        updateInProgressOut = UpdateInProgress;
                        return m_devicesNeedingUpdateFromLastCheck;
                    }

                    // If the security service or its HomePlug interface is unavailable, nothing is
                    // changed and the previous count is returned.
                    IDormeRaSecurityService clientServiceSecurity = SyriRen.Werks.Wasatch.DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
                    if (clientServiceSecurity != null)
                    {
                        Calbelia.Brarenia.MeldeTo.IMeldeToNetworkInterfaceHomePlug homePlugInterface = clientServiceSecurity.NetworkInterfaceHomePlug;
                        if (homePlugInterface != null)
                        {
                            // Rescans first so the device list and versions read next come from
                            // this scan.
                            homePlugInterface.RescanHomePlugDevice();

                            List<string> needsUpdateList = new List<string>();
                            Calbelia.Brarenia.MeldeTo.IMeldeToStringList remoteDevices = homePlugInterface.HomePlugRemoteDevices;
                            for (int i = 0; i < remoteDevices.Count; i++)
                            {
                                string remoteDevice = remoteDevices[i];
                                // These defaults are overwritten through the out parameters; only
                                // the firmware version is used here.
                                string deviceAssignedToIpAddress = string.Empty;
                                double linkConnectivityValue = -1;
                                int antennaPower = 0;
                                string deviceNetworkInterface = string.Empty;
                                string deviceType = string.Empty;
                                string deviceFirmwareVersion = string.Empty;
                                homePlugInterface.FindHomePlugRemoteDeviceInfo(remoteDevice, out deviceAssignedToIpAddress, out linkConnectivityValue, 
                                                                               out antennaPower, out deviceNetworkInterface, out deviceType, 
                                                                               out deviceFirmwareVersion);
                                // Exact string match against the listed versions; any other
                                // version, including an empty one, leaves the device out.
                                if (HomePlugFirmwareUpdateManager.HomePlugVersionsToUpdate.Contains(deviceFirmwareVersion))
                                {
                                    needsUpdateList.Add(remoteDevice);
                                }
                            }
                            // The local adapter is tested separately and added by its own MAC
                            // address after the remote devices.
                            if (homePlugInterface.IsHomePlugDeviceFound && 
                                HomePlugFirmwareUpdateManager.HomePlugVersionsToUpdate.Contains(homePlugInterface.HomePlugDeviceVersion))
                            {
                                needsUpdateList.Add(homePlugInterface.NetworkInterfaceMacAddress);
                            }
                            // Stored even when zero so the public count always reflects the latest
                            // completed scan.
                            m_devicesNeedingUpdateFromLastCheck = needsUpdateList.Count;
                            if (needsUpdateList.Count > 0)
                            {
                                UpdateInProgress = true;
                                // BeginInvoke queues the dialog on the main form's thread and
                                // returns at once, so the lock is released without waiting for the
                                // user; UpdateInProgress, set just before, keeps further checks
                                // out until the dialog's finally block clears it.
                                G.MainForm.BeginInvoke(new ShowHomePlugUpdateDialogDelegate(ShowHomePlugUpdateDialog), (object)needsUpdateList);
                            }
                            else
                            {
                                // A scan with nothing to update counts as a finished attempt here;
                                // when a dialog is queued, the dialog counts the attempt itself.
                                IncrementUpdateAttemptCount();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged at Info and swallowed; the out value and return below
                    // are still filled in from the current fields.
                    G.WerksEventLog.Write(LogLevel.Info,
                                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "Unexpected exception in {0}.{1}:\r\n{2}",
                                                        MethodInfo.GetCurrentMethod().DeclaringType.Name,
                                                        MethodInfo.GetCurrentMethod().Name,
                                                        ex));
                }
                finally
                {
                    Monitor.Exit(m_checkLock);
                }
            }
            updateInProgressOut = UpdateInProgress;
            return m_devicesNeedingUpdateFromLastCheck;
        }

        private static void DeviceUpdateCheckTimerCallback(object state)
        {
            // Skips while a dialog is pending without rearming the timer, so another check needs a
            // later CheckAndUpdateAsync call.
            if (UpdateInProgress)
            {
                return;
            }

            // Postpones instead of checking, rearming the timer for fifteen seconds.
            if (!G.MainForm.IsOkToShowSpecialDialog)
            {
                m_deviceUpdateCheckTimer.Change(_updateRecheckTimerCountDownTime, Timeout.Infinite);
                return;
            }

            bool updateInProgress;
            // The returned count and out flag are not used here; the effect of the check is the
            // queued dialog or the raised attempt count.
            CheckAndUpdateSync(out updateInProgress);
        }

        /// <summary>
        /// Runs on the main form's thread, queued by CheckAndUpdateSync. It asks for confirmation,
        /// shows the update form modally, then warns about any devices that failed.
        /// </summary>
        private static void ShowHomePlugUpdateDialog(List<string> homePlugDevicesToUpdate)
        {
            try
            {
                // Live video streaming is off for the whole dialog sequence and turned back on in
                // finally, whichever path is taken.
                G.CameraMgr.LiveVideoStreamingEnabled(false);
                // Uses the singular resource when exactly one device is listed and the plural one
                // otherwise; both are formatted with the count.
                string devicesToUpdateMessage = homePlugDevicesToUpdate.Count == 1 
                        ? string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                                                                Properties.Resources.HomePlugUpdate_DeviceNeedsUpdate, homePlugDevicesToUpdate.Count) 
                        : string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                                                                Properties.Resources.HomePlugUpdate_DevicesNeedUpdate, homePlugDevicesToUpdate.Count);
                DialogResult dr = G.MainForm.ShowModalMessageBox(devicesToUpdateMessage,
                                                                 Properties.Resources.HomePlugUpdate_DialogCaption,
                                                                 MessageBoxButtons.OKCancel, MessageBoxIcon.Question, 
                                                                 MessageBoxDefaultButton.Button1);
                if (DialogResult.OK == dr)
                {
                    HomePlugFirmwareUpdateManager updateManager = new HomePlugFirmwareUpdateManager(homePlugDevicesToUpdate);
                    // The manager reads the firmware archive in its constructor; if that failed,
                    // an error box replaces the update form.
                    if (updateManager.UpdateFileLoaded)
                    {
                        using (HomePlugFirmwareUpdateForm updateForm = new HomePlugFirmwareUpdateForm(updateManager))
                        {
                            updateForm.ShowDialog(G.MainForm);
                        }

                        // Read once the modal update form has closed; each pair's Value is the
                        // device's friendly name.
                        List<KeyValuePair<string, string>> failedDevices = updateManager.DevicesFailed;
                        if (failedDevices.Count > 0)
                        {
                            StringBuilder failedMessage = new StringBuilder();
                            failedMessage.Append(Properties.Resources.HomePlugUpdate_CancelWithFailuresWarningPart1);
                            // Each failed device goes on its own line, indented by two spaces,
                            // between the two warning parts.
                            foreach (KeyValuePair<string, string> kvp in failedDevices)
                            {
                                failedMessage.Append(Environment.NewLine);
                                failedMessage.Append("  ");
                                failedMessage.Append(kvp.Value);
                            }
                            failedMessage.Append(Environment.NewLine);
                            failedMessage.Append(Environment.NewLine);
                            failedMessage.Append(Properties.Resources.HomePlugUpdate_CancelWithFailuresWarningPart2);
                            G.MainForm.ShowModalMessageBox(failedMessage.ToString(), 
                                                           Properties.Resources.HomePlugUpdate_DialogCaption,
                                                           MessageBoxButtons.OK, MessageBoxIcon.Warning, 
                                                           MessageBoxDefaultButton.Button1);
                        }
                    }
                    else
                    {
                        G.MainForm.ShowModalMessageBox(Properties.Resources.HomePlugUpdate_ErrorLoadingFirmwareFile,
                                                       Properties.Resources.HomePlugUpdate_DialogCaption,
                                                       MessageBoxButtons.OK, MessageBoxIcon.Error, 
                                                       MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Info,
                                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    "Unexpected exception in {0}.{1}:\r\n{2}",
                                                    MethodInfo.GetCurrentMethod().DeclaringType.Name,
                                                    MethodInfo.GetCurrentMethod().Name,
                                                    ex));
            }
            finally
            {
                // Runs after OK, Cancel or an exception alike: clearing the flag lets the next
                // CheckAndUpdateAsync schedule a check, and the attempt is counted once per
                // dialog.
                UpdateInProgress = false;
                IncrementUpdateAttemptCount();
                G.CameraMgr.LiveVideoStreamingEnabled(true);
            }
        }
    }
}
