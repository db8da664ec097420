/*
 * A WinForms page of the first-run wizard that shows and edits a DiskQuota object through data
 * bindings: video transfer on/off, storage path, allocation slider and spin box, day-based
 * retention, a pie chart and a warning panel. The constructor builds the layout and records two
 * warning panel sizes. Setting DataSource then binds every control to the object and listens to
 * its PropertyChanged, so the warning panel switches between those sizes as the object changes.
 * Pie chart items arrive separately through SetStorageGraphItems, and disposal removes the
 * bindings.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Controls.PieChart;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    public partial class DiskQuotaControl
    :	UserControl
    ,	IDiskQuotaView
    {
        #region Construction
        public DiskQuotaControl()
        {
            InitializeComponent();
            InitializePieChart();
            TweakWidths();
            this.m_labelGB.Text = string.Format(CultureInfo.InvariantCulture,"GB");

        }
        /// <summary>
        /// Makes the path box fill what the label and browse button leave of the row. For example,
        /// a 490-wide row with a 100-wide label and a 75-wide button gives 315. Also stores the
        /// panel's designed size and a wider size that reaches the pie chart panel's right edge.
        /// UpdateWarningMessageSize later switches between these two sizes.
        /// </summary>
        private void TweakWidths()
        {
            int width = this.m_TableLayoutPanel_VideoStorage1.Width;
            int m_Label_VideoPathWidth = m_Label_VideoPath.Width;
            int buttonWidth = this.m_videoPathBrowseBtn.Width;
            m_diskQuotaPathFld.Width = width - m_Label_VideoPathWidth - buttonWidth;
            m_normalWarningPanelSize = m_diskQuotaWarningPnl.Size;
            m_expandedWarningPanelSize = new Size	(	m_diskQuotaPieChartPnl.Right
                                                    -	m_diskQuotaWarningPnl.Left
                                                    ,	m_normalWarningPanelSize.Height
                                                    );
        }
        #endregion
        #region Delights
        private System.Drawing.Size m_normalWarningPanelSize;
        private System.Drawing.Size m_expandedWarningPanelSize;
        private DiskQuota m_dataSource;
        #endregion

        #region Bindings
        public DiskQuota DataSource
        {
            get { return m_dataSource; }
            // Rebinds only when a different object is assigned, so assigning the same instance
            // again does nothing. The value must not be null, because DataBind subscribes to its
            // PropertyChanged event.
            set
            {
                if (m_dataSource != value)
                {
                    m_dataSource = value;
                    DataBind(value);
                }
            }
        }
        /// <summary>
        ///  Sets the initial properties of the PieChart control.
        /// </summary>
        private void InitializePieChart()
        {
            m_diskQuotaPieChart.ItemStyle.SurfaceAlphaTransparency = 0.75f;
            m_diskQuotaPieChart.FocusedItemStyle.SurfaceAlphaTransparency = 0.75f;
            m_diskQuotaPieChart.FocusedItemStyle.SurfaceBrightnessFactor = 0.3f;
            // Derives the radius from the control's width, replacing the designer's 200. A width
            // of 200 gives 98, leaving a small margin. The inclination of PI/6 tilts the chart by
            // 30 degrees.
            m_diskQuotaPieChart.Radius = m_diskQuotaPieChart.Width / 2 - 2;
            m_diskQuotaPieChart.TextDisplayMode = PieChartControl.TextDisplayTypes.Always;
            m_diskQuotaPieChart.Thickness = 20.0f;
            m_diskQuotaPieChart.Rotation = 0.0f;
            m_diskQuotaPieChart.Inclination = (float)(Math.PI / 6.0);
        }
        
        private void DataBind(DiskQuota dataSource)
        {
            
            // OnPropertyChanged writes to the data source as soon as the checkbox changes, not
            // when the control is validated. The settings panel's Enabled follows the same
            // property.
            m_allowVideoTransferFld.CreateBinding("Checked", dataSource, "AllowVideoTransfer", DataSourceUpdateMode.OnPropertyChanged);
            m_diskQuotaSettingsPnl.CreateBinding("Enabled", dataSource, "AllowVideoTransfer");
            m_diskQuotaPathFld.CreateBinding	("Text"
                                                ,dataSource
                                                ,"VideoPath"
                                                ,DataSourceUpdateMode.OnPropertyChanged
                                                );
            m_diskQuotaWarningPnl.CreateBinding("Visible", dataSource, "HasWarningMessage");
            m_diskQuotaWarningLbl.CreateBinding("Text", dataSource, "WarningMessage");
            m_diskQuotaPieChartPnl.CreateBinding("Visible", dataSource, "IsPieChartValid");

            // The slider and the spin box both bind to AllocationValue with the same limits, so
            // moving one updates the other through the data source.
            m_diskQuotaFld.CreateBinding("Value", dataSource, "AllocationValue", DataSourceUpdateMode.OnPropertyChanged);
            m_diskQuotaFld.CreateBinding("Minimum", dataSource, "AllocationMinimum");
            m_diskQuotaFld.CreateBinding("Maximum", dataSource, "AllocationMaximum");
            m_diskQuotaFld.CreateBinding("TickFrequency", dataSource, "AllocationTickFrequency");
            m_diskQuotaUpDnFld.CreateBinding("Value", dataSource, "AllocationValue", DataSourceUpdateMode.OnPropertyChanged);
            m_diskQuotaUpDnFld.CreateBinding("Minimum", dataSource, "AllocationMinimum");
            m_diskQuotaUpDnFld.CreateBinding("Maximum", dataSource, "AllocationMaximum");

            m_diskQuotaTotalDiskLbl.CreateBinding("Visible",dataSource,"IsPieChartValid");
            m_diskQuotaTotalDiskLbl.CreateBinding("Text",dataSource,"TotalDiskMessage");

            m_keepVideoNoLongerThanFld.CreateBinding("Checked", dataSource, "KeepVideoNoLongerThanSoManyDays", DataSourceUpdateMode.OnPropertyChanged);
            m_keepVideoNoLongerThanLbl.CreateBinding("Enabled",dataSource,"KeepVideoNoLongerThanSoManyDays");
            m_keepVideoNoLongerThanNUD.CreateBinding("Enabled",dataSource,"KeepVideoNoLongerThanSoManyDays");
            m_numberOfDaysLbl.CreateBinding("Enabled",dataSource,"KeepVideoNoLongerThanSoManyDays");
            m_keepVideoNoLongerThanNUD.CreateBinding("Value",dataSource,"DayQuota",DataSourceUpdateMode.OnPropertyChanged);

            // Reacts only to the two properties that UpdateWarningMessageSize reads.
            dataSource.PropertyChanged += (s, e) =>
                {
                    if ((e.PropertyName == "HasWarningMessage") || (e.PropertyName == "IsPieChartValid"))
                    {
                        UpdateWarningMessageSize();
                    }
                };

            // Sets the size once for the starting state, because no change event has fired yet.
            UpdateWarningMessageSize();
        }

        private void UpdateWarningMessageSize()
        {
            // The expanded size applies only when a warning is shown and the pie chart panel is
            // hidden, so the warning spans the space the chart would take. In every other case the
            // panel keeps its normal size.
            if (m_dataSource.HasWarningMessage && !m_dataSource.IsPieChartValid)
            {
                m_diskQuotaWarningPnl.Size = m_expandedWarningPanelSize;
            }
            else
            {
                m_diskQuotaWarningPnl.Size = m_normalWarningPanelSize;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Brings up the folder browser dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_videoPathBrowseBtn_Click(object sender, EventArgs e)
        {
            // The main form's watchdog timer is off while the modal folder dialog is open and
            // turned back on after it closes.
            G.MainForm.Enable_Timer_Watchdog(false);
            using (FolderBrowserDialog fb = new FolderBrowserDialog())
            {
                fb.ShowNewFolderButton = true;
                // The dialog opens at the current path. VideoPath changes only on OK, and the
                // bound text box then follows it.
                fb.SelectedPath = DataSource.VideoPath;
                if (fb.ShowDialog() == DialogResult.OK)
                {
                    DataSource.VideoPath = fb.SelectedPath;
                }
            }
            G.MainForm.Enable_Timer_Watchdog(true);
        }

        /// <summary>
        /// Restores the recommended storage settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_diskQuotaRestoreBtn_Click(object sender, EventArgs e)
        {
            DataSource.RestoreRecommendedSettings();
        }
        #endregion

        #region Implementation of IDiskQuotaView

        public void SetStorageGraphItems(params PieChartItem[] items)
        {
            // Replaces the whole item set, so a call with no items leaves the chart empty.
            m_diskQuotaPieChart.Items.Clear();
            foreach(var item in items)
                m_diskQuotaPieChart.Items.Add(item);
        }
        #endregion
        
        #region Utility Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            //Clear bindings
            if (disposing)
            {
                // Bindings are removed only when disposing is true, after the components container
                // and before the base class disposes.
                this.ClearDataBindings();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
