namespace SyriRen.Werks.RecordedVideo
{
  partial class RemoteVideoUploadProgressForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteVideoUploadProgressForm));
      this.FormCancelButton = new System.Windows.Forms.Button();
      this.TryAgainButton = new System.Windows.Forms.Button();
      this.UploadLabel = new System.Windows.Forms.Label();
      this.UploadProgressLabel = new System.Windows.Forms.Label();
      this.UploadStatusLabel = new System.Windows.Forms.Label();
      this.UploadVideoPictureBox = new System.Windows.Forms.PictureBox();
      this.UploadAnimation = new System.Windows.Forms.PictureBox();
      this.UploadProgressBar = new System.Windows.Forms.ProgressBar();
      this.StatusPictureBox = new System.Windows.Forms.PictureBox();
      this.ErrorMessageTextBox = new System.Windows.Forms.TextBox();
      this.SuccessCloseTimer = new System.Windows.Forms.Timer(this.components);
      this.TableLayoutPanel_Buttons = new System.Windows.Forms.TableLayoutPanel();
      this.TableLayoutPanel_Status = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.UploadVideoPictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.UploadAnimation)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.StatusPictureBox)).BeginInit();
      this.TableLayoutPanel_Buttons.SuspendLayout();
      this.TableLayoutPanel_Status.SuspendLayout();
      this.SuspendLayout();
      // 
      // FormCancelButton
      // 
      resources.ApplyResources(this.FormCancelButton, "FormCancelButton");
      this.FormCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.FormCancelButton.MinimumSize = new System.Drawing.Size(75, 23);
      this.FormCancelButton.Name = "FormCancelButton";
      this.FormCancelButton.UseVisualStyleBackColor = true;
      this.FormCancelButton.Click += new System.EventHandler(this.FormCancelButton_Click);
      // 
      // TryAgainButton
      // 
      resources.ApplyResources(this.TryAgainButton, "TryAgainButton");
      this.TryAgainButton.MinimumSize = new System.Drawing.Size(75, 23);
      this.TryAgainButton.Name = "TryAgainButton";
      this.TryAgainButton.UseVisualStyleBackColor = true;
      this.TryAgainButton.Click += new System.EventHandler(this.TryAgainButton_Click);
      // 
      // UploadLabel
      // 
      resources.ApplyResources(this.UploadLabel, "UploadLabel");
      this.UploadLabel.Name = "UploadLabel";
      // 
      // UploadProgressLabel
      // 
      resources.ApplyResources(this.UploadProgressLabel, "UploadProgressLabel");
      this.UploadProgressLabel.Name = "UploadProgressLabel";
      // 
      // UploadStatusLabel
      // 
      resources.ApplyResources(this.UploadStatusLabel, "UploadStatusLabel");
      this.UploadStatusLabel.Name = "UploadStatusLabel";
      // 
      // UploadVideoPictureBox
      // 
      resources.ApplyResources(this.UploadVideoPictureBox, "UploadVideoPictureBox");
      this.UploadVideoPictureBox.Name = "UploadVideoPictureBox";
      this.UploadVideoPictureBox.TabStop = false;
      this.UploadVideoPictureBox.LocationChanged += new System.EventHandler(this.UploadVideoPictureBox_LocationChanged);
      // 
      // UploadAnimation
      // 
      this.UploadAnimation.Image = SyriRen.Werks.Properties.Resources.Upload;
      resources.ApplyResources(this.UploadAnimation, "UploadAnimation");
      this.UploadAnimation.Name = "UploadAnimation";
      this.UploadAnimation.TabStop = false;
      // 
      // UploadProgressBar
      // 
      resources.ApplyResources(this.UploadProgressBar, "UploadProgressBar");
      this.UploadProgressBar.Name = "UploadProgressBar";
      // 
      // StatusPictureBox
      // 
      resources.ApplyResources(this.StatusPictureBox, "StatusPictureBox");
      this.StatusPictureBox.Name = "StatusPictureBox";
      this.StatusPictureBox.TabStop = false;
      this.StatusPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.StatusPictureBox_Paint);
      // 
      // ErrorMessageTextBox
      // 
      resources.ApplyResources(this.ErrorMessageTextBox, "ErrorMessageTextBox");
      this.ErrorMessageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.ErrorMessageTextBox.Name = "ErrorMessageTextBox";
      this.ErrorMessageTextBox.ReadOnly = true;
      // 
      // SuccessCloseTimer
      // 
      this.SuccessCloseTimer.Interval = 500;
      this.SuccessCloseTimer.Tick += new System.EventHandler(this.SuccessCloseTimer_Tick);
      // 
      // TableLayoutPanel_Buttons
      // 
      resources.ApplyResources(this.TableLayoutPanel_Buttons, "TableLayoutPanel_Buttons");
      this.TableLayoutPanel_Buttons.Controls.Add(this.TryAgainButton, 0, 0);
      this.TableLayoutPanel_Buttons.Controls.Add(this.FormCancelButton, 1, 0);
      this.TableLayoutPanel_Buttons.Name = "TableLayoutPanel_Buttons";
      // 
      // TableLayoutPanel_Status
      // 
      resources.ApplyResources(this.TableLayoutPanel_Status, "TableLayoutPanel_Status");
      this.TableLayoutPanel_Status.Controls.Add(this.UploadStatusLabel, 0, 0);
      this.TableLayoutPanel_Status.Controls.Add(this.UploadProgressLabel, 1, 0);
      this.TableLayoutPanel_Status.Name = "TableLayoutPanel_Status";
      // 
      // RemoteVideoUploadProgressForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.FormCancelButton;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.TableLayoutPanel_Buttons);
      this.Controls.Add(this.TableLayoutPanel_Status);
      this.Controls.Add(this.ErrorMessageTextBox);
      this.Controls.Add(this.StatusPictureBox);
      this.Controls.Add(this.UploadLabel);
      this.Controls.Add(this.UploadVideoPictureBox);
      this.Controls.Add(this.UploadAnimation);
      this.Controls.Add(this.UploadProgressBar);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RemoteVideoUploadProgressForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RemoteVideoUploadProgressForm_FormClosing);
      this.Load += new System.EventHandler(this.RemoteVideoUploadProgressForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.UploadVideoPictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.UploadAnimation)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.StatusPictureBox)).EndInit();
      this.TableLayoutPanel_Buttons.ResumeLayout(false);
      this.TableLayoutPanel_Buttons.PerformLayout();
      this.TableLayoutPanel_Status.ResumeLayout(false);
      this.TableLayoutPanel_Status.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button FormCancelButton;
    private System.Windows.Forms.Button TryAgainButton;
    private System.Windows.Forms.Label UploadLabel;
    private System.Windows.Forms.Label UploadProgressLabel;
    private System.Windows.Forms.Label UploadStatusLabel;
    private System.Windows.Forms.PictureBox UploadVideoPictureBox;
    private System.Windows.Forms.PictureBox UploadAnimation;
    private System.Windows.Forms.ProgressBar UploadProgressBar;
    private System.Windows.Forms.PictureBox StatusPictureBox;
    private System.Windows.Forms.TextBox ErrorMessageTextBox;
    private System.Windows.Forms.Timer SuccessCloseTimer;
    private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_Buttons;
    private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_Status;
  }
}
