namespace SyriRen.Werks.Settings
{
    partial class SettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private SyriRen.Werks.Controls.TransparentLabel SectionTitle;
        private SyriRen.Werks.Controls.TransparentLabel SectionDescription;
        private System.Windows.Forms.Button ApplyBtn;
        private System.Windows.Forms.Button CancelBtn;
        private SyriRen.Werks.Controls.Accordion Accordion;
        private SyriRen.Werks.Controls.AccordionSectionControl CameraSection;
        private SyriRen.Werks.Settings.Pages.SettingsPage SettingsPage;
        private SyriRen.Werks.Controls.BusyIndicator busyIndicator;
        private System.Windows.Forms.Button OKBtn;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SettingsForm ) );
            this.ApplyBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.busyIndicator = new SyriRen.Werks.Controls.BusyIndicator();
            this.SettingsPage = new SyriRen.Werks.Settings.Pages.SettingsPage();
            this.Accordion = new SyriRen.Werks.Controls.Accordion();
            this.SectionDescription = new SyriRen.Werks.Controls.TransparentLabel();
            this.SectionTitle = new SyriRen.Werks.Controls.TransparentLabel();
            this.CameraSection = new SyriRen.Werks.Controls.AccordionSectionControl();
            this.SuspendLayout();
            // 
            // ApplyBtn
            // 
            resources.ApplyResources( this.ApplyBtn, "ApplyBtn" );
            this.ApplyBtn.Name = "ApplyBtn";
            this.ApplyBtn.UseVisualStyleBackColor = true;
            this.ApplyBtn.Click += new System.EventHandler( this.ApplyBtn_Click );
            // 
            // CancelBtn
            // 
            resources.ApplyResources( this.CancelBtn, "CancelBtn" );
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler( this.CancelBtn_Click );
            // 
            // OKBtn
            // 
            resources.ApplyResources( this.OKBtn, "OKBtn" );
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler( this.OKBtn_Click );
            // 
            // busyIndicator
            // 
            this.busyIndicator.BackColor = System.Drawing.Color.White;
            this.busyIndicator.Busy = true;
            resources.ApplyResources( this.busyIndicator, "busyIndicator" );
            this.busyIndicator.Name = "busyIndicator";
            // 
            // SettingsPage
            // 
            resources.ApplyResources( this.SettingsPage, "SettingsPage" );
            this.SettingsPage.BackColor = System.Drawing.Color.White;
            this.SettingsPage.Name = "SettingsPage";
            // 
            // Accordion
            // 
            resources.ApplyResources( this.Accordion, "Accordion" );
            this.Accordion.CurrentSection = null;
            this.Accordion.CurrentSectionItem = null;
            this.Accordion.Name = "Accordion";
            this.Accordion.Sections = null;
            this.Accordion.CurrentSectionItemChanged += new System.EventHandler( this.Accordion_CurrentSectionItemChanged );
            this.Accordion.CurrentSectionChanging += new System.EventHandler<SyriRen.Werks.Controls.CurrentSectionChangingEventArgs>( this.Accordion_CurrentSectionChanging );
            this.Accordion.CurrentSectionItemChanging += new System.EventHandler<SyriRen.Werks.Controls.CurrentItemChangingEventArgs>( this.Accordion_CurrentSectionItemChanging );
            this.Accordion.CurrentSectionChanged += new System.EventHandler( this.Accordion_CurrentSectionChanged );
            // 
            // SectionDescription
            // 
            resources.ApplyResources( this.SectionDescription, "SectionDescription" );
            this.SectionDescription.ForeColor = System.Drawing.Color.FromArgb( ((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))) );
            this.SectionDescription.Name = "SectionDescription";
            // 
            // SectionTitle
            // 
            resources.ApplyResources( this.SectionTitle, "SectionTitle" );
            this.SectionTitle.Name = "SectionTitle";
            // 
            // CameraSection
            // 
            this.CameraSection.CurrentItem = null;
            this.CameraSection.Expanded = false;
            this.CameraSection.Items = null;
            resources.ApplyResources( this.CameraSection, "CameraSection" );
            this.CameraSection.Name = "CameraSection";
            // 
            // SettingsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))) );
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.busyIndicator);
            this.Controls.Add(this.SettingsPage);
            this.Controls.Add(this.Accordion);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ApplyBtn);
            this.Controls.Add(this.SectionDescription);
            this.Controls.Add(this.SectionTitle);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        System.Windows.Forms.DialogResult ISettingsView.ShowDialog()
        {
            return ShowDialog(G.MainForm.FormInstance);
        }

        void ISettingsView.Close()
        {
            Close();
        }

        bool ISettingsView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        System.Drawing.Point ISettingsView.Location
        {
            get { return Location; }
            set { Location = value; }
        }
    }
}
