/*
 * Lets the user create, log into or edit the online account and turn security keys on for the
 * camera and HomePlug networks. The first read of ViewModel makes the AccountSettingsViewModel,
 * passing the page as its IAccountSettingsView, and binds the controls to it. The model then calls
 * back into the page to show the create, login and edit dialogs and to validate. Button and link
 * clicks go straight to model methods, and Dispose both disposes the components container and
 * clears the bindings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// The online account, and the security keys of the local camera and powerline networks.
    /// </summary>
    public class AccountSettings : SettingsPage, IAccountSettingsView
    {
        private IContainer components;
        private AccountSettingsViewModel m_viewModel;
        private ErrorProvider m_errorProvider;
        private Label m_userNameFld;
        private Button m_createAccountBtn;
        private Button m_loginBtn;
        private Button m_editAccountBtn;
        private LinkLabel m_goToOnlineLnk;
        private LinkLabel m_mobileInfoLnk;
        private CheckBox m_cameraSecuredFld;
        private TextBox m_cameraKeyFld;
        private CheckBox m_homePlugSecuredFld;
        private TextBox m_homePlugKeyFld;

        public AccountSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    // The page passes itself so that the model can open dialogs and trigger
                    // validation through IAccountSettingsView.
                    m_viewModel = new AccountSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    BindToViewModel();
                }
                return m_viewModel;
            }
        }

        private void BindToViewModel()
        {
            // The whole page stays disabled until the model reports IsLoaded, and a disabled
            // parent disables all its child controls, so nothing can be edited while loading.
            ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
            ControlHelpers.CreateBinding(m_userNameFld, "Text", m_viewModel, "UserName");
            // Create and Login are shown only while NeedsAccount is true, and Edit only while
            // HasAccount is true. Because they sit in one flow panel, hidden buttons take no
            // space.
            ControlHelpers.CreateBinding(m_createAccountBtn, "Visible", m_viewModel, "NeedsAccount");
            ControlHelpers.CreateBinding(m_loginBtn, "Visible", m_viewModel, "NeedsAccount");
            ControlHelpers.CreateBinding(m_editAccountBtn, "Visible", m_viewModel, "HasAccount");
            // OnPropertyChanged pushes each tick of the box to the model at once, so the key box
            // bound on the next line enables or disables without waiting for validation.
            ControlHelpers.CreateBinding(m_cameraSecuredFld, "Checked", m_viewModel, "IsLocalCameraNetworkSecured", DataSourceUpdateMode.OnPropertyChanged);
            // Never makes this one-way: Enabled is read from the model and is never written back.
            ControlHelpers.CreateBinding(m_cameraKeyFld, "Enabled", m_viewModel, "IsLocalCameraNetworkSecured", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_cameraKeyFld, "Text", m_viewModel, "SecurityKeyCamera");
            // The HomePlug box can be changed only while the model reports IsHomePlugPresent.
            ControlHelpers.CreateBinding(m_homePlugSecuredFld, "Enabled", m_viewModel, "IsHomePlugPresent", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_homePlugSecuredFld, "Checked", m_viewModel, "IsLocalHomePlugNetworkSecured", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_homePlugKeyFld, "Enabled", m_viewModel, "IsLocalHomePlugNetworkSecured", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_homePlugKeyFld, "Text", m_viewModel, "SecurityKeyHomePlug");
            // With the model as its DataSource, the ErrorProvider shows the model's field errors
            // beside the bound controls, without blinking.
            m_errorProvider.DataSource = m_viewModel;
        }

        #region IAccountSettingsView Members

        public DialogResult ShowCreateAccountDialog()
        {
            // The create-account wizard is parented to G.MainForm, not to this page.
            return WizardForm.ShowModalCreateAccountWizard(G.MainForm);
        }

        public DialogResult ShowLoginDialog()
        {
            // The dialog is disposed as soon as it closes; only its DialogResult reaches the
            // model.
            using (var dialog = new LoginDialog(LoginDialog.ViewMode.Login, null))
            {
                return dialog.ShowDialog(this);
            }
        }

        public DialogResult ShowEditAccountConfirmDialog()
        {
            using (var dialog = new EditAccountConfirmation())
            {
                return dialog.ShowDialog(this);
            }
        }

        public void ValidateControls()
        {
            ControlHelpers.ValidateControls(this);
        }

        #endregion

        private void m_createAccountBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.CreateNewAccount();
        }

        private void m_loginBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.LoginExistingAccount();
        }

        private void m_editAccountBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.EditExistingAccount();
        }

        private void m_goToOnlineLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_viewModel.GoToOnline();
        }

        private void m_mobileInfoLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            m_viewModel.GoToMobileInfo();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // This removes the bindings made in BindToViewModel; About has no bindings and
                // skips this step.
                ControlHelpers.ClearDataBindings(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// components is created first here because the ErrorProvider is registered in it. Both key
        /// boxes mask their text with the system password character.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(AccountSettings));
            var layout = PageLayout.Create(this);
            this.m_errorProvider = new ErrorProvider(this.components) { BlinkStyle = ErrorBlinkStyle.NeverBlink, ContainerControl = this };
            this.m_userNameFld = layout.AddRow(resources, "m_userNameFld", new Label { AutoSize = true });
            var accountButtons = layout.AddWide(resources, "m_accountButtonsPnl", new FlowLayoutPanel { AutoSize = true }, 1);
            this.m_createAccountBtn = new Button { AutoSize = true, Name = "m_createAccountBtn" };
            this.m_createAccountBtn.Click += new EventHandler(this.m_createAccountBtn_Click);
            this.m_loginBtn = new Button { AutoSize = true, Name = "m_loginBtn" };
            this.m_loginBtn.Click += new EventHandler(this.m_loginBtn_Click);
            this.m_editAccountBtn = new Button { AutoSize = true, Name = "m_editAccountBtn" };
            this.m_editAccountBtn.Click += new EventHandler(this.m_editAccountBtn_Click);
            foreach (var button in new[] { m_createAccountBtn, m_loginBtn, m_editAccountBtn })
            {
                resources.ApplyResources(button, button.Name);
                accountButtons.Controls.Add(button);
            }
            this.m_goToOnlineLnk = layout.AddWide(resources, "m_goToOnlineLnk", new LinkLabel { AutoSize = true }, 1);
            this.m_goToOnlineLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_goToOnlineLnk_LinkClicked);
            this.m_mobileInfoLnk = layout.AddWide(resources, "m_mobileInfoLnk", new LinkLabel { AutoSize = true }, 1);
            this.m_mobileInfoLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_mobileInfoLnk_LinkClicked);
            this.m_cameraSecuredFld = layout.AddWide(resources, "m_cameraSecuredFld", new CheckBox { AutoSize = true });
            this.m_cameraKeyFld = layout.AddRow(resources, "m_cameraKeyFld", new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true });
            this.m_homePlugSecuredFld = layout.AddWide(resources, "m_homePlugSecuredFld", new CheckBox { AutoSize = true });
            this.m_homePlugKeyFld = layout.AddRow(resources, "m_homePlugKeyFld", new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true });
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "AccountSettings";
        }
    }
}
