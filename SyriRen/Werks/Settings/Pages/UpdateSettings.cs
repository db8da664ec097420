/*
 * Offers three buttons, each with a label beside it, that pass a click straight to one action of a
 * view model created on the first read of ViewModel. The page binds only its Enabled state to the
 * view model's IsLoaded, and the actions take no values from the page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Checks for program updates and updates the cameras' and HomePlug adapters' software.
    /// </summary>
    public class UpdateSettings : SettingsPage
    {
        private IContainer components;
        private UpdateSettingsViewModel m_viewModel;
        private Button m_checkForUpdatesBtn;
        private Button m_updateCamerasBtn;
        private Button m_updateHomePlugBtn;

        public UpdateSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new UpdateSettingsViewModel();
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                }
                return m_viewModel;
            }
        }

        private void m_checkForUpdatesBtn_Click(object sender, EventArgs e)
        {
            // Each of the three handlers only forwards the click; what the check or update does is
            // up to the view model.
            m_viewModel.CheckForSoftwareUpdates();
        }

        private void m_updateCamerasBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.UpdateCameraSoftware();
        }

        private void m_updateHomePlugBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.UpdateHomePlugDeviceFirmware();
        }

        /// <summary>
        /// Disposing components also disposes the view model registered there. The bindings made in
        /// ViewModel are then cleared.
        /// </summary>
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
            var resources = new ComponentResourceManager(typeof(UpdateSettings));
            var layout = PageLayout.Create(this);
            this.m_checkForUpdatesBtn = layout.AddRow(resources, "m_checkForUpdatesBtn", new Button { AutoSize = true });
            this.m_checkForUpdatesBtn.Click += new EventHandler(this.m_checkForUpdatesBtn_Click);
            this.m_updateCamerasBtn = layout.AddRow(resources, "m_updateCamerasBtn", new Button { AutoSize = true });
            this.m_updateCamerasBtn.Click += new EventHandler(this.m_updateCamerasBtn_Click);
            this.m_updateHomePlugBtn = layout.AddRow(resources, "m_updateHomePlugBtn", new Button { AutoSize = true });
            this.m_updateHomePlugBtn.Click += new EventHandler(this.m_updateHomePlugBtn_Click);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "UpdateSettings";
        }
    }
}
