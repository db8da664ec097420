/*
 * Restores the main window's saved settings from a line-oriented persistence file, and runs the
 * form's two System.Timers timers: a periodic update timer and a watchdog whose expiry restarts
 * the application. RestoreState reads values in a fixed order, with version gates that must match
 * the order in which they were written. It then passes the same StreamReader to each subsystem's
 * own RestoreState, so one missed or extra line shifts every later value. Each update tick
 * restarts the watchdog countdown, so the watchdog fires only once ticks stop arriving for longer
 * than its interval; RestoreState suspends it while video segment indexes load. The tick also runs
 * the alert-arming countdowns that RestoreState can start. The remaining members forward interface
 * calls to the controls panel, the observers controller and a lazily created login manager, and
 * keep the timeline splitter within bounds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Telerik.WinControls.UI;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Diagnostics;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.XMPP;

namespace SyriRen.Werks {
   public partial class CMainForm : Form, IMainForm, IModalMessagesManager, ISynchronizeInvoke, IMessageFilter,
                                     IFRWStateController,
                                     IMainFormVisibilityController,
                                     IDvssController,
                                     IDvssUIController, IObjectCreateDestroyObserver {

      // Read the application settings
      public bool RestoreState() {
         // Set to true just before returning. When the file is missing, empty, unreadable or too
         // new, the failure is only logged, so callers cannot tell a full restore from an aborted
         // one by this value.
         bool bRetVal = false;

         G.MsgToEventLog("RestoreState Started", false);
         // Both reader and stream are declared outside the try so the finally block can close
         // whichever was opened, even when restore aborts partway through.
         FileStream fs = null;
         StreamReader sr = null;
         try {
            string strFullPathname = Path.Combine(G.GetSettingsPerApplicationFolder(), CPers.strPersistenceFilename);
            // A missing file is not an error: the form keeps its constructed defaults and is still
            // switched to live view below.
            if (File.Exists(strFullPathname)) {
               fs = new FileStream(strFullPathname, FileMode.Open, FileAccess.Read);
               sr = new StreamReader(fs);

               // A zero-length file skips every read, so no subsystem restores anything; only a
               // log entry records it.
               if (sr.BaseStream.Length > 0) {
                  // Version
                  bool bVersionAvailable = CPers.ReadVersion(sr);
                  // Every later gate compares against the version read here, so a file without a
                  // version cannot be read; the exception goes to the outer catch, which logs it
                  // and sets live view.
                  if (!bVersionAvailable) {
                     throw new Exception("The persistence file has no version number.");
                  }

                  // A positive result means the file was written by a newer build than this one
                  // understands. Restore stops after warning the user, rather than reading lines
                  // whose layout may have changed.
                  if (CPers.CompareFileVersionToLatestVersion() > 0) {
                     G.WerksEventLog.Write(LogLevel.WARN,
                                           string.Format(CultureInfo.InvariantCulture, "Persistence file has " +
                                                                                       "version {0}, but we " +
                                                                                       "were expecting " +
                                                                                       "{1} to be the " +
                                                                                       "latest version. A " +
                                                                                       "newer version of " +
                                                                                       "Commander must have " +
                                                                                       "been run previously." +
                                                                                       " Aborting RestoreState.",
                                                         CPers.FileVersion, CPers.LatestVersion));
                     string sMsg = Properties.Resources.MainForm_CheckForNewerVersionOfCommandCenter;
                     MessageBox.Show(this, sMsg, Properties.Resources.MainForm_NeedToCheckForUpdates,
                                     MessageBoxButtons.OK, MessageBoxIcon.Information);
                     throw new Exception(sMsg);
                  }

                  G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Settings file version {0}.",
                                                CPers.FileVersion), false);

                  string strCategoryCommented;
                  string strParm;
                  string strParamDefaultValue;
                  string strValue;

                  // From 2.0.50 on, the first two value lines are the last save time and the time
                  // zone name. Each is kept twice: the "Original" field holds the value as read,
                  // and the other starts as a copy that later code can change.
                  if (CPers.CompareFileVersionToVersion(2, 0, 50) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        m_settingsFileLastSaveTimeStringOriginal = strValue;
                        m_settingsFileLastSaveTimeString = m_settingsFileLastSaveTimeStringOriginal;
                        // A save time that cannot be parsed is logged and leaves both DateTime
                        // fields unchanged; the string fields are already set, so the raw text is
                        // still kept.
                        try {
                           m_settingsFileLastSaveTimeOriginal =
                               ConvertSettingsFileSaveTimeToDateTime(m_settingsFileLastSaveTimeStringOriginal);
                           m_settingsFileLastSaveTime = m_settingsFileLastSaveTimeOriginal;
                        } catch (Exception ex) {
                           FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.WARN,
                                                                "{0} failed to parse the last save time '{1}': {2}",
                                                                FormatInvariantLogger
                                                                    .GetFullName(MethodInfo
                                                                                     .GetCurrentMethod()),
                                                                m_settingsFileLastSaveTimeString, ex);
                        }
                     }

                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        m_settingsFileTimeZoneNameOriginal = strValue;
                        m_settingsFileTimeZoneName = m_settingsFileTimeZoneNameOriginal;
                     }
                  }

                  // Position defaults to 0,0. A missing line or a value that Convert.ToInt32
                  // rejects leaves the default, because each parse failure is swallowed.
                  int iLeft = 0;
                  int iTop = 0;
                  if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        iLeft = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        iTop = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  // Width and height exist only from 3.4.0 on. Older files keep the form's current
                  // Size, and the && stops GetParamsFromNextLine from consuming a line in those
                  // files.
                  int iInitWidth = Size.Width;
                  int iInitHeight = Size.Height;
                  if (CPers.CompareFileVersionToVersion(3, 4, 0) >= 0 &&
                      CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        iInitWidth = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  if (CPers.CompareFileVersionToVersion(3, 4, 0) >= 0 &&
                      CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        iInitHeight = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  // force valid width/height
                  if (iInitWidth < MinimumSize.Width) {
                     // Clamps the restored size so it cannot be below MinimumSize: a saved 100x80
                     // with a 640x480 minimum becomes 640x480.
                     iInitWidth = MinimumSize.Width;
                  }
                  if (iInitHeight < MinimumSize.Height) {
                     iInitHeight = MinimumSize.Height;
                  }

                  // force position on-screen
                  Rectangle rectVirtualScreen = SystemInformation.VirtualScreen;

                  // Eww: Hardcoding 20 here to respect Window's iBorderWidth counter.
                  int iVisibleWinBorderOffset = 20;
                  // Left must lie in [VirtualScreen.Left - 20, VirtualScreen.Left + Width - 20)
                  // and top in [VirtualScreen.Top - 20, VirtualScreen.Top + Height - 20]. On a
                  // 0,0,1920x1080 virtual screen, left 1900 or top 1061 is out of bounds.
                  bool bOutOfBounds = false;
                  if (iLeft < (rectVirtualScreen.Left - iVisibleWinBorderOffset) ||
                      iLeft >= ((rectVirtualScreen.Left + rectVirtualScreen.Width) - iVisibleWinBorderOffset)) {
                     bOutOfBounds = true;
                  }
                  if (iTop < (rectVirtualScreen.Top - iVisibleWinBorderOffset) ||
                      iTop > ((rectVirtualScreen.Top + rectVirtualScreen.Height) - iVisibleWinBorderOffset)) {
                     bOutOfBounds = true;
                  }
                  // If either coordinate is out of range, both are reset, so the window opens at
                  // the virtual screen origin with the restored size.
                  if (bOutOfBounds) {
                     iLeft = 0;
                     iTop = 0;
                  }

                  // Manual start position makes WinForms use the DesktopBounds set next instead of
                  // choosing its own location when the form is shown.
                  StartPosition = FormStartPosition.Manual;
                  Rectangle rectNewDesktopBounds = new Rectangle(iLeft, iTop, iInitWidth, iInitHeight);
                  DesktopBounds = rectNewDesktopBounds;

                  // reserved
                  if (CPers.CompareFileVersionToVersion(2, 0, 51) >= 0) {
                     // From 2.0.51 on, two lines are read and discarded only to keep the reader
                     // aligned with later values.
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);

                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                  }

                  // Each flag gets its default before the read, so a missing line or an unparsable
                  // value leaves that default in place.
                  m_bShowCloseWarning = true;
                  if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        m_bShowCloseWarning = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  // This line is read unconditionally and its value is discarded; removing the
                  // read would shift every later value by one line.
                  CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                              out strValue);

                  m_bShowDiagnosticsTestWarning = true;
                  if (CPers.CompareFileVersionToVersion(1, 3, 12) >= 0 &&
                      CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        m_bShowDiagnosticsTestWarning = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  // The stored value is the inverse of DoNotShowAgain: "True" in the file means
                  // the warning is shown, so DoNotShowAgain becomes false.
                  CameraLocationWarningDialog.CameraLocationCheck.DoNotShowAgain = false;
                  if (CPers.CompareFileVersionToVersion(3, 0, 9) >= 0 &&
                      CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     try {
                        CameraLocationWarningDialog.CameraLocationCheck.DoNotShowAgain =
                           !Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                     } catch (Exception) {
                     }
                  }

                  // One more line is always consumed and ignored before the auto-restart settings.
                  CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                              out strValue);
                  // Before 2.0.35, auto-restart is a bool plus an Int64 Windows file time. These
                  // conversions are not wrapped in a try, so a bad value throws to the outer catch
                  // and every later setting in the file goes unrestored.
                  if (CPers.CompareFileVersionToVersion(2, 0, 35) < 0) {
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                     m_bAutoRestartEnabled = Convert.ToBoolean(strValue);

                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);

                     m_dtAutoRestartTime = DateTime.FromFileTime(Convert.ToInt64(strValue));
                  } else if (CPers.CompareFileVersionToVersion(2, 0, 49) >= 0) {
                     try {
                        CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                    out strValue);
                        m_bAutoRestartEnabled = Convert.ToBoolean(strValue);
                        CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                    out strValue);
                        m_dtAutoRestartTime = DateTime.ParseExact(strValue, "HH:mm", CultureInfo.InvariantCulture);
                     } catch (Exception) {
                        // Either read failing disables auto-restart and sets a fixed 03:10 time of
                        // day. strValue in the message is whatever the last read produced.
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                                      "Invalid auto start time of {0} found, defaulting to 3:10 AM",
                                                      strValue), false);
                        m_bAutoRestartEnabled = false;
                        m_dtAutoRestartTime = new DateTime(2008, 1, 24, 3, 10, 0);
                     }
                  }

                  // From 2.0.9 on, the queue depth is read as a UInt16; an unparsable or negative
                  // value leaves the previous depth. Older files get a fixed depth of 2.
                  if (CPers.CompareFileVersionToVersion(2, 0, 9) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_RecordingQueueDepth = Convert.ToUInt16(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     }
                  } else {
                     m_RecordingQueueDepth = 2;
                  }

                  // The start-hidden line is consumed for every version, but before 2.0.42 its
                  // value is ignored and start-hidden is forced false.
                  if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                  out strValue)) {
                     if (CPers.CompareFileVersionToVersion(2, 0, 42) < 0) {
                        m_bStartUpHidden = false;
                     } else {
                        try {
                           m_bStartUpHidden = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     }
                  }

                  // From 2.0.44 on, a missing full-screen line sets false; an unparsable one
                  // leaves the previous value.
                  if (CPers.CompareFileVersionToVersion(2, 0, 44) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_bStartUpFullscreen = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     } else {
                        m_bStartUpFullscreen = false;
                     }
                  }

                  // Only files written at exactly 2.0.44 carry an extra line here. It is parsed
                  // into a discarded local to consume it; if that line is missing, full-screen is
                  // forced off.
                  if (CPers.CompareFileVersionToVersion(2, 0, 44) == 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           bool bIgnore = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     } else {
                        m_bStartUpFullscreen = false;
                     }
                  }

                  if (CPers.CompareFileVersionToVersion(3, 0, 13) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_bAdjustStreamResolution = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     } else {
                        m_bAdjustStreamResolution = false;
                     }
                  }

                  // The email frame delay is a signed millisecond count, read from 1.3.13 on.
                  if (CPers.CompareFileVersionToVersion(1, 3, 13) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_s32EmailVideoFrameDelay_Msec = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     }
                  }

                  // FFMpegVideoFilePlayer.PauseVideoPlaybackForRender was removed.
                  if (CPers.CompareFileVersionToVersion(2, 0, 2) >= 0) {
                     // Consumed only to keep alignment; the value is not used.
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);


                     // FFMpegVideoFilePlayer.PlaybackVideoRenderDelay_ms was removed.
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                  }

                  // The renderer name is kept as the raw string from the file, with no validation
                  // here.
                  if (CPers.CompareFileVersionToVersion(2, 0, 4) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_preferredRenderer = strValue;
                        } catch (Exception) {
                        }
                     }
                  }

                  if (CPers.CompareFileVersionToVersion(2, 0, 7) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        // Enum.Parse ignores case here and also accepts a numeric string. A name
                        // it does not know leaves the current NetworkConnectionType.
                        try {
                           NetworkConnectionType =
                               (NetworkConnectionTypes)Enum.Parse(typeof(NetworkConnectionTypes), strValue, true);
                        } catch (Exception) {
                        }
                     }
                  }

                  if (CPers.CompareFileVersionToVersion(2, 0, 8) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        // A completed first-run wizard also marks the user as existing. Both take
                        // the same value, so "False" clears both.
                        try {
                           m_bFirstRunWizardComplete = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                           m_bExistingUser = m_bFirstRunWizardComplete;
                        } catch (Exception) {
                        }
                     }
                  }

                  // ........ values 2.0.10 and 2.0.11 were skipped ........

                  if (CPers.CompareFileVersionToVersion(2, 0, 12) >= 0 &&
                      CPers.CompareFileVersionToVersion(2, 0, 48) < 0) {
                     int iMinutes;
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        // XmlConvert.ToInt32 is outside any try, so a non-numeric value throws to
                        // the outer catch and aborts the rest of the restore. Values below 1, such
                        // as 0, leave the current autosave interval.
                        iMinutes = XmlConvert.ToInt32(strValue);
                        if (iMinutes >= 1) {
                           G.VideoFileManager.AutoSaveInterval = new TimeSpan(0, iMinutes, 0);
                        }
                     }

                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                  }

                  if (CPers.CompareFileVersionToVersion(2, 0, 16) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_PbRenderOverloadAction =
                               (PbRenderOverloadAction)Enum.Parse(typeof(PbRenderOverloadAction), strValue, true);
                        } catch (Exception) {
                        }
                     }
                  }

                  // ........ values 2.0.17 and 2.0.18 were skipped ........

                  if (CPers.CompareFileVersionToVersion(2, 0, 19) >= 0 &&
                      CPers.CompareFileVersionToVersion(2, 0, 35) < 0) {
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                  }

                  // CMainForm.m_AlertArmExitDelay
                  int iMinutesDelay;
                  if (CPers.CompareFileVersionToVersion(2, 0, 27) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           // The stored value is whole minutes: "2" gives an exit delay of two
                           // minutes.
                           iMinutesDelay = Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
                           m_AlertArmExitDelay = TimeSpan.FromMinutes(iMinutesDelay);
                        } catch (Exception) {
                        }
                     }
                  }

                  // CMainForm: m_bCountdownToManualAlertArmingActive & m_dtCountdownArmTime
                  bool bWerksShouldManuallyArmAlerts;
                  if (CPers.CompareFileVersionToVersion(2, 0, 33) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           // If alerts were armed at shutdown, the countdown starts with a target
                           // of now. The next Timer_Update_Elapsed tick finds no time left, clears
                           // the flag and logs the end of the countdown.
                           bWerksShouldManuallyArmAlerts = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                           if (bWerksShouldManuallyArmAlerts) {
                              G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                                            "Arming alerts manually because they were armed " +
                                                            "at shutdown"), false);
                              m_dtCountdownArmTime = DateTime.Now;
                              m_bCountdownToManualAlertArmingActive = true;
                           }
                        } catch (Exception) {
                        }
                     }
                  }

                  // Volume Slider
                  if (CPers.CompareFileVersionToVersion(3, 0, 5) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           // The volume is parsed as a Single with invariant culture, so "0.75"
                           // reads the same in every locale.
                           m_controlsPanel.VolumeController.
                               Volume = Convert.ToSingle(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     }
                  }

                  // Added for user identification support to restore m_displayNewFeatureInfo
                  if (CPers.CompareFileVersionToVersion(3, 2, 15) >= 0) {
                     if (CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm,
                                                     out strParamDefaultValue, out strValue)) {
                        try {
                           m_displayNewFeatureInfo = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
                        } catch (Exception) {
                        }
                     }
                  }

                  // Strictly greater than 3.4.1: a file written at exactly 3.4.1 has no login
                  // section. Accessing LoginManager also creates the manager if it does not exist
                  // yet.
                  if (CPers.CompareFileVersionToVersion(3, 4, 1) > 0) {
                     // Must be restored before sShouldMoveFocus is checked
                     LoginManager.RestoreState(sr);
                  }

                  // Older files hold two obsolete usage monitoring values; skip them.
                  if (CPers.CompareFileVersionToVersion(3, 0, 6) < 0) {
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                     CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                 out strValue);
                  }

                  // From here on, each subsystem reads its own block from the same reader. Their
                  // order must match the order in which the blocks were written, or each one reads
                  // another's lines.
                  G.RemoteViewing.RestoreState(sr);
                  G.Settings.RestoreState(sr);
                  G.DiskUsageForm.RestoreState(sr);
                  G.TimeLine.RestoreState(sr);

                  G.WindowMgr.RestoreState(sr);
                  G.VideoFileManager.RestoreState(sr);
                  G.Mail.RestoreState(sr);
                  SaveImage.RestoreState(sr);
                  WerksUpdates.RestoreState(sr);
                  WerksMessages.RestoreState(sr);
                  FirmwareDevicesNeedingNewSoftwarePassword.RestoreState(sr);
                  CameraStatusRequestMonitor.RestoreState(sr);

                  // This has to come after all the work queues have been restored.
                  G.CameraMgr.RestoreState(sr);

                  // DormeRaManager reads next, after the camera manager's block.
                  DormeRaManager.RestoreState(sr);

                  // WS:11876
                  // Should makes sure there are no newer settings are saved after 3.1.14
                  if (CPers.CompareFileVersionToVersion(3, 1, 14) < 0) {
                     // Files older than 3.1.14 hold six further lines that are read and discarded.
                     for (int i = 0; i < 6; ++i) {
                        CPers.GetParamsFromNextLine(sr, out strCategoryCommented, out strParm, out strParamDefaultValue,
                                                    out strValue);
                     }
                  }

                  // AlertSounds reads before AlertsManager, which the next comment says depends on
                  // alert sounds.
                  AlertSounds.RestoreState(sr);

                  // Needs: audio cards, Alert sounds, ...
                  AlertsManager.RestoreState(sr);

                  // Each splash step advances the shared progress counter against a total of 18.
                  // The post-increment means the next caller continues from the following step.
                  if (G.bWantSplashScreen) {
                     G.WerksSplashScreen.ChangeProgressText(Properties.Resources
                                                                       .SplashScreenMsg_CheckingVideoFileSystem);

                     // 2.0.8 to 2.0.12 -> 2.0.13 New folder structure changes, need to split video files.
                     if (G.VideoFileFormatConverter.HasOldVideoFolders()) {
                        // Creating the new folders is done here; G.bNeedWorkOnOldFiles is only
                        // set, so the old files are handled wherever that flag is read.
                        G.VideoFileFormatConverter.CreateNewVideoFolders();
                        G.bNeedWorkOnOldFiles = true;
                     }

                     G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
                  }

                  // show update of reading segment files
                  if (G.bWantSplashScreen) {
                     G.WerksSplashScreen.ChangeProgressText(Properties.Resources
                                                                       .SplashScreenMsg_ReadingVideoSegmentList);
                     G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
                  }

                  // stop watchdog until done starting up all VideoManagers
                  G.MainForm.Enable_Timer_Watchdog(false);
                  // Live streaming is turned off while indexes load and turned back on afterwards,
                  // so that timelines start at once, as the comment below says.
                  G.CameraMgr.LiveVideoStreamingEnabled(false);
                  try {
                     G.VideoFileManager.RegisterForExternalEvents();
                     // A failure here is logged and does not abort the restore; the event
                     // subscription and the re-enabling of streaming and the watchdog still run.
                     G.VideoFileManager.LoadAllSegmentsIndexes(null);
                  } catch (Exception ex) {
                     string strMsg = string.Format(CultureInfo.InvariantCulture,
                                                   "Unexpected exception when calling "
                                                   + "LoadAllSegmentsIndexes in {0}.{1}:\r\n{2}",
                                                   MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                   MethodBase.GetCurrentMethod().Name, ex);
                     G.WerksEventLog.Write(LogLevel.WARN, strMsg);
                  }

                  G.VideoFileManager.LowAvailableFreeSpaceSinceQuotaChange +=
                      VideoFileManager_LowAvailableFreeSpaceSinceQuotaChange;

                  // Just to start time lines immediately.
                  G.CameraMgr.LiveVideoStreamingEnabled(true);

                  // Re-enabling restarts the watchdog countdown from zero, so time spent loading
                  // indexes does not count toward the timeout.
                  G.MainForm.Enable_Timer_Watchdog(true);
               } else {
                  G.MsgToEventLog("RestoreState, zero-length file", true);
               }
            } else {
               G.MsgToEventLog("RestoreState, Werks.ini file not found", false);
            }
            // Live view is set on the success, missing-file and empty-file paths; the catch below
            // sets it too, so the form leaves RestoreState in live view whatever happens inside
            // the try.
            DvssMode = DvssModes.LiveView;
         } catch (Exception ex) {
            DvssMode = DvssModes.LiveView;
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CMainForm.RestoreState() error, " +
                                                                        "restore aborted.  {0}", ex), true);
         } finally {
            // The reader is closed before the stream it wraps. Both references are nulled after
            // closing so neither is used again.
            if (sr != null) {
               sr.Close();
               sr = null;
            }

            if (fs != null) {
               fs.Close();
               fs = null;
            }
         }
         G.MsgToEventLog("RestoreState Completed", false);
         G.MsgToEventLog("", false);

         bRetVal = true;
         return bRetVal;
      }

      /// <summary>
      /// Timer_Update_Elapsed clears the flag before calling HideMe, so one request produces one
      /// hide, even when several requests arrive between ticks.
      /// </summary>
      public void HideModelessDialog() {
         /* Normal processing of this method would be to call the HideMe method directly on the modeless form
            but in this case the modeless form is currently in the middle of a BeginInvoke (for example it is animating
            to close)  so it could not process the HideMe command.  So we set a flag here and check it in the 
            Timer_Update_Elapsed event loop. */
         m_bHideModelessDialog = true;
      }

      /// <summary>
      /// Setting Enabled false and then true restarts the interval countdown from zero instead of
      /// leaving it partly elapsed. The extra Start has the same effect as Enabled = true. A null
      /// timer, such as after disposal, makes this a no-op.
      /// </summary>
      public void Enable_Timer_Watchdog(bool bEnable) {
         if (m_Timer_Watchdog != null) {
            if (bEnable) {
               m_Timer_Watchdog.Enabled = false;
               m_Timer_Watchdog.Enabled = true;
               m_Timer_Watchdog.Start();
            } else {
               m_Timer_Watchdog.Enabled = false;
               m_Timer_Watchdog.Stop();
            }
         }
      }

      /// <summary>
      /// Nulling the field after Dispose makes later Enable_Timer_Watchdog calls silently do
      /// nothing instead of touching a disposed timer.
      /// </summary>
      public void Dispose_Timer_Watchdog()
      {
          if (m_Timer_Watchdog != null)
          {
              m_Timer_Watchdog.Dispose();
              m_Timer_Watchdog = null;
          }
      }

      /// <summary>
      /// Restarts the update timer's countdown in the same way as Enable_Timer_Watchdog.
      /// Timer_Update_Elapsed uses this to stop and resume itself around each tick.
      /// </summary>
      public void Enable_Timer_Update(bool bEnable) {
         if (m_Timer_Update != null) {
            if (bEnable) {
               m_Timer_Update.Enabled = false;
               m_Timer_Update.Enabled = true;
               m_Timer_Update.Start();
            } else {
               m_Timer_Update.Enabled = false;
               m_Timer_Update.Stop();
            }
         }
      }

      /// <summary>
      /// After disposal the field is null, so Enable_Timer_Update and the tick handler's own
      /// restart calls do nothing.
      /// </summary>
      public void Dispose_Timer_Update()
      {
          if (m_Timer_Update != null)
          {
              m_Timer_Update.Dispose();
              m_Timer_Update = null;
          }
      }

      /// <summary>
      /// Runs on a System.Timers thread-pool thread, not the UI thread. The timer is stopped for
      /// the length of the handler and restarted at the end, so ticks cannot overlap.
      /// </summary>
      private void Timer_Update_Elapsed(object sender, ElapsedEventArgs e) {
         // Start-up holdoff: with a count of 3, the first two ticks only decrement and restart the
         // timer, and the third reaches zero, logs once and runs the body.
         if (m_s8TimerHoldoffCount > 0) {
            if (--m_s8TimerHoldoffCount == 0) {
               G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Starting MainForm 1-second timer"), false);
            } else {
               Enable_Timer_Update(true);
               return;
            }
         }
         Enable_Timer_Update(false);
         // Restarting the watchdog at the start and end of every tick means it elapses only if
         // ticks stop arriving, or one tick takes longer than the watchdog interval.
         Enable_Timer_Watchdog(true);

         // SignalTime is when the timer fired, not when this handler started, so delayed ticks
         // still compare against the time they were meant for.
         DateTime dtNow = e.SignalTime;

         // We normally don't receive 60 of these events every minute.  But in the 
         // case of when they are delayed or batched up this counter helps us keep
         // everything working on an absolute clock.
         if (dtNow.Minute != m_u8PreviousTimerMinute) {
            m_u8TicksThisMinute = 0;
            m_u8PreviousTimerMinute = (byte)dtNow.Minute;

            // Must have been a while.  Not every hour because we don't
            // want users to have to wait 3 minutes at each check.
            if ((dtNow - m_dtTimeOfLastPcTimeCheck) > TimeSpan.FromHours(4)) {
               UpdateNTPTimeChecker();
            }
         } else {
            m_u8TicksThisMinute++;
         }

         // The clock display is updated only while the form is visible and in live view.
         if (Visible && DvssMode == DvssModes.LiveView) {
            m_controlsPanel.UpdateDateTime(DateTime.Now,false);
         }

         if (m_bHideModelessDialog) {
            m_bHideModelessDialog = false;
            G.ModelessMsgBox.HideMe();
         }

         // The background error check is skipped while a login is required or in progress.
         if (!LoginManager.IsLoginRequired && !LoginManager.LoginInProgress) {
            G.BkgdErrorChecker.Timer_Update();
         }

         // The manual-arm and early-event countdowns share m_dtCountdownArmTime. Manual arming is
         // checked first, so while it is active the early-event countdown is not advanced.
         TimeSpan tsTimeToArm;
         TimeSpan tsTimeToEventFiring;
         if (m_bCountdownToManualAlertArmingActive) 
         {
            // Once the remaining time reaches zero or below, the countdown flag is cleared and the
            // end is logged. Otherwise the alerts panel shows the remaining duration, for example
            // 45 seconds left, formatted by G.GetFormattedTimeSpanDuration.
            tsTimeToArm = m_dtCountdownArmTime - dtNow; 
            if (tsTimeToArm.TotalSeconds <= 0) {
               m_bCountdownToManualAlertArmingActive = false;
               G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Manual alerts arm countdown ended, arming " +
                                                                           "alerts"), false);
            } else {
               m_controlsPanel.SettingsController.SetupAlerts(false, string.Format(CultureInfo.CurrentCulture,
                                                                                   Properties.Resources.
                                                                                        AlertsArmCountdown,
                                                                                   "" +
                                                                                   G.GetFormattedTimeSpanDuration(
                                                                                       tsTimeToArm,
                                                                                       TimeSpan.FromSeconds(0))),
                                                              null);
            }
         } else if (m_bCountdownToEarlyEventFiringActive) 
         {
            // Mirrors the manual-arm branch, but uses the early-event text resource and the
            // SetupAlerts overload without a bool argument.
            tsTimeToEventFiring = m_dtCountdownArmTime - dtNow;
            if (tsTimeToEventFiring.TotalSeconds <= 0) {
               m_bCountdownToEarlyEventFiringActive = false;
               G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture,
                                             "Early event arm countdown ended, firing event"), false);
            } else {
               m_controlsPanel.SettingsController.SetupAlerts(string.Format(CultureInfo.CurrentCulture,
                                                                            Properties.Resources.EventArmEarlyCountdown,
                                                                            G.GetFormattedTimeSpanDuration(
                                                                                tsTimeToEventFiring,
                                                                                TimeSpan.FromSeconds(0))), null);
            }
         }

         // turn this back on
         Enable_Timer_Watchdog(true);

         Enable_Timer_Update(true);
      }

      
      private void Timer_Watchdog_Elapsed(object sender, ElapsedEventArgs e) {
         // Either native or managed debugger detection stops the restart, so breakpoints that
         // stall the update tick do not kill the process.
         if (Kernel32.IsDebuggerPresent() || Debugger.IsAttached) {
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "DEBUG: The watchdog timer has elapsed.  We " +
                                                                        "normally restart Werks at this point, but a " +
                                                                        "debugger is attached, so we won't."), true);
            return; 
         }

         // RestartWerks is asked not to run the FFMpeg-at-exit thread for a watchdog restart.
         bool bRunFFMpegAtExitThread = false;
         RestartWerks("Watchdog Timer Event", bRunFFMpegAtExitThread);
      }

      
      /// <summary>
      /// The failure is logged and then rethrown with its original stack, so it still reaches the
      /// caller.
      /// </summary>
      private void OnAlertsActivated(object sender, EventArgs e) {
         try {
            G.Settings.ShowDialog(SettingsPageId.Alerts);
         } catch (Exception ex) {
            G.WerksEventLog.Write(LogLevel.WARN, "Exception in Settings: " + ex);
            throw;
         }
      }

      #region CMainForm - public - Alert arm/disarm Methods


      /// <summary>
      /// Any change in a camera's armed state refreshes the whole alerts summary, not just that
      /// camera.
      /// </summary>
      private void CameraMgr_OnAnyCameraAlertsArmedStatusChanged(object sender, EventArgs e) {
         UpdateAlertsGuiStatus();
      }

      
      public void UpdateAlertsGuiStatus() {
         // Calls from other threads are posted to the UI thread with BeginInvoke and return at
         // once, so the caller does not wait for the refresh.
         if (InvokeRequired) {
            BeginInvoke(new MethodInvoker(UpdateAlertsGuiStatus), null);
            return;
         }

         // this lock recurses but it's ok because if we have the lock it's technically already locked so we dont
         // have to wait
         if (Monitor.TryEnter(m_Lock_UpdateAlertsGui, 3000)) {
            try {
               bool bHaveAnyArmedCameras = false;

               // Scans camera indices from 0 to C.s8MaxSyriRenCams - 1, skipping empty slots, and
               // stops at the first camera with armed alerts. One armed camera is enough for the
               // armed summary.
               for (sbyte s8CameraIndex = 0; s8CameraIndex < C.s8MaxSyriRenCams; s8CameraIndex++) {
                  CCamera camera = G.CameraMgr.CameraIndex2Camera(s8CameraIndex);
                  if (camera != null && camera.bAlertsAreArmed) {
                     bHaveAnyArmedCameras = true;
                     break;
                  }
               }

               if (bHaveAnyArmedCameras) {
                  m_controlsPanel.SettingsController.SetupAlerts(true,
                                                                 Properties.Resources
                                                                           .MainForm_Alerts_AlertsManuallyArmed,
                                                                 Properties.Resources
                                                                           .MainForm_Alerts_QualifyingAlertsWillBeSent);
               } else {
                  m_controlsPanel.SettingsController.SetupAlerts(false,
                                                                 Properties.Resources.MainForm_Alerts_AlertsNotArmed,
                                                                 Properties.Resources
                                                                           .MainForm_Alerts_NoAlertsWillBeSent);
               }
            } catch (Exception ex) {
               // Errors while building the summary are logged, and the finally block still
               // releases the lock.
               FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog,
                                                          MethodBase.GetCurrentMethod(), ex);
            } finally {
               Monitor.Exit(m_Lock_UpdateAlertsGui);
            }
         }
      }

      #endregion
      #region CMainForm - public - "-" Interface Methods

      /// <summary>
      /// Exposes the form itself to callers that only hold the interface.
      /// </summary>
      public Form FormInstance {
         get { return this; }
      }

      /// <summary>
      /// Gets the PTZ Controller.
      /// </summary>
      /// <value>The PTZ Controller.</value>
      public IPtzController PtzController {
         get { return m_controlsPanel.PtzController; }
      }

      /// <summary>
      /// Gets the Volume Controller.
      /// </summary>
      /// <value>The Volume Controller.</value>
      public IVolumeController VolumeController {
         get { return m_controlsPanel.VolumeController; }
      }

      /// <summary>
      /// Gets the Playback Controller.
      /// </summary>
      /// <value>The Playback Controller.</value>
      public IPlaybackController PlaybackController {
         get { return m_controlsPanel.PlaybackController; }
      }

      /// <summary>
      /// Gets the Dvss Controller.
      /// </summary>
      /// <value>The Dvss Controller.</value>
      public IDvssController DvssController {
         // Returns the form itself; CMainForm implements IDvssController directly.
         get { return this; }
      }

      /// <summary>
      /// Gets the Images Layout Controller.
      /// </summary>
      /// <value>The Images Layout Controller.</value>
      public IImagesLayoutController ImagesLayoutController {
         get { return m_controlsPanel.ImagesLayoutController; }
      }

      /// <summary>
      /// Subscriptions go straight onto the controls panel's DvssController, so that controller
      /// raises the event and holds the handlers. Removal must pass the same delegate instance.
      /// </summary>
      event EventHandler<DvssModeChangedEventArgs> IDvssUIController.DvssModeChanged {
         add { m_controlsPanel.DvssController.DvssModeChanged += value; }
         remove { m_controlsPanel.DvssController.DvssModeChanged -= value; }
      }

      event EventHandler<DvssModeChangingEventArgs> IDvssUIController.DvssModeChanging {
         add { m_controlsPanel.DvssController.DvssModeChanging += value; }
         remove { m_controlsPanel.DvssController.DvssModeChanging -= value; }
      }

      /// <summary>
      /// Forwarded unchanged to the controls panel's DvssController.
      /// </summary>
      void IDvssUIController.UpdateGui() {
         m_controlsPanel.DvssController.UpdateGui();
      }

      #endregion

      /// <summary>
      /// There must not be race condition when get the login manager instance.
      /// </summary>		
      public SyriRen.Werks.CommonTypes.ILoginManager LoginManager {
         // Two threads may both see null and each build a LoginManager. CompareExchange stores
         // only the first, the other instance is discarded, and every caller gets the stored one.
         get {
            if (m_loginLogoutManager == null) {
               ILoginManager tempManager = new LoginManager(G.RemoteViewing, this);
               Interlocked.CompareExchange(ref m_loginLogoutManager, tempManager, null);
            }

            return m_loginLogoutManager;
         }
      }

      #region TimeLineSplitter events - private
      /// <summary>
      /// Computes the timeline panel height this move would produce: Panel2 height minus how far
      /// the splitter moves down. With Panel2 at 200, SplitterDistance 400 and SplitY 450, the
      /// result is 150.
      /// </summary>
      private void OnTimeLineSplitterMoving(object sender, SplitterCancelEventArgs e) {
         int iTimeLinePanelHeight = m_splitContainer.Panel2.Height - (e.SplitY - m_splitContainer.SplitterDistance);

         int iMinTimeLineHeight = G.TimeLine.GetMinHeightForCurrentCameras();
         // A move outside the camera-dependent limits is cancelled. A snap to the nearest limit is
         // posted with BeginInvoke so that it runs after this event has finished.
         if (iTimeLinePanelHeight < iMinTimeLineHeight) {
            e.Cancel = true;
            BeginInvoke(new MethodInvoker(SetTimeLineContainerMinSize));
         } else {
            int iMaxTimeLineHeight = G.TimeLine.GetMaxHeightForCurrentCameras();
            if (iTimeLinePanelHeight > iMaxTimeLineHeight) {
               e.Cancel = true;
               BeginInvoke(new MethodInvoker(SetTimeLineContainerMaxSize));
            }
         }
      }

      private void SetTimeLineContainerMinSize() {
         // Places the splitter so that Panel2 gets exactly the minimum height: a 700-pixel
         // container with a 4-pixel splitter and a 180 minimum gives a distance of 516.
         m_splitContainer.SplitterDistance = m_splitContainer.Height - m_splitContainer.SplitterWidth -
                                             G.TimeLine.GetMinHeightForCurrentCameras();
      }

      private void SetTimeLineContainerMaxSize() {
         // Same calculation as the minimum case, using the maximum timeline height instead.
         m_splitContainer.SplitterDistance = m_splitContainer.Height - m_splitContainer.SplitterWidth -
                                             G.TimeLine.GetMaxHeightForCurrentCameras();
      }


      private void OnTimeLineSplitterMoved(object sender, SplitterEventArgs e) {
         // Ignored until initialisation is complete, so moves during layout set-up do not trigger
         // relayouts.
         if (!m_bInitComplete) {
            return;
         }

         // Relayout first, then invalidate the video container without its children, so it
         // repaints with the new layout.
         RefreshImagesLayout();
         VideoWindowContainer.Invalidate(false);
      }
      #endregion

      #region IObjectCreateDestroyObserver Members
      /// <summary>
      /// Both observer notifications are forwarded unchanged to m_observersController.
      /// </summary>
      void IObjectCreateDestroyObserver.NotifyObjectCreated(object sender, bool initialized) {
         m_observersController.NotifyObjectCreated(sender, initialized);
      }

      void IObjectCreateDestroyObserver.NotifyObjectDestroying(object sender) {
         m_observersController.NotifyObjectDestroying(sender);
      }

      /// <summary>
      /// Notifies the <paramref name="target"/> component object about components
      /// that are created, initialized or constructed and is about to be destroyed.
      /// </summary>
      /// <param name="target"></param>
      /// <param name="destroyingObjects"></param>
      private void NotifyObjectsDestroying(object target, params object[] destroyingObjects) {
         // A target that does not implement the observer interface gets no notifications.
         // Otherwise each object is reported in argument order, and an empty list sends nothing.
         IObjectCreateDestroyObserver observer = target as IObjectCreateDestroyObserver;
         if (observer != null) {
            foreach (object obj in destroyingObjects) {
               observer.NotifyObjectDestroying(obj);
            }
         }
      }

      #endregion
      #region IMainForm members

      /// <summary>
      /// Explicit IMainForm members forward to the Form's own Activated, Location and Width, so
      /// interface callers act on this form directly.
      /// </summary>
      event EventHandler IMainForm.Activated {
         add { Activated += value; }
         remove { Activated -= value; }
      }

      Point IMainForm.Location {
         get { return Location; }
         set { Location = value; }
      }

      int IMainForm.Width {
         get { return Width; }
         set { Width = value; }
      }

      #endregion
   }
}
