/*
 * Lays out user name and password fields, a forgot-password link and an error line, and binds them
 * to an OnlineAccount when one is assigned. Assigning DataSource swaps all bindings at once and
 * points the error provider at the account, so validation errors appear beside the fields.
 * InputEnabled switches the three inputs together, and the link hands the password request to the
 * account.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// User name and password entry for signing in to an existing online account, bound to an
    /// OnlineAccount.
    /// </summary>
    public class LoginControl : UserControl
    {
        private OnlineAccount m_dataSource;
        private ErrorProvider m_errorProvider;
        private TableLayoutPanel m_layout;
        private Label m_userNameLbl;
        private TextBox m_userNameFld;
        private Label m_passwordLbl;
        private TextBox m_passwordFld;
        private LinkLabel m_forgotPasswordLnk;
        private Label m_errorLbl;

        public LoginControl()
        {
            InitializeComponent();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OnlineAccount DataSource
        {
            get { return m_dataSource; }
            set
            {
                // Clears before binding, so switching or clearing the account never leaves
                // bindings to the old one; with null, no new bindings are made.
                ControlHelpers.ClearDataBindings(this);
                m_dataSource = value;
                if (m_dataSource != null)
                {
                    ControlHelpers.CreateBinding(m_userNameFld, "Text", m_dataSource, "UserName");
                    ControlHelpers.CreateBinding(m_passwordFld, "Text", m_dataSource, "Password");
                    // Never writes the label's text back, so the message flows only from the
                    // account to the label.
                    ControlHelpers.CreateBinding(m_errorLbl, "Text", m_dataSource, "ErrorMessage", DataSourceUpdateMode.Never);
                    ControlHelpers.CreateBinding(m_errorLbl, "Visible", m_dataSource, "HasErrorMessage");
                }
                // The error provider asks the account for each bound field's validation error.
                m_errorProvider.DataSource = m_dataSource;
            }
        }

        /// <summary>
        /// True while a sign-in runs; the entries are locked meanwhile.
        /// </summary>
        public bool InputDisabled
        {
            get { return !InputEnabled; }
            set { InputEnabled = !value; }
        }

        public bool InputEnabled
        {
            // Reads the user name field alone, since the setter keeps all three inputs in step.
            get { return m_userNameFld.Enabled; }
            set { m_userNameFld.Enabled = m_passwordFld.Enabled = m_forgotPasswordLnk.Enabled = value; }
        }

        private void m_forgotPasswordLnk_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Does nothing while no account is assigned.
            if (m_dataSource != null)
            {
                m_dataSource.RecoverPassword();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlHelpers.ClearDataBindings(this);
                m_errorProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LoginControl));
            this.m_errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink, ContainerControl = this };
            this.m_layout = new TableLayoutPanel();
            this.m_userNameLbl = new Label();
            this.m_userNameFld = new TextBox();
            this.m_passwordLbl = new Label();
            this.m_passwordFld = new TextBox();
            this.m_forgotPasswordLnk = new LinkLabel();
            this.m_errorLbl = new Label();
            this.m_layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_layout
            // 
            this.m_layout.ColumnCount = 2;
            this.m_layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.m_layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_layout.Controls.Add(this.m_userNameLbl, 0, 0);
            this.m_layout.Controls.Add(this.m_userNameFld, 1, 0);
            this.m_layout.Controls.Add(this.m_passwordLbl, 0, 1);
            this.m_layout.Controls.Add(this.m_passwordFld, 1, 1);
            this.m_layout.Controls.Add(this.m_forgotPasswordLnk, 1, 2);
            this.m_layout.Controls.Add(this.m_errorLbl, 0, 3);
            this.m_layout.SetColumnSpan(this.m_errorLbl, 2);
            this.m_layout.Dock = DockStyle.Fill;
            this.m_layout.Name = "m_layout";
            // 
            // m_userNameLbl
            // 
            resources.ApplyResources(this.m_userNameLbl, "m_userNameLbl");
            this.m_userNameLbl.AutoSize = true;
            this.m_userNameLbl.Name = "m_userNameLbl";
            // 
            // m_userNameFld
            // 
            this.m_userNameFld.Dock = DockStyle.Fill;
            this.m_userNameFld.Name = "m_userNameFld";
            // 
            // m_passwordLbl
            // 
            resources.ApplyResources(this.m_passwordLbl, "m_passwordLbl");
            this.m_passwordLbl.AutoSize = true;
            this.m_passwordLbl.Name = "m_passwordLbl";
            // 
            // m_passwordFld
            // 
            this.m_passwordFld.Dock = DockStyle.Fill;
            this.m_passwordFld.Name = "m_passwordFld";
            this.m_passwordFld.UseSystemPasswordChar = true;
            // 
            // m_forgotPasswordLnk
            // 
            resources.ApplyResources(this.m_forgotPasswordLnk, "m_forgotPasswordLnk");
            this.m_forgotPasswordLnk.AutoSize = true;
            this.m_forgotPasswordLnk.Name = "m_forgotPasswordLnk";
            this.m_forgotPasswordLnk.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_forgotPasswordLnk_LinkClicked);
            // 
            // m_errorLbl
            // 
            this.m_errorLbl.AutoSize = true;
            this.m_errorLbl.ForeColor = Color.Red;
            this.m_errorLbl.Name = "m_errorLbl";
            // 
            // LoginControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.m_layout);
            this.Name = "LoginControl";
            this.m_layout.ResumeLayout(false);
            this.m_layout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
