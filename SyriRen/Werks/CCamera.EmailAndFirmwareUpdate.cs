/*
 * Composes notification emails for captured frames and video segments, hands them to G.Mail, and
 * drives this camera's firmware update through a set of FirmwareUpdateResult states. EmailFrame
 * and EmailVideoSegment build a body from an optional pre-comment, text chosen by the EmailReason,
 * and the capture time, then add remote-viewing links through AppendRemoteViewingLoginLinkToEmail
 * before queueing the message. CheckForNewFirmware compares GetFwVersion with the newest file
 * listed for DeviceType and registers the camera for an update. ExecuteFirmwareUpdate checks the
 * device reference and then runs DoFirmwareUpdate_NewThread asynchronously, which saves user
 * settings and steps FirmwareUpdate_CurrentState through transfer and flash. The state setter and
 * FwUploadTaskPctComplete share two one-shot timers that turn a stalled transfer or flash into a
 * timeout state.
 */
using Telerik.WinControls.UI;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.FirmwareUpdate;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Site;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.XMPP;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Timers;

namespace SyriRen.Werks {
    // ====================================
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable {

        #region Email


        /// <summary>
        /// Picks one of three texts. If remote viewing is enabled, a user name is set and a site is
        /// active, it adds a live-view invitation and, when videoId is given, a playback paragraph
        /// worded for Platinum or for signing up. Otherwise it adds a signup invitation. Every
        /// branch uses the same CalbeliaAlertOnline URL, and the body always ends with one extra
        /// newline.
        /// </summary>
        public void AppendRemoteViewingLoginLinkToEmail(StringBuilder emailBody, string videoId) {
            if (G.RemoteViewing.Enabled && (!string.IsNullOrWhiteSpace(G.RemoteViewing.UserName)) && G.RemoteViewing.SiteManager.ActiveSite != null) {
                emailBody.Append(Environment.NewLine + Environment.NewLine);
                emailBody.AppendLine(Properties.Resources.Camera_Email_RemotelyViewYourLiveVideoViaTheInternetItsFree);

                // Append rather than AppendLine leaves the cursor on the URL line; the blank lines
                // before the next paragraph, or the trailing newline at the end, close it.
                emailBody.Append(UrlManager.GetUrl(UrlManager.UrlName.CalbeliaAlertOnline));

                // A null or empty videoId means there is no recorded clip to offer, so only the
                // live-view invitation is written.
                if (!string.IsNullOrEmpty(videoId)) {
                    if (G.RemoteViewing.IsPlatinum) {
                        emailBody.Append(Environment.NewLine + Environment.NewLine);
                        emailBody.AppendLine(Properties.Resources.Camera_Email_RemotelyPlaybackThisVideoSegmentYouHaveSyriRenPlatinum);

                        emailBody.Append(UrlManager.GetUrl(UrlManager.UrlName.CalbeliaAlertOnline));
                    } else {
                        emailBody.Append(Environment.NewLine + Environment.NewLine);
                        emailBody.AppendLine(Properties.Resources.Camera_Email_SignupForSyriRenPlatinumToRemotelyPlaybackThisVideoFile);

                        emailBody.Append(UrlManager.GetUrl(UrlManager.UrlName.CalbeliaAlertOnline));
                    }
                }
            } else {
                emailBody.Append(Environment.NewLine + Environment.NewLine);
                emailBody.AppendLine(Properties.Resources.Camera_Email_SignupToRemotelyViewYourLiveVideoViaTheInternetItsFree);
                emailBody.AppendLine(UrlManager.GetUrl(UrlManager.UrlName.CalbeliaAlertOnline));
            }
            emailBody.Append(Environment.NewLine);
        }


        /// <summary>
        /// Camera name, plus " - " and the site name when a site is active. For example, camera
        /// "Porch" at site "Home" gives "Porch - Home", and with no active site it gives "Porch".
        /// </summary>
        public string EmailSubject_CameraAndSiteName {
            get {
                string strSiteSuffix = string.Empty;
                var site = G.RemoteViewing.SiteManager.ActiveSite;
                if (site != null) {
                    strSiteSuffix = string.Format(CultureInfo.CurrentCulture, " - {0}", site.SiteName);
                }
                return string.Format(CultureInfo.CurrentCulture, "{0}{1}", strCamNameNotNullOrEmpty, strSiteSuffix);
            }
        }


        /// <summary>
        /// Always returns true. A failure to queue is handled by prompting the user to fix the
        /// email setup and is never reported to the caller. The last SyriRenMailMessageInfo
        /// argument, which EmailVideoSegment takes from DeleteAttachmentWhenDone, is fixed to true
        /// for the JPEG here.
        /// </summary>
        public bool EmailFrame(string videoId, EmailReason Reason, string strJpegFileName, DateTime dtFrameTime, string strPreComment, CMail.RecipientsType RecipientsListToUse) {
            string strSubject = string.Empty;
            string strTo = Properties.Resources.Mail_SyriRenMotionDetected;


            StringBuilder strbuilder = new StringBuilder();

            // A caller-supplied note goes first and is set off from the generated text by a dashed
            // rule. A null or empty note adds nothing.
            if (strPreComment != null && strPreComment.Length > 0) {
                strbuilder.Append(strPreComment);
                strbuilder.Append(Environment.NewLine + Environment.NewLine);
                strbuilder.AppendFormat(CultureInfo.InvariantCulture, "-------------------------------------");
                strbuilder.Append(Environment.NewLine + Environment.NewLine);
            }

            // Only MotionEvent and UserRequest set a subject and a reason sentence. Any other
            // reason leaves the subject empty, but the date/time line and the viewer note are
            // still appended.
            if (Reason == EmailReason.MotionEvent) {

                strSubject = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_MotionDetectedMessage_EmailSubject, EmailSubject_CameraAndSiteName, dtFrameTime.ToShortTimeString());
                strbuilder.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Camera_SyriRenCommandCenterHasDetectedMotionOnCamera0_Format, EmailSubject_CameraAndSiteName);

                strbuilder.Append(Environment.NewLine);

            } else if (Reason == EmailReason.UserRequest) {

                strSubject = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_EmailFrame_VideoStillFrame_Format, EmailSubject_CameraAndSiteName, dtFrameTime.ToShortTimeString());
                strbuilder.AppendFormat(Properties.Resources.Camera_Email_TheAttachedVideoFrameWasManuallySentFromSyriRenCommandCenter0, EmailSubject_CameraAndSiteName);
            }
            strbuilder.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Camera_Email_VideoFrameDateTime_Format, dtFrameTime.ToLongDateString(), dtFrameTime.ToLongTimeString());
            strbuilder.Append(Environment.NewLine + Environment.NewLine);
            strbuilder.AppendLine(Properties.Resources.Camera_Email_TheVideoFrameIsAJpegFileAndCanBeViewedWithMostPopularImageViewers);

            AppendRemoteViewingLoginLinkToEmail(strbuilder, videoId);

            // The short alert text always uses the motion-detected template, whatever the Reason.
            string strAlertText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_MotionDetectedMessage_EmailBody, EmailSubject_CameraAndSiteName, dtFrameTime.ToShortTimeString());
            SyriRenMailMessageInfo mailinfo = new SyriRenMailMessageInfo(strSubject, strTo, strbuilder.ToString(), strAlertText, strJpegFileName, "image/jpeg", RecipientsListToUse, true);

            // Any exception from queueing is swallowed here after the user is prompted, so the
            // method still returns true.
            try {
                G.Mail.QueueUpMessageToSend(mailinfo);
            } catch (Exception) {
                G.Mail.PromptUserToFixEmailSetupProblems();
            }
            return true;
        }




        /// <summary>
        /// Builds a target .wmv path from the sanitized camera name and the segment start time
        /// inside the camera's video directory, and writes an event-log line naming the input file,
        /// the target file and the camera. It then returns without queueing any mail.
        /// </summary>
        public void EmailVideoSegmentExcerpt(string videoId, EmailReason reason, string strFileName, DateTime dtSegmentStartTime, long s64MaxDur_100NSec, long s64MaxSize_Bytes, string strPreComment, CMail.RecipientsType WhichRecipients) {
            // WARNING: Time formats in here are culture-sensitive!!!!!!!!!!!!!
            // The date/time format can, and sometimes does, include slashes.
            string strFilename_Old = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_FileName_ClipFromVideo, FileSystemHelpers.SanitizeStringForUseInFileName(strCamNameNotNullOrEmpty), dtSegmentStartTime);
            // A null or empty directory name skips the log line entirely.
            string strDirName = G.VideoFileManager.EnsureCameraVideoDirectory(this);

            if (!string.IsNullOrEmpty(strDirName)) {
                // Generate a filename template for creating video segments.
                string strOutFileName = Path.Combine(strDirName, strFilename_Old + ".wmv");
                long s64ClipStartTime_100NSec = C.s64_Email_ClipStartTime_100NSec;
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, Need Wasatch version of TruncateVideo!, Input File {1}, Truncated File {2}, /H{3}", m_s8CameraNumber, strFileName, strOutFileName, m_s8CamIndex), false);
            }
            return;
        }



        /// <summary>
        /// Follows EmailFrame but attaches a Windows Media video. For motion events the body states
        /// that only the first portion is attached, and the caller decides whether the attachment
        /// file is deleted after sending. Always returns true, even when queueing fails.
        /// </summary>
        public bool EmailVideoSegment(string videoId, EmailReason Reason, string strSegmentFileName, DateTime dtSegmentStartTime, string strPreComment, CMail.RecipientsType RecipientsListToUse, bool DeleteAttachmentWhenDone) {
            string strSubject = string.Empty;
            string strTo = Properties.Resources.Mail_SyriRenMotionDetected;



            StringBuilder strbuilder = new StringBuilder();

            if (strPreComment != null && strPreComment.Length > 0) {
                strbuilder.Append(strPreComment);
                strbuilder.Append(Environment.NewLine + Environment.NewLine);
                strbuilder.AppendFormat(CultureInfo.InvariantCulture, "-------------------------------------");
                strbuilder.Append(Environment.NewLine + Environment.NewLine);
            }

            // Only the UserRequest branch adds a newline after its reason sentence, so the motion
            // sentence runs straight into the date/time line.
            if (Reason == EmailReason.MotionEvent) {
                strSubject = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_MotionDetectedMessage_EmailSubject, EmailSubject_CameraAndSiteName, dtSegmentStartTime.ToShortTimeString());
                strbuilder.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Camera_SyriRenCommandCenterHasDetectedMotionOnCamera0_Format, EmailSubject_CameraAndSiteName);
            } else if (Reason == EmailReason.UserRequest) {
                strSubject = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_Email_VideoSegmentSent_Format, EmailSubject_CameraAndSiteName, dtSegmentStartTime.ToShortTimeString());
                strbuilder.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Camera_Email_TheAttachedVideoSegmentWasManuallySentFromSyriRenCommandCenter0, EmailSubject_CameraAndSiteName);
                strbuilder.Append(Environment.NewLine);
            }
            strbuilder.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.Camera_Email_VideoSegmentDateTime01_Format, dtSegmentStartTime.ToLongDateString(), dtSegmentStartTime.ToLongTimeString());

            strbuilder.Append(Environment.NewLine + Environment.NewLine);
            // Only motion-triggered messages describe the attachment as the first portion of the
            // segment.
            if (Reason == EmailReason.MotionEvent) {
                strbuilder.AppendLine(Properties.Resources.Camera_Email_TheFirstPortionOfThisVideoSegmentIsAttachedToThisEmailMessage);
            }
            strbuilder.AppendLine(Properties.Resources.Camera_Email_TheVideoSegmentIsAWindowsMedia9FileAndCanBeViewedWithWindowsMediaPlayer9OrGreater);

            AppendRemoteViewingLoginLinkToEmail(strbuilder, videoId);

            string strAlertText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_MotionDetectedMessage_EmailBody, EmailSubject_CameraAndSiteName, dtSegmentStartTime.ToShortTimeString());

            string strFileType = null;

            // This MIME type matches the Windows Media note added to the body above.
            strFileType = "video/x-ms-wmv";
            SyriRenMailMessageInfo mailinfo = new SyriRenMailMessageInfo(strSubject, strTo, strbuilder.ToString(), strAlertText, strSegmentFileName, strFileType, RecipientsListToUse, DeleteAttachmentWhenDone);

            try {
                G.Mail.QueueUpMessageToSend(mailinfo);
            } catch (Exception) {
                G.Mail.PromptUserToFixEmailSetupProblems();
            }
            return true;
        }



        #endregion //Email





        /// <summary>
        /// The HomePlug check is started first, even when the torture-test flag is set. With that
        /// flag set, the camera's own firmware comparison is skipped.
        /// </summary>
        public void CheckForNewFirmware() {

            // check for a HomePlug firmware update
            HomePlugFirmwareCheck.CheckAndUpdateAsync();

            if (G.bFirmwareUpdateTortureTest) return;
            
            // check for a new camera firmware file
            Version cameraFirmwareVersion = GetFwVersion();
            // A null entry means no update file is known for this device type, and the camera is
            // not queued.
            FirmwareUpdateFile firmwareUpdateFile = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[DeviceType];

            // Version compares each component as a number. For example, a camera at 2.3 and a file
            // at 2.10 gives 2.3 < 2.10, which is true, so the camera is added for an update.
            if (firmwareUpdateFile != null && cameraFirmwareVersion < firmwareUpdateFile.FirmwareVersion) {
                G.WerksEventLog.Write(LogLevel.Information, string.Format(CultureInfo.InvariantCulture, "Cam {0}, has firmware version {1}.  Firmware version {2} is available.", s8CameraNumber, cameraFirmwareVersion, firmwareUpdateFile.FirmwareVersion));
                G.FirmwareUpdateCheck.AddCameraForFirmwareUpdate(this);
            }
        }

        #region Firmware Update


        #region EventTriggered Firmware Update


        /// <summary>
        /// Write-only progress input that acts only when the value changes. During data transfer,
        /// each change restarts the 60-second transfer timer, so steady progress keeps the transfer
        /// from timing out. During flashing, a value of 99 or more starts the 40-second one-shot
        /// flash-write timer and creates it first if needed.
        /// </summary>
        public float FwUploadTaskPctComplete {
            set {
                if (m_FwUpdateTask_PercentComplete != value) {
                    m_FwUpdateTask_PercentComplete = value;
                    if (m_FirmwareUpdateCurrentState == FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS) {
                        // reset the timeout now that it looks like its really working
                        if (m_Timer_FwUpdate_DataXferTimeout != null) {
                            // Stop then Start resets the full interval of a System.Timers.Timer,
                            // so the countdown begins again from 60 seconds.
                            m_Timer_FwUpdate_DataXferTimeout.Stop();
                            m_Timer_FwUpdate_DataXferTimeout.Start();
                        }
                    }
                    if (m_FirmwareUpdateCurrentState == FirmwareUpdateResult.RESULT_FLASH_IN_PROGRESS) {
                        // A value of 98.5 does not start the flash timer, while 99.0 does.
                        if (value >= 99.0) {
                            // DataTransfer is done and flashing is in progress; don't wait as long for a response to the DataTransferResult     
                            if (m_Timer_FwUpdate_FlashWriteTimeout == null) {
                                m_Timer_FwUpdate_FlashWriteTimeout = new System.Timers.Timer();
                                m_Timer_FwUpdate_FlashWriteTimeout.AutoReset = false; // stop after the following timeout
                                m_Timer_FwUpdate_FlashWriteTimeout.Interval = 40000; // 40 seconds
                            }

                            if (m_Timer_FwUpdate_FlashWriteTimeout != null) {
                                m_Timer_FwUpdate_FlashWriteTimeout.Elapsed += m_Timer_FwUpdate_FlashWriteTimeout_Elapsed;
                                m_Timer_FwUpdate_FlashWriteTimeout.Start();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread, so the thread culture is set first. The timer is dropped so the
        /// next entry into the transfer state creates a fresh one. The state changes only if it is
        /// still transfer-in-progress, so a timer that fires after the state has moved on does
        /// nothing.
        /// </summary>
        private void m_Timer_FwUpdate_DateXferTimeout_Elapsed(object sender, ElapsedEventArgs e) {
            SyriRenCultureManager.SetThreadCulture();
            if (m_Timer_FwUpdate_DataXferTimeout != null) {
                m_Timer_FwUpdate_DataXferTimeout.Elapsed -= m_Timer_FwUpdate_DateXferTimeout_Elapsed;
                m_Timer_FwUpdate_DataXferTimeout = null;
            }
            if (FirmwareUpdate_CurrentState == FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS) {
                FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_DATA_TRANSFER_TIMEOUT;
            }
        }

        /// <summary>
        /// Unlike the transfer timeout, this sets FLASH_WRITE_TIMEOUT whatever the current state
        /// is. Going through the setter also sets the restore-settings flag and records the MAC
        /// address.
        /// </summary>
        private void m_Timer_FwUpdate_FlashWriteTimeout_Elapsed(object sender, ElapsedEventArgs e) {
            SyriRenCultureManager.SetThreadCulture();
            if (m_Timer_FwUpdate_FlashWriteTimeout != null) {
                m_Timer_FwUpdate_FlashWriteTimeout.Elapsed -= m_Timer_FwUpdate_FlashWriteTimeout_Elapsed;
                m_Timer_FwUpdate_FlashWriteTimeout = null;
            }
            FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_FLASH_WRITE_TIMEOUT;
        }


        /// <summary>
        /// Count of firmware bytes sent. DoFirmwareUpdate_NewThread resets it and derives the
        /// simulated flash progress from it.
        /// </summary>
        public int s32FirmwareBytesTransferred {
            get { return m_s32FirmwareBytesTransferred; }
            set { m_s32FirmwareBytesTransferred = value; }
        }

        /// <summary>
        /// Count of bytes reported as flashed. DoFirmwareUpdate_NewThread raises it step by step
        /// until it equals s32FirmwareBytesTransferred.
        /// </summary>
        public int s32FirmwareBytesFlashed {
            get { return m_s32FirmwareBytesFlashed; }
            set { m_s32FirmwareBytesFlashed = value; }
        }

        /// <summary>
        /// Setting the current value again does nothing. Each real change is logged, and the switch
        /// then manages timers and post-flash bookkeeping for the new state.
        /// </summary>
        public FirmwareUpdateResult FirmwareUpdate_CurrentState {
            get { return m_FirmwareUpdateCurrentState; }
            set {
                if (value != m_FirmwareUpdateCurrentState) {
                	m_FirmwareUpdateCurrentState = value;
                    G.MsgToEventLog(string.Format("Cam {0}, changing FW update state to {1}", s8CameraNumber, value.ToString()), false);
                    switch (value) {
                        // The timer is created once with a 60-second one-shot interval and
                        // restarted when this state is entered. While the state stays unchanged,
                        // further restarts come from FwUploadTaskPctComplete.
                        case FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS: {
                                if (m_Timer_FwUpdate_DataXferTimeout == null) {
                                    m_Timer_FwUpdate_DataXferTimeout = new System.Timers.Timer();
                                    m_Timer_FwUpdate_DataXferTimeout.AutoReset = false; // stop after the following timeout
                                    m_Timer_FwUpdate_DataXferTimeout.Interval = 60000; // 60 seconds
                                    m_Timer_FwUpdate_DataXferTimeout.Elapsed += m_Timer_FwUpdate_DateXferTimeout_Elapsed;
                                }
                                // reset the timeout every time we receive notice that we're still transferring data
                                m_Timer_FwUpdate_DataXferTimeout.Stop();
                                m_Timer_FwUpdate_DataXferTimeout.Start();
                                break;
                            }
                        // A finished transfer stops and discards the transfer timer, so no
                        // transfer timeout can follow.
                        case FirmwareUpdateResult.RESULT_DATA_TRANSFER_OK:
                            if (m_Timer_FwUpdate_DataXferTimeout != null) {
                                m_Timer_FwUpdate_DataXferTimeout.Stop();
                                m_Timer_FwUpdate_DataXferTimeout.Elapsed -= m_Timer_FwUpdate_DateXferTimeout_Elapsed;
                                m_Timer_FwUpdate_DataXferTimeout = null;
                            }
                            break;
                        // Success and flash timeout share this path. Both schedule a settings
                        // restore on the next discovery and add the camera's MAC address to
                        // FirmwareDevicesNeedingNewSoftwarePassword.
                        case FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL:
                        case FirmwareUpdateResult.RESULT_FLASH_WRITE_TIMEOUT:
                            // whether it succeeded or failed, restore the user settings on the next discovery
                            m_bRestoreUserSettingsNextDiscovery = true;

                            FirmwareDevicesNeedingNewSoftwarePassword.AddDevice(strMacAddress_Camera);

                            // Only success tears the flash timer down here. On a timeout, the
                            // Elapsed handler has already unsubscribed and dropped it.
                            if (value == FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL) {
                                if (m_Timer_FwUpdate_FlashWriteTimeout != null) {
                                    m_Timer_FwUpdate_FlashWriteTimeout.Stop();
                                    m_Timer_FwUpdate_FlashWriteTimeout.Elapsed -= m_Timer_FwUpdate_FlashWriteTimeout_Elapsed;
                                    m_Timer_FwUpdate_FlashWriteTimeout = null;
                                }
                            }
                            // update our internal version number and controls structure just to make things self-consistent
                            if (m_newFirmwareVersion != null) {
                                m_strCamCtrl.u16FirmwareRevMajor = (UInt16)m_newFirmwareVersion.Major;
                                m_strCamCtrl.u16FirmwareRevMinor = (UInt16)m_newFirmwareVersion.Minor;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the preconditions synchronously and reports a failure only through
        /// FirmwareUpdate_CurrentState. A non-Wasatch camera needs a DeviceUDN and must be armed
        /// with WiUPnPCPSetFWUpdate(DeviceUDN, 1). A Wasatch camera needs a WasatchCamera
        /// reference. On success it returns at once while the update continues in the background.
        /// </summary>
        public void ExecuteFirmwareUpdate(string strFirmwareFileName) {

            if (!IsWasatchCamera) {
                if (DeviceUDN == null) {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, null UPnP Device reference in ExecuteFirmwareUpdate, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
                    FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_NULL_UPNPSVCS_REF;
                    return;
                }
                if (!WiUPnPInterface.WiUPnPCPSetFWUpdate(DeviceUDN, 1)) {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, firmware update aborted, ArmForFirmwareUpdate failed, IP: {1}, File: {2}, /H{3}", s8CameraNumber, m_strIPAddress, strFirmwareFileName, s8Index), false);
                    FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_ARM_FOR_UPDATE_ERROR;
                    return;
                }
            } else if (WasatchCamera == null) {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, null Wasatch Camera reference in ExecuteFirmwareUpdate, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
                FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_NULL_UPNPSVCS_REF;
                return;
            }

            // BeginInvoke on the delegate runs DoFirmwareUpdate_NewThread on a thread-pool thread
            // with the file name as its argument.
            FwUpdater updt = DoFirmwareUpdate_NewThread;
            updt.BeginInvoke(strFirmwareFileName, null, null);
        }



        /// <summary>
        /// Logs the start and saves user settings, whose result is not checked. Only the Wasatch
        /// branch continues past that point. The state ends at FLASH_SUCCESSFUL,
        /// DATA_TRANSFER_ERROR or a timeout set by a timer.
        /// </summary>
        private void DoFirmwareUpdate_NewThread(string strFirmwareFileName) {
            SyriRenCultureManager.SetThreadCulture();

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Camera {0}, firmware update started, current FW: {1}, IP: {2}, DeviceType: {3}, Update file: {4}, /H{5}", strMacAddress_Camera, GetFwVersion(), m_strIPAddress, DeviceType, strFirmwareFileName, s8Index), false);
            SaveUserSettings();

            if (IsWasatchCamera) {
                // The version is taken from the file name and kept so the state setter can write
                // it into the control struct after flashing.
                FirmwareUpdateFile firmwareFile = CFirmwareUpdateCheck.ParseFirmwareFileName(strFirmwareFileName);
                m_newFirmwareVersion = firmwareFile.FirmwareVersion;

                // If the camera or its NvrCoreClient lacks either interface, the method ends
                // without changing the update state.
                var wasatchCamera = this.WasatchCamera as IDormeRaWasatchCameraDevice;
                if (wasatchCamera != null) {
                    var systemServiceControl = wasatchCamera.NvrCoreClient as IMeldeToSystemManagementService;
                    var systemServiceEvents = wasatchCamera.NvrCoreClient as IMeldeToSystemManagementServiceEventSource;
                    if (systemServiceControl != null && systemServiceEvents != null) {
                        // Entering the transfer state here starts the 60-second transfer timer.
                        this.s32FirmwareBytesTransferred = 0;
                        this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS;

                        // The handler is registered before UpdateSoftware so that events raised
                        // during the call reach it. Its TransferResult decides which branch runs
                        // below, and it is removed whether or not the call threw.
                        var handler = new MeldeToSystemManagementServiceSoftwareUpdateEventHandler(this);
                        systemServiceEvents.AddEventHandler(handler);
                        try {
                            // The firmware file's last-write time is sent as the image's calendar
                            // time, with a fixed description string.
                            systemServiceControl.UpdateSoftware(strFirmwareFileName, firmwareFile.FirmwareVersion.ToString(), CALENDAR_TIME.FromDateTimeUtc(File.GetLastWriteTime(strFirmwareFileName)), "Embedded Software Update from Calbelia Alert Commander");
                        } catch (COMException ex) {
                            handler.TransferResult = (LNRESULT)ex.ErrorCode;
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, ex));
                        } catch (Exception ex) {
                            handler.TransferResult = LNRESULT.LN_E_FAIL;
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, ex));
                        }
                        systemServiceEvents.RemoveEventHandler(handler);

                        // Flash progress is simulated by time rather than reported by the device.
                        // The loop runs 99 steps of 2.4 s, each adding 1% of the bytes
                        // transferred, then snaps to the full count, for about 240 s in all. For
                        // example, with 1,000,000 bytes each step adds 10,000, giving 990,000
                        // before the final assignment. The transfer timer left over from the
                        // earlier state is ignored by its handler, because the state is no longer
                        // transfer-in-progress.
                        if (handler.TransferResult == LNRESULT.LN_S_OK) {
                            // Once the data transfer is complete, report flashing progress until it is done.
                            this.s32FirmwareBytesFlashed = 0;
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_FLASH_IN_PROGRESS;
                            for (int i = 0; i < 99; ++i) {
                                Thread.Sleep(2400);
                                this.s32FirmwareBytesFlashed += this.s32FirmwareBytesTransferred / 100;
                            }
                            Thread.Sleep(2400);
                            this.s32FirmwareBytesFlashed = this.s32FirmwareBytesTransferred;
                            Thread.Sleep(200);
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL;
                        } else if (handler.TransferResult == LNRESULT.LN_E_NOTIMPL) {
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_DATA_TRANSFER_OK;
                            Thread.Sleep(500);
                            this.s32FirmwareBytesFlashed = 0;
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_FLASH_IN_PROGRESS;
                            Thread.Sleep(1000);
                            this.s32FirmwareBytesFlashed += this.s32FirmwareBytesTransferred / 2;
                            Thread.Sleep(1000);
                            this.s32FirmwareBytesFlashed = this.s32FirmwareBytesTransferred;
                            Thread.Sleep(200);
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL;
                        } else {
                            this.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_DATA_TRANSFER_ERROR;
                        }
                    }
                }
            }
        }


        public Version GetFwVersion() {

            // A non-null WasatchCamera means the stored Wasatch software version is used.
            // Otherwise the version is built from the control struct, so major 3 and minor 12 give
            // 3.12.
            return WasatchCamera != null ? m_wasatchCameraSoftwareVersion : new System.Version(m_strCamCtrl.u16FirmwareRevMajor, m_strCamCtrl.u16FirmwareRevMinor);
        }


        public int ProductId {
            // The 16-bit product ID from the control struct, widened to int.
            get { return m_strCamCtrl.u16ProductID; }
        }


        public FirmwareDeviceType DeviceType {
            get {
                // Looked up again from ProductId on each read. This is the key used into
                // LatestFirmwareUpdateFiles.
                return FirmwareDeviceTypeUtil.LookupFirmwareDeviceType(ProductId);
            }
        }
        #endregion //EventTriggered Firmware Update

        #endregion //Firmware Update



        //*****************************************************************************************************
        #region     Save and Restore User Settings......


        #region Save


        public bool SaveUserSettings() {
            // if there's a problem, this will be set to false and we'll abort and return a failure
            bool bSuccess = true;

            // Settings are saved only while the camera is detected, whether ready or disabled.
            // Otherwise the save fails and any earlier m_SavedData is left untouched.
            if (DiscoveryState != DiscovState.DetectedAndReady && DiscoveryState != DiscovState.DetectedButDisabled) {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, camera not detected in SaveCamState, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
                bSuccess = false;
            }

            if (bSuccess) {   // only if we see the cam
                // Each successful pass replaces the previous snapshot. A null result from Clone
                // fails the save.
                m_SavedData = new SavedData();
                if (m_SavedData != null) {
                    m_SavedData.CamCtrlStruct = this.m_strCamCtrl.Clone();
                    if (m_SavedData.CamCtrlStruct == null) {
                        // we don't want to proceed with the firmware update if we couldn't cache our camera settings
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, null m_SavedData.CamCtrlStruct in SaveCamState, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
                        bSuccess = false;
                    }
                } else {
                    bSuccess = false;
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, m_SavedData was null in SaveCamState, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
                }
            }
            // Wasatch cameras save only the control struct and the LED flag. Other cameras also
            // fetch the motion-detection rectangles as hex, and that call's result becomes the
            // method's result.
            if (bSuccess) {
                // Save the current state of the status LEDs per user control
                m_SavedData.bStatusLedsEnabled = this.bEnableStatusLEDs;

                if (!IsWasatchCamera) {
                    try {
                        bSuccess = WiUPnPInterface.WiUPnPCPGetMDRects(DeviceUDN, out m_SavedData.strMDRectsHexData);
                    } catch (Exception ex) {
                        // On an exception the rectangles field is cleared, so no partial data is
                        // kept with a failed save.
                        bSuccess = false;
                        m_SavedData.strMDRectsHexData = null;
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, exception in SaveCamState, {1}, /H{2}", m_s8CameraNumber, ex, m_s8CamIndex), true);
                    }
                }
            }
            return bSuccess;
        }

        #endregion //Save


        #endregion //Save and Restore User Settings
    }
}
