/*
 * Binds a radio button group to the startup option and a check box to starting at login. Both
 * write back to a view model that is created on the first read of ViewModel.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// How the program shows itself at start, and whether it starts at login.
    /// </summary>
    public class StartupSettings : SettingsPage
    {
        private IContainer components;
        private StartupSettingsViewModel m_viewModel;
        private BindableRadioButtonGroup m_startupOptionGrp;
        private CheckBox m_autoStartFld;

        public StartupSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new StartupSettingsViewModel();
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    // With OnPropertyChanged, a new option or check state reaches the view model
                    // as soon as it changes.
                    ControlHelpers.CreateBinding(m_startupOptionGrp, "Value", m_viewModel, "StartupOption", DataSourceUpdateMode.OnPropertyChanged);
                    ControlHelpers.CreateBinding(m_autoStartFld, "Checked", m_viewModel, "AutoStart", DataSourceUpdateMode.OnPropertyChanged);
                }
                return m_viewModel;
            }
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
        /// The container made here goes to the radio button group and later also takes the view
        /// model, so Dispose frees both. The buttons sit at y = 20 + i × 24, so Normal, Fullscreen
        /// and Hidden land at 20, 44 and 68, inside the group's height of 100.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(StartupSettings));
            var layout = PageLayout.Create(this);
            this.m_startupOptionGrp = layout.AddWide(resources, "m_startupOptionGrp", new BindableRadioButtonGroup(this.components) { Dock = DockStyle.Fill, Height = 100 });
            // The buttons are the group's own children; each Tag is the StartupOption it stands for.
            var options = new[] { StartupOption.Normal, StartupOption.Fullscreen, StartupOption.Hidden };
            for (var i = 0; i < options.Length; i++)
            {
                var button = new RadioButton { AutoSize = true, Location = new System.Drawing.Point(12, 20 + i * 24), Name = "m_startup" + options[i] + "Fld", Tag = options[i] };
                resources.ApplyResources(button, button.Name);
                this.m_startupOptionGrp.Controls.Add(button);
            }
            this.m_autoStartFld = layout.AddWide(resources, "m_autoStartFld", new CheckBox { AutoSize = true });
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "StartupSettings";
        }
    }
}
