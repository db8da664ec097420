using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    public partial class CMainForm : Form, IMainForm, IModalMessagesManager, ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController, IObjectCreateDestroyObserver
    {
        #region member variables
        Controls.ControlsPanel m_controlsPanel = null;

        bool m_bShowCloseWarning;
        bool m_bShowDiagnosticsTestWarning;

        DvssModes m_DvssMode;

        bool m_bStartUpHidden;
        bool m_bStartUpFullscreen;
        bool m_bAdjustStreamResolution;
        int m_s32EmailVideoFrameDelay_Msec;

        string m_preferredRenderer;

        NetworkConnectionTypes m_NetworkConnectionType;

        bool m_bFirstRunWizardComplete;
        public UInt16 m_RecordingQueueDepth;
        bool m_displayNewFeatureInfo;

        PbRenderOverloadAction m_PbRenderOverloadAction;

        TimeSpan m_AlertArmExitDelay;

        DateTime m_dtAutoRestartTime = DateTime.Now;
        bool m_bAutoRestartEnabled;

        PersObj m_PersObj;
        Byte m_u8InstanceNum;

        String m_settingsFileLastSaveTimeString;
        String m_settingsFileTimeZoneName;

        bool m_savingState = false;

        ILoginManager m_loginLogoutManager;

        DateTime m_settingsFileLastSaveTime;
        #endregion member variables

        #region properties
        public bool StartUpHidden
        {
            get { return m_bStartUpHidden; }
            set { m_bStartUpHidden = value; }
        }
        public bool StartUpFullscreen
        {
            get { return m_bStartUpFullscreen; }
            set { m_bStartUpFullscreen = value; }
        }
        public bool AdjustStreamResolution
        {
            get { return m_bAdjustStreamResolution; }
            set { m_bAdjustStreamResolution = value; }
        }
        public NetworkConnectionTypes NetworkConnectionType
        {
            get { return m_NetworkConnectionType; }
            set { m_NetworkConnectionType = value; }
        }
        public TimeSpan AlertArmExitDelay
        {
            get { return m_AlertArmExitDelay; }
            set { m_AlertArmExitDelay = value; }
        }
        public DvssModes DvssMode
        {
            get { return m_DvssMode; }
            set { SetDvssModeUI( value ); }
        }
        public IVolumeController VolumeController
        {
            get
            {
                return m_controlsPanel.VolumeController;
            }
        }
        #endregion properties

        #region public member functions

        /// <summary>
        /// Writes the main form's settings and then every component's state to a temporary file,
        /// and swaps it in for the settings file only if the whole sequence finished without an
        /// exception. A failed save therefore leaves the previous settings file untouched.
        /// </summary>
        public void SaveState()
        {
            // Guards against re-entrant saves, for example a timer or message pumped during a
            // component's SaveState calling back in. The flag is cleared in the finally block, so
            // a failed save never blocks the next one.
            if ( m_savingState )
            {
                G.WerksEventLog.Write( LogLevel.Critical_2, "SaveState: Already saving." );
                return;
            }

            m_savingState = true;

            bool bSaved = false;
            G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "SaveState Started" ), false );

            string tempName = Path.Combine( G.GetSettingsPerApplicationFolder(), CPers.strPersistenceFilename + ".tmp" );

            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // FileMode.Create truncates any temporary file left behind by an earlier failed
                // replace, so stale content is never carried over.
                fs = new FileStream( tempName, FileMode.Create, FileAccess.Write );
                sw = new StreamWriter( fs );

                // The version line comes first, ahead of every statement line.
                CPers.WriteVersion( sw );

                {
                    m_settingsFileLastSaveTime = DateTime.Now;
                    m_settingsFileLastSaveTimeString = ConvertSettingsFileSaveTimeToString( m_settingsFileLastSaveTime );

                    // Each statement line has the form object:instance:subobject:value, formatted
                    // with the invariant culture so numbers read back the same on any locale. For
                    // example, a window left edge of 120 is written with the WinLoc_X subobject
                    // and the value 120.
                    var strx = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.LastSaveTime, m_settingsFileLastSaveTimeString );
                    sw.WriteLine( strx ); // This is the action of writing the PersistenceStatement line to the file itself.
                }

                {
                    // The zone name is chosen by the daylight-saving state at save time, so the
                    // same machine can write either the standard or the daylight name.
                    m_settingsFileTimeZoneName = DateTime.Now.IsDaylightSavingTime() ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;
                    var strx = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TimeZoneName, m_settingsFileTimeZoneName );
                    sw.WriteLine( strx ); // This is the action of writing the PersistenceStatement line to the file itself.
                }

                var s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinLoc_X, DesktopBounds.Left );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinLoc_Y, DesktopBounds.Top );
                sw.WriteLine( s );

                // The saved width is never less than 935 and the height never less than 690. A
                // window shrunk to 800 by 600 is saved as 935 by 690.
                int width = 935 > DesktopBounds.Width ? 935 : DesktopBounds.Width;
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinWidth, width );
                sw.WriteLine( s );

                int height = 690 > DesktopBounds.Height ? 690 : DesktopBounds.Height;
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.WinHeight, height );
                sw.WriteLine( s );

                // The system shutdown and user exit warnings are always saved as false, whatever
                // their current state.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowSystemShutdownWarning, false );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowUserExitWarning, false );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowCloseWarning, m_bShowCloseWarning );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowStandbyWarning, false ); // force to not show warning, as now user does not have to manually put system to standby
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowDiagnosticsTestWarning, m_bShowDiagnosticsTestWarning );
                sw.WriteLine( s );

                // The file stores whether to show the warning, which is the inverse of the
                // dialog's do-not-show-again flag.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.ShowCameraLocationWarning, !CameraLocationWarningDialog.CameraLocationCheck.DoNotShowAgain );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.DvssMode, m_DvssMode );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AutoRestartEnabled, m_bAutoRestartEnabled );
                sw.WriteLine( s );

                // Only hour and minute are kept; the date part of the restart time is dropped. The
                // format uses the current culture, but the HH:mm pattern yields digits and a
                // colon.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AutoRestartTime, m_dtAutoRestartTime.ToString( "HH:mm" ) );
                sw.WriteLine( s );

                // This reads the queue depth through G.MainForm rather than this instance.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.RecordingQueueDepth, G.MainForm.m_RecordingQueueDepth );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.StartUpHidden, m_bStartUpHidden );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.StartUpFullscreen, m_bStartUpFullscreen );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AdjustStreamResolution, m_bAdjustStreamResolution );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.EmailVideoFrameDelay, m_s32EmailVideoFrameDelay_Msec );
                sw.WriteLine( s );

                // The tip-of-the-day mode and next tip are always written as 0.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TipOfTheDayMode, 0 );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.TipOfTheDayNextTip, 0 );
                sw.WriteLine( s );

                // Lines starting with "/" hold explanatory text listing the accepted values for
                // the statement that follows.
                string sPR = string.Format( CultureInfo.InvariantCulture, "/ {0}:  VMR7-Windowless, VMR7-CustomAllocatorPresenter", Resources.MainForm_PreferredRendererTypes );
                sw.WriteLine( sPR );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.PreferredRenderer, m_preferredRenderer );
                sw.WriteLine( s );

                // An undefined connection type is replaced with HomePlug before it is saved. This
                // changes the live property too, not only the file.
                if ( m_NetworkConnectionType == NetworkConnectionTypes.Undefined )
                {
                    NetworkConnectionType = NetworkConnectionTypes.HomePlug;
                }
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.NetworkConnectionType, m_NetworkConnectionType );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.FirstRunWizardComplete, m_bFirstRunWizardComplete );
                sw.WriteLine( s );

                sPR = string.Format( CultureInfo.InvariantCulture, "/ {0}: ReduceSpeed or KeyFrameOnly", Resources.MainForm_PlaybackOverloadRendererActionTypes );
                sw.WriteLine( sPR );
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.PbRenderOverloadAction, m_PbRenderOverloadAction );
                sw.WriteLine( s );

                // Only the Minutes component is saved, so hours and seconds of the delay are lost.
                // For example, 1 hour 5 minutes is saved as 5.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AlertArmExitDelay, m_AlertArmExitDelay.Minutes );
                sw.WriteLine( s );

                var armedAlertsExist = false;

                // This is always written as false.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.AlertsManuallyArmedOnShutdown, armedAlertsExist );
                sw.WriteLine( s );

                // This throws if the controls panel has not been created. The catch block then
                // logs the error and the save is abandoned.
                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.Volume, m_controlsPanel.VolumeController.Volume );
                sw.WriteLine( s );

                s = string.Format( CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, CMainForm.PersSubObj.DisplayNewVersionFeatures, m_displayNewFeatureInfo );
                sw.WriteLine( s );

                // Component sections follow the main form's statements in this fixed order, and
                // each one writes to the same open writer.
                m_loginLogoutManager.SaveState( sw );

                sw.WriteLine( "/" );

                G.RemoteViewing.SaveState( sw );

                G.Settings.SaveState( sw );
                G.DiskUsageForm.SaveState( sw );
                G.TimeLine.SaveState( sw );
                G.WindowMgr.SaveState( sw );
                G.VideoFileManager.SaveState( sw );
                G.Mail.SaveState( sw );
                SyriRen.Werks.Utilities.SaveImage.SaveState( sw );

                WerksUpdates.SaveState( sw );
                WerksMessages.SaveState( sw );
                FirmwareDevicesNeedingNewSoftwarePassword.SaveState( sw );

                CameraStatusRequestMonitor.SaveState( sw );

                G.CameraMgr.SaveState( sw );
                SyriRen.Werks.Wasatch.DormeRaManager.SaveState( sw );

                SyriRen.Werks.Alerts.AlertSounds.SaveState( sw );
                SyriRen.Werks.Alerts.AlertsManager.SaveState( sw );

                // The watchdog timer is paused so the segment index save cannot trigger re-entrant
                // timer work. If SaveAllSegmentsIndexes throws, the re-enable below is skipped and
                // the timer stays off.
                G.MainForm.Enable_Timer_Watchdog( false ); // prevent re-entrant calls

                // Make sure significant events are already in an index file (on disk).
                G.VideoFileManager.SaveAllSegmentsIndexes( null );

                // Re-enable main form timers now that any re-entrant calls have occurred.
                G.MainForm.Enable_Timer_Watchdog( true ); // enable it
                G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "SaveState Completed" ), false );
                // This is set only after every component has written and the indexes are saved. It
                // is the sole condition for replacing the real file.
                bSaved = true;
            }
            catch ( Exception ex )
            {
                // Any exception aborts the rest of the save. bSaved stays false, so the partial
                // temporary file is not swapped in.
                G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture, "CMainForm.SaveState() error:  {0}", ex ), true );
            }
            finally
            {
                // The writer is flushed before the stream so that its buffered text reaches the
                // file before the stream is closed.
                if ( sw != null )
                {
                    sw.Flush();
                }

                if ( fs != null )
                {
                    fs.Flush();
                }

                if ( sw != null )
                {
                    sw.Close();
                    sw = null;
                }

                if ( fs != null )
                {
                    fs.Close();
                    fs = null;
                }

                // The writer and stream are already closed at this point, so the temporary file is
                // no longer locked when it is replaced or moved.
                if ( bSaved )
                {
                    // Only copy the .tmp back to the actual file if the file has successfully saved so far, to avoid overwriting a correct .werks file at next save.
                    try
                    {
                        string actualFilename = Path.Combine( G.GetSettingsPerApplicationFolder(), CPers.strPersistenceFilename );

                        if ( File.Exists( actualFilename ) )
                        {
                            // File.Replace needs an existing destination, so a first save falls
                            // back to File.Move. No backup file is kept, and metadata merge errors
                            // are ignored.
                            File.Replace( tempName, actualFilename, null, true );
                        }
                        else
                        {
                            File.Move( tempName, actualFilename );
                        }
                    }
                    catch
                    {
                        // File.Replace has failed.  A .werks.tmp file may still remain.
                    }
                }

                // This is cleared on every path, including when the save or the swap failed.
                m_savingState = false;
            }
        }
        #endregion public member methods
    }
}
