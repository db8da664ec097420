namespace SyriRen.Werks.Settings.Pages
{
	partial class DiagnosticsPowerlineSettings
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			if (disposing)
			{
				SyriRen.Werks.Utilities.ControlHelpers.ClearDataBindings(this);
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsPowerlineSettings));
			this.AdditionalInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.AdditionalInfoLinkLabel = new System.Windows.Forms.LinkLabel();
			this.PerformanceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.PerformanceLowLabel = new System.Windows.Forms.Label();
			this.PerformanceHighLabel = new System.Windows.Forms.Label();
			this.RunTestButton = new System.Windows.Forms.Button();
			this.CameraList = new SyriRen.Werks.Controls.RepeaterEx();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.BasicLabel = new System.Windows.Forms.Label();
			this.AdditionalInfoTableLayoutPanel.SuspendLayout();
			this.PerformanceTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// AdditionalInfoTableLayoutPanel
			// 
			resources.ApplyResources(this.AdditionalInfoTableLayoutPanel, "AdditionalInfoTableLayoutPanel");
			this.AdditionalInfoTableLayoutPanel.Controls.Add(this.AdditionalInfoLinkLabel, 0, 0);
			this.AdditionalInfoTableLayoutPanel.Name = "AdditionalInfoTableLayoutPanel";
			//
			// AdditionalInfoLinkLabel
			// 
			resources.ApplyResources(this.AdditionalInfoLinkLabel, "AdditionalInfoLinkLabel");
			this.AdditionalInfoLinkLabel.Name = "AdditionalInfoLinkLabel";
			this.AdditionalInfoLinkLabel.TabStop = true;
			this.AdditionalInfoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AdditionalInfoLinkLabel_LinkClicked);
			// 
			// PerformanceTableLayoutPanel
			// 
			resources.ApplyResources(this.PerformanceTableLayoutPanel, "PerformanceTableLayoutPanel");
			this.PerformanceTableLayoutPanel.Controls.Add(this.PerformanceLowLabel, 0, 0);
			this.PerformanceTableLayoutPanel.Controls.Add(this.PerformanceHighLabel, 1, 0);
			this.PerformanceTableLayoutPanel.Name = "PerformanceTableLayoutPanel";
			// 
			// PerformanceLowLabel
			// 
			resources.ApplyResources(this.PerformanceLowLabel, "PerformanceLowLabel");
			this.PerformanceLowLabel.Name = "PerformanceLowLabel";
			// 
			// PerformanceHighLabel
			// 
			resources.ApplyResources(this.PerformanceHighLabel, "PerformanceHighLabel");
			this.PerformanceHighLabel.Name = "PerformanceHighLabel";
			// 
			// RunTestButton
			// 
			resources.ApplyResources(this.RunTestButton, "RunTestButton");
			this.RunTestButton.Name = "RunTestButton";
			this.RunTestButton.UseVisualStyleBackColor = true;
			this.RunTestButton.Click += new System.EventHandler(this.RunTestButton_Click);
			// 
			// CameraList
			// 
			this.CameraList.AddButton = false;
			this.CameraList.ButtonPosition = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
			resources.ApplyResources(this.CameraList, "CameraList");
			this.CameraList.DataSource = null;
			this.CameraList.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
			this.CameraList.ItemsFactory = null;
			this.CameraList.Name = "CameraList";
			// 
			// DescriptionLabel
			// 
			resources.ApplyResources(this.DescriptionLabel, "DescriptionLabel");
			this.DescriptionLabel.Name = "DescriptionLabel";
			// 
			// BasicLabel
			// 
			resources.ApplyResources(this.BasicLabel, "BasicLabel");
			this.BasicLabel.Name = "BasicLabel";
			// 
			// DiagnosticsPowerlineSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.AdditionalInfoTableLayoutPanel);
			this.Controls.Add(this.PerformanceTableLayoutPanel);
			this.Controls.Add(this.RunTestButton);
			this.Controls.Add(this.CameraList);
			this.Controls.Add(this.DescriptionLabel);
			this.Controls.Add(this.BasicLabel);
			this.MaximumSize = new System.Drawing.Size(590, 410);
			this.MinimumSize = new System.Drawing.Size(590, 0);
			this.Name = "DiagnosticsPowerlineSettings";
			this.AdditionalInfoTableLayoutPanel.ResumeLayout(false);
			this.AdditionalInfoTableLayoutPanel.PerformLayout();
			this.PerformanceTableLayoutPanel.ResumeLayout(false);
			this.PerformanceTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label BasicLabel;
		private System.Windows.Forms.Label DescriptionLabel;
		private SyriRen.Werks.Controls.RepeaterEx CameraList;
		private System.Windows.Forms.Button RunTestButton;
		private System.Windows.Forms.Label PerformanceLowLabel;
		private System.Windows.Forms.Label PerformanceHighLabel;
		private System.Windows.Forms.TableLayoutPanel PerformanceTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel AdditionalInfoTableLayoutPanel;
		private System.Windows.Forms.LinkLabel AdditionalInfoLinkLabel;
	}
}
