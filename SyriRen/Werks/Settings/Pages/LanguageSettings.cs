/*
 * Shows a drop-down of UI cultures and a label with the format culture, both bound to a view model
 * built on the first read of ViewModel. The combo box lists each culture by its native name and
 * writes the chosen name back to the view model. Dispose frees the view model through the page's
 * container and drops the bindings.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// The language of the program's windows, applied at its next start.
    /// </summary>
    public class LanguageSettings : SettingsPage
    {
        private IContainer components;
        private LanguageSettingsViewModel m_viewModel;
        private ComboBox m_uiCultureFld;
        private Label m_formatCultureFld;

        public LanguageSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new LanguageSettingsViewModel();
                    // Registers the view model in components, so Dispose disposes it with the
                    // page.
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    m_uiCultureFld.DisplayMember = "NativeName";
                    m_uiCultureFld.ValueMember = "Name";
                    // Display and value members are set before DataSource, and the SelectedValue
                    // binding comes after it, so the list is already filled when the bound culture
                    // name is first applied.
                    m_uiCultureFld.DataSource = m_viewModel.UICultures;
                    ControlHelpers.CreateBinding(m_uiCultureFld, "SelectedValue", m_viewModel, "CurrentUICultureName", DataSourceUpdateMode.OnPropertyChanged);
                    ControlHelpers.CreateBinding(m_formatCultureFld, "Text", m_viewModel, "CurrentFormatCultureName");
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

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LanguageSettings));
            var layout = PageLayout.Create(this);
            this.m_uiCultureFld = layout.AddRow(resources, "m_uiCultureFld", new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList });
            this.m_formatCultureFld = layout.AddRow(resources, "m_formatCultureFld", new Label { AutoSize = true });
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "LanguageSettings";
        }
    }
}
