/*
 * Shows a fixed message label in place of a motion page. Its view model is a NullViewModel with no
 * bindings, created on the first read of ViewModel and disposed through the page's container.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Stands in the motion section while no camera has been found.
    /// </summary>
    public class NoCameras : SettingsPage
    {
        private IContainer components;
        private NullViewModel m_viewModel;

        public NoCameras()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new NullViewModel();
                    TrackForDispose(ref components, m_viewModel);
                }
                return m_viewModel;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is null if ViewModel was never read, since nothing else here assigns it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var message = new Label { Dock = DockStyle.Top, Height = 48, Name = "m_messageLbl", Text = Properties.Resources.SetupControls_NoCamerasDetected };
            this.Controls.Add(message);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "NoCameras";
        }
    }
}
