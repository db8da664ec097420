/*
 * Shows the computer's storage settings through one disk quota control that fills the page. The
 * view model is given this page, which implements IDiskQuotaView, so pie chart items can be pushed
 * to the page and forwarded to the control. The control's DataSource is the view model's
 * DiskQuota, set on the first read of ViewModel.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Controls.PieChart;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// The computer's video folder and the disk space recordings may use, shown with the first-run
    /// wizard's disk quota control.
    /// </summary>
    public class ComputerStorageSettings : SettingsPage, IDiskQuotaView
    {
        private IContainer components;
        private ComputerStorageSettingsViewModel m_viewModel;
        private DiskQuotaControl m_diskQuotaControl;

        public ComputerStorageSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new ComputerStorageSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    m_diskQuotaControl.DataSource = m_viewModel.DiskQuota;
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through IDiskQuotaView; the items pass
        /// to the control unchanged.
        /// </summary>
        void IDiskQuotaView.SetStorageGraphItems(params PieChartItem[] items)
        {
            m_diskQuotaControl.SetStorageGraphItems(items);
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

        /// <summary>
        /// Unlike the other pages, no PageLayout is used: the control is docked to fill a page of
        /// 590 by 430.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_diskQuotaControl = new DiskQuotaControl { Dock = DockStyle.Fill, Name = "m_diskQuotaControl" };
            this.Controls.Add(this.m_diskQuotaControl);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ComputerStorageSettings";
            this.Size = new System.Drawing.Size(590, 430);
        }
    }
}
