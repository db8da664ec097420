namespace SyriRen.Werks.RecordedVideo
{
    partial class VideoSegmentPropertiesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSegmentPropertiesForm));
            this.PropertiesTabControl = new System.Windows.Forms.TabControl();
            this.GeneralTabPage = new System.Windows.Forms.TabPage();
            this.DescriptionTextBox = new System.Windows.Forms.TextBox();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.TitleTextBox = new System.Windows.Forms.TextBox();
            this.TitleLabel = new System.Windows.Forms.Label();
            this.BooleanPropertiesTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.UploadedOnlineCheckBox = new System.Windows.Forms.CheckBox();
            this.UploadedOnlineLabel = new System.Windows.Forms.Label();
            this.ProtectedLocallyCheckBox = new System.Windows.Forms.CheckBox();
            this.ProtectedLocallyLabel = new System.Windows.Forms.Label();
            this.TriggeredEmailAlertCheckBox = new System.Windows.Forms.CheckBox();
            this.TriggeredEmailAlertLabel = new System.Windows.Forms.Label();
            this.VideoPropertiesTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.UploadButton = new System.Windows.Forms.Button();
            this.FrameRateTextBox = new System.Windows.Forms.TextBox();
            this.ResolutionTextBox = new System.Windows.Forms.TextBox();
            this.CameraTypePictureBox = new System.Windows.Forms.PictureBox();
            this.FileSizeTextBox = new System.Windows.Forms.TextBox();
            this.AmountOfMotionTextBox = new System.Windows.Forms.TextBox();
            this.DurationTextBox = new System.Windows.Forms.TextBox();
            this.VideoFileTextBox = new System.Windows.Forms.TextBox();
            this.StartTimeTextBox = new System.Windows.Forms.TextBox();
            this.StartTimeLabel = new System.Windows.Forms.Label();
            this.CameraNameTextBox = new System.Windows.Forms.TextBox();
            this.CameraNameLabel = new System.Windows.Forms.Label();
            this.ThumbnailPictureBox = new System.Windows.Forms.PictureBox();
            this.BitRateTextBox = new System.Windows.Forms.TextBox();
            this.VideoFileLabel = new System.Windows.Forms.Label();
            this.DurationLabel = new System.Windows.Forms.Label();
            this.AmountOfMotionLabel = new System.Windows.Forms.Label();
            this.FileSizeLabel = new System.Windows.Forms.Label();
            this.ResolutionLabel = new System.Windows.Forms.Label();
            this.FrameRateLabel = new System.Windows.Forms.Label();
            this.BitRateLabel = new System.Windows.Forms.Label();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.FormCancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.OkCancelApplyTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.PropertiesTabControl.SuspendLayout();
            this.GeneralTabPage.SuspendLayout();
            this.BooleanPropertiesTableLayout.SuspendLayout();
            this.VideoPropertiesTableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CameraTypePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ThumbnailPictureBox)).BeginInit();
            this.OkCancelApplyTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // PropertiesTabControl
            // 
            resources.ApplyResources(this.PropertiesTabControl, "PropertiesTabControl");
            this.PropertiesTabControl.Controls.Add(this.GeneralTabPage);
            this.PropertiesTabControl.Name = "PropertiesTabControl";
            this.PropertiesTabControl.SelectedIndex = 0;
            // 
            // GeneralTabPage
            // 
            this.GeneralTabPage.Controls.Add(this.DescriptionTextBox);
            this.GeneralTabPage.Controls.Add(this.DescriptionLabel);
            this.GeneralTabPage.Controls.Add(this.TitleTextBox);
            this.GeneralTabPage.Controls.Add(this.TitleLabel);
            this.GeneralTabPage.Controls.Add(this.BooleanPropertiesTableLayout);
            this.GeneralTabPage.Controls.Add(this.VideoPropertiesTableLayout);
            resources.ApplyResources(this.GeneralTabPage, "GeneralTabPage");
            this.GeneralTabPage.Name = "GeneralTabPage";
            this.GeneralTabPage.UseVisualStyleBackColor = true;
            // 
            // DescriptionTextBox
            // 
            resources.ApplyResources(this.DescriptionTextBox, "DescriptionTextBox");
            this.DescriptionTextBox.Name = "DescriptionTextBox";
            this.DescriptionTextBox.TextChanged += new System.EventHandler(this.DescriptionTextBox_TextChanged);
            // 
            // DescriptionLabel
            // 
            resources.ApplyResources(this.DescriptionLabel, "DescriptionLabel");
            this.DescriptionLabel.Name = "DescriptionLabel";
            // 
            // TitleTextBox
            // 
            resources.ApplyResources(this.TitleTextBox, "TitleTextBox");
            this.TitleTextBox.Name = "TitleTextBox";
            this.TitleTextBox.TextChanged += new System.EventHandler(this.TitleTextBox_TextChanged);
            // 
            // TitleLabel
            // 
            resources.ApplyResources(this.TitleLabel, "TitleLabel");
            this.TitleLabel.Name = "TitleLabel";
            // 
            // BooleanPropertiesTableLayout
            // 
            resources.ApplyResources(this.BooleanPropertiesTableLayout, "BooleanPropertiesTableLayout");
            this.BooleanPropertiesTableLayout.Controls.Add(this.UploadedOnlineCheckBox, 7, 0);
            this.BooleanPropertiesTableLayout.Controls.Add(this.UploadedOnlineLabel, 6, 0);
            this.BooleanPropertiesTableLayout.Controls.Add(this.ProtectedLocallyCheckBox, 4, 0);
            this.BooleanPropertiesTableLayout.Controls.Add(this.ProtectedLocallyLabel, 3, 0);
            this.BooleanPropertiesTableLayout.Controls.Add(this.TriggeredEmailAlertCheckBox, 1, 0);
            this.BooleanPropertiesTableLayout.Controls.Add(this.TriggeredEmailAlertLabel, 0, 0);
            this.BooleanPropertiesTableLayout.Name = "BooleanPropertiesTableLayout";
            // 
            // UploadedOnlineCheckBox
            // 
            resources.ApplyResources(this.UploadedOnlineCheckBox, "UploadedOnlineCheckBox");
            this.UploadedOnlineCheckBox.Name = "UploadedOnlineCheckBox";
            this.UploadedOnlineCheckBox.UseVisualStyleBackColor = true;
            // 
            // UploadedOnlineLabel
            // 
            resources.ApplyResources(this.UploadedOnlineLabel, "UploadedOnlineLabel");
            this.UploadedOnlineLabel.Name = "UploadedOnlineLabel";
            // 
            // ProtectedLocallyCheckBox
            // 
            resources.ApplyResources(this.ProtectedLocallyCheckBox, "ProtectedLocallyCheckBox");
            this.ProtectedLocallyCheckBox.Name = "ProtectedLocallyCheckBox";
            this.ProtectedLocallyCheckBox.UseVisualStyleBackColor = true;
            this.ProtectedLocallyCheckBox.CheckedChanged += new System.EventHandler(this.ProtectedLocallyCheckBox_CheckedChanged);
            // 
            // ProtectedLocallyLabel
            // 
            resources.ApplyResources(this.ProtectedLocallyLabel, "ProtectedLocallyLabel");
            this.ProtectedLocallyLabel.Name = "ProtectedLocallyLabel";
            // 
            // TriggeredEmailAlertCheckBox
            // 
            resources.ApplyResources(this.TriggeredEmailAlertCheckBox, "TriggeredEmailAlertCheckBox");
            this.TriggeredEmailAlertCheckBox.Name = "TriggeredEmailAlertCheckBox";
            this.TriggeredEmailAlertCheckBox.UseVisualStyleBackColor = true;
            // 
            // TriggeredEmailAlertLabel
            // 
            resources.ApplyResources(this.TriggeredEmailAlertLabel, "TriggeredEmailAlertLabel");
            this.TriggeredEmailAlertLabel.Name = "TriggeredEmailAlertLabel";
            // 
            // VideoPropertiesTableLayout
            // 
            resources.ApplyResources(this.VideoPropertiesTableLayout, "VideoPropertiesTableLayout");
            this.VideoPropertiesTableLayout.BackColor = System.Drawing.Color.Transparent;
            this.VideoPropertiesTableLayout.Controls.Add(this.UploadButton, 3, 8);
            this.VideoPropertiesTableLayout.Controls.Add(this.FrameRateTextBox, 2, 7);
            this.VideoPropertiesTableLayout.Controls.Add(this.ResolutionTextBox, 2, 6);
            this.VideoPropertiesTableLayout.Controls.Add(this.CameraTypePictureBox, 0, 0);
            this.VideoPropertiesTableLayout.Controls.Add(this.FileSizeTextBox, 2, 5);
            this.VideoPropertiesTableLayout.Controls.Add(this.AmountOfMotionTextBox, 2, 4);
            this.VideoPropertiesTableLayout.Controls.Add(this.DurationTextBox, 2, 3);
            this.VideoPropertiesTableLayout.Controls.Add(this.VideoFileTextBox, 2, 2);
            this.VideoPropertiesTableLayout.Controls.Add(this.StartTimeTextBox, 2, 1);
            this.VideoPropertiesTableLayout.Controls.Add(this.StartTimeLabel, 1, 1);
            this.VideoPropertiesTableLayout.Controls.Add(this.CameraNameTextBox, 2, 0);
            this.VideoPropertiesTableLayout.Controls.Add(this.CameraNameLabel, 1, 0);
            this.VideoPropertiesTableLayout.Controls.Add(this.ThumbnailPictureBox, 3, 3);
            this.VideoPropertiesTableLayout.Controls.Add(this.BitRateTextBox, 2, 8);
            this.VideoPropertiesTableLayout.Controls.Add(this.VideoFileLabel, 0, 2);
            this.VideoPropertiesTableLayout.Controls.Add(this.DurationLabel, 0, 3);
            this.VideoPropertiesTableLayout.Controls.Add(this.AmountOfMotionLabel, 0, 4);
            this.VideoPropertiesTableLayout.Controls.Add(this.FileSizeLabel, 0, 5);
            this.VideoPropertiesTableLayout.Controls.Add(this.ResolutionLabel, 0, 6);
            this.VideoPropertiesTableLayout.Controls.Add(this.FrameRateLabel, 0, 7);
            this.VideoPropertiesTableLayout.Controls.Add(this.BitRateLabel, 0, 8);
            this.VideoPropertiesTableLayout.Name = "VideoPropertiesTableLayout";
            // 
            // UploadButton
            // 
            resources.ApplyResources(this.UploadButton, "UploadButton");
            this.UploadButton.Name = "UploadButton";
            this.VideoPropertiesTableLayout.SetRowSpan(this.UploadButton, 2);
            this.UploadButton.UseVisualStyleBackColor = true;
            this.UploadButton.Click += new System.EventHandler(this.UploadButton_Click);
            // 
            // FrameRateTextBox
            // 
            resources.ApplyResources(this.FrameRateTextBox, "FrameRateTextBox");
            this.FrameRateTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.FrameRateTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.FrameRateTextBox.Name = "FrameRateTextBox";
            this.FrameRateTextBox.ReadOnly = true;
            // 
            // ResolutionTextBox
            // 
            resources.ApplyResources(this.ResolutionTextBox, "ResolutionTextBox");
            this.ResolutionTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.ResolutionTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.ResolutionTextBox.Name = "ResolutionTextBox";
            this.ResolutionTextBox.ReadOnly = true;
            // 
            // CameraTypePictureBox
            // 
            resources.ApplyResources(this.CameraTypePictureBox, "CameraTypePictureBox");
            this.CameraTypePictureBox.Name = "CameraTypePictureBox";
            this.VideoPropertiesTableLayout.SetRowSpan(this.CameraTypePictureBox, 2);
            this.CameraTypePictureBox.TabStop = false;
            // 
            // FileSizeTextBox
            // 
            resources.ApplyResources(this.FileSizeTextBox, "FileSizeTextBox");
            this.FileSizeTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.FileSizeTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.FileSizeTextBox.Name = "FileSizeTextBox";
            this.FileSizeTextBox.ReadOnly = true;
            // 
            // AmountOfMotionTextBox
            // 
            resources.ApplyResources(this.AmountOfMotionTextBox, "AmountOfMotionTextBox");
            this.AmountOfMotionTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.AmountOfMotionTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.AmountOfMotionTextBox.Name = "AmountOfMotionTextBox";
            this.AmountOfMotionTextBox.ReadOnly = true;
            // 
            // DurationTextBox
            // 
            resources.ApplyResources(this.DurationTextBox, "DurationTextBox");
            this.DurationTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.DurationTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.DurationTextBox.Name = "DurationTextBox";
            this.DurationTextBox.ReadOnly = true;
            // 
            // VideoFileTextBox
            // 
            resources.ApplyResources(this.VideoFileTextBox, "VideoFileTextBox");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.VideoFileTextBox, 2);
            this.VideoFileTextBox.MinimumSize = new System.Drawing.Size(100, 21);
            this.VideoFileTextBox.Name = "VideoFileTextBox";
            this.VideoFileTextBox.ReadOnly = true;
            // 
            // StartTimeTextBox
            // 
            resources.ApplyResources(this.StartTimeTextBox, "StartTimeTextBox");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.StartTimeTextBox, 2);
            this.StartTimeTextBox.MinimumSize = new System.Drawing.Size(100, 21);
            this.StartTimeTextBox.Name = "StartTimeTextBox";
            this.StartTimeTextBox.ReadOnly = true;
            // 
            // StartTimeLabel
            // 
            resources.ApplyResources(this.StartTimeLabel, "StartTimeLabel");
            this.StartTimeLabel.Name = "StartTimeLabel";
            // 
            // CameraNameTextBox
            // 
            resources.ApplyResources(this.CameraNameTextBox, "CameraNameTextBox");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.CameraNameTextBox, 2);
            this.CameraNameTextBox.MinimumSize = new System.Drawing.Size(100, 21);
            this.CameraNameTextBox.Name = "CameraNameTextBox";
            this.CameraNameTextBox.ReadOnly = true;
            // 
            // CameraNameLabel
            // 
            resources.ApplyResources(this.CameraNameLabel, "CameraNameLabel");
            this.CameraNameLabel.Name = "CameraNameLabel";
            // 
            // ThumbnailPictureBox
            // 
            resources.ApplyResources(this.ThumbnailPictureBox, "ThumbnailPictureBox");
            this.ThumbnailPictureBox.Name = "ThumbnailPictureBox";
            this.VideoPropertiesTableLayout.SetRowSpan(this.ThumbnailPictureBox, 5);
            this.ThumbnailPictureBox.TabStop = false;
            // 
            // BitRateTextBox
            // 
            resources.ApplyResources(this.BitRateTextBox, "BitRateTextBox");
            this.BitRateTextBox.MaximumSize = new System.Drawing.Size(150, 21);
            this.BitRateTextBox.MinimumSize = new System.Drawing.Size(40, 21);
            this.BitRateTextBox.Name = "BitRateTextBox";
            this.BitRateTextBox.ReadOnly = true;
            // 
            // VideoFileLabel
            // 
            resources.ApplyResources(this.VideoFileLabel, "VideoFileLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.VideoFileLabel, 2);
            this.VideoFileLabel.Name = "VideoFileLabel";
            // 
            // DurationLabel
            // 
            resources.ApplyResources(this.DurationLabel, "DurationLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.DurationLabel, 2);
            this.DurationLabel.Name = "DurationLabel";
            // 
            // AmountOfMotionLabel
            // 
            resources.ApplyResources(this.AmountOfMotionLabel, "AmountOfMotionLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.AmountOfMotionLabel, 2);
            this.AmountOfMotionLabel.Name = "AmountOfMotionLabel";
            // 
            // FileSizeLabel
            // 
            resources.ApplyResources(this.FileSizeLabel, "FileSizeLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.FileSizeLabel, 2);
            this.FileSizeLabel.Name = "FileSizeLabel";
            // 
            // ResolutionLabel
            // 
            resources.ApplyResources(this.ResolutionLabel, "ResolutionLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.ResolutionLabel, 2);
            this.ResolutionLabel.Name = "ResolutionLabel";
            // 
            // FrameRateLabel
            // 
            resources.ApplyResources(this.FrameRateLabel, "FrameRateLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.FrameRateLabel, 2);
            this.FrameRateLabel.Name = "FrameRateLabel";
            // 
            // BitRateLabel
            // 
            resources.ApplyResources(this.BitRateLabel, "BitRateLabel");
            this.VideoPropertiesTableLayout.SetColumnSpan(this.BitRateLabel, 2);
            this.BitRateLabel.Name = "BitRateLabel";
            // 
            // ApplyButton
            // 
            resources.ApplyResources(this.ApplyButton, "ApplyButton");
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // FormCancelButton
            // 
            resources.ApplyResources(this.FormCancelButton, "FormCancelButton");
            this.FormCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.FormCancelButton.Name = "FormCancelButton";
            this.FormCancelButton.UseVisualStyleBackColor = true;
            this.FormCancelButton.Click += new System.EventHandler(this.FormCancelButton_Click);
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // OkCancelApplyTableLayout
            // 
            resources.ApplyResources(this.OkCancelApplyTableLayout, "OkCancelApplyTableLayout");
            this.OkCancelApplyTableLayout.BackColor = System.Drawing.Color.Transparent;
            this.OkCancelApplyTableLayout.Controls.Add(this.ApplyButton, 2, 0);
            this.OkCancelApplyTableLayout.Controls.Add(this.FormCancelButton, 1, 0);
            this.OkCancelApplyTableLayout.Controls.Add(this.OKButton, 0, 0);
            this.OkCancelApplyTableLayout.Name = "OkCancelApplyTableLayout";
            // 
            // VideoSegmentPropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.OkCancelApplyTableLayout);
            this.Controls.Add(this.PropertiesTabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoSegmentPropertiesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.VideoSegmentPropertiesForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoSegmentPropertiesForm_FormClosing);
            this.PropertiesTabControl.ResumeLayout(false);
            this.GeneralTabPage.ResumeLayout(false);
            this.GeneralTabPage.PerformLayout();
            this.BooleanPropertiesTableLayout.ResumeLayout(false);
            this.BooleanPropertiesTableLayout.PerformLayout();
            this.VideoPropertiesTableLayout.ResumeLayout(false);
            this.VideoPropertiesTableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CameraTypePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ThumbnailPictureBox)).EndInit();
            this.OkCancelApplyTableLayout.ResumeLayout(false);
            this.OkCancelApplyTableLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl PropertiesTabControl;
        private System.Windows.Forms.TabPage GeneralTabPage;
        private System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.Button FormCancelButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.TextBox DescriptionTextBox;
        private System.Windows.Forms.TextBox TitleTextBox;
        private System.Windows.Forms.Label DescriptionLabel;
        private System.Windows.Forms.Label TitleLabel;
        private System.Windows.Forms.TextBox CameraNameTextBox;
        private System.Windows.Forms.Label CameraNameLabel;
        private System.Windows.Forms.PictureBox ThumbnailPictureBox;
        private System.Windows.Forms.TextBox DurationTextBox;
        private System.Windows.Forms.Label DurationLabel;
        private System.Windows.Forms.TextBox StartTimeTextBox;
        private System.Windows.Forms.Label StartTimeLabel;
        private System.Windows.Forms.TextBox FileSizeTextBox;
        private System.Windows.Forms.Label FileSizeLabel;
        private System.Windows.Forms.Label UploadedOnlineLabel;
        private System.Windows.Forms.Label ProtectedLocallyLabel;
        private System.Windows.Forms.Label TriggeredEmailAlertLabel;
        private System.Windows.Forms.TextBox VideoFileTextBox;
        private System.Windows.Forms.Label VideoFileLabel;
        private System.Windows.Forms.PictureBox CameraTypePictureBox;
        private System.Windows.Forms.TextBox BitRateTextBox;
        private System.Windows.Forms.Label BitRateLabel;
        private System.Windows.Forms.TextBox ResolutionTextBox;
        private System.Windows.Forms.Label ResolutionLabel;
        private System.Windows.Forms.TextBox FrameRateTextBox;
        private System.Windows.Forms.Label FrameRateLabel;
        private System.Windows.Forms.CheckBox UploadedOnlineCheckBox;
        private System.Windows.Forms.CheckBox ProtectedLocallyCheckBox;
        private System.Windows.Forms.CheckBox TriggeredEmailAlertCheckBox;
        private System.Windows.Forms.Button UploadButton;
        private System.Windows.Forms.TextBox AmountOfMotionTextBox;
        private System.Windows.Forms.Label AmountOfMotionLabel;
        private System.Windows.Forms.TableLayoutPanel VideoPropertiesTableLayout;
        private System.Windows.Forms.TableLayoutPanel OkCancelApplyTableLayout;
        private System.Windows.Forms.TableLayoutPanel BooleanPropertiesTableLayout;
    }
}
