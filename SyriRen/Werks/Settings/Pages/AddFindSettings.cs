/*
 * Lets the user rename the active site and open the find-cameras wizard or the site chooser. The
 * first read of ViewModel makes the AddFindSettingsViewModel and binds the controls, and the two
 * buttons call the model's FindCameras and ChangeSite. Each button's Enabled follows its own
 * object from the model rather than a plain property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Renames the active site and opens the find-cameras wizard or the site chooser.
    /// </summary>
    public class AddFindSettings : SettingsPage
    {
        private IContainer components;
        private AddFindSettingsViewModel m_viewModel;
        private TextBox m_siteNameFld;
        private Button m_findCamerasBtn;
        private Button m_changeSiteBtn;

        public AddFindSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new AddFindSettingsViewModel();
                    TrackForDispose(ref components, m_viewModel);
                    BindToViewModel();
                }
                return m_viewModel;
            }
        }

        private void BindToViewModel()
        {
            ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
            // OnPropertyChanged sends every keystroke to SiteName at once; the text box caps input
            // at 64 characters.
            ControlHelpers.CreateBinding(m_siteNameFld, "Text", m_viewModel, "SiteName", DataSourceUpdateMode.OnPropertyChanged);
            // The data source is the FindCamerasEnabled object itself, and its Name gives the
            // property to read. Never keeps the binding one-way; the next line binds the site
            // button the same way.
            ControlHelpers.CreateBinding(m_findCamerasBtn, "Enabled", m_viewModel.FindCamerasEnabled, m_viewModel.FindCamerasEnabled.Name, DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_changeSiteBtn, "Enabled", m_viewModel.ChooseSiteEnabled, m_viewModel.ChooseSiteEnabled.Name, DataSourceUpdateMode.Never);
        }

        private void m_findCamerasBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.FindCameras();
        }

        private void m_changeSiteBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.ChangeSite();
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
        /// The three controls are stacked as rows by PageLayout. components is not created here, so
        /// it stays null unless TrackForDispose sets it.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AddFindSettings));
            var layout = PageLayout.Create(this);
            this.m_siteNameFld = layout.AddRow(resources, "m_siteNameFld", new TextBox { Dock = DockStyle.Fill, MaxLength = 64 });
            this.m_findCamerasBtn = layout.AddRow(resources, "m_findCamerasBtn", new Button { AutoSize = true });
            this.m_findCamerasBtn.Click += new EventHandler(this.m_findCamerasBtn_Click);
            this.m_changeSiteBtn = layout.AddRow(resources, "m_changeSiteBtn", new Button { AutoSize = true });
            this.m_changeSiteBtn.Click += new EventHandler(this.m_changeSiteBtn_Click);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "AddFindSettings";
        }
    }
}
