namespace SyriRen.Werks.FirstRunWizard
{
    partial class DiskQuotaControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiskQuotaControl));
            this.m_diskQuotaRestoreBtn = new System.Windows.Forms.Button();
            this.m_diskQuotaTotalDiskLbl = new System.Windows.Forms.Label();
            this.m_diskQuotaWarningPnl = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.m_diskQuotaWarningLbl = new System.Windows.Forms.Label();
            this.m_diskQuotaPieChartPnl = new System.Windows.Forms.Panel();
            this.m_diskQuotaUpDnPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_diskQuotaUpDnFld = new System.Windows.Forms.NumericUpDown();
            this.m_labelGB = new System.Windows.Forms.Label();
            this.m_diskQuotaPieChart = new SyriRen.Controls.PieChart.PieChartControl();
            this.m_TableLayoutPanel_VideoStorage5 = new System.Windows.Forms.TableLayoutPanel();
            this.m_Label_AdjustDiskAlloc = new System.Windows.Forms.Label();
            this.m_diskQuotaFld = new SyriRen.Werks.Controls.TrackBarEx();
            this.m_TableLayoutPanel_VideoStorage1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_videoPathBrowseBtn = new System.Windows.Forms.Button();
            this.m_Label_VideoPath = new System.Windows.Forms.Label();
            this.m_diskQuotaPathFld = new System.Windows.Forms.TextBox();
            this.m_allowVideoTransferFld = new System.Windows.Forms.CheckBox();
            this.m_diskQuotaSettingsPnl = new System.Windows.Forms.Panel();
            this.m_numberOfDaysLbl = new System.Windows.Forms.Label();
            this.m_keepVideoNoLongerThanNUD = new System.Windows.Forms.NumericUpDown();
            this.m_keepVideoNoLongerThanLbl = new System.Windows.Forms.Label();
            this.m_keepVideoNoLongerThanFld = new System.Windows.Forms.CheckBox();
            this.m_diskQuotaWarningPnl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.m_diskQuotaPieChartPnl.SuspendLayout();
            this.m_diskQuotaUpDnPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_diskQuotaUpDnFld)).BeginInit();
            this.m_TableLayoutPanel_VideoStorage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_diskQuotaFld)).BeginInit();
            this.m_TableLayoutPanel_VideoStorage1.SuspendLayout();
            this.m_diskQuotaSettingsPnl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_keepVideoNoLongerThanNUD)).BeginInit();
            this.SuspendLayout();
            // 
            // m_diskQuotaRestoreBtn
            // 
            resources.ApplyResources(this.m_diskQuotaRestoreBtn, "m_diskQuotaRestoreBtn");
            this.m_diskQuotaRestoreBtn.Name = "m_diskQuotaRestoreBtn";
            this.m_diskQuotaRestoreBtn.UseVisualStyleBackColor = true;
            this.m_diskQuotaRestoreBtn.Click += new System.EventHandler(this.m_diskQuotaRestoreBtn_Click);
            // 
            // m_diskQuotaTotalDiskLbl
            // 
            resources.ApplyResources(this.m_diskQuotaTotalDiskLbl, "m_diskQuotaTotalDiskLbl");
            this.m_diskQuotaTotalDiskLbl.Name = "m_diskQuotaTotalDiskLbl";
            // 
            // m_diskQuotaWarningPnl
            // 
            resources.ApplyResources(this.m_diskQuotaWarningPnl, "m_diskQuotaWarningPnl");
            this.m_diskQuotaWarningPnl.Controls.Add(this.pictureBox2, 0, 0);
            this.m_diskQuotaWarningPnl.Controls.Add(this.m_diskQuotaWarningLbl, 1, 0);
            this.m_diskQuotaWarningPnl.Name = "m_diskQuotaWarningPnl";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::SyriRen.Werks.Properties.Resources.WarningHS;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // m_diskQuotaWarningLbl
            // 
            resources.ApplyResources(this.m_diskQuotaWarningLbl, "m_diskQuotaWarningLbl");
            this.m_diskQuotaWarningLbl.Name = "m_diskQuotaWarningLbl";
            // 
            // m_diskQuotaPieChartPnl
            // 
            this.m_diskQuotaPieChartPnl.Controls.Add(this.m_diskQuotaUpDnPanel);
            this.m_diskQuotaPieChartPnl.Controls.Add(this.m_diskQuotaPieChart);
            this.m_diskQuotaPieChartPnl.Controls.Add(this.m_TableLayoutPanel_VideoStorage5);
            this.m_diskQuotaPieChartPnl.Controls.Add(this.m_diskQuotaFld);
            this.m_diskQuotaPieChartPnl.Controls.Add(this.m_diskQuotaTotalDiskLbl);
            resources.ApplyResources(this.m_diskQuotaPieChartPnl, "m_diskQuotaPieChartPnl");
            this.m_diskQuotaPieChartPnl.Name = "m_diskQuotaPieChartPnl";
            // 
            // m_diskQuotaUpDnPanel
            // 
            this.m_diskQuotaUpDnPanel.Controls.Add(this.m_diskQuotaUpDnFld);
            this.m_diskQuotaUpDnPanel.Controls.Add(this.m_labelGB);
            resources.ApplyResources(this.m_diskQuotaUpDnPanel, "m_diskQuotaUpDnPanel");
            this.m_diskQuotaUpDnPanel.Name = "m_diskQuotaUpDnPanel";
            // 
            // m_diskQuotaUpDnFld
            // 
            resources.ApplyResources(this.m_diskQuotaUpDnFld, "m_diskQuotaUpDnFld");
            this.m_diskQuotaUpDnFld.Name = "m_diskQuotaUpDnFld";
            // 
            // m_labelGB
            // 
            resources.ApplyResources(this.m_labelGB, "m_labelGB");
            this.m_labelGB.Name = "m_labelGB";
            // 
            // m_diskQuotaPieChart
            // 
            resources.ApplyResources(this.m_diskQuotaPieChart, "m_diskQuotaPieChart");
            this.m_diskQuotaPieChart.Name = "m_diskQuotaPieChart";
            this.m_diskQuotaPieChart.Radius = 200F;
            this.m_diskQuotaPieChart.TabStop = false;
            this.m_diskQuotaPieChart.Thickness = 10F;
            // 
            // m_TableLayoutPanel_VideoStorage5
            // 
            resources.ApplyResources(this.m_TableLayoutPanel_VideoStorage5, "m_TableLayoutPanel_VideoStorage5");
            this.m_TableLayoutPanel_VideoStorage5.Controls.Add(this.m_Label_AdjustDiskAlloc, 0, 0);
            this.m_TableLayoutPanel_VideoStorage5.Name = "m_TableLayoutPanel_VideoStorage5";
            // 
            // m_Label_AdjustDiskAlloc
            // 
            resources.ApplyResources(this.m_Label_AdjustDiskAlloc, "m_Label_AdjustDiskAlloc");
            this.m_Label_AdjustDiskAlloc.Name = "m_Label_AdjustDiskAlloc";
            // 
            // m_diskQuotaFld
            // 
            resources.ApplyResources(this.m_diskQuotaFld, "m_diskQuotaFld");
            this.m_diskQuotaFld.Maximum = 100;
            this.m_diskQuotaFld.Minimum = 0;
            this.m_diskQuotaFld.Name = "m_diskQuotaFld";
            this.m_diskQuotaFld.ValueChangeStep = 10;
            this.m_diskQuotaFld.TickFrequency = 10;
            this.m_diskQuotaFld.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
            this.m_diskQuotaFld.Value = 0;
            // 
            // m_TableLayoutPanel_VideoStorage1
            // 
            resources.ApplyResources(this.m_TableLayoutPanel_VideoStorage1, "m_TableLayoutPanel_VideoStorage1");
            this.m_TableLayoutPanel_VideoStorage1.Controls.Add(this.m_videoPathBrowseBtn, 2, 0);
            this.m_TableLayoutPanel_VideoStorage1.Controls.Add(this.m_Label_VideoPath, 0, 0);
            this.m_TableLayoutPanel_VideoStorage1.Controls.Add(this.m_diskQuotaPathFld, 1, 0);
            this.m_TableLayoutPanel_VideoStorage1.MaximumSize = new System.Drawing.Size(490, 0);
            this.m_TableLayoutPanel_VideoStorage1.Name = "m_TableLayoutPanel_VideoStorage1";
            // 
            // m_videoPathBrowseBtn
            // 
            resources.ApplyResources(this.m_videoPathBrowseBtn, "m_videoPathBrowseBtn");
            this.m_videoPathBrowseBtn.BackColor = System.Drawing.SystemColors.Control;
            this.m_videoPathBrowseBtn.Name = "m_videoPathBrowseBtn";
            this.m_videoPathBrowseBtn.UseVisualStyleBackColor = false;
            this.m_videoPathBrowseBtn.Click += new System.EventHandler(this.m_videoPathBrowseBtn_Click);
            // 
            // m_Label_VideoPath
            // 
            resources.ApplyResources(this.m_Label_VideoPath, "m_Label_VideoPath");
            this.m_Label_VideoPath.Name = "m_Label_VideoPath";
            // 
            // m_diskQuotaPathFld
            // 
            resources.ApplyResources(this.m_diskQuotaPathFld, "m_diskQuotaPathFld");
            this.m_diskQuotaPathFld.Name = "m_diskQuotaPathFld";
            // 
            // m_allowVideoTransferFld
            // 
            resources.ApplyResources(this.m_allowVideoTransferFld, "m_allowVideoTransferFld");
            this.m_allowVideoTransferFld.Name = "m_allowVideoTransferFld";
            this.m_allowVideoTransferFld.UseVisualStyleBackColor = true;
            // 
            // m_diskQuotaSettingsPnl
            // 
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_numberOfDaysLbl);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_keepVideoNoLongerThanNUD);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_keepVideoNoLongerThanLbl);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_keepVideoNoLongerThanFld);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_TableLayoutPanel_VideoStorage1);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_diskQuotaPieChartPnl);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_diskQuotaRestoreBtn);
            this.m_diskQuotaSettingsPnl.Controls.Add(this.m_diskQuotaWarningPnl);
            resources.ApplyResources(this.m_diskQuotaSettingsPnl, "m_diskQuotaSettingsPnl");
            this.m_diskQuotaSettingsPnl.Name = "m_diskQuotaSettingsPnl";
            // 
            // m_numberOfDaysLbl
            // 
            resources.ApplyResources(this.m_numberOfDaysLbl, "m_numberOfDaysLbl");
            this.m_numberOfDaysLbl.Name = "m_numberOfDaysLbl";
            // 
            // m_keepVideoNoLongerThanNUD
            // 
            resources.ApplyResources(this.m_keepVideoNoLongerThanNUD, "m_keepVideoNoLongerThanNUD");
            this.m_keepVideoNoLongerThanNUD.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.m_keepVideoNoLongerThanNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_keepVideoNoLongerThanNUD.Name = "m_keepVideoNoLongerThanNUD";
            this.m_keepVideoNoLongerThanNUD.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // m_keepVideoNoLongerThanLbl
            // 
            resources.ApplyResources(this.m_keepVideoNoLongerThanLbl, "m_keepVideoNoLongerThanLbl");
            this.m_keepVideoNoLongerThanLbl.Name = "m_keepVideoNoLongerThanLbl";
            // 
            // m_keepVideoNoLongerThanFld
            // 
            resources.ApplyResources(this.m_keepVideoNoLongerThanFld, "m_keepVideoNoLongerThanFld");
            this.m_keepVideoNoLongerThanFld.Name = "m_keepVideoNoLongerThanFld";
            this.m_keepVideoNoLongerThanFld.UseVisualStyleBackColor = true;
            // 
            // DiskQuotaControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.m_diskQuotaSettingsPnl);
            this.Controls.Add(this.m_allowVideoTransferFld);
            resources.ApplyResources(this, "$this");
            this.Name = "DiskQuotaControl";
            this.m_diskQuotaWarningPnl.ResumeLayout(false);
            this.m_diskQuotaWarningPnl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.m_diskQuotaPieChartPnl.ResumeLayout(false);
            this.m_diskQuotaPieChartPnl.PerformLayout();
            this.m_diskQuotaUpDnPanel.ResumeLayout(false);
            this.m_diskQuotaUpDnPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_diskQuotaUpDnFld)).EndInit();
            this.m_TableLayoutPanel_VideoStorage5.ResumeLayout(false);
            this.m_TableLayoutPanel_VideoStorage5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_diskQuotaFld)).EndInit();
            this.m_TableLayoutPanel_VideoStorage1.ResumeLayout(false);
            this.m_TableLayoutPanel_VideoStorage1.PerformLayout();
            this.m_diskQuotaSettingsPnl.ResumeLayout(false);
            this.m_diskQuotaSettingsPnl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_keepVideoNoLongerThanNUD)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_diskQuotaRestoreBtn;
        private System.Windows.Forms.Label m_diskQuotaTotalDiskLbl;
        private System.Windows.Forms.TableLayoutPanel m_diskQuotaWarningPnl;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label m_diskQuotaWarningLbl;
        private System.Windows.Forms.Panel m_diskQuotaPieChartPnl;
        private SyriRen.Controls.PieChart.PieChartControl m_diskQuotaPieChart;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel_VideoStorage5;
        private System.Windows.Forms.Label m_Label_AdjustDiskAlloc;
        private SyriRen.Werks.Controls.TrackBarEx m_diskQuotaFld;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel_VideoStorage1;
        private System.Windows.Forms.Button m_videoPathBrowseBtn;
        private System.Windows.Forms.Label m_Label_VideoPath;
        private System.Windows.Forms.TextBox m_diskQuotaPathFld;
        private System.Windows.Forms.CheckBox m_allowVideoTransferFld;
        private System.Windows.Forms.Panel m_diskQuotaSettingsPnl;
        private System.Windows.Forms.CheckBox m_keepVideoNoLongerThanFld;
        private System.Windows.Forms.Label m_keepVideoNoLongerThanLbl;
        private System.Windows.Forms.NumericUpDown m_keepVideoNoLongerThanNUD;
        private System.Windows.Forms.Label m_numberOfDaysLbl;
        private System.Windows.Forms.Label m_labelGB;
        private System.Windows.Forms.NumericUpDown m_diskQuotaUpDnFld;
        private System.Windows.Forms.FlowLayoutPanel m_diskQuotaUpDnPanel;
    }
}
