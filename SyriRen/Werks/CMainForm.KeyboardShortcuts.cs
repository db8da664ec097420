/*
 * Handles keyboard and mouse window messages for the main form, and holds a few helpers and
 * settings-time accessors. ProcessKey resets the access-control timer on button presses and
 * key-downs. It drops keys when focus is outside the form, then dispatches in two passes: first
 * shortcuts that work in any DvssMode, then playback, timeline and calendar shortcuts that run
 * only while DvssMode is Search. A mode change in the first pass decides whether the second pass
 * runs. The remaining members position windows, flip per-camera playback, start test crashes on
 * background threads, and convert settings-file save times to and from XML date strings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks
{
    public partial class CMainForm : Form, IMainForm, IModalMessagesManager, ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController, IDvssController, IDvssUIController, IObjectCreateDestroyObserver
    {
        /// <summary>
        /// Filters one window message and reports whether it was consumed. Only WM_KEYDOWN reaches
        /// the shortcut tables. The result is true only in the few branches that set handled, so
        /// most shortcuts run their action but still return false.
        /// </summary>
        private bool ProcessKey(ref Message m)
        {
            Keys key;
            // Starts false and is set only by specific branches; every key no branch marks returns
            // false.
            bool handled = false;

            // Compared with == against Control.ModifierKeys, so a Ctrl+Shift shortcut fires only
            // while Alt is up; holding Alt as well makes the match fail.
            const Keys CONTROL_AND_SHIFT = Keys.Control | Keys.Shift;

            //Catch mouse-input wakeup
            if (m.Msg == WM_RBUTTONDOWN || m.Msg == WM_LBUTTONDOWN)
            {
                // Button presses count as activity too, but they then return at the next check
                // because they are not WM_KEYDOWN.
                G.Password.AccessControlObject.AutoAuthenticateTimer_ResetTimerIfActive();
            }

            if (m.Msg != WM_KEYDOWN) return handled;

            // Every key-down resets the timer, even one the focus check below then rejects.
            G.Password.AccessControlObject.AutoAuthenticateTimer_ResetTimerIfActive();

            // GetFocus gives the focused window of this thread, and IsChild accepts any descendant
            // of the form, so keys typed into child controls still count. Focus in some other
            // top-level window makes the method return false without acting.
            IntPtr focus = SyriRen.Interop.User32.GetFocus();
            if (!this.Focused && !SyriRen.Interop.User32.IsChild(this.Handle, focus))
            {
                return false;
            }

            // For WM_KEYDOWN the virtual-key code is in the low 16 bits of WParam. Modifiers are
            // not part of it and are read from Control.ModifierKeys in each case.
            key = (Keys)(m.WParam.ToInt32() & 0xFFFF);

            // First pass: shortcuts that work in any DvssMode.
            switch (key)
            {
                // Ctrl+Shift+W and Ctrl+Shift+H need exactly those two modifiers; with Alt also
                // held they do nothing.
                case Keys.W://Ctrl+shift+W
                    if(Control.ModifierKeys == CONTROL_AND_SHIFT)
                        SetDefaultWindowPositions();
                    break;
                case Keys.H://Ctrl+shift+H
                    if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                        UserRequestedHide();
                    break;
                // Escape only leaves full screen; in Normal layout it does nothing.
                case Keys.Escape:
                    if (G.WindowMgr.ActiveWindowLayoutMode == WindowLayoutMode.FullScreen)
                        G.WindowMgr.ActiveWindowLayoutMode = WindowLayoutMode.Normal;

                    break;

                // Ctrl without Shift (Alt allowed) starts the background device search and
                // Ctrl+Shift restarts it. Any other combination, including no modifiers, refreshes
                // the form.
                case Keys.F5:
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control
                        && (Control.ModifierKeys & Keys.Shift) != Keys.Shift)
                    {
                        DormeRaManager.StartDeviceSearchBackgroundAsync();
                    }
                    else if (((Control.ModifierKeys & Keys.Control) == Keys.Control) && ((Control.ModifierKeys & Keys.Shift) == Keys.Shift))
                    {
                        DormeRaManager.StartDeviceSearchRestartAsync();
                    }
                    else
                    {
                        Refresh();
                    }
                    break;

                // F6 and F7 each switch only from the opposite mode, so F7 while already in
                // Search, or F6 in LiveView, does nothing and leaves handled false.
                case Keys.F6:
                    if (DvssMode == DvssModes.Search)
                    {
                        DvssMode = DvssModes.LiveView;
                        handled = true;
                    }
                    break;
                // Entering Search here means the Search-mode pass below also runs for this same F7
                // press, where F7 falls to the default case.
                case Keys.F7:
                    if (DvssMode == DvssModes.LiveView)
                    {
                        DvssMode = DvssModes.Search;
                        handled = true;
                    }
                    break;

                case Keys.F8:
                    // The settings dialog opens only after initialization is complete; before that
                    // F8 does nothing and is not handled.
                    if (m_bInitComplete)
                    {
                        try
                        {
                            G.Settings.ShowDialog();
                        }
                        catch (Exception e)
                        {
                            G.WerksEventLog.Write(LogLevel.Error, "Exception in Settings: " + e);
                            // The exception is logged and rethrown, so it leaves ProcessKey and
                            // handled is never set.
                            throw; // For FXCop 
                        }
                        handled = true;
                    }
                    break;
                
                case Keys.F11://toggle in/out of full screen
                    // Shift alone toggles the hidden-controls mode and no modifiers at all toggles
                    // the layout; any combination with Ctrl or Alt makes F11 do nothing.
                    if ((Control.ModifierKeys & Keys.Control) != Keys.Control
                        && (Control.ModifierKeys & Keys.Shift) == Keys.Shift
                        && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                    {
                        ToggleHiddenControlsMode();
                        handled = true;
                    }
                    else if ((Control.ModifierKeys & Keys.Control) != Keys.Control
                        && (Control.ModifierKeys & Keys.Shift) != Keys.Shift
                        && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                    {
                        if (G.WindowMgr.ActiveWindowLayoutMode == WindowLayoutMode.Normal)
                        {
                            G.WindowMgr.ActiveWindowLayoutMode = WindowLayoutMode.FullScreen;
                        }
                        else
                        {
                            // Any layout other than Normal, not only FullScreen, is switched back
                            // to Normal.
                            G.WindowMgr.ActiveWindowLayoutMode = WindowLayoutMode.Normal;
                        }
                        handled = true;
                    }
                    break;

                // The all-three test must come first, because Ctrl+Shift+Alt also satisfies both
                // the Ctrl+Alt and the Ctrl+Shift tests below. Ctrl+Alt starts the native test
                // crash and Ctrl+Shift writes a minidump; F12 with fewer modifiers does nothing.
                case Keys.F12:
                    //CNHMF-244.  Let's create a memory dump
                    if (((Control.ModifierKeys & Keys.Control) == Keys.Control) 
                        && ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        && ((Control.ModifierKeys & Keys.Alt) == Keys.Alt))
                    {
                        // The crash runs on a separate background thread, not inside this message
                        // handler.
                        CrashApplicationOnDotNetWorkerThread_Managed();
                    }
                    else if (((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        && ((Control.ModifierKeys & Keys.Alt) == Keys.Alt))
                    {
                        CrashApplicationOnDotNetWorkerThread_Native();
                    }
                    else if (((Control.ModifierKeys & Keys.Control) == Keys.Control)
                         && ((Control.ModifierKeys & Keys.Shift) == Keys.Shift))
                    {
                        // NoUI and Continue are passed together with WriteMiniDump; the dump
                        // includes data segments, indirectly referenced memory and thread info.
                        ReportCrash.GenerateMiniDump(ReportCrash.Options.NoUI | ReportCrash.Options.WriteMiniDump | ReportCrash.Options.Continue, ReportCrash.MiniDumpType.MiniDumpWithDataSegs | ReportCrash.MiniDumpType.MiniDumpWithIndirectlyReferencedMemory | ReportCrash.MiniDumpType.MiniDumpWithThreadInfo);

                    }
                    break;

                case Keys.Insert:
                    if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                    {
                        try
                        {
                            // The using block disposes the form after the modal ShowDialog
                            // returns. Exceptions from creating or showing it are logged and
                            // swallowed here, unlike the F8 path, which rethrows.
                            using (BandwidthTestForm testForm = new BandwidthTestForm())
                            {
                                if (testForm != null)
                                {
                                    testForm.ShowDialog(this);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Exception in showing BandwidthTestForm, {0}", e), true);
                        }
                    }
                    break;

                case Keys.Return:
                    // Exactly Ctrl+Enter. An existing full-view window takes priority and is
                    // toggled; only when there is none is the selected camera's window toggled.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        if (G.WindowMgr != null)
                        {
                            if (G.WindowMgr.FullViewWindow != null)
                            {
                                G.WindowMgr.FullViewWindow.ToggleFullView();
                            }
                            else
                            {
                                // An unknown camera number, or a camera without a window, is
                                // skipped by the null checks below.
                                CCamera camera = G.CameraMgr.CameraNumber2Camera(G.WindowMgr.SelectedCameraNumber);

                                if (camera != null && camera.MyWindow != null)
                                {
                                    camera.MyWindow.ToggleFullView();
                                }
                            }
                        }
                    }
                    break;

                // Ctrl+Tab moves the selection forward and Ctrl+Shift+Tab backward, wrapping at
                // both ends; with zero or one camera nothing happens.
                case Keys.Tab:
                    if ((Control.ModifierKeys == Keys.Control) ||
                        Control.ModifierKeys == (Keys.Shift | Keys.Control))
                    {
                        byte u8NumCameras = G.CameraMgr.u8NumCameraObjects;
                        if (u8NumCameras > 1 && G.WindowMgr != null)
                        {
                            // +1 for Ctrl alone, -1 when Shift is also held.
                            sbyte direction = Control.ModifierKeys == Keys.Control ? (sbyte)1 : (sbyte)(-1);

                            sbyte activeCamNum = G.WindowMgr.SelectedCameraNumber;
                            // Camera numbers are treated as 1-based. With 4 cameras: selected 1
                            // going back selects 4, selected 4 going forward selects 1, selected 2
                            // going forward selects 3.
                            if (activeCamNum == 1 && direction < 0)
                                G.WindowMgr.SelectWindow((sbyte)u8NumCameras, true);
                            else if (activeCamNum == u8NumCameras && direction > 0)
                                G.WindowMgr.SelectWindow((sbyte)1, true);
                            else
                                G.WindowMgr.SelectWindow((sbyte)(activeCamNum + direction), true);
                        }
                    }
                    break;
            }

            //Always check for ctrl+shift+M
            if (DvssMode == DvssModes.LiveView)
            {
                // Ctrl+Shift+M from LiveView enters Search. Clearing key stops the Search-mode
                // pass below from reading the same M and switching straight back to LiveView.
                if (key == Keys.M && Control.ModifierKeys == CONTROL_AND_SHIFT)
                {
                    DvssMode = DvssModes.Search;
                    key = Keys.None;
                }
            }

            //If we're not in search mode, ignore the search shortcuts
            if (DvssMode == DvssModes.Search)
            {
                // Second pass, reached only in Search mode, which F7 or Ctrl+Shift+M may have
                // entered in this same press. F6 leaves Search in the first pass, so that press
                // skips this pass.
                switch (key)
                {
                    // These keys fall into an empty case and trigger no action in Search mode.
                    // Some of them, such as H and Insert, may still have acted in the first pass.
                    case Keys.Select:
                    case Keys.Print:
                    case Keys.Execute:
                    case Keys.Snapshot:
                    case Keys.Insert:
                    case Keys.Help:
                    case Keys.D0:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.RButton:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.LButton | Keys.RButton:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.MButton:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.LButton | Keys.MButton:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.RButton | Keys.MButton:
                    case Keys.Back | Keys.ShiftKey | Keys.Space | Keys.LButton | Keys.RButton | Keys.MButton:
                    case (Keys)0x40:
                    case Keys.A:
                    case Keys.D:
                    case Keys.E:
                    case Keys.G:
                    case Keys.H:
                    case Keys.I:
                    case Keys.J:
                    case Keys.K:
                    case Keys.L:
                    case Keys.O:
                    case Keys.Q:
                    case Keys.R:
                    case Keys.Multiply:
                    case Keys.Separator:
                    case Keys.Oemcomma:
                        break;
                    case Keys.C:
                        // Ctrl+Shift+C, N and P each act only with exactly that pair of modifiers.
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            G.TimeLine.CenterCursorPos();
                        break;

                    case Keys.N:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            G.TimeLine.GoToNow();
                        break;

                    case Keys.P:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            m_controlsPanel.PlaybackController.PlayForward();
                        break;

                    // Space plays forward whatever modifiers are held.
                    case Keys.Space:
                        m_controlsPanel.PlaybackController.PlayForward();
                        break;

                    case Keys.S:
                        // Pauses only when playback is currently Play_Fwd; in any other state
                        // Ctrl+Shift+S does nothing.
                        if ((Control.ModifierKeys == CONTROL_AND_SHIFT) && (m_controlsPanel.PlaybackController.PlaybackState == PlaybackStates.Play_Fwd))
                            m_controlsPanel.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                        break;

                    case Keys.T:
                        // T and U both call ProtectCurrentSegments with true first and differ only
                        // in the second argument.
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            G.TimeLine.ProtectCurrentSegments(true, true);
                        break;

                    case Keys.U:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            G.TimeLine.ProtectCurrentSegments(true, false);
                        break;

                    case Keys.Delete:
                        // Delete acts with any modifiers held, including none.
                        G.TimeLine.DeleteCurrentSegments(true);
                        break;

                    case Keys.M:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                        {
                            DvssMode = DvssModes.LiveView;
                        }
                        break;

                    case Keys.Add:
                    case Keys.Oemplus:
                        // Exactly Ctrl steps the jog wheel one step; any other modifier state,
                        // including none, zooms the timeline.
                        if (Control.ModifierKeys == Keys.Control)
                            m_controlsPanel.PlaybackController.BumpJogWheel(1);
                        else
                            G.TimeLine.ZoomIn();
                        break;

                    case Keys.Subtract:
                    case Keys.OemMinus:
                        if (Control.ModifierKeys == Keys.Control)
                        {
                            m_controlsPanel.PlaybackController.BumpJogWheel(-1);
                            // Only this Ctrl branch marks the key handled; the zoom branches and
                            // the plus-key jog step leave it false.
                            handled = true;
                        }
                        else
                            G.TimeLine.ZoomOut();
                        break;

                    case Keys.D1:
                    case Keys.NumPad1:
                        // Ctrl+Shift with a top-row or keypad digit toggles playback for that
                        // camera number; D0 and NumPad0 are not mapped to a camera.
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(1);
                        break;

                    case Keys.D2:
                    case Keys.NumPad2:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(2);
                        break;

                    case Keys.D3:
                    case Keys.NumPad3:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(3);
                        break;

                    case Keys.D4:
                    case Keys.NumPad4:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(4);
                        break;

                    case Keys.D5:
                    case Keys.NumPad5:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(5);
                        break;

                    case Keys.D6:
                    case Keys.NumPad6:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(6);
                        break;

                    case Keys.D7:
                    case Keys.NumPad7:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(7);
                        break;

                    case Keys.D8:
                    case Keys.NumPad8:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(8);
                        break;

                    case Keys.D9:
                    case Keys.NumPad9:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            ToggleCameraEnabled_Playback(9);
                        break;

                    case Keys.Next: //for calendar CONTROL
                        // Keys.Next is Page Down. It moves the calendar date one day forward
                        // whether or not the calendar has focus, and marks the key handled only
                        // when it does.
                        if (m_controlsPanel.PlaybackController.CalendarContainsFocus)
                        {
                            handled = true;
                        }

                        m_controlsPanel.PlaybackController.SetCalendarDate(m_controlsPanel.PlaybackController.CalendarDate.AddDays(1), true);
                        break;

                    case Keys.Prior://for calendar CONTROL
                        // Page Up works the same way, one day back.
                        if (m_controlsPanel.PlaybackController.CalendarContainsFocus)
                        {
                            handled = true;
                        }

                        m_controlsPanel.PlaybackController.SetCalendarDate(m_controlsPanel.PlaybackController.CalendarDate.AddDays(-1), true);
                        break;

                    case Keys.End:
                    case Keys.Home:
                        // Home and End take no action here beyond marking handled while the
                        // calendar has focus.
                        if (m_controlsPanel.PlaybackController.CalendarContainsFocus)
                        {
                            handled = true;
                        }
                        break;

                    case Keys.Left:
                        // Arrow keys are left to the calendar while it has focus. Otherwise Shift
                        // scrolls, Ctrl steps back one keyframe interval, no modifier pauses and
                        // then jumps to the previous segment start, and Ctrl+Shift pages; any
                        // combination with Alt does nothing.
                        if (!(m_controlsPanel.PlaybackController.CalendarContainsFocus))
                        {
                            if (Control.ModifierKeys == Keys.Shift)
                                G.TimeLine.ScrollLeft();
                            else if (Control.ModifierKeys == Keys.Control)
                                G.CameraMgr.Playback_BackupOneKeyframeInterval();
                            else if ((Keys)Control.ModifierKeys == Keys.None)
                            {
                                // Sets Paused_Fwd before the jump back; Ctrl+Shift+B below runs
                                // these same two calls in the same order.
                                G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                                G.CameraMgr.Playback_BackupToPrevSegmentStart();
                            }
                            else if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                                G.TimeLine.PageLeft();
                        }
                        break;

                    case Keys.B:
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                        {
                            G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                            G.CameraMgr.Playback_BackupToPrevSegmentStart();
                        }
                        break;

                    case Keys.Down:
                        // Down scrolls the timeline left and Up scrolls it right, with any
                        // modifiers held.
                        if (!(m_controlsPanel.PlaybackController.CalendarContainsFocus))
                        {
                            G.TimeLine.ScrollLeft();
                        }
                        break;

                    case Keys.Right:
                        // Mirrors Left with two differences: the no-modifier step goes to the next
                        // segment start without pausing first, and Ctrl advances one frame rather
                        // than one keyframe interval.
                        if (!(m_controlsPanel.PlaybackController.CalendarContainsFocus))
                        {
                            if (Control.ModifierKeys == Keys.Shift)
                                G.TimeLine.ScrollRight();
                            else if (Control.ModifierKeys == Keys.Control)
                                G.CameraMgr.Playback_GoForwardOneFrame();
                            else if ((Keys)Control.ModifierKeys == Keys.None)
                            {
                                G.CameraMgr.Playback_AdvanceToNextSegmentStart();
                            }
                            else if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                                G.TimeLine.PageRight();
                        }

                        break;

                    case Keys.F:
                        // Ctrl+Shift+F gives the same jump as Right with no modifiers.
                        if (Control.ModifierKeys == CONTROL_AND_SHIFT)
                            G.CameraMgr.Playback_AdvanceToNextSegmentStart();
                        break;

                    case Keys.Up:
                        if (!(m_controlsPanel.PlaybackController.CalendarContainsFocus))
                        {
                            G.TimeLine.ScrollRight();
                        }
                        break;

                    default:
                        break;
                }
            }

            return handled;
        }


        /// <summary>
        /// Puts the main form at the screen origin and places the disk usage form from sizes alone.
        /// x is that form's own width minus 10; y is the main form height minus its height minus
        /// 10. Example: a 300×200 disk form and a 900-high main form give (290, 690).
        /// </summary>
        private void SetDefaultWindowPositions()
        {
            int margin = 10;

            G.MainForm.Location = new Point(0, 0);

            int width = G.DiskUsageForm.Width - margin;
            int height = G.MainForm.Size.Height - G.DiskUsageForm.Height - margin;

            G.DiskUsageForm.Location = new Point(width, height);
        }


        /// <summary>
        /// Flips bEnabled_Playback for the camera with this number; a number for which
        /// CameraNumber2Camera returns null is ignored.
        /// </summary>
        private void ToggleCameraEnabled_Playback(sbyte s8CamNum)
        {
            CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);

            if (camera != null)
                camera.bEnabled_Playback = !camera.bEnabled_Playback;

        }


        //For crash test, managed code
        private void CrashApplicationOnDotNetWorkerThread_Managed()
        {
            // The thread is marked background and named before it starts, and it is started while
            // holding G.Lock_ThreadCreation, the same lock the native variant takes.
            System.Threading.Thread t = new System.Threading.Thread(
                                        new System.Threading.ThreadStart(CrashApplicationOnDotNetWorkerThread_Managed_NewThread));
            t.IsBackground = true;
            t.Name = "CrashApplicationOnDotNetWorkerThread_Managed_NewThread";

            lock (G.Lock_ThreadCreation)
            {
                t.Start();
            }//end:lock
        }

        //For crash test, managed code
        private void CrashApplicationOnDotNetWorkerThread_Managed_NewThread()
        {
            // Sets the thread culture first, as the native variant does.
            SyriRenCultureManager.SetThreadCulture();

            //000 Crash at managed code if divide by zero
            int iDivisor = 0;
            int iDividend = 10;
            // Integer division by zero throws DivideByZeroException on this worker thread, so the
            // Trace line after it is never reached; this method has no handler for it.
            int iAnswer = iDividend / iDivisor;

            Trace.WriteLine(iAnswer);
        }

        //For crash test, native code
        private void CrashApplicationOnDotNetWorkerThread_Native()
        {
            // Same thread setup as the managed variant, but the worker runs the native test
            // routine.
            System.Threading.Thread t = new System.Threading.Thread(
                                        new System.Threading.ThreadStart(CrashApplicationOnDotNetWorkerThread_Native_NewThread));
            t.IsBackground = true;
            t.Name = "CrashApplicationOnDotNetWorkerThread_Native_NewThread";

            lock (G.Lock_ThreadCreation)
            {
                t.Start();
            }//end:lock
        }

        /// <summary>
        /// Worker entry point: sets the thread culture, then calls ReportCrash.TestCrash with the
        /// DereferenceNull test type.
        /// </summary>
        private void CrashApplicationOnDotNetWorkerThread_Native_NewThread()
        {
            SyriRenCultureManager.SetThreadCulture();

            //000 Crash at native code if dereference null
            ReportCrash.TestCrash(ReportCrash.TestTypes.DereferenceNull);
        }

        //
        // Settings file save times
        //
        public DateTime SettingsFileLastSaveTime
        {
            // Get-only, with no setter, so the value changes only through its backing field.
            get
            {
                return m_settingsFileLastSaveTime;

            }//end:get
        }//end:property


        /// <summary>
        /// Each Original property returns a separate field from its plain counterpart, so the two
        /// can hold different values.
        /// </summary>
        public DateTime SettingsFileLastSaveTimeOriginal
        {
            get
            {
                return m_settingsFileLastSaveTimeOriginal;

            }//end:get
        }//end:property

        public string SettingsFileLastSaveTimeString
        {
            get
            {
                return m_settingsFileLastSaveTimeString;

            }//end:get
        }//end:property

        public string SettingsFileLastSaveTimeStringOriginal
        {
            get
            {
                return m_settingsFileLastSaveTimeStringOriginal;

            }//end:get
        }//end:property

        /// <summary>
        /// The time zone name is kept as a string alongside the save-time strings.
        /// </summary>
        public string SettingsFileTimeZoneName
        {
            get
            {
                return m_settingsFileTimeZoneName;

            }//end:get
        }//end:property

        public string SettingsFileTimeZoneNameOriginal
        {
            get
            {
                return m_settingsFileTimeZoneNameOriginal;

            }//end:get
        }//end:property

        /// <summary>
        /// Return a string that will be used in the settings file to save a time in a way that date can be deserialized unambiguously by any other code.
        /// It would be better to keep this information (instead of strings) in independent time data structure.
        /// </summary>
        /// <param name="saveTime">The save time to convert.</param>
        /// <returns>The save time as an XML date string in local time.</returns>
        public string ConvertSettingsFileSaveTimeToString(DateTime saveTime)
        {
            // Local mode converts a Utc value to local time and treats Unspecified as local. It
            // then writes an ISO 8601 string carrying the local UTC offset, which
            // ConvertSettingsFileSaveTimeToDateTime reads back.
            return XmlConvert.ToString(saveTime, XmlDateTimeSerializationMode.Local);
        }


        /// <summary>
        /// Return the time read back from a save time string written in the settings file.
        /// </summary>
        /// <param name="saveTimeString">The XML date string from the settings file.</param>
        /// <returns>The save time in local time.</returns>
        public DateTime ConvertSettingsFileSaveTimeToDateTime(string saveTimeString)
        {
            // Local mode shifts a parsed time that carries an offset or Z into local time. A
            // string that is not a valid XML date-time throws FormatException, which is not caught
            // here.
            DateTime convertedTime = XmlConvert.ToDateTime(saveTimeString, XmlDateTimeSerializationMode.Local);

            return convertedTime;
        }//end:method ConvertSettingsFileSaveTimeToDateTime
    }
}
