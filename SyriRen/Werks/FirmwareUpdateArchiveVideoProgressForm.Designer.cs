namespace SyriRen.Werks
{
    partial class FirmwareUpdateArchiveVideoProgressForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button FormCloseButton;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_Status;
        private System.Windows.Forms.ProgressBar ArchiveProgressBar;
        private System.Windows.Forms.Button FormCancelVideoCopyAndUpgradeButton;
        private System.Windows.Forms.TableLayoutPanel TimeRemainingLayoutPanel;
        private System.Windows.Forms.Label CopyTimeRemainingLabel;
        private System.Windows.Forms.Timer CheckCopyProgressTimer;
        private System.Windows.Forms.Label FileCopyStatusLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpdateArchiveVideoProgressForm));
            this.FormCloseButton = new System.Windows.Forms.Button();
            this.TableLayoutPanel_Status = new System.Windows.Forms.TableLayoutPanel();
            this.FileCopyStatusLabel = new System.Windows.Forms.Label();
            this.ArchiveProgressBar = new System.Windows.Forms.ProgressBar();
            this.FormCancelVideoCopyAndUpgradeButton = new System.Windows.Forms.Button();
            this.TimeRemainingLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.CopyTimeRemainingLabel = new System.Windows.Forms.Label();
            this.CheckCopyProgressTimer = new System.Windows.Forms.Timer(this.components);
            this.TableLayoutPanel_Status.SuspendLayout();
            this.TimeRemainingLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormCloseButton
            // 
            resources.ApplyResources(this.FormCloseButton, "FormCloseButton");
            this.FormCloseButton.Name = "FormCloseButton";
            this.FormCloseButton.UseVisualStyleBackColor = true;
            this.FormCloseButton.Click += new System.EventHandler(this.FormCloseButton_Click);
            // 
            // TableLayoutPanel_Status
            // 
            resources.ApplyResources(this.TableLayoutPanel_Status, "TableLayoutPanel_Status");
            this.TableLayoutPanel_Status.Controls.Add(this.FileCopyStatusLabel, 5, 0);
            this.TableLayoutPanel_Status.Name = "TableLayoutPanel_Status";
            // 
            // FileCopyStatusLabel
            // 
            resources.ApplyResources(this.FileCopyStatusLabel, "FileCopyStatusLabel");
            this.FileCopyStatusLabel.Name = "FileCopyStatusLabel";
            // 
            // ArchiveProgressBar
            // 
            resources.ApplyResources(this.ArchiveProgressBar, "ArchiveProgressBar");
            this.ArchiveProgressBar.Name = "ArchiveProgressBar";
            this.ArchiveProgressBar.Step = 1;
            // 
            // FormCancelVideoCopyAndUpgradeButton
            // 
            resources.ApplyResources(this.FormCancelVideoCopyAndUpgradeButton, "FormCancelVideoCopyAndUpgradeButton");
            this.FormCancelVideoCopyAndUpgradeButton.Name = "FormCancelVideoCopyAndUpgradeButton";
            this.FormCancelVideoCopyAndUpgradeButton.UseVisualStyleBackColor = true;
            this.FormCancelVideoCopyAndUpgradeButton.Click += new System.EventHandler(this.FormCancelVideoCopyAndUpgradeButton_Click);
            // 
            // TimeRemainingLayoutPanel
            // 
            resources.ApplyResources(this.TimeRemainingLayoutPanel, "TimeRemainingLayoutPanel");
            this.TimeRemainingLayoutPanel.Controls.Add(this.CopyTimeRemainingLabel, 0, 0);
            this.TimeRemainingLayoutPanel.Name = "TimeRemainingLayoutPanel";
            // 
            // CopyTimeRemainingLabel
            // 
            resources.ApplyResources(this.CopyTimeRemainingLabel, "CopyTimeRemainingLabel");
            this.CopyTimeRemainingLabel.Name = "CopyTimeRemainingLabel";
            // 
            // CheckCopyProgressTimer
            // 
            this.CheckCopyProgressTimer.Interval = 1000;
            this.CheckCopyProgressTimer.Tick += new System.EventHandler(this.CheckCopyProgressTimer_Tick);
            // 
            // FirmwareUpdateArchiveVideoProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.Controls.Add(this.TimeRemainingLayoutPanel);
            this.Controls.Add(this.FormCancelVideoCopyAndUpgradeButton);
            this.Controls.Add(this.TableLayoutPanel_Status);
            this.Controls.Add(this.ArchiveProgressBar);
            this.Controls.Add(this.FormCloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareUpdateArchiveVideoProgressForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FirmwareUpdateArchiveVideoProgress_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FirmwareUpdateArchiveVideoProgressForm_FormClosing);
            this.TableLayoutPanel_Status.ResumeLayout(false);
            this.TableLayoutPanel_Status.PerformLayout();
            this.TimeRemainingLayoutPanel.ResumeLayout(false);
            this.TimeRemainingLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
