/*
 * Runs a modal choice between an existing site, picked from a drop-down, and a new site made by
 * the create-site wizard. The constructor builds the controls and binds them to a
 * ChooseSiteViewModel, which gets this dialog for its message boxes. OnLoad then initializes and
 * refreshes that view model. ShowModal opens the dialog while holding a SingletonGuard keyed by
 * ChooseSiteDialogGuard, which ReadyToShow tests. After OK it records whether the choice is
 * remembered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// Lets the user pick the active site among the account's sites, or create a new one through
    /// the create-site wizard. It runs the first-run wizard's ChooseSiteViewModel.
    /// </summary>
    public class ChooseSiteDialog : Form, IModalMessagesManager
    {
        private readonly ChooseSiteViewModel m_viewModel;

        private ComboBox m_sitesFld;
        private Label m_camerasLbl;
        private RadioButton m_useExistingFld;
        private RadioButton m_createNewFld;
        private Label m_errorLbl;
        private Button m_okBtn;
        private Button m_cancelBtn;

        private ChooseSiteDialog(bool selectionRequired)
        {
            m_viewModel = new ChooseSiteViewModel(this);
            InitializeComponent();
            // When a selection is required, hiding Cancel leaves no visible way to cancel, as the
            // form also has no control box.
            m_cancelBtn.Visible = !selectionRequired;

            m_sitesFld.DisplayMember = "DisplaySite";
            m_sitesFld.DataSource = m_viewModel.ExistingSites;
            // The index, not a value, is bound, so the view model tracks the chosen site by its
            // place in ExistingSites.
            ControlHelpers.CreateBinding(m_sitesFld, "SelectedIndex", m_viewModel, "SelectedSiteIndex", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_sitesFld, "Enabled", m_viewModel, "SitesInfoAvailable");
            ControlHelpers.CreateBinding(m_camerasLbl, "Text", m_viewModel, "SelectedSiteCameras");
            ControlHelpers.CreateBinding(m_useExistingFld, "Enabled", m_viewModel, "HasAtLeastOneExistingSite");
            ControlHelpers.CreateBinding(m_useExistingFld, "Checked", m_viewModel, "ChooseUseExistingSiteOption", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_createNewFld, "Checked", m_viewModel, "ChooseCreateNewSiteOption", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_errorLbl, "Text", m_viewModel, "ErrorMessage");
            ControlHelpers.CreateBinding(m_errorLbl, "Visible", m_viewModel, "HasErrors");
        }

        /// <summary>
        /// Empty; it only serves as the type argument that keys the SingletonGuard shared by
        /// ReadyToShow and ShowModal.
        /// </summary>
        public class ChooseSiteDialogGuard
        {
        }

        /// <summary>
        /// Only once the background site check is done and no first-run wizard runs; with
        /// checkSingleInstance, not while another of these dialogs is open either.
        /// </summary>
        public static bool ReadyToShow(bool checkSingleInstance)
        {
            // For example, ReadyToShow(false) ignores the guard and tests only the background
            // check and the two wizard flags.
            return G.BkgdErrorChecker.Test_ChooseSite.bTestCompleted
                && !G.MainForm.bFirstRunWizardActive && !WizardForm.IsFirstRunWizardActive
                && (!checkSingleInstance || !SingletonGuard<ChooseSiteDialogGuard>.LockedByOther);
        }

        /// <summary>
        /// Returns true once a site is active. A required selection shows no Cancel button. With
        /// rememberChoice the chosen site is selected again automatically at the next start.
        /// </summary>
        public static bool ShowModal(bool selectionRequired, bool rememberChoice)
        {
            // The guard is held for the dialog's whole life and released as the using block ends.
            using (var hold = SingletonGuard<ChooseSiteDialogGuard>.TryLock())
            using (var dialog = new ChooseSiteDialog(selectionRequired))
            {
                var siteManager = G.RemoteViewing.SiteManager;
                if (dialog.ShowDialog(G.MainForm.FormInstance) != DialogResult.OK)
                {
                    return false;
                }
                // The remember flag is written only after OK; a cancelled dialog leaves it as it
                // was.
                siteManager.AutomaticallySelectLastActiveSite = rememberChoice;
                return siteManager.ActiveSite != null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Initialize runs before Refresh, and both run after the base load, once the
            // constructor's bindings are in place.
            m_viewModel.Initialize();
            m_viewModel.Refresh();
        }

        /// <summary>
        /// The OK button has no DialogResult, so the dialog stays open unless this handler sets
        /// one. That needs the wizard to end with OK, or SelectExistingSite to return true.
        /// </summary>
        private void m_okBtn_Click(object sender, EventArgs e)
        {
            if (m_viewModel.ChooseCreateNewSiteOption)
            {
                if (WizardForm.ShowModalCreateSiteWizard(G.MainForm, false) == DialogResult.OK)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            else if (m_viewModel.SelectExistingSite())
            {
                DialogResult = DialogResult.OK;
            }
        }

        public DialogResult ShowModalMessageBox(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBoxExtensions.ShowModalMessageBox(this, text, caption, buttons, icon, defaultButton);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlHelpers.ClearDataBindings(this);
                // The view model is owned by the dialog rather than by a container, so it is
                // disposed here, after its bindings are cleared.
                m_viewModel.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseSiteDialog));
            var layout = new FlowLayoutPanel();
            var buttons = new FlowLayoutPanel();
            this.m_sitesFld = new ComboBox();
            this.m_camerasLbl = new Label();
            this.m_useExistingFld = new RadioButton();
            this.m_createNewFld = new RadioButton();
            this.m_errorLbl = new Label();
            this.m_okBtn = new Button();
            this.m_cancelBtn = new Button();
            layout.SuspendLayout();
            buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // layout
            // 
            layout.Dock = DockStyle.Fill;
            layout.FlowDirection = FlowDirection.TopDown;
            layout.Padding = new Padding(12);
            layout.WrapContents = false;
            layout.Controls.Add(this.m_useExistingFld);
            layout.Controls.Add(this.m_sitesFld);
            layout.Controls.Add(this.m_camerasLbl);
            layout.Controls.Add(this.m_createNewFld);
            layout.Controls.Add(this.m_errorLbl);
            // 
            // m_useExistingFld
            // 
            resources.ApplyResources(this.m_useExistingFld, "m_useExistingFld");
            this.m_useExistingFld.AutoSize = true;
            this.m_useExistingFld.Name = "m_useExistingFld";
            // 
            // m_sitesFld
            // 
            this.m_sitesFld.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_sitesFld.Name = "m_sitesFld";
            this.m_sitesFld.Width = 320;
            // 
            // m_camerasLbl
            // 
            this.m_camerasLbl.Name = "m_camerasLbl";
            this.m_camerasLbl.Size = new Size(320, 48);
            // 
            // m_createNewFld
            // 
            resources.ApplyResources(this.m_createNewFld, "m_createNewFld");
            this.m_createNewFld.AutoSize = true;
            this.m_createNewFld.Name = "m_createNewFld";
            // 
            // m_errorLbl
            // 
            this.m_errorLbl.ForeColor = Color.Red;
            this.m_errorLbl.Name = "m_errorLbl";
            this.m_errorLbl.Size = new Size(320, 48);
            // 
            // buttons
            // 
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.Add(this.m_cancelBtn);
            buttons.Controls.Add(this.m_okBtn);
            // 
            // m_okBtn
            // 
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.Click += new EventHandler(this.m_okBtn_Click);
            // 
            // m_cancelBtn
            // 
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.DialogResult = DialogResult.Cancel;
            this.m_cancelBtn.Name = "m_cancelBtn";
            // 
            // ChooseSiteDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.m_okBtn;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(360, 260);
            this.ControlBox = false;
            this.Controls.Add(layout);
            this.Controls.Add(buttons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = MyBitmaps.CommandCenterIcon;
            this.Name = "ChooseSiteDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            layout.ResumeLayout(false);
            buttons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
