/*
 * Backs the update page's commands, an application update check, a camera firmware update and a
 * HomePlug firmware check, with nothing to load or save. The camera command refuses to run before
 * G.BkgdErrorChecker reports its one-time tests complete, guards against reentry with static
 * flags, counts detected cameras with newer firmware, and then shows a notice, the update form, or
 * an offer to update anyway. The HomePlug command runs its check through a delegate and blocks
 * under a wait cursor until it returns.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks;
using SyriRen.Werks.FirmwareUpdate;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    internal class UpdateSettingsViewModel : SettingsViewModel
    {
        protected override object LoadFromModel()
        {
            return null;
        }

        protected override void SaveToModel()
        {
            //No save needed
        }

        public void CheckForSoftwareUpdates()
        {
            WerksUpdates.ManualCheckForApplicationUpdates();
        }

        public void UpdateCameraSoftware()
        {
            if (false == G.BkgdErrorChecker.bOneTimeTestsComplete)
            {
                //Disallow this until dust has settled after the user creates a new 
                //account from scratch.
                StringBuilder sbMsg_CurrentlyBusy = new StringBuilder();
                sbMsg_CurrentlyBusy.Append(Properties.Resources.InitializationIsNotCompleted);
                sbMsg_CurrentlyBusy.Append(Environment.NewLine);
                sbMsg_CurrentlyBusy.Append(Properties.Resources.PleaseTryLater);

                G.MainForm.ShowModalMessageBox(sbMsg_CurrentlyBusy.ToString(), Properties.Resources.SetupControls_NotReadyToUpdateFirmware,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // Does nothing when a prompt or the update form is already active; the prompt flag set
            // here is cleared in finally, even after an exception.
            if (CFirmwareUpdateCheck.bUpdatePromptActive == false && CFirmwareUpdateCheck.bUpdateFormActive == false)
            {
                try
                {
                    CFirmwareUpdateCheck.bUpdatePromptActive = true;

                    //Refresh available updates:
                    G.FirmwareUpdateCheck.SearchForLatestFirmwareFiles();

                    int iCamsCount = 0;
                    int iCamsWithUpdate = 0;

                    // Camera numbers 1 to 16 are scanned; a camera counts only if detected, and
                    // has an update only if a latest file exists for its device type with a higher
                    // version. Example: 3 detected, one behind, gives counts 3 and 1, so the
                    // update form opens.
                    for (sbyte i = 1; i <= 16; i++)
                    {
                        CCamera c = G.CameraMgr.CameraNumber2Camera(i);
                        if (c != null && c.IsDetected)
                        {
                            iCamsCount++;

                            System.Version firmwareCurrentVersion = c.GetFwVersion();
                            FirmwareUpdateFile firmwareUpdateFile = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[c.DeviceType];
                            if (firmwareUpdateFile != null && firmwareCurrentVersion < firmwareUpdateFile.FirmwareVersion)
                            {
                                iCamsWithUpdate++;
                            }
                        }
                    }

                    if (iCamsCount <= 0)
                    {
                        G.MainForm.ShowModalMessageBox(Properties.Resources.SetupControls_NoCamerasHaveYetBeenDetectedPleaseTryAgainWhenOneOrMoreCamerasAreDetected, Properties.Resources.SetupControls_NoCamerasDetected,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else if (iCamsCount > 0 && iCamsWithUpdate > 0)
                    {
                        using (FirmwareUpdateForm_All frm = new FirmwareUpdateForm_All())
                        {
                            frm.ShowDialog(G.MainForm);
                        }
                    }
                    else
                    {
                        // All detected cameras are current: one camera gets the singular text,
                        // otherwise the count is formatted in, such as 4, and OK, which is not the
                        // default, opens the same form for a custom update.
                        StringBuilder sbMsg = new StringBuilder();

                        if (iCamsCount == 1)
                        {
                            sbMsg.Append(Properties.Resources.SetupControls_TheOneDetectedCameraIsUpToDate);
                        }
                        else
                        {
                            sbMsg.Append(string.Format(CultureInfo.CurrentCulture, Properties.Resources.SetupControls_All0DetectedCamerasAreUpToDate, iCamsCount));
                        }
                        sbMsg.Append(Environment.NewLine);
                        sbMsg.Append(Properties.Resources.SetupControls_WouldYouLikeToApplyACustomUpdateAnyway);

                        DialogResult eDlgRes = G.MainForm.ShowModalMessageBox(sbMsg.ToString(), Properties.Resources.SetupControls_CamerasUpToDate,
                               MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                        if (eDlgRes == DialogResult.OK)
                        {
                            using (FirmwareUpdateForm_All frm = new FirmwareUpdateForm_All())
                            {
                                frm.ShowDialog(G.MainForm);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception is logged with the class and method name and swallowed, so the
                    // caller sees no error.
                    G.WerksEventLog.Write(LogLevel.Error,
                        string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}. {2}",
                            MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex));
                }
                finally
                {
                    CFirmwareUpdateCheck.bUpdatePromptActive = false;
                }
            }
        }
        

        /// <summary>
        /// Matches HomePlugFirmwareCheck.CheckAndUpdateSync so it can run through BeginInvoke with
        /// its out value read back by EndInvoke.
        /// </summary>
        private delegate int CheckAndUpdateSyncDelegate(out bool updateInProgressOut);
        public void UpdateHomePlugDeviceFirmware()
        {
            using (new SyriRen.Controls.WaitCursor())
            {
                CheckAndUpdateSyncDelegate d = new CheckAndUpdateSyncDelegate(HomePlugFirmwareCheck.CheckAndUpdateSync);
                bool updateInProgress = false;

                // BeginInvoke runs the check on a thread-pool thread, but waiting on the handle
                // blocks the caller until it finishes, keeping the wait cursor up; EndInvoke then
                // returns the count and the out flag.
                IAsyncResult ar = d.BeginInvoke(out updateInProgress, null, null);
                ar.AsyncWaitHandle.WaitOne();
                ar.AsyncWaitHandle.Close();

                int numChecked = d.EndInvoke(out updateInProgress, ar);
                // The up-to-date message shows only when no update started and the result is below
                // 1, such as 0 with false; an update in progress or a result of 1 or more shows
                // nothing.
                if (updateInProgress == false && numChecked < 1)
                {
                    G.MainForm.ShowModalMessageBox(Properties.Resources.HomePlugUpdate_AllUpToDate, Properties.Resources.HomePlugUpdate_DialogCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
            }
        }
    }
}
