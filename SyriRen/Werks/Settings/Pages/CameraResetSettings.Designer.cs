using System.Windows.Forms;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    partial class CameraResetSettings
    {
        private System.ComponentModel.IContainer components;

        private Label BasicLabel;
        private Label DescriptionLabel;
        private SyriRen.Werks.Controls.RepeaterEx CameraList;
        private ToolTip toolTip;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraResetSettings));
            this.BasicLabel = new System.Windows.Forms.Label();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.CameraList = new SyriRen.Werks.Controls.RepeaterEx();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // BasicLabel
            // 
            resources.ApplyResources(this.BasicLabel, "BasicLabel");
            this.BasicLabel.Name = "BasicLabel";
            // 
            // DescriptionLabel
            // 
            this.DescriptionLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.DescriptionLabel, "DescriptionLabel");
            this.DescriptionLabel.Name = "DescriptionLabel";
            // 
            // CameraList
            // 
            this.CameraList.AddButton = false;
            resources.ApplyResources(this.CameraList, "CameraList");
            this.CameraList.BackColor = System.Drawing.Color.White;
            this.CameraList.ButtonPosition = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CameraList.DataSource = null;
            this.CameraList.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.CameraList.Name = "CameraList";
            this.CameraList.ItemAdded += new System.EventHandler<SyriRen.Werks.Controls.RepeaterItemAddedEventArgs>(this.CameraList_ItemAdded);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 750;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 500;
            // 
            // CameraResetSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.CameraList);
            this.Controls.Add(this.DescriptionLabel);
            this.Controls.Add(this.BasicLabel);
            this.Name = "CameraResetSettings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
