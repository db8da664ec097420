/*
 * Runs network bandwidth tests on the cameras ticked in the selection group and shows their
 * results in kbit/s. Each camera test runs on its own background thread, and every test fires a
 * completion event that OnBwTestComplete handles under m_Lock_Result. In individual mode the tests
 * run one camera at a time: each completion launches the next ticked camera. In simultaneous mode
 * all ticked cameras are tested together, and when the last completion of a cycle arrives the next
 * cycle starts, until the configured cycle count is used up. Live streaming is switched off for
 * all cameras while a run is going and back on when it ends or when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Interop;

namespace SyriRen.Werks
{
    public partial class BandwidthTestForm : Form
    {
        /// <summary>
        /// Backing delegate for OnCameraBwTestComplete; the worker threads pass it to
        /// EventHelper.FireEventAsync when a test finishes.
        /// </summary>
        CameraBwTestCompleteEvent m_CameraBwTestComplete;

        private int m_Duration_Seconds;
        private int m_NumRepeats;
        /// <summary>
        /// Running statistics per camera, indexed by camera number (1 to C.s8MaxSyriRenCams); slot
        /// 0 stays null.
        /// </summary>
        private CamResults[] m_CamResults;
        /// <summary>
        /// Completions still expected in the current simultaneous cycle; set in
        /// StartNewSimultaneousTestCycle and decremented in OnSimultaneousBwTestComplete, where
        /// reaching zero ends the cycle.
        /// </summary>
        private sbyte m_NumCamsWaitingFor_ThisCycle;
        /// <summary>
        /// Simultaneous cycles left, including the one running; loaded from
        /// m_NumericUpDown_NumCycles and decremented each time a cycle completes.
        /// </summary>
        private int m_NumCyclesToGo;
        /// <summary>
        /// Decides whether OnBwTestComplete routes a completion to the individual or the
        /// simultaneous handler.
        /// </summary>
        private TestType m_TestType;
        /// <summary>
        /// While true, discovery-status changes leave the checkboxes alone, so the camera selection
        /// cannot change during a run.
        /// </summary>
        private bool m_bTestInProgress;

        /// <summary>
        /// Held while a completion is processed, so completions from concurrent worker threads
        /// update m_CamResults and the counters one at a time.
        /// </summary>
        private object m_Lock_Result = new object();

        #region Events

        /// <summary>
        /// Custom accessors let handlers be added and removed without a lock, from any thread.
        /// </summary>
        public event CameraBwTestCompleteEvent OnCameraBwTestComplete
        {
            add
            {
                // Compare-and-swap loop: the combined delegate is stored only if the field still
                // holds the value it was built from; if another thread changed the field in
                // between, the loop retries with the newer value.
                CameraBwTestCompleteEvent current = this.m_CameraBwTestComplete;
                CameraBwTestCompleteEvent previous;
                do
                {
                    previous = current;
                    CameraBwTestCompleteEvent combined = (CameraBwTestCompleteEvent) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange<CameraBwTestCompleteEvent>(ref this.m_CameraBwTestComplete, combined, previous);
                }
                while ((object) current != (object) previous);
            }
            remove
            {
                // Same compare-and-swap retry as in add, but removing the handler.
                CameraBwTestCompleteEvent current = this.m_CameraBwTestComplete;
                CameraBwTestCompleteEvent previous;
                do
                {
                    previous = current;
                    CameraBwTestCompleteEvent reduced = (CameraBwTestCompleteEvent) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange<CameraBwTestCompleteEvent>(ref this.m_CameraBwTestComplete, reduced, previous);
                }
                while ((object) current != (object) previous);
            }
        }

        #endregion
        #region Constructors

        public BandwidthTestForm()
        {
            this.InitializeComponent();
            m_bTestInProgress = false;
            // One extra slot, so the array can be indexed directly by the 1-based camera number.
            m_CamResults = new CamResults[C.s8MaxSyriRenCams + 1];
            for (int i = 1; i <= C.s8MaxSyriRenCams; i++)
            {
                m_CamResults[i] = new CamResults();
            }
        }

        #endregion
 
        #region Properties

        public int Duration_Seconds
        {
            get
            {
                return this.m_Duration_Seconds;
            }
            set
            {
                this.m_Duration_Seconds = value;
            }
        }

        public int NumRepeats
        {
            get
            {
                return this.m_NumRepeats;
            }
            set
            {
                this.m_NumRepeats = value;
            }
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Maps camera numbers 1 to 6 to their checkbox; any other number gives null, which callers
        /// check before use.
        /// </summary>
        private CheckBox GetCheckBoxForCamera(sbyte s8CamNum)
        {
            switch (s8CamNum)
            {
                case 1: return m_CheckBox_Cam1;
                case 2: return m_CheckBox_Cam2;
                case 3: return m_CheckBox_Cam3;
                case 4: return m_CheckBox_Cam4;
                case 5: return m_CheckBox_Cam5;
                case 6: return m_CheckBox_Cam6;
                default: return null;
            }
        }

        #region Event handlers

        /// <summary>
        /// Wires up the completion and discovery handlers and then fills each checkbox from the
        /// camera manager. A checkbox is enabled and ticked only when a camera exists for that
        /// number and is detected.
        /// </summary>
        private void BandwidthTestForm_Load(object sender, EventArgs e)
        {
            int[] ai = new int[0x11];
            m_NumCamsWaitingFor_ThisCycle = 0;
            // Unsubscribed again in BandwidthTestForm_FormClosing.
            this.OnCameraBwTestComplete += new CameraBwTestCompleteEvent(this.OnBwTestComplete);
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += new CCameraMgr.AnyCameraDiscoveryStatusChangedEvent(this.CameraMgr_OnAnyCameraDiscoveryStatusChanged);
        
            for (sbyte s8CamNum = 1; s8CamNum <= C.s8MaxSyriRenCams; s8CamNum++)
            {
                ai[(int) s8CamNum] = -1;
                CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);
                CheckBox ocb = GetCheckBoxForCamera(s8CamNum);
                if (ocb != null)
                {
                    bool prev_enable = false;
                    if (camera != null)
                    {
                        // The label combines the camera number, assigned name and firmware
                        // version; a slot with no camera keeps its designer text.
                        ocb.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Resources.BWTestForm_CamFWVer_Format,
                            (int) s8CamNum,
                            camera.strAssignedName,
                            camera.GetFwVersion());
                        if (camera.IsDetected)
                        {
                            prev_enable = true;
                        }
                    }
                    ocb.Enabled = prev_enable;
                    ocb.Checked = prev_enable;
                }
            }

            // Overrides the designer defaults on every load: 5 seconds per test and 10
            // simultaneous cycles.
            m_NumericUpDown_Duration_Seconds.Value = 5;
            m_NumericUpDown_NumCycles.Value = 10;

            // All result labels start empty so that nothing from the designer or an earlier run is
            // shown.
            m_Label_Status_Cam1.Text = "";
            m_Label_Status_Cam2.Text = "";
            m_Label_Status_Cam3.Text = "";
            m_Label_Status_Cam4.Text = "";
            m_Label_Status_Cam5.Text = "";
            m_Label_Status_Cam6.Text = "";

            m_label_Individual_C1.Text = "";
            m_label_Individual_C2.Text = "";
            m_label_Individual_C3.Text = "";
            m_label_Individual_C4.Text = "";
            m_label_Individual_C5.Text = "";
            m_label_Individual_C6.Text = "";

            m_label_Current_C1.Text = "";
            m_label_Current_C2.Text = "";
            m_label_Current_C3.Text = "";
            m_label_Current_C4.Text = "";
            m_label_Current_C5.Text = "";
            m_label_Current_C6.Text = "";

            m_label_Min_C1.Text = "";
            m_label_Min_C2.Text = "";
            m_label_Min_C3.Text = "";
            m_label_Min_C4.Text = "";
            m_label_Min_C5.Text = "";
            m_label_Min_C6.Text = "";

            m_label_Ave_C1.Text = "";
            m_label_Ave_C2.Text = "";
            m_label_Ave_C3.Text = "";
            m_label_Ave_C4.Text = "";
            m_label_Ave_C5.Text = "";
            m_label_Ave_C6.Text = "";

            m_label_Max_C1.Text = "";
            m_label_Max_C2.Text = "";
            m_label_Max_C3.Text = "";
            m_label_Max_C4.Text = "";
            m_label_Max_C5.Text = "";
            m_label_Max_C6.Text = "";
        }

        /// <summary>
        /// Keeps a checkbox in step with its camera's detection state: a camera that appears
        /// becomes enabled and ticked again, and one that disappears becomes disabled and unticked.
        /// </summary>
        private void CameraMgr_OnAnyCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            if (m_bTestInProgress)
            {
                return;
            }

            // The event sender is the camera whose status changed.
            CCamera camera = (CCamera) sender;
            if (camera != null)
            {
                CheckBox checkBox = this.GetCheckBoxForCamera(camera.s8CameraNumber);
                if (checkBox != null)
                {
                    bool prev_enable = false;
                    if (camera.IsDetected)
                    {
                        prev_enable = true;
                    }
                    checkBox.Enabled = prev_enable;
                    checkBox.Checked = prev_enable;
                }
            }
        }

        private void RefreshCheckBoxes()
        {
        }

        /// <summary>
        /// Switches live streaming on or off for every camera. This loop uses 0-based indexes
        /// through CameraIndex2Camera, unlike the 1-based camera numbers used elsewhere.
        /// </summary>
        private void EnableAllCameras(bool bEnable)
        {
            for (sbyte i = 0; i < C.s8MaxSyriRenCams; i++)
            {
                CCamera camera = G.CameraMgr.CameraIndex2Camera(i);
                if (camera != null) 
                {
                    camera.bEnabled_Live = bEnable;
                }
            }
        }

        #endregion
        #region Test procedures go here

        /// <summary>
        /// Starts only the first ticked camera; OnIndividualBwTestComplete chains the others one by
        /// one, in increasing camera number.
        /// </summary>
        private void RunIndividualTests()
        {
            m_TestType = TestType.Indiv;
            EnableAllCameras(false);

            int s = (int)m_NumericUpDown_Duration_Seconds.Value;

            sbyte s8CamNum = 1;
            CheckBox checkbox = null;
            // The scan starts at camera 1; the click handler has already made sure that at least
            // one box is ticked.
            GetNextSelectedCamNum(ref s8CamNum, out checkbox);

            CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);
            if (camera != null)
            {
                LaunchCameraTestOnWorkerThread(camera);
            }
        }

        /// <summary>
        /// Runs one test on a background thread so the UI stays responsive; being a background
        /// thread, it does not keep the process alive.
        /// </summary>
        private void LaunchCameraTestOnWorkerThread(CCamera camera)
        {
            sbyte s8CamNum = camera.s8CameraNumber;
            Thread threadObject = new Thread(PerformBwTestOnCamera_Async);
            threadObject.Name = string.Format(CultureInfo.InvariantCulture, "PerformBwTestOnCamera_Async, Cam {0}", s8CamNum);
            threadObject.Priority = ThreadPriority.Normal;
            threadObject.IsBackground = true;
            // The duration is read from the control when the thread is launched, so each camera in
            // a chain uses the value shown at that moment.
            TestParams o = new TestParams(camera, (int)m_NumericUpDown_Duration_Seconds.Value);
            // Thread start is serialized with other thread creation through the shared
            // G.Lock_ThreadCreation.
            lock (G.Lock_ThreadCreation)
            {
                threadObject.Start(o);
            }
        }

        /// <summary>
        /// Scans upward from s8CamNum, including it, for the first ticked checkbox. Example with
        /// boxes 2 and 5 ticked: start 1 gives 2, start 3 gives 5, start 6 gives s8CamNum = -1 and
        /// cb = null.
        /// </summary>
        private void GetNextSelectedCamNum(ref sbyte s8CamNum, out CheckBox cb)
        {
            while (s8CamNum <= C.s8MaxSyriRenCams)
            {
                cb = GetCheckBoxForCamera(s8CamNum);
                if (cb != null && cb.Checked)
                {
                    return;
                }
                s8CamNum++;
            }

            cb = null;
            s8CamNum = -1;
        }

        /// <summary>
        /// The cycle count is loaded before the first cycle, because completions of each cycle
        /// count it down.
        /// </summary>
        private void RunSimultaneousTests()
        {
            this.m_TestType = BandwidthTestForm.TestType.Simultaneous;
            this.m_NumCyclesToGo = (int)(this.m_NumericUpDown_NumCycles.Value);
            this.EnableAllCameras(false);    
            this.StartNewSimultaneousTestCycle();
        }

        /// <summary>
        /// One simultaneous cycle runs in three passes: collect the ticked cameras, put each into
        /// bandwidth-test mode, then launch a worker for each camera that accepted. Cameras that
        /// fail the setup are left out of this cycle only.
        /// </summary>
        private void StartNewSimultaneousTestCycle()
        {
            sbyte s8CameraNumber = 1;
            CheckBox checkbox = null;
            GetNextSelectedCamNum(ref s8CameraNumber, out checkbox);

            List<CCamera> list_all_cams = new List<CCamera>();
            List<CCamera> list_cams_under_test = new List<CCamera>();

            // Reset before any launch; from here on it counts only cameras that were actually
            // started.
            m_NumCamsWaitingFor_ThisCycle = 0;
            // -1 from GetNextSelectedCamNum ends the scan.
            while (s8CameraNumber > 0 && checkbox != null)
            {
                CCamera cameraToTest = G.CameraMgr.CameraNumber2Camera(s8CameraNumber);
                if (cameraToTest != null)
                    list_all_cams.Add(cameraToTest);
                // Step past the camera just added; otherwise the inclusive scan would find it
                // again.
                s8CameraNumber++;
                GetNextSelectedCamNum(ref s8CameraNumber, out checkbox);
            }

            foreach (CCamera c in list_all_cams)
            {
                // A camera that refuses test mode is explicitly sent 0 to switch the mode off
                // before it is skipped.
                var enabled = EnableBwTest(c, 1);
                if (enabled)
                    list_cams_under_test.Add(c);
                else
                    EnableBwTest(c, 0);
            }

            foreach (CCamera c in list_cams_under_test)
            {
                // Counted before launch, so each started worker accounts for exactly one expected
                // completion.
                m_NumCamsWaitingFor_ThisCycle++;
                LaunchCameraTestOnWorkerThread(c);
            }

            // With no camera in test mode no completion will come, so the run ends here as after
            // its last cycle.
            if (m_NumCamsWaitingFor_ThisCycle == 0)
            {
                EnableAllCameras(true);
                m_bTestInProgress = false;
                m_button_Run_Individual.Enabled = true;
                m_Button_StartSimultaneous.Enabled = true;
            }
        }

        /// <summary>
        /// Sends the bandwidth-test on/off command (1 or 0) over UPnP to cameras that are not
        /// Wasatch, logging any failure; for Wasatch cameras nothing is sent and the result is
        /// always true.
        /// </summary>
        private bool EnableBwTest(CCamera camera, int enable)
        {
            if (!camera.IsWasatchCamera)
            {
                if (WiUPnPInterface.WiUPnPCPSetBWTest(camera.DeviceUDN, enable))
                    return true;

                string str = string.Format(CultureInfo.InvariantCulture, "Cam {0}, WiUPnPCPSetBWTest command with value = {1} failed", camera.s8CameraNumber, enable);
                G.MsgToEventLog(str, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Worker-thread body. For Wasatch cameras it runs the test through the system management
        /// service; for any other camera it measures nothing, and the completion reports result
        /// undefined with 0 kbps. A completion event is raised once per run, whatever the outcome.
        /// </summary>
        private void PerformBwTestOnCamera_Async(object o)
        {
            TestParams param = (TestParams)o;
            CCamera camera = param.camera;
            if (camera == null)
            {
                return;
            }

            // New threads do not inherit the application culture, so it is applied here before any
            // resource strings are formatted.
            SyriRenCultureManager.SetThreadCulture();

            int kbps = 0;
            BwTestCompleteEventArgs.ResultCodes result = BwTestCompleteEventArgs.ResultCodes.undefined;

            // Read without m_Lock_Result; this number is only for the log and the status label,
            // while the real count is updated in OnSimultaneousBwTestComplete.
            int testNo = m_CamResults[camera.s8CameraNumber].numTests + 1;

            String msg = string.Format(
                CultureInfo.InvariantCulture,
                "Cam {0}, performing BW test #{1}...",
                camera.s8CameraNumber,
                testNo);

            G.MsgToEventLog(msg, false);

            Label lab_NumResults, lab_Indiv, lab_Current, lab_Min, lab_Ave, lab_Max;
            GetLabelsForCamera(camera.s8CameraNumber, out lab_NumResults, out lab_Indiv, out lab_Current, out lab_Min, out lab_Ave, out lab_Max);
            
            // Individual mode shows a testing text in that camera's individual-result label;
            // simultaneous mode shows the test number in its status label.
            if (m_TestType == TestType.Indiv)
            {
                UpdateLabel_ThreadSafe(lab_Indiv, Resources.BWTestForm_Testing);
            }
            else
            {
                Label label = lab_NumResults;
                UpdateLabel_ThreadSafe(label, string.Format(CultureInfo.CurrentCulture, Resources.BWTestForm_TestNum_Format, testNo));
            }
            
            if (camera.IsWasatchCamera)
            {
                // Starts out failed, so a camera without the needed interfaces, or a run that
                // throws, reports failedBwTest.
                result = BwTestCompleteEventArgs.ResultCodes.failedBwTest;

                var wasatchCamera = camera.WasatchCamera as Calbelia.Brarenia.DormeRa.IDormeRaWasatchCameraDevice;
                if (wasatchCamera != null)
                {
                    var sysMgmtService = wasatchCamera.NvrCoreClient as Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService;
                    var sysMgmtServiceEventHandler = wasatchCamera.NvrCoreClient as Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementServiceEventSource;
                    if (sysMgmtService != null && sysMgmtServiceEventHandler != null)
                    {
                        // Registered before StartBandwidthTest so that results raised as soon as
                        // the test ends are not missed.
                        var handler = new MeldeToSystemManagementServiceBandwidthTestEventHandler();
                        try
                        {
                            // Register event handler to retrieve the bandwidth test results.
                            sysMgmtServiceEventHandler.AddEventHandler(handler);

                            // Start bandwidth test.
                            Calbelia.Brarenia.MeldeTo.IMeldeToStringMap args;
                            // Builds the argument map; the duration is written with
                            // XmlConvert.ToString, which produces an xs:duration string such as
                            // PT5S for 5 seconds.
                            Calbelia.Brarenia.MeldeTo.Interop.WelreRexUtil.CreateMeldeToStringMap(false, out args);
                            TimeSpan testDuration = new TimeSpan(0, 0, param.seconds);
                            args["Duration"] = System.Xml.XmlConvert.ToString(testDuration);
                            sysMgmtService.StartBandwidthTest(args);

                            // Wait for bandwidth test results (until test takes twice as long...).
                            Calbelia.Brarenia.MeldeTo.IMeldeToStringMap results = handler.WaitForBandwidthTestResults(testDuration.Add(testDuration));
                            // Average bit rate divided by 1024 and truncated; for example 5242880
                            // gives 5120.
                            kbps = (int)(long.Parse(results["AverageBitRate"]) / 1024);

                            result = BwTestCompleteEventArgs.ResultCodes.success;
                        }
                        catch (Exception ex)
                        {
                            // Any failure along the way, including a missing or unparsable
                            // AverageBitRate, is logged and turns into failedBwTest; kbps stays 0
                            // because it is assigned only after parsing succeeds.
                            G.WerksEventLog.Write(
                                LogLevel.Error,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Unexpected exception in {0}.{1}: {2}",
                                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                            result = BwTestCompleteEventArgs.ResultCodes.failedBwTest;
                        }
                        finally
                        {
                            // Always unregistered, so a failed run leaves no handler attached to
                            // the service.
                            sysMgmtServiceEventHandler.RemoveEventHandler(handler);
                        }
                    }
                }
            }
            
            // Raised asynchronously, so the handlers, including the launch of the next test, run
            // off this worker thread.
            EventHelper.FireEventAsync(
                this.m_CameraBwTestComplete,
                this,
                new BwTestCompleteEventArgs(camera, kbps, result),
                G.WerksEventLog);
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it queues itself onto the UI thread with
        /// BeginInvoke and returns without waiting.
        /// </summary>
        private void UpdateLabel_ThreadSafe(Label label, string text)
        {
            if (InvokeRequired)
                BeginInvoke(new Delegate_UpdateLabel_ThreadSafe(UpdateLabel_ThreadSafe), label, text);
            else
                label.Text = text;
        }

        /// <summary>
        /// Shared completion handler for both modes. It waits up to 10 seconds for m_Lock_Result;
        /// if the lock cannot be taken in time, that completion is dropped, and in simultaneous
        /// mode the cycle counter is then not decremented. Exceptions from either handler are
        /// swallowed.
        /// </summary>
        private void OnBwTestComplete(object sender, BwTestCompleteEventArgs e)
        {
            if (Monitor.TryEnter(m_Lock_Result, 10000))
            {
                try
                {
                    if (m_TestType == TestType.Indiv)
                    {
                        OnIndividualBwTestComplete(sender, e);
                    }
                    else
                    {
                        OnSimultaneousBwTestComplete(sender, e);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(m_Lock_Result);     // always release the lock so we don't cause a deadlock
                }
            }
        }

        /// <summary>
        /// Runs under m_Lock_Result. Only a successful result changes the statistics; every result
        /// counts toward finishing the cycle.
        /// </summary>
        private void OnSimultaneousBwTestComplete(object sender, BwTestCompleteEventArgs e)
        {
            string msg = "";
            bool bPushToEventLog = true;
            sbyte s8CamNum = e.camera.s8CameraNumber;

            switch (e.result)
            {
                case BwTestCompleteEventArgs.ResultCodes.success:
                    // Successes are logged without being pushed to the event log; failures are
                    // pushed.
                    bPushToEventLog = false;
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), BW Simultaneous Test Result = {2} kbps", s8CamNum, e.camera.strAssignedName, e.resultKbps);
                    
                    CamResults camResults = m_CamResults[s8CamNum];
                    camResults.numTests += 1;
                    int kbps = e.resultKbps;

                    camResults.kbps_current = kbps;
                    camResults.kbps_total += kbps;
                    // kbps_min starts at 9999999, so the first success always becomes the minimum.
                    if (kbps < camResults.kbps_min)
                        camResults.kbps_min = kbps;
                    if (kbps > camResults.kbps_max)
                        camResults.kbps_max = kbps;
                    // Integer average over successful tests only. Example: 800, 1000 and 1300 give
                    // a total of 3100, 3 tests and an average of 1033.
                    camResults.kbps_ave = (int)(camResults.kbps_total / (long) (camResults.numTests));

                    Label lab_NumResults, lab_Indiv, lab_Current, lab_Min, lab_Ave, lab_Max;
                    GetLabelsForCamera(s8CamNum, out lab_NumResults, out lab_Indiv, out lab_Current, out lab_Min, out lab_Ave, out lab_Max);
                    // GetLabelsForCamera fills all six labels or none, so checking one covers all
                    // of them.
                    if (lab_Max != null)
                    {
                        UpdateLabel_ThreadSafe(lab_Current, camResults.kbps_current.ToString(CultureInfo.CurrentCulture));
                        UpdateLabel_ThreadSafe(lab_Min, camResults.kbps_min.ToString(CultureInfo.CurrentCulture));
                        UpdateLabel_ThreadSafe(lab_Ave, camResults.kbps_ave.ToString(CultureInfo.CurrentCulture));
                        UpdateLabel_ThreadSafe(lab_Max, camResults.kbps_max.ToString(CultureInfo.CurrentCulture));
                        UpdateLabel_ThreadSafe(lab_NumResults, camResults.numTests.ToString(CultureInfo.CurrentCulture));
                    }
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedBwTest:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), BW simultaneous test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedRestoreCommand:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), Restore command after BW test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedSetupCommand:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), Setup command before BW test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.undefined:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), undefined result in BW test!", s8CamNum, e.camera.strAssignedName);
                    break;
            }

            G.MsgToEventLog(msg, bPushToEventLog);

            // Decremented for every completion; the last one of the cycle either starts the next
            // cycle or ends the run.
            if (--this.m_NumCamsWaitingFor_ThisCycle == 0)
            {
                --this.m_NumCyclesToGo;
                if (this.m_NumCyclesToGo > 0)
                {
                    // One-second pause before the next cycle, taken on the completion thread while
                    // m_Lock_Result is still held.
                    Thread.Sleep(1000);
                    StartNewSimultaneousTestCycle();
                }
                else
                {
                    // End of the run: streaming goes back on and both start buttons are enabled
                    // again.
                    EnableAllCameras(true);
                    this.m_bTestInProgress = false;
                    this.m_button_Run_Individual.Enabled = true;
                    this.m_Button_StartSimultaneous.Enabled = true;

                }
            }
        }

        /// <summary>
        /// Runs under m_Lock_Result. It shows this camera's kbps (0 after a failure) and then
        /// launches the next ticked camera, or ends the run.
        /// </summary>
        private void OnIndividualBwTestComplete(object sender, BwTestCompleteEventArgs e)
        {
            string msg = "";
            bool bPushToEventLog = true;
            sbyte s8CamNum = e.camera.s8CameraNumber;

            switch (e.result)
            {
                case BwTestCompleteEventArgs.ResultCodes.success:
                    bPushToEventLog = false;
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), BW Simultaneous Test Result = {2} kbps", s8CamNum, e.camera.strAssignedName, e.resultKbps);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedBwTest:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), BW simultaneous test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedRestoreCommand:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), Restore command after BW test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.failedSetupCommand:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), Setup command before BW test failed", s8CamNum, e.camera.strAssignedName);
                    break;
                case BwTestCompleteEventArgs.ResultCodes.undefined:
                    msg = String.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), undefined result in BW test!", s8CamNum, e.camera.strAssignedName);
                    break;
            }

            G.MsgToEventLog(msg, bPushToEventLog);

            Label lab_NumResults, lab_Indiv, lab_Current, lab_Min, lab_Ave, lab_Max;
            GetLabelsForCamera(s8CamNum, out lab_NumResults, out lab_Indiv, out lab_Current, out lab_Min, out lab_Ave, out lab_Max);

            if (lab_Indiv != null)
            {
                UpdateLabel_ThreadSafe(lab_Indiv, e.resultKbps.ToString(CultureInfo.CurrentCulture));
            }
            
            {
                // The search starts after the camera that just finished, because
                // GetNextSelectedCamNum includes its start number.
                s8CamNum = (sbyte)(s8CamNum + 1);
                CheckBox checkbox = null;
                GetNextSelectedCamNum(ref s8CamNum, out checkbox);
                // -1 means no ticked camera remains. A ticked number that has no camera object
                // also ends the chain, because then the code falls through to end the run.
                if (s8CamNum > 0)
                {
                    CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);
                    if (camera != null)
                    {
                        LaunchCameraTestOnWorkerThread(camera);
                        return;
                    }
                }
            }

            // Reached only when nothing further was launched, so the run ends.
            EnableAllCameras(true);
            m_bTestInProgress = false;
            m_button_Run_Individual.Enabled = true;
            m_Button_StartSimultaneous.Enabled = true;
        }

        #endregion
 
        #endregion

        /// <summary>
        /// On close, switches test mode off on every detected camera and turns live streaming back
        /// on, whatever state a run was left in.
        /// </summary>
        private void BandwidthTestForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            OnCameraBwTestComplete -= OnBwTestComplete;
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= new CCameraMgr.AnyCameraDiscoveryStatusChangedEvent(this.CameraMgr_OnAnyCameraDiscoveryStatusChanged);
            // Sent to all detected cameras, not just the ticked ones, so none is left in test
            // mode.
            for (sbyte cn = 1; cn <= C.s8MaxSyriRenCams; cn++)
            {
                CCamera camera = G.CameraMgr.CameraNumber2Camera(cn);
                if (camera != null)
                {
                    if (camera.IsDetected)
                    {
                        EnableBwTest(camera, 0);
                    }
                }
            }
            EnableAllCameras(true);
        }

        /// <summary>
        /// Returns the six result labels for camera numbers 1 to 6; for any other number all of
        /// them are null.
        /// </summary>
        void GetLabelsForCamera(
            int s8CamNum,
            out Label numResults, out Label indiv, out Label current, out Label min, out Label ave, out Label max)
        {
            switch (s8CamNum)
            {
                case 1:
                    numResults = m_Label_Status_Cam1;
                    indiv = m_label_Individual_C1;
                    current = m_label_Current_C1;
                    min = m_label_Min_C1;
                    ave = m_label_Ave_C1;
                    max = m_label_Max_C1;
                    return;
                case 2:
                    numResults = m_Label_Status_Cam2;
                    indiv = m_label_Individual_C2;
                    current = m_label_Current_C2;
                    min = m_label_Min_C2;
                    ave = m_label_Ave_C2;
                    max = m_label_Max_C2;
                    return;
                case 3:
                    numResults = m_Label_Status_Cam3;
                    indiv = m_label_Individual_C3;
                    current = m_label_Current_C3;
                    min = m_label_Min_C3;
                    ave = m_label_Ave_C3;
                    max = m_label_Max_C3;
                    return;
                case 4:
                    numResults = m_Label_Status_Cam4;
                    indiv = m_label_Individual_C4;
                    current = m_label_Current_C4;
                    min = m_label_Min_C4;
                    ave = m_label_Ave_C4;
                    max = m_label_Max_C4;
                    return;
                case 5:
                    numResults = this.m_Label_Status_Cam5;
                    indiv = this.m_label_Individual_C5;
                    current = this.m_label_Current_C5;
                    min = this.m_label_Min_C5;
                    ave = this.m_label_Ave_C5;
                    max = this.m_label_Max_C5;
                    return;
                case 6:
                    numResults = this.m_Label_Status_Cam6;
                    indiv = this.m_label_Individual_C6;
                    current = this.m_label_Current_C6;
                    min = this.m_label_Min_C6;
                    ave = this.m_label_Ave_C6;
                    max = this.m_label_Max_C6;
                    return;
            }
            numResults = null;
            indiv = null; 
            current = null;
            min = null; 
            ave = null;
            max = null;
        }

        /// <summary>
        /// Counts the ticked checkboxes in the selection group. When none is ticked it also shows a
        /// message box before returning false, so reading this property can show UI.
        /// </summary>
        private bool AtLeastOneCheckboxChecked
        {
            get
            {
                int nc = 0;
                foreach (Control ctrl in m_groupBox_SelectCameras.Controls)
                {
                    if (ctrl is CheckBox)
                    {
                        CheckBox ocb = ctrl as CheckBox;
                        if (ocb.Checked)
                        {
                            ++nc;
                        }
                    }
                }

                if (nc < 1)
                {
                    MessageBox.Show(
                        Resources.BWTestForm_SelectAtLeastOneCamera,
                        Resources.BWTestForm_NoCamerasSelected,
                        MessageBoxButtons.OK);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        private void m_button_Run_Individual_Click(object sender, EventArgs e)
        {
            if (AtLeastOneCheckboxChecked)
            {
                // Set before the run starts so that discovery events cannot change the selection;
                // cleared again by the completion paths.
                m_bTestInProgress = true;

                // Both start buttons stay disabled until the run ends, so two runs can never share
                // the counters.
                m_button_Run_Individual.Enabled = false;
                m_Button_StartSimultaneous.Enabled = false;
                RunIndividualTests();
            }
        }

        private void m_Button_RunSimultaneous_Click(object sender, EventArgs e)
        {
            if (AtLeastOneCheckboxChecked)
            {
                m_bTestInProgress = true;

                m_button_Run_Individual.Enabled = false;
                m_Button_StartSimultaneous.Enabled = false;
                RunSimultaneousTests();
            }
        }

        private void m_Button_Done_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region helper classes

        /// <summary>
        /// Immutable result of one camera test; resultKbps is 0 unless result is success.
        /// </summary>
        public class BwTestCompleteEventArgs : EventArgs
        {
            public enum ResultCodes : int
            {
                undefined = -1,
                success = 0,
                failedSetupCommand = 1, 
                failedRestoreCommand = 2, 
                failedBwTest = 3
            };

            int m_resultKbps;
            CCamera m_Camera;
            ResultCodes m_Result;

            public BwTestCompleteEventArgs(CCamera camera, int resultKbps, ResultCodes result)
            {
                m_resultKbps = resultKbps;
                m_Camera = camera;
                m_Result = result;
            }
            public int resultKbps { get { return m_resultKbps; } }
            public CCamera camera { get { return m_Camera; } }
            public ResultCodes result { get { return m_Result; } }
        }

        /// <summary>
        /// Per-camera statistics for simultaneous runs, updated only under m_Lock_Result.
        /// </summary>
        private class CamResults
        {
            public int kbps_indiv;
            public int kbps_current;
            public int kbps_min;
            public int kbps_ave;
            public int kbps_max;
            public int numTests;
            /// <summary>
            /// A long total, so a sum over up to 1000 cycles cannot overflow int.
            /// </summary>
            public long kbps_total;

            public CamResults()
            {
                kbps_ave = 0;
                kbps_current = 0;
                kbps_indiv = 0;
                kbps_max = 0;
                // Sentinel above any expected rate, so the first real result replaces it.
                kbps_min = 9999999;
                kbps_total = 0;
                numTests = 0;
            }
        }

        #endregion

        public enum TestType : int
        {
            Indiv = 0,
            Simultaneous = 1
        };

        /// <summary>
        /// Argument passed as object to PerformBwTestOnCamera_Async: the camera and the test length
        /// in seconds.
        /// </summary>
        public class TestParams
        {
            public CCamera camera;
            public int seconds;

            public TestParams(CCamera c, int s)
            {
                camera = c;
                seconds = s;
            }

        }

        /// <summary>
        /// Signature of the completion event raised by the worker threads.
        /// </summary>
        public delegate void CameraBwTestCompleteEvent(object sender, BwTestCompleteEventArgs e);

        delegate void Delegate_PerformBwTestOnCamera(CCamera c, int s);
        /// <summary>
        /// Used by UpdateLabel_ThreadSafe to marshal itself onto the UI thread.
        /// </summary>
        delegate void Delegate_UpdateLabel_ThreadSafe(Label l, string s);
    }
}
