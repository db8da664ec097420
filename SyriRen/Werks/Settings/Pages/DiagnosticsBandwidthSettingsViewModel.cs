/*
 * Runs a bandwidth test against each camera on a background thread and turns the measured rates
 * into per-camera status for a settings page. RunTestAsync copies the camera collection, arms a
 * one-shot timer that raises TestRunningLong after 2000 ms, and starts a worker thread that raises
 * TestStarting, marks every copied entry Running, pauses the archivers and either live streaming
 * or playback, tests each detected camera through its backend service, and restores streaming in a
 * finally block. CancelTest sets a shared ManualResetEvent that the worker polls between steps,
 * waits up to five seconds for the thread, then resets every camera's displayed state. TestEnding
 * is raised when the worker exits, unless the object has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Xml;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    internal class DiagnosticsBandwidthSettingsViewModel : SettingsViewModel
    {
        #region Private Constants

        /// <summary>
        /// Passed as the last constructor argument of every CameraPerformanceInfo built in
        /// CreateCameraInfo; it uses the same 1024 factor that ConvertValueToString divides by.
        /// </summary>
        private const double _maximumBandwidthPerformance = 20480; //kbps stand for 20 Mbps

        /// <summary>
        /// Time persiod(in miniseconds), after which Tester is said to be taking more time and a warning appears informing client of same.
        /// </summary>
        private const int _runningLongTime = 2000;

        // Note: If you change _testTimeSeconds, then ensure that you make appropriate changes to WelreRex's implementation of EstablishTimoutForCameraBandwidthTest also.
        protected const uint _testTimeSeconds = 5; //*** Changing contents of this file requires change in MeldeTo code as well. See WelreRex.EstablishTimoutForCameraBandwidthTest()

        #endregion Private Constants

        #region Private Data

        private ISettingsPageView m_view;

        /// <summary>
        /// Created disarmed; RunTestAsync arms it for one shot and the worker disarms it once the
        /// camera pass returns.
        /// </summary>
        private System.Threading.Timer m_runningLongTimer;
        /// <summary>
        /// Set by RunTestAsync and cleared by the worker in its finally block; Dispose uses a
        /// non-null value to decide whether a test must be cancelled first.
        /// </summary>
        private Thread m_runTestThread;
        /// <summary>
        /// Backing delegates are kept in fields so they can be handed to EventHelper.FireEventAsync
        /// and cleared in Dispose.
        /// </summary>
        private EventHandler m_testStarting;
        private EventHandler m_testRunningLong;
        private EventHandler m_testEnding;
        private CameraCollection<CameraPerformanceInfo> m_cameras;

        /// <summary>
        /// Written from the worker thread through the AtLeastOneCameraHasIssue property, so change
        /// notifications are raised on that thread.
        /// </summary>
        private bool m_atLeastOneCameraHasIssue = false;

        #endregion Private Data

        #region Events

        public event EventHandler TestStarting
        {
            // Delegate.Combine returns a new delegate, so the field is replaced rather than
            // changed in place.
            add { m_testStarting = (EventHandler)Delegate.Combine(m_testStarting, value); }
            remove { m_testStarting = (EventHandler)Delegate.Remove(m_testStarting, value); }
        }

        public event EventHandler TestRunningLong
        {
            add { m_testRunningLong = (EventHandler)Delegate.Combine(m_testRunningLong, value); }
            remove { m_testRunningLong = (EventHandler)Delegate.Remove(m_testRunningLong, value); }
        }
        
        public event EventHandler TestEnding
        {
            add { m_testEnding = (EventHandler)Delegate.Combine(m_testEnding, value); }
            remove { m_testEnding = (EventHandler)Delegate.Remove(m_testEnding, value); }
        }

        #endregion Events

        #region Constructors & Destructor & Finalizer

        public DiagnosticsBandwidthSettingsViewModel(ISettingsPageView view)
        {
            m_view = view;
            // CreateCameraInfo is the factory for each entry, and the SynchronizationContext of
            // the constructing thread is handed to the collection.
            m_cameras = new CameraCollection<CameraPerformanceInfo>(CreateCameraInfo, SynchronizationContext.Current, true, null);

            // Infinite due time and period mean the callback cannot run until Change arms the
            // timer.
            m_runningLongTimer = new System.Threading.Timer(RunningLongTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }



        /// <summary>
        /// A running test is cancelled before the reset event, timer and collection it uses are
        /// disposed; CancelTest blocks for up to five seconds while the worker exits.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_runTestThread != null
                    )
                {
                    CancelTest();
                }
            }

            base.Dispose(disposing);

            if (disposing)
            {
                m_testStarting = null;
                m_testRunningLong = null;
                m_testEnding = null;

                // A field is set to null only when TryDispose reports success.
                if (m_cancel.TryDispose())
                {
                    m_cancel = null;
                }

                if (m_runningLongTimer.TryDispose())
                {
                    m_runningLongTimer = null;
                }

                if (m_cameras.TryDispose())
                {
                    m_cameras = null;
                }

                m_runTestThread = null;
            }
        }
        #endregion Constructors

        /// <summary>
        /// Loading only refreshes the camera list; there is no model value to return, and
        /// SaveToModel writes nothing.
        /// </summary>
        protected override object LoadFromModel()
        {
            m_cameras.Refresh(true);
            return null;
        }
        protected override void SaveToModel()
        {
        }


        #region Private Methods


        /// <summary>
        /// Called by the collection for each CCamera; every entry starts with zeros for its first
        /// two numeric arguments and shows its value through ConvertValueToString.
        /// </summary>
        private CameraPerformanceInfo CreateCameraInfo(CCamera camera)
        {
            return new CameraPerformanceInfo(camera, 0, 0, _maximumBandwidthPerformance)
            {
                ValueStringFormatter = ConvertValueToString,
            };
        }
        #endregion Private Methods

        #region Public Properties

        public CameraCollection<CameraPerformanceInfo> Cameras
        {
            get { return m_cameras; }
        }

        /// <summary>
        /// True if one or more cameras have a problem with bandwidth, either too low(latency, jitter, etc.) or low speed.
        /// </summary>
        public bool AtLeastOneCameraHasIssue
        {
            get { return m_atLeastOneCameraHasIssue; }
            set
            {
                // Notification is raised only on an actual change, so several cameras setting true
                // in one pass raise it once.
                if (m_atLeastOneCameraHasIssue != value)
                {
                    m_atLeastOneCameraHasIssue = value;
                    RaisePropertyChangedEvent("AtLeastOneCameraHasIssue");
                }
            }
        }

        #endregion Public Properties


        #region Subroutines and Functions
        /// <summary>
        /// Returns at once; results arrive later through the camera entries and the TestStarting,
        /// TestRunningLong and TestEnding events.
        /// </summary>
        public void RunTestAsync()
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.CurrentCulture, "Bandwidth Strength: Running the Camera Bandwidth test."));

            // Clears a cancel left signalled by an earlier CancelTest; without this the worker
            // would stop at its first check.
            m_cancel.Reset();
            // One-shot: 2000 ms due time and no period, so TestRunningLong fires at most once per
            // run.
            m_runningLongTimer.Change(_runningLongTime, Timeout.Infinite);

            // Make a copy of the camera info to test -- so the user could perform more tests while the current testing is still running
            List<CameraPerformanceInfo> cameraInfoTestSnapshot = new List<CameraPerformanceInfo>();
            // The copy is passed as the thread's state, so the worker walks a fixed list even if
            // the collection changes during the test.
            cameraInfoTestSnapshot.AddRange((IEnumerable<CameraPerformanceInfo>)m_cameras);

            // Go run test
            m_runTestThread = new Thread(RunTestAsync_NewThread);
            // A background thread does not keep the process alive if the application exits
            // mid-test.
            m_runTestThread.IsBackground = true;
            m_runTestThread.Name = string.Format(CultureInfo.InvariantCulture, "RunTestAsync_NewThread");
            // Starting the thread under G.Lock_ThreadCreation serialises it with any other code
            // that takes that lock.
            lock (G.Lock_ThreadCreation)
            {
                m_runTestThread.Start(cameraInfoTestSnapshot);
            }
        }

        /// <summary>
        /// Blocking call; it may wait up to five seconds on the worker before resetting the
        /// entries.
        /// </summary>
        public void CancelTest()
        {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.CurrentCulture, "Bandwidth Strength: Canceling the Camera Bandwidth test."));

            m_cancel.Set();

            // Read into a local because the worker sets the field to null in its finally block,
            // which could happen between the check and Join.
            var runTestThread = m_runTestThread;
            if (runTestThread != null)
            {
                runTestThread.Join(5 * 1000);
            }

            // Make a copy of the camera info to reset
            List<CameraPerformanceInfo> cameraInfoTestSnapshot = new List<CameraPerformanceInfo>();
            // Resets entries of the current collection, not the list the worker was given.
            cameraInfoTestSnapshot.AddRange((IEnumerable<CameraPerformanceInfo>)m_cameras);
            foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
            {
                cameraInfo.CurrentState = CameraActionState.Default;
                cameraInfo.StateDescription = string.Empty;
                cameraInfo.StateUrl = null;
            }
        }

        /// <summary>
        /// Worker thread body; state is the camera list copied in RunTestAsync.
        /// </summary>
        private void RunTestAsync_NewThread(object state)
        {
            // Sets this thread's culture so resource strings and number formats match the rest of
            // the application.
            SyriRenCultureManager.SetThreadCulture();

            List<CameraPerformanceInfo> cameraInfoTestSnapshot = (List<CameraPerformanceInfo>)state;
            try
            {
                EventHelper.FireEventAsync(m_testStarting, this, EventArgs.Empty, G.WerksEventLog);

                InitializeForNewTest(cameraInfoTestSnapshot);
                RefreshBandwidthPerformance(cameraInfoTestSnapshot);

                // Also reached after a cancel, because RefreshBandwidthPerformance returns
                // normally in that case; if the pass finished under 2000 ms, TestRunningLong never
                // fires.
                m_runningLongTimer.Change(Timeout.Infinite, Timeout.Infinite);

                // Add one more second as buffer for the backend test
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Cleared before TestEnding so handlers see no test running.
                m_runTestThread = null;

                // After Dispose the delegate fields are already null, so the ending event is
                // skipped.
                if (!IsDisposed)
                {
                    EventHelper.FireEventAsync(m_testEnding, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Clears the issue flag and shows every entry as Running with value 0 before any camera is
        /// tested.
        /// </summary>
        private void InitializeForNewTest(List<CameraPerformanceInfo> cameraInfoTestSnapshot)
        {
            AtLeastOneCameraHasIssue = false;

            foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
            {
                cameraInfo.CurrentState = CameraActionState.Running;
                cameraInfo.StateDescription = string.Empty;
                cameraInfo.StateUrl = null;

                cameraInfo.Value = 0;
            }
        }

        private void RefreshBandwidthPerformance(List<CameraPerformanceInfo> cameraInfoTestSnapshot)
        {

            // Make sure streaming is disabled
            PlaybackStates playbackStates = PlaybackStates.Stopped;
            try
            {
                // Stop Streaming
                MeldeToMediaRecordingArchiveManager.PauseAllArchivers(true);
                // Live view stops its streams; any other mode pauses playback instead.
                if (G.MainForm.DvssMode == DvssModes.LiveView)
                {
                    G.CameraMgr.LiveVideoStreamingEnabled(false);
                }
                else
                {
                    // Kept so the finally block can put playback back into the state it was in.
                    playbackStates = (PlaybackStates)G.MainForm.PlaybackController.PlaybackState;
                    G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
                }


                // Waits up to 4 s; returns true as soon as cancel is set, and the early return
                // still passes through finally, which restarts streaming and archivers.
                if (m_cancel.WaitOne(1000 * 4, false))
                {
                    G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.CurrentCulture, "Camera Bandwidth: Canceling the Camera Bandwidth test after disabling the live streaming and archiver."));
                    return;
                }

                foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
                {
                    // Go test, also making sure the availability did not change while doing a test using the backend
                    CCamera camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraInfo.Number);
                    // Missing or undetected cameras skip the backend test and are reported with
                    // rate 0.
                    if (camera != null && camera.IsDetected)
                    {
                        double remoteDeviceRateinKBPS = 0;
                        BWTestResult bwTestResult = PerformBandwidthTestOnCamera(camera, out remoteDeviceRateinKBPS);
                        // Pauses 1 s after each camera and doubles as a cancel check; a cancel
                        // here leaves later cameras in the Running state until CancelTest resets
                        // them.
                        if (m_cancel.WaitOne(1000, false))
                        {
                            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.CurrentCulture, "Camera Bandwidth: Canceling the Camera Bandwidth test after just starting it."));
                            return;
                        }

                        cameraInfo.CurrentState = CameraActionState.Running;
                        cameraInfo.StateDescription = string.Empty;
                        cameraInfo.StateUrl = null;

                        // The result is applied per camera as soon as it is known.
                        UpdateCameraInfoWithBandwidthResults(camera, cameraInfo, camera.strMacAddress_Camera, remoteDeviceRateinKBPS, bwTestResult);
                    }
                    else
                    {
                        // Because the rate is 0, UpdateCameraInfoWithBandwidthResults takes its
                        // rate-of-zero branch and shows Info, not the CameraNotDetected Error
                        // case.
                        UpdateCameraInfoWithBandwidthResults(camera, cameraInfo, camera != null ? camera.strMacAddress_Camera : null, 0, BWTestResult.CameraNotDetected);
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Start Streaming
                if (G.MainForm.DvssMode == DvssModes.LiveView)
                {
                    // DvssMode is read again here rather than reusing the earlier value.
                    G.CameraMgr.LiveVideoStreamingEnabled(true);
                }
                else
                {
                    G.MainForm.PlaybackController.PlaybackState = playbackStates;
                }

                // Archivers are resumed last, after streaming or playback has been restored.
                MeldeToMediaRecordingArchiveManager.PauseAllArchivers(false);
            }
        }

        /// <summary>
        /// A rate of 0 or less wins over the result code, showing Info with a knowledge-base link;
        /// otherwise the result code picks the state. Example: Success at 3000 gives Warning,
        /// Success at 5000 gives Default, Failed with 5000 gives Error.
        /// </summary>
        private void UpdateCameraInfoWithBandwidthResults(CCamera camera, CameraPerformanceInfo cameraInfo, string remoteCameraMac, double remoteDeviceRateinKBPS, BWTestResult bwTestResult)
        {
            cameraInfo.Value = remoteDeviceRateinKBPS;
            if (remoteDeviceRateinKBPS <= 0)
            {
                AtLeastOneCameraHasIssue = true;
                cameraInfo.CurrentState = CameraActionState.Info;
                cameraInfo.StateDescription = Resources.Settings_Diagnostics_Bandwidth_NoCameraWarning;
                cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_BandwidthStrength;
            }
            else
            {
                switch (bwTestResult)
                {
                    case BWTestResult.Canceled:
                    case BWTestResult.NoTestResultYet:
                        cameraInfo.CurrentState = CameraActionState.Default;
                        cameraInfo.StateDescription = string.Empty;
                        cameraInfo.StateUrl = null;
                        break;
                    case BWTestResult.CameraNotDetected:
                    case BWTestResult.InvalidIPAddress:
                        AtLeastOneCameraHasIssue = true;
                        cameraInfo.CurrentState = CameraActionState.Error;
                        cameraInfo.StateDescription = Resources.Settings_Diagnostics_Bandwidth_NoCameraWarning;
                        cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_BandwidthStrength;
                        break;
                    case BWTestResult.Success:
                        // 10240 and above, and above 4096 up to that, both end as Default; 4096 or
                        // below, such as 4096 itself, gives Warning.
                        if (remoteDeviceRateinKBPS >= 1024 * 10)
                        {
                            cameraInfo.CurrentState = CameraActionState.Default;
                            cameraInfo.StateDescription = string.Empty;
                            cameraInfo.StateUrl = null;
                        }
                        else if (remoteDeviceRateinKBPS > 1024 * 4)
                        {
                            cameraInfo.CurrentState = CameraActionState.Default;
                            cameraInfo.StateDescription = string.Empty;
                            cameraInfo.StateUrl = null;
                        }
                        else
                        {
                            AtLeastOneCameraHasIssue = true;
                            cameraInfo.CurrentState = CameraActionState.Warning;
                            cameraInfo.StateDescription = Resources.Settings_Diagnostics_Bandwidth_LowStrengthWarning;
                            cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_BandwidthStrength;
                        }
                        break;
                    // Reached for Failed when the rate is positive.
                    default:
                        AtLeastOneCameraHasIssue = true;
                        cameraInfo.CurrentState = CameraActionState.Error;
                        cameraInfo.StateDescription = Resources.Settings_Diagnostics_Bandwidth_FailedTest;
                        cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_BandwidthStrength;
                        break;
                }
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread, so handlers of TestRunningLong must not assume the UI
        /// thread.
        /// </summary>
        private void RunningLongTimerCallback(object state)
        {
            EventHelper.FireEventAsync(m_testRunningLong, this, EventArgs.Empty, G.WerksEventLog);
        }

        /// <summary>
        /// Non-positive values show as empty text; for example 5120 is formatted as 5 through the
        /// resource format string.
        /// </summary>
        private string ConvertValueToString(double value)
        {
            if (value > 0)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.Settings_Diagnostics_BandwidthTest_Result_SucceededValue, value / 1024.0);
            }

            return string.Empty;
        }

        /// <summary>
        /// Manual reset: once set it stays signalled for every later WaitOne until RunTestAsync
        /// resets it.
        /// </summary>
        private ManualResetEvent m_cancel = new ManualResetEvent(false);

        /// <summary>
        /// Of these values PerformBandwidthTestOnCamera returns Canceled, Failed or Success, and
        /// RefreshBandwidthPerformance supplies CameraNotDetected; the others only have cases in
        /// UpdateCameraInfoWithBandwidthResults.
        /// </summary>
        enum BWTestResult
        {
            Canceled = 0,
            NoTestResultYet = 1,
            InvalidIPAddress, // 2  
            CameraNotDetected, // 3 
            Failed, // 4 
            Success // 5
        }

        /// <summary>
        /// Returns Success with KBPS 0 when the camera or its client lacks the needed interfaces,
        /// which the caller shows as Info because the rate is 0.
        /// </summary>
        private BWTestResult PerformBandwidthTestOnCamera(CCamera camera, out double KBPS)
        {
            KBPS = 0;
            var wasatchCamera = camera.WasatchCamera as IDormeRaWasatchCameraDevice;

            if (wasatchCamera != null)
            {
                var nvrCoreClient = wasatchCamera.NvrCoreClient as IMeldeToSystemManagementService;
                var nvrevents = wasatchCamera.NvrCoreClient as IMeldeToSystemManagementServiceEventSource;
                if (nvrCoreClient != null && nvrevents != null)
                {
                    MeldeToSystemManagementServiceBandwidthTestEventHandler testResults = new MeldeToSystemManagementServiceBandwidthTestEventHandler();
                    try
                    {
                        IMeldeToStringMap testParameters;
                        // Checked before subscribing, so a cancelled run starts no backend test.
                        if (m_cancel.WaitOne(0, false))
                        {
                            return BWTestResult.Canceled;
                        }
                        // Subscribing before StartBandwidthTest means results raised soon after
                        // the start can still reach the handler.
                        nvrevents.AddEventHandler(testResults);
                        WelreRexUtil.CreateMeldeToStringMap(false, out testParameters);

                        TimeSpan testDuration = TimeSpan.FromSeconds(_testTimeSeconds);
                        // XmlConvert writes the TimeSpan as an ISO 8601 duration string, 5 seconds
                        // giving PT5S.
                        testParameters["Duration"] = XmlConvert.ToString(testDuration);
                        nvrCoreClient.StartBandwidthTest(testParameters); //should not await

                        //wait for BW Test to complete for maximum 10 secs (5 secs + 5 secs (Buffer))
                        IMeldeToStringMap results = testResults.WaitForBandwidthTestResults(testDuration.Add(testDuration));
                        // Integer division truncates, e.g. 5000000 becomes 4882; a missing or
                        // non-numeric AverageBitRate throws and the method returns Failed.
                        KBPS = long.Parse(results["AverageBitRate"]) / 1024;

                        // A cancel that arrives during the wait returns Canceled, though KBPS
                        // keeps the value just parsed.
                        if (m_cancel.WaitOne(0, false))
                        {
                            return BWTestResult.Canceled;
                        }
                    }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
                        return BWTestResult.Failed;
                    }
                    finally
                    {
                        // Unsubscribes on every path, including the early Canceled returns and
                        // exceptions.
                        nvrevents.RemoveEventHandler(testResults);
                    }
                }
            }

            return BWTestResult.Success;
        }
        #endregion
    }
}
