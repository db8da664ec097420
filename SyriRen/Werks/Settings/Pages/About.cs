/*
 * Shows the product name and version and two links on a white page laid out by PageLayout. The
 * view model is made on the first read of ViewModel, which also fills the two labels. The link
 * handlers call that model directly, so they assume ViewModel has been read before the page is
 * used.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// The product name and version, with links to the company web site and the third party
    /// licences.
    /// </summary>
    public class About : SettingsPage
    {
        private IContainer components;
        private AboutViewModel m_viewModel;
        private Label m_productLbl;
        private Label m_versionLbl;
        private LinkLabel m_webSiteLnk;
        private LinkLabel m_attributionsLnk;

        public About()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new AboutViewModel();
                    // components is passed by ref because this page's InitializeComponent leaves
                    // it null, so the call can set it; Dispose disposes it only once it is set.
                    TrackForDispose(ref components, m_viewModel);
                    // The labels are filled once, when the model is made; there is no binding, so
                    // later values of Product or Version are not shown.
                    m_productLbl.Text = m_viewModel.Product;
                    m_versionLbl.Text = m_viewModel.Version;
                }
                return m_viewModel;
            }
        }

        private void m_webSiteLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_viewModel.LinkToCompanyWebSite();
        }

        private void m_attributionsLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_viewModel.LinkToAttributions();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(About));
            var layout = PageLayout.Create(this);
            this.m_productLbl = layout.AddRow(resources, "m_productLbl", new Label { AutoSize = true });
            this.m_versionLbl = layout.AddRow(resources, "m_versionLbl", new Label { AutoSize = true });
            this.m_webSiteLnk = layout.AddWide(resources, "m_webSiteLnk", new LinkLabel { AutoSize = true });
            this.m_webSiteLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_webSiteLnk_LinkClicked);
            this.m_attributionsLnk = layout.AddWide(resources, "m_attributionsLnk", new LinkLabel { AutoSize = true });
            this.m_attributionsLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_attributionsLnk_LinkClicked);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "About";
        }
    }
}
