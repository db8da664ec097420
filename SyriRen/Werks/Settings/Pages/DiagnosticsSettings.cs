/*
 * Holds one button that opens the diagnostics summary as a dialog. Unlike the other pages, its
 * view model gets no reference to the page; it is built on the first read of ViewModel and bound
 * only to enable the page while loaded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Diagnostics;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// The general diagnostics page, which opens the diagnostics summary.
    /// </summary>
    public class DiagnosticsSettings : SettingsPage
    {
        private IContainer components;
        private DiagnosticsSettingsViewModel m_viewModel;
        private Button m_summaryBtn;

        public DiagnosticsSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new DiagnosticsSettingsViewModel();
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// The dialog is modal and owned by this page, and the using block disposes the form once
        /// it closes, whatever the result.
        /// </summary>
        private void m_summaryBtn_Click(object sender, EventArgs e)
        {
            using (var form = new DiagnosticsSummaryForm())
            {
                form.ShowDialog(this);
            }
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
            var resources = new ComponentResourceManager(typeof(DiagnosticsSettings));
            var layout = PageLayout.Create(this);
            this.m_summaryBtn = layout.AddRow(resources, "m_summaryBtn", new Button { AutoSize = true });
            this.m_summaryBtn.Click += new EventHandler(this.m_summaryBtn_Click);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "DiagnosticsSettings";
        }
    }
}
