namespace SyriRen.Werks.Settings.Pages
{
    partial class MotionSettings
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private SyriRen.Werks.Controls.PanelExpander AdvancedExpander;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton fullImageFld;
        private System.Windows.Forms.RadioButton userZonesFld;
        private MotionZoneEditor motionZoneEditor;
        private System.Windows.Forms.Button clearSelectedBtn;
        private System.Windows.Forms.Button clearAllBtn;
        private System.Windows.Forms.Label label4;
        private SyriRen.Werks.Controls.TrackBarEx sensitivityFld;
        private System.Windows.Forms.Panel AdvancedPanel;
        private SyriRen.Werks.Controls.BindableRadioButtonGroup zoneOptionGrp;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label fieldOfViewWarningLbl;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MotionSettings ) );
            this.label1 = new System.Windows.Forms.Label();
            this.AdvancedExpander = new SyriRen.Werks.Controls.PanelExpander();
            this.AdvancedPanel = new System.Windows.Forms.Panel();
            this.sensitivityFld = new SyriRen.Werks.Controls.TrackBarEx();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.fullImageFld = new System.Windows.Forms.RadioButton();
            this.userZonesFld = new System.Windows.Forms.RadioButton();
            this.motionZoneEditor = new MotionZoneEditor();
            this.clearSelectedBtn = new System.Windows.Forms.Button();
            this.clearAllBtn = new System.Windows.Forms.Button();
            this.zoneOptionGrp = new SyriRen.Werks.Controls.BindableRadioButtonGroup( this.components );
            this.toolTip = new System.Windows.Forms.ToolTip( this.components );
            this.fieldOfViewWarningLbl = new System.Windows.Forms.Label();
            this.AdvancedPanel.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.sensitivityFld ) ).BeginInit();
            this.zoneOptionGrp.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // AdvancedExpander
            // 
            this.AdvancedExpander.Border = false;
            this.AdvancedExpander.CollapsedImage = SyriRen.Werks.Properties.Resources.Expander_Collapsed;
            this.AdvancedExpander.Expanded = false;
            this.AdvancedExpander.ExpandedImage = SyriRen.Werks.Properties.Resources.Expander_Expanded;
            resources.ApplyResources( this.AdvancedExpander, "AdvancedExpander" );
            this.AdvancedExpander.Name = "AdvancedExpander";
            this.AdvancedExpander.Panel = this.AdvancedPanel;
            this.AdvancedExpander.RadioStyle = false;
            // 
            // AdvancedPanel
            // 
            this.AdvancedPanel.Controls.Add( this.sensitivityFld );
            this.AdvancedPanel.Controls.Add( this.label4 );
            resources.ApplyResources( this.AdvancedPanel, "AdvancedPanel" );
            this.AdvancedPanel.Name = "AdvancedPanel";
            // 
            // sensitivityFld
            // 
            resources.ApplyResources( this.sensitivityFld, "sensitivityFld" );
            this.sensitivityFld.Maximum = 100;
            this.sensitivityFld.Minimum = 0;
            this.sensitivityFld.Name = "sensitivityFld";
            this.sensitivityFld.TickFrequency = 1;
            this.sensitivityFld.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toolTip.SetToolTip( this.sensitivityFld, resources.GetString( "sensitivityFld.ToolTip" ) );
            this.sensitivityFld.Value = 0;
            this.sensitivityFld.ValueChangeStep = 10;
            // 
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.Name = "label4";
            // 
            // label7
            // 
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources( this.label7, "label7" );
            this.label7.Name = "label7";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // fullImageFld
            // 
            resources.ApplyResources( this.fullImageFld, "fullImageFld" );
            this.fullImageFld.Name = "fullImageFld";
            this.fullImageFld.TabStop = true;
            this.toolTip.SetToolTip( this.fullImageFld, resources.GetString( "fullImageFld.ToolTip" ) );
            this.fullImageFld.UseVisualStyleBackColor = true;
            // 
            // userZonesFld
            // 
            resources.ApplyResources( this.userZonesFld, "userZonesFld" );
            this.userZonesFld.Name = "userZonesFld";
            this.userZonesFld.TabStop = true;
            this.toolTip.SetToolTip( this.userZonesFld, resources.GetString( "userZonesFld.ToolTip" ) );
            this.userZonesFld.UseVisualStyleBackColor = true;
            // 
            // motionZoneEditor
            // 
            resources.ApplyResources( this.motionZoneEditor, "motionZoneEditor" );
            this.motionZoneEditor.ButtonFont = null;
            this.motionZoneEditor.Cursor = System.Windows.Forms.Cursors.Cross;
            this.motionZoneEditor.ForeColor = System.Drawing.Color.FromArgb( 230, 230, 230 );
            this.motionZoneEditor.HasFullImage = false;
            this.motionZoneEditor.MaximumZones = 10;
            this.motionZoneEditor.MotionZones = (System.ComponentModel.BindingList<System.Drawing.Rectangle>)resources.GetObject( "motionZoneEditor.MotionZones" );
            this.motionZoneEditor.Name = "motionZoneEditor";
            this.motionZoneEditor.Ptz = new System.Drawing.Rectangle( 0, 0, 0, 0 );
            // 
            // clearSelectedBtn
            // 
            this.clearSelectedBtn.AutoEllipsis = true;
            resources.ApplyResources( this.clearSelectedBtn, "clearSelectedBtn" );
            this.clearSelectedBtn.Name = "clearSelectedBtn";
            this.toolTip.SetToolTip( this.clearSelectedBtn, resources.GetString( "clearSelectedBtn.ToolTip" ) );
            this.clearSelectedBtn.UseVisualStyleBackColor = true;
            this.clearSelectedBtn.Click += new System.EventHandler( this.clearSelectedBtn_Click );
            // 
            // clearAllBtn
            // 
            resources.ApplyResources( this.clearAllBtn, "clearAllBtn" );
            this.clearAllBtn.Name = "clearAllBtn";
            this.toolTip.SetToolTip( this.clearAllBtn, resources.GetString( "clearAllBtn.ToolTip" ) );
            this.clearAllBtn.UseVisualStyleBackColor = true;
            this.clearAllBtn.Click += new System.EventHandler( this.clearAllBtn_Click );
            // 
            // zoneOptionGrp
            // 
            this.zoneOptionGrp.Controls.Add( this.fullImageFld );
            this.zoneOptionGrp.Controls.Add( this.userZonesFld );
            resources.ApplyResources( this.zoneOptionGrp, "zoneOptionGrp" );
            this.zoneOptionGrp.Name = "zoneOptionGrp";
            this.zoneOptionGrp.Value = null;
            // 
            // fieldOfViewWarningLbl
            // 
            resources.ApplyResources( this.fieldOfViewWarningLbl, "fieldOfViewWarningLbl" );
            this.fieldOfViewWarningLbl.Name = "fieldOfViewWarningLbl";
            // 
            // MotionSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.fieldOfViewWarningLbl );
            this.Controls.Add( this.zoneOptionGrp );
            this.Controls.Add( this.AdvancedPanel );
            this.Controls.Add( this.clearAllBtn );
            this.Controls.Add( this.clearSelectedBtn );
            this.Controls.Add( this.motionZoneEditor );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.AdvancedExpander );
            this.Controls.Add( this.label7 );
            this.MaximumSize = new System.Drawing.Size( 590, 410 );
            this.MinimumSize = new System.Drawing.Size( 590, 350 );
            this.Name = "MotionSettings";
            this.AdvancedPanel.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.sensitivityFld ) ).EndInit();
            this.zoneOptionGrp.ResumeLayout( false );
            this.zoneOptionGrp.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion
    }
}
