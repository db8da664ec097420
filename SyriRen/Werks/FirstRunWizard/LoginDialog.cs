/*
 * Owns an OnlineAccount and signs in with it. OK validates the entries, then runs the sign-in on a
 * background worker while the inputs and OK are locked. When the worker completes, it unlocks them
 * and closes with OK only if the run reached RanToCompletion with no error message. A thrown error
 * shows a generic message instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Signs in to an existing online account. OK means signed in; Retry with
    /// CreateNewAccountRequested means the user asked to create an account instead.
    /// </summary>
    public class LoginDialog : Form
    {
        public enum ViewMode
        {
            Login
        }

        private readonly OnlineAccount m_account;
        private LoginControl m_loginControl;
        private LinkLabel m_createAccountLnk;
        private Button m_okBtn;
        private Button m_cancelBtn;

        public LoginDialog(ViewMode mode, IRemoteViewingManager remoteViewing)
        {
            m_account = new OnlineAccount(true, remoteViewing);
            InitializeComponent();
            // The account is initialized before the control binds to it.
            m_account.Initialize();
            m_loginControl.DataSource = m_account;
        }

        public bool CreateNewAccountRequested { get; private set; }

        /// <summary>
        /// The sign-in runs on a background worker; the dialog closes with OK once it succeeds
        /// and stays open showing the error otherwise.
        /// </summary>
        private void m_okBtn_Click(object sender, EventArgs e)
        {
            m_account.ClearErrors();
            // Validating the login control's entries lets the account report input errors before
            // any sign-in is tried.
            ControlHelpers.ValidateControls(m_loginControl);
            if (m_account.HasErrorMessage)
            {
                return;
            }

            m_account.IsBusy = true;
            m_loginControl.InputDisabled = true;
            m_okBtn.Enabled = false;
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (s, args) => m_account.Run(new TaskStatus(this, worker, args));
            // Raised on the UI thread when the worker was started there, so the controls can be
            // touched directly.
            worker.RunWorkerCompleted += (s, args) =>
            {
                m_account.IsBusy = false;
                m_loginControl.InputDisabled = false;
                m_okBtn.Enabled = true;
                if (args.Error != null)
                {
                    m_account.ErrorMessage = FirstRunWizardResources.GenericLogInError;
                }
                else if (!m_account.HasErrorMessage && m_account.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    // Setting DialogResult closes the modal dialog; any other outcome leaves it
                    // open with the account's message showing.
                    DialogResult = DialogResult.OK;
                }
            };
            worker.RunWorkerAsync();
        }

        private void m_createAccountLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateNewAccountRequested = true;
            DialogResult = DialogResult.Retry;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_account.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons panel is docked to the bottom and added after the fill control, so it docks
        /// first. Right-to-left flow puts Cancel rightmost, then OK, then the link.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LoginDialog));
            var buttons = new FlowLayoutPanel();
            this.m_loginControl = new LoginControl();
            this.m_createAccountLnk = new LinkLabel();
            this.m_okBtn = new Button();
            this.m_cancelBtn = new Button();
            buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_loginControl
            // 
            this.m_loginControl.Dock = DockStyle.Fill;
            this.m_loginControl.Name = "m_loginControl";
            // 
            // buttons
            // 
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.Add(this.m_cancelBtn);
            buttons.Controls.Add(this.m_okBtn);
            buttons.Controls.Add(this.m_createAccountLnk);
            // 
            // m_createAccountLnk
            // 
            resources.ApplyResources(this.m_createAccountLnk, "m_createAccountLnk");
            this.m_createAccountLnk.AutoSize = true;
            this.m_createAccountLnk.Name = "m_createAccountLnk";
            this.m_createAccountLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_createAccountLnk_LinkClicked);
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
            // LoginDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.m_okBtn;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.m_cancelBtn;
            this.ClientSize = new Size(400, 200);
            this.Controls.Add(this.m_loginControl);
            this.Controls.Add(buttons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = MyBitmaps.CommandCenterIcon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            buttons.ResumeLayout(false);
            buttons.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
