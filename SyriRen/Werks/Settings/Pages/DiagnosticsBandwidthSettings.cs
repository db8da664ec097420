/*
 * Runs a bandwidth test through the view model and lists each camera's result. One button both
 * starts and cancels the test, and m_buttonUsedForCancel records its current role. The
 * TestRunningLong event switches the button to cancel, and TestEnding or a cancel switches it
 * back. Their handlers check InvokeRequired and post to the UI thread with BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Runs the bandwidth test and shows each camera's result, like the powerline page does for
    /// the powerline strength.
    /// </summary>
    public class DiagnosticsBandwidthSettings : SettingsPage
    {
        private IContainer components;
        private DiagnosticsBandwidthSettingsViewModel m_viewModel;
        /// <summary>
        /// True only from TestRunningLong until the test ends or is canceled; it decides what a
        /// click does.
        /// </summary>
        private bool m_buttonUsedForCancel;
        private RepeaterEx m_cameraList;
        private Button m_runTestBtn;
        private LinkLabel m_additionalInfoLnk;

        public DiagnosticsBandwidthSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new DiagnosticsBandwidthSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    ControlHelpers.CreateBinding(m_additionalInfoLnk, "Visible", m_viewModel, "AtLeastOneCameraHasIssue");
                    // Each camera in Cameras is shown by a view built by this factory from
                    // CameraPerformanceItemTemplate.
                    m_cameraList.ItemsFactory = new ItemViewFactory<CameraPerformanceItemTemplate>();
                    m_cameraList.DataSource = m_viewModel.Cameras;
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// Canceling resets the button and removes the handlers before CancelTest runs, so an event
        /// raised during the cancel on this thread no longer reaches the page. Starting subscribes
        /// before RunTestAsync, so no early event is missed. The handlers are removed at the end,
        /// so a rerun does not subscribe twice.
        /// </summary>
        private void m_runTestBtn_Click(object sender, EventArgs e)
        {
            if (m_buttonUsedForCancel)
            {
                TestEndingOrCanceled();
                using (new SyriRen.Controls.WaitCursor())
                {
                    m_viewModel.CancelTest();
                }
            }
            else
            {
                // The button becomes a cancel button only once the test runs long.
                m_runTestBtn.Enabled = false;
                m_viewModel.TestRunningLong += ViewModel_TestRunningLong;
                m_viewModel.TestEnding += ViewModel_TestEnding;
                m_viewModel.RunTestAsync();
            }
        }

        private void ViewModel_TestRunningLong(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(ViewModel_TestRunningLong), sender, e);
                return;
            }
            m_buttonUsedForCancel = true;
            m_runTestBtn.Text = Resources.Settings_Diagnostics_CancelTest;
            m_runTestBtn.Enabled = true;
        }

        private void ViewModel_TestEnding(object sender, EventArgs e)
        {
            TestEndingOrCanceled();
        }

        /// <summary>
        /// Removing a handler that is no longer subscribed does nothing, so a second call for the
        /// same run only sets the button again.
        /// </summary>
        private void TestEndingOrCanceled()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(TestEndingOrCanceled));
                return;
            }
            m_buttonUsedForCancel = false;
            m_runTestBtn.Text = Resources.Settings_Diagnostics_RunTestAgain;
            m_runTestBtn.Enabled = true;
            m_viewModel.TestRunningLong -= ViewModel_TestRunningLong;
            m_viewModel.TestEnding -= ViewModel_TestEnding;
        }

        private void m_additionalInfoLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            UrlManager.LaunchUrlInWebBrowser(UrlManager.UrlName.KnowledgeBase_BandwidthStrength);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ControlHelpers.ClearDataBindings(this);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DiagnosticsBandwidthSettings));
            var layout = PageLayout.Create(this);
            this.m_cameraList = layout.AddWide(resources, "m_cameraList", new RepeaterEx { AddButton = false, Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, Height = 240 });
            this.m_runTestBtn = layout.AddWide(resources, "m_runTestBtn", new Button { AutoSize = true, Text = Resources.Settings_Diagnostics_RunTest });
            this.m_runTestBtn.Click += new EventHandler(this.m_runTestBtn_Click);
            this.m_additionalInfoLnk = layout.AddWide(resources, "m_additionalInfoLnk", new LinkLabel { AutoSize = true });
            this.m_additionalInfoLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_additionalInfoLnk_LinkClicked);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "DiagnosticsBandwidthSettings";
        }
    }
}
