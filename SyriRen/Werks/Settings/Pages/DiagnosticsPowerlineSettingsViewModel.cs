using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.DormeRa;

using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// View model for a group of settings relating to the diagnostics powerline.
    /// </summary>
    internal class DiagnosticsPowerlineSettingsViewModel :
        SettingsViewModel
    {
        public event EventHandler TestStarting;
        public event EventHandler TestRunningLong;
        public event EventHandler TestEnding;

        /// <summary>
        /// Maximum powerline performance in Mbps.
        /// </summary>
        private const Int32 _maximumPowerlinePerformance = 200;

        /// <summary>
        /// Ms to wair before saying it's taking long.
        /// </summary>
        private const Int32 _runningLongTime = 2000;

        /// <summary>
        /// View for the running long UI.
        /// </summary>
        private ISettingsPageView m_view;

        /// <summary>
        /// Timer for the running long UI.
        /// </summary>
        private Timer m_runningLongTimer;

        /// <summary>
        /// Thread that performs the test.
        /// </summary>
        private Thread m_runTestThread;

        /// <summary>
        /// Collection of cameras.
        /// </summary>
        private CameraCollection<CameraPerformanceInfo> m_cameras;

        /// <summary>
        /// True if at least one camera has an issue.
        /// </summary>
        private Boolean m_atLeastOneCameraHasIssue;

        /// <summary>
        /// Event to signal that we're cancelling the test.
        /// </summary>
        private ManualResetEvent m_cancel = new ManualResetEvent(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsPowerlineSettingsViewModel"/> class.
        /// </summary>
        /// <param name="view">View for this class.</param>
        public DiagnosticsPowerlineSettingsViewModel(ISettingsPageView view)
        {
            // The view is held only until Dispose clears it; nothing in this class reads it.
            m_view = view;
            // The collection is created on the constructing thread so its synchronization context
            // is the UI one; constructing this off the UI thread would capture a null context.
            m_cameras = new CameraCollection<CameraPerformanceInfo>(CreateCameraInfo, SynchronizationContext.Current, true);
            // Created disarmed (Infinite due time); RunTestAsync arms it as a one-shot and the
            // test thread disarms it when done.
            m_runningLongTimer = new Timer(RunningLongTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Releases the resources used by the view model.
        /// </summary>
        /// 
        /// <param name="disposing">
        /// True if called from Dispose, false if called from the finalizer.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Cancel the thread, if any.
                if (m_runTestThread != null)
                {
                    // Cancelling before base.Dispose gives the worker up to five seconds to stop
                    // before the collection, cancel event and timer below are disposed underneath
                    // it.
                    CancelTest();
                }
            }

            base.Dispose(disposing);

            if (disposing)
            {
                m_view = null;
                TestStarting = null;
                TestRunningLong = null;
                TestEnding = null;
                // Each field is nulled only when TryDispose reports success, so a failed dispose
                // leaves the reference in place.
                if (m_cameras.TryDispose())
                {
                    m_cameras = null;
                }

                if (m_cancel.TryDispose())
                {
                    m_cancel = null;
                }

                if (m_runningLongTimer.TryDispose())
                {
                    m_runningLongTimer = null;
                }
            }
        }

        /// <summary>
        /// Refreshes the view model.
        /// </summary>
        /// 
        /// <returns>
        /// State of the settings on success, otherwise null.
        /// </returns>
        protected override object LoadFromModel()
        {
            // Rebuild the collection from our model.
            m_cameras.Refresh(true);
            // No settings state is returned; this page has nothing to save, so there is nothing to
            // compare against.
            return null;
        }

        /// <summary>
        /// Save the view model to the model.
        /// </summary>
        protected override void SaveToModel()
        {
        }

        /// <summary>
        /// Creates the camera info for the specified camera.
        /// </summary>
        /// <remarks>
        /// Called when the collection of cameras changes and we need info about a new camera.
        /// </remarks>
        /// <param name="camera">The camera.</param>
        /// <returns>
        /// The view model specific camera info object.
        /// </returns>
        private CameraPerformanceInfo CreateCameraInfo(CCamera camera)
        {
            // New cameras start at 0 of 200 Mbps, the scale against which measured rates are
            // shown.
            return new CameraPerformanceInfo(camera, 0.0, 0.0, DiagnosticsPowerlineSettingsViewModel._maximumPowerlinePerformance);
        }

        /// <summary>
        /// Gets the collection of cameras.
        /// </summary>
        public CameraCollection<CameraPerformanceInfo> Cameras
        {
            get { return m_cameras; }
        }

        /// <summary>
        /// Access to whether at least one camera has an info/warning issue.
        /// </summary>
        public Boolean AtLeastOneCameraHasIssue
        {
            get { return m_atLeastOneCameraHasIssue; }
            set
            {
                if (m_atLeastOneCameraHasIssue != value)
                {
                    m_atLeastOneCameraHasIssue = value;
                    RaisePropertyChangedEvent("AtLeastOneCameraHasIssue");
                }
            }
        }

        /// <summary>
        /// Runs the test asynchronously.
        /// </summary>
        public void RunTestAsync()
        {
            // Calling this while a test is running replaces m_runTestThread, so CancelTest would
            // then only join the newer thread.
            G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Running the powerline strength test."));

            // Reset the cancel indicator.
            m_cancel.Reset();

            // Start the timer to notify about the test taking too long.
            m_runningLongTimer.Change(_runningLongTime, Timeout.Infinite);

            // Create a snapshot of the cameras to use for the test.
            var cameraInfoTestSnapshot = new List<CameraPerformanceInfo>();
            // The worker removes matched cameras from this list as it goes, so it must be a
            // private copy and never the bound collection, which the UI thread reads.
            cameraInfoTestSnapshot.AddRange(m_cameras);

            // Start a thread to try to get the remote device rates.
            m_runTestThread = new Thread(RunTestAsync_NewThread);
            m_runTestThread.IsBackground = true;
            // Formatting a constant through "{0}" yields the same name; the name only labels the
            // thread in debuggers.
            m_runTestThread.Name = String.Format(CultureInfo.InvariantCulture, "{0}", "RunTestAsync_NewThread");

            // Protect thread creation with a synchronization objec to prevent race conditions that crash.
            lock (G.Lock_ThreadCreation)
            {
                // The snapshot is handed over as the thread state; the worker casts it back to
                // List<CameraPerformanceInfo>.
                m_runTestThread.Start(cameraInfoTestSnapshot);
            }
        }

        /// <summary>
        /// Tells the test to stop.
        /// </summary>
        public void CancelTest()
        {
            G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Canceling the powerline strength test."));

            // Tell the thread to stop test.
            m_cancel.Set();

            // Wait for the test thread to finish.
            Thread thread = m_runTestThread;
            if (thread != null)
            {
                // Waits at most five seconds; if the worker is stuck in a blocking device call,
                // this returns with the thread still running.
                thread.Join(5000);
            }
        }

        /// <summary>
        /// Runs the test async.
        /// </summary>
        /// <param name="state">
        ///  List of CameraPerformanceInfo objects to be used as the test envelope to be iterated in RunTestAsync_NewThread.
        /// </param>
        private void RunTestAsync_NewThread(object state)
        {
            try
            {
                // Since this is a new thread, set its culture.
                SyriRenCultureManager.SetThreadCulture();

                // Convert the state to the test envelope.
                var cameraInfoTestSnapshot = (List<CameraPerformanceInfo>)state;

                // Fire the test starting event on the UI thread (and don't wait for it).
                TestStarting.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);

                // Initialize the test.
                InitializeForNewTest(cameraInfoTestSnapshot);

                // Perform the powerline test, if any.
                RefreshPowerlinePerformance(cameraInfoTestSnapshot);

                // Handle any remaining cameras left out.
                ProcessRemainingCameras(cameraInfoTestSnapshot);

                // Stop the timer that tells us the test is taking too long.
                m_runningLongTimer.Change(Timeout.Infinite, Timeout.Infinite);

                // Let the user see the UI update.
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // Something unexpected. We need to log this because thread exceptions cause the process to exit.
                G.WerksEventLog.WriteUnexpectedError(MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Cleared in finally so a later CancelTest never joins a finished thread, whether
                // the test completed, was cancelled or threw.
                m_runTestThread = null;

                // After dispose the handlers are already nulled and the listener gone, so the end
                // notification is skipped.
                if (!IsDisposed)
                {
                    // Notify our listener that the thread is exiting.
                    TestEnding.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Initialize the camera performance info objects for a new test.
        /// </summary>
        /// <param name="cameraInfoTestSnapshot">
        /// A list of camera infos to be iterated for state changes.
        /// </param>
        private void InitializeForNewTest(List<CameraPerformanceInfo> cameraInfoTestSnapshot)
        {
            // Cleared first so a flag from a previous run does not survive; every later branch
            // only ever sets it to true.
            AtLeastOneCameraHasIssue = false;
            foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
            {
                cameraInfo.CurrentState = CameraActionState.Running;
                cameraInfo.StateDescription = String.Empty;
                cameraInfo.StateUrl = null;
                cameraInfo.Value = 0.0;
            }
        }

        /// <summary>
        /// Performs a blocking call to get the device type and rates for HomePlug-specific devices.
        /// </summary>
        /// <remarks>
        /// This is a blocking call and so it needs to be called from somewhere other than the UI thread.
        /// </remarks>
        /// <param name="cameraInfoTestSnapshot">
        /// A list of camera infos to be iterated for state changes.
        /// </param>
        // Blocking calls to non-UI APIs happen on the non-UI thread.
        private void RefreshPowerlinePerformance(List<CameraPerformanceInfo> cameraInfoTestSnapshot)
        {
            try
            {
                var services = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
                if (services != null)
                {
                    // Ask for a list of powerline-specific devices.
                    IMeldeToNetworkInterfaceHomePlug obj = services.NetworkInterfaceHomePlug;
                    // The one-second wait that follows also gives the rescan time to complete
                    // before the device type and remote list are read.
                    obj.RescanHomePlugDevice();

                    // Check to see if we're cancelling the rescan.
                    if (m_cancel.WaitOne(1000, false))
                    {
                        G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Canceling the powerline strength test after just starting it."));
                        // On cancel the cameras are left as Running here; ProcessRemainingCameras
                        // then resets each one to Default.
                        return;
                    }

                    // if no homeplug nic found (in this subnet), return.
                    if (obj.HomePlugDeviceType == HomePlugAVDeviceType.NotExist)
                    {
                        G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: No local HomePlug network adapter found"));
                        // With no local adapter every camera gets the same Info state, and the
                        // list is then emptied, so ProcessRemainingCameras keeps these
                        // states.
                        foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
                        {
                            AtLeastOneCameraHasIssue = true;
                            cameraInfo.CurrentState = CameraActionState.Info;
                            cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoLocalPowerlineWarning;
                            cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                        }
                        cameraInfoTestSnapshot.Clear();
                        return;
                    }
                    else
                    {
                        G.WerksEventLog.Write(LogLevel.InfoDebug, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Local HomePlug network adapter found: {0}", obj.HomePlugDeviceTypeInfo));
                    }

                    // Get the remote powerline device information and try to match them to cameras.
                    String remotePowerlineMac;
                    Double remoteDeviceRate;
                    Int32 remoteDeviceQuality;
                    String remoteNetworkInterfaceMac;
                    String hplugManufactureInfo, hplugTypeInfo, hplugVersion;
                    CCamera camera;
                    IMeldeToStringList meldeToStringList = obj.HomePlugRemoteDevices;
                    for (Int32 i = 0; i < meldeToStringList.Count; i++)
                    {
                        // Check to see if we're cancelling the rescan.
                        if (m_cancel.WaitOne(0, false))
                        {
                            G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Canceling the powerline strength test while iterating remote powerline devices (i={0}).", i));
                            return;
                        }

                        remotePowerlineMac = meldeToStringList[i];
                        remoteNetworkInterfaceMac = String.Empty;
                        // Preset defaults; a rate of -1 is treated as a bad reading further on if
                        // the lookup does not set it.
                        remoteDeviceRate = -1.0;
                        remoteDeviceQuality = 0;
                        hplugManufactureInfo = String.Empty;
                        hplugTypeInfo = String.Empty;
                        hplugVersion = String.Empty;
                        obj.FindHomePlugRemoteDeviceInfo(remotePowerlineMac, out remoteNetworkInterfaceMac, out remoteDeviceRate, out remoteDeviceQuality, out hplugManufactureInfo, out hplugTypeInfo, out hplugVersion);
                        G.WerksEventLog.Write(LogLevel.InfoDebug, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: FindHomePlugRemoteDeviceInfo[{0}]: MAC: {1}, remote NIC: {2}, rate: {3}, quality: {4}, manufacturer info: {5}, type info: {6}, version: {7}",
                            i,
                            remotePowerlineMac, remoteNetworkInterfaceMac, remoteDeviceRate, remoteDeviceQuality, hplugManufactureInfo, hplugTypeInfo, hplugVersion));
                        foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
                        {
                            // Check to see if we're cancelling the rescan.
                            if (m_cancel.WaitOne(0, false))
                            {
                                G.WerksEventLog.Write(LogLevel.Build, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Canceling the powerline strength test while trying to match powerline device (i={0}) to camera.", i));
                                return;
                            }

                            camera = G.CameraMgr.CameraNumber2Camera((sbyte)cameraInfo.Number);
                            // MAC addresses are matched case-insensitively and
                            // culture-invariantly, since the two sides may format hex digits
                            // differently.
                            if ((camera != null) && (String.Compare(camera.strMacAddress_Camera, remoteNetworkInterfaceMac, true, CultureInfo.InvariantCulture) == 0))
                            {
                                G.WerksEventLog.Write(LogLevel.InfoDebug, String.Format(CultureInfo.CurrentCulture, "Powerline Strength: Found camera match for powerline device {0} to camera {1} ({2})", remotePowerlineMac, camera.strMacAddress_Camera, camera.strCamNameNotNullOrEmpty));
                                UpdateCameraInfoWithPowerlineResults(camera, cameraInfo, remotePowerlineMac, remoteDeviceRate, remoteDeviceQuality);
                                // Removing during the foreach is allowed only because of the break
                                // right after; without it the enumerator would throw. Removal
                                // leaves just unmatched cameras for ProcessRemainingCameras.
                                cameraInfoTestSnapshot.Remove(cameraInfo);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Swallowed here so that cameras still get their final states from
                // ProcessRemainingCameras after a device failure.
                G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}",
                    MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Updates information about a single camera's response to the powerline device test.
        /// </summary>
        private void UpdateCameraInfoWithPowerlineResults(CCamera camera, CameraPerformanceInfo cameraInfo, String remotePowerlineMac, Double remoteDeviceRate, Int32 remoteDeviceQuality)
        {
            // The raw rate is stored even when it is zero or negative.
            cameraInfo.Value = remoteDeviceRate;

            // if homeplug rate found is bad value, display few info
            if (remoteDeviceRate <= 0.0)
            {
                // show warning if the camera is existing
                if (camera.IsDetected)
                {
                    AtLeastOneCameraHasIssue = true;
                    cameraInfo.CurrentState = CameraActionState.Warning;
                    cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoRemotePowerlineWarning;
                    cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                }
                else
                {
                    AtLeastOneCameraHasIssue = true;
                    cameraInfo.CurrentState = CameraActionState.Info;
                    cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoCameraWarning;
                    cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                }
                return;
            }

            // Set the power line strength icon appropriately
            switch (remoteDeviceQuality)
            {
                // Quality 0 or 1 counts as low strength; 2 and above, and any value outside 0..5,
                // count as good.
                case 0:
                case 1:
                    // Show warning icon because the speed is not so good.
                    if (camera.IsDetected)
                    {
                        AtLeastOneCameraHasIssue = true;
                        cameraInfo.CurrentState = CameraActionState.Warning;
                        cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_LowStrengthWarning;
                        cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                    }
                    else
                    {
                        AtLeastOneCameraHasIssue = true;
                        cameraInfo.CurrentState = CameraActionState.Warning;
                        cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoCameraAndLowStrengthWarning;
                        cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                    }
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                default:
                    // Speed is good enough, no action
                    if (camera.IsDetected)
                    {
                        cameraInfo.CurrentState = CameraActionState.Default;
                        cameraInfo.StateDescription = String.Empty;
                        cameraInfo.StateUrl = null;
                    }
                    else
                    {
                        AtLeastOneCameraHasIssue = true;
                        cameraInfo.CurrentState = CameraActionState.Info;
                        cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoCameraWarning;
                        cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                    }
                    break;
            }
        }

        /// <summary>
        /// Processes the remaining cameras that don't have powerline devices.
        /// </summary>
        /// <param name="cameraInfoTestSnapshot">List of camera performance info objects to set the state and value of.</param>
        private void ProcessRemainingCameras(List<CameraPerformanceInfo> cameraInfoTestSnapshot)
        {
            foreach (CameraPerformanceInfo cameraInfo in cameraInfoTestSnapshot)
            {
                // Check for cancel
                if (m_cancel.WaitOne(0, false))
                {
                    // On cancel, cameras not yet matched are reset to the neutral state so none
                    // stays shown as Running.
                    cameraInfo.CurrentState = CameraActionState.Default;
                    cameraInfo.StateDescription = String.Empty;
                    cameraInfo.StateUrl = null;
                }

                // Pretend no camera in the list means it's off 
                else if (cameraInfo.IsNotDetected)
                {
                    // A camera that is not detected is not reported as lacking a powerline device.
                    cameraInfo.CurrentState = CameraActionState.Default;
                    cameraInfo.StateDescription = String.Empty;
                    cameraInfo.StateUrl = null;
                }

                else
                {
                    // Show info if no homeplug device connected
                    AtLeastOneCameraHasIssue = true;
                    cameraInfo.CurrentState = CameraActionState.Info;
                    cameraInfo.StateDescription = Properties.Resources.Settings_Diagnostics_Powerline_NoCameraPowerlineWarning;
                    cameraInfo.StateUrl = UrlManager.UrlName.KnowledgeBase_PowerlineStrength;
                }
            }
        }

        /// <summary>
        /// Reports to the waiting listeners that the test is taking too
        /// long and the user should maybe cancel it.
        /// </summary>
        /// <param name="state">Unused.</param>
        // Timer callbacks are done on a background thread, which we need to make sure the listeners knows.
        private void RunningLongTimerCallback(Object state)
        {
            // Fires from a timer pool thread; FireEventAsync is relied on to deliver it to the
            // listeners without blocking this thread.
            TestRunningLong.FireEventAsync(this, EventArgs.Empty, G.WerksEventLog);
        }
    }
}
