using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    public class CDoNotShowAgainDialog : System.Windows.Forms.Form
    {
        #region Instance private members

		private int m_countDown = 20;

		// Designer
        private System.Windows.Forms.PictureBox m_Picture_MessageBox;
        private System.Windows.Forms.Label m_MsgForUser;
        private System.Windows.Forms.Label m_Label_AutoClose;
        private System.Windows.Forms.CheckBox m_CheckBoxDoNotShowAgain;
        private System.Windows.Forms.Button m_ButtonOk;
        private System.Windows.Forms.Timer m_Timer_AutoClose;
		private System.ComponentModel.IContainer components;
        private System.Drawing.Icon m_iconMessageBox;
        private System.Windows.Forms.Button m_Button_Cancel;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_BottomControls;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_TopControls;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_TopLevel;

        private bool m_bShowCountdown;

		private static bool m_AutoCloseTimeout;

        private delegate System.Windows.Forms.DialogResult CreateAndShowDialog_CustomOkButtonText_Delegate(
            System.Windows.Forms.Control owner,
            System.Drawing.Icon icon,
            string text,
            string message,
            bool enableDoNotShowAgainCheckbox,
            ref bool doNotShowAgainChoice,
            bool enableAutoClose,
            int autoCloseCountDown,
            bool bShowCountDown,
            string CancelButtonText,
            string OkButtonText);

        private delegate System.Windows.Forms.DialogResult CreateAndShowDialog_DefaultCancelButton_Delegate(
            System.Windows.Forms.Control owner,
            System.Drawing.Icon icon,
            string text,
            string message,
            bool enableDoNotShowAgainCheckbox,
            ref bool doNotShowAgainChoice,
            bool enableAutoClose,
            int autoCloseCountDown,
            bool bShowCountDown,
            bool bShowDefaultCancelButton);

        private delegate System.Windows.Forms.DialogResult CreateAndShowDialog_Delegate(
            System.Windows.Forms.Control owner,
            System.Drawing.Icon icon,
            string text,
            string message,
            bool enableDoNotShowAgainCheckbox,
            ref bool doNotShowAgainChoice,
            bool enableAutoClose,
            int autoCloseCountDown,
            bool bShowCountDown,
            string CancelButtonText);
		#endregion

		#region Instance public members

		public static bool AutoCloseTimeout
		{
			get { return m_AutoCloseTimeout; }
		}

		public System.Drawing.Icon MessageBoxIcon
		{
			get { return m_iconMessageBox; }
			set { m_iconMessageBox = value; }
		}

		public int AutoCloseCountDown
		{
			get { return m_countDown; }
			set { m_countDown = value; }
		}

        public string CancelButtonText
        {
            set
            {
                if (value == "")
                {
                    m_Button_Cancel.Hide();
                }
                else
                {
                    m_Button_Cancel.Show();
                    m_Button_Cancel.Text = value;
                }
            }
        }
        public string OkButtonText
        {
            set
            {
                if (value == "")
                {
                    m_ButtonOk.Hide();
                }
                else
                {
                    m_ButtonOk.Show();
                    m_ButtonOk.Text = value;
                }
            }
        }

        public bool EnableAutoClose
		{
			get { return m_Timer_AutoClose.Enabled; }
			set
			{
				m_Timer_AutoClose.Enabled = value;
				m_Label_AutoClose.Visible = m_Timer_AutoClose.Enabled && m_bShowCountdown;
				m_Label_AutoClose.Text = string.Empty;
			}
		}

		public bool ShowCountdown
		{
			set { m_bShowCountdown = value; }
		}

		public bool EnableDoNotShowAgainCheckbox
		{
			get { return m_CheckBoxDoNotShowAgain.Visible; }
			set
			{
				if (value == false)
				{
					m_CheckBoxDoNotShowAgain.Checked = false;
				}
				m_CheckBoxDoNotShowAgain.Visible = value;
			}
		}
		static public System.Windows.Forms.DialogResult CreateAndShowDialog(
			System.Windows.Forms.Control owner,
			System.Drawing.Icon icon,
			string text,
			string message,
			bool enableDoNotShowAgainCheckbox,
			ref bool doNotShowAgainChoice,
			bool enableAutoClose,
			int autoCloseCountDown,
            bool bShowCountDown,
            string CancelButtonText)
        {
			if (owner == null)
			{
				owner = G.MainForm;
			}
			if (owner != null && owner.InvokeRequired)
			{
				object[] args = new object[] { owner, icon, text, message, enableDoNotShowAgainCheckbox, doNotShowAgainChoice, enableAutoClose, autoCloseCountDown, bShowCountDown, CancelButtonText };
				System.Windows.Forms.DialogResult result = (System.Windows.Forms.DialogResult)owner.Invoke(new CreateAndShowDialog_Delegate(CreateAndShowDialog), args);
				doNotShowAgainChoice = (bool)args[5];
				return result;
			}

            using (CDoNotShowAgainDialog dlg = new CDoNotShowAgainDialog())
            {
                if (CancelButtonText == null || CancelButtonText == "")

                {
                    dlg.m_Button_Cancel.Hide();
                }
                else
                {
                    dlg.m_Button_Cancel.Text = CancelButtonText;
                    dlg.m_Button_Cancel.Show();
                }
                dlg.ShowCountdown = bShowCountDown;
                dlg.MessageBoxIcon = icon;
                dlg.Text = text;
                dlg.MsgForUser = message;
                dlg.EnableDoNotShowAgainCheckbox = enableDoNotShowAgainCheckbox;
                dlg.BoxIsChecked = doNotShowAgainChoice;
                dlg.EnableAutoClose = enableAutoClose;
                dlg.AutoCloseCountDown = autoCloseCountDown;
                m_AutoCloseTimeout = false;
                // if main form is minimized (can happen if we are invoked from
                // a message on the iPhone thread etc.) position window relative to
                // center of screen, since main form is not visible.  This prevents
                // the dialog from showing up all the way at top left.
                if (owner == G.MainForm && G.MainForm.bAppIsMinimized)
                {
                    dlg.StartPosition = FormStartPosition.CenterScreen;
                }
				System.Windows.Forms.DialogResult dr = dlg.ShowDialog(owner);
                doNotShowAgainChoice = dlg.BoxIsChecked;
                return dr;
            }
        }
		static public System.Windows.Forms.DialogResult CreateAndShowDialog(
			System.Windows.Forms.Control owner,
			System.Drawing.Icon icon, 
			string text, string message,
			bool enableDoNotShowAgainCheckbox, 
			ref bool doNotShowAgainChoice,
			bool enableAutoClose,	// enable automatic shutdown
			int autoCloseCountDown, // number of seconds to wait before auto close
			bool bShowCountDown, // if true, display counter for auto shutdown
			bool bShowDefaultCancelButton)
		{
			if (owner == null)
			{
				owner = G.MainForm;
			}
			if (owner != null && owner.InvokeRequired)
			{
				object[] args = new object[] { owner, icon, text, message, enableDoNotShowAgainCheckbox, doNotShowAgainChoice, enableAutoClose, autoCloseCountDown, bShowCountDown, bShowDefaultCancelButton };
				System.Windows.Forms.DialogResult result = (System.Windows.Forms.DialogResult)owner.Invoke(new CreateAndShowDialog_DefaultCancelButton_Delegate(CreateAndShowDialog), args);
				doNotShowAgainChoice = (bool)args[5];
				return result;
			}

			using (CDoNotShowAgainDialog dlg = new CDoNotShowAgainDialog())
			{
                if (!bShowDefaultCancelButton)
                {
                    dlg.m_Button_Cancel.Hide();
                }
                else
                {
                    dlg.m_Button_Cancel.Show();
                }
				dlg.ShowCountdown = bShowCountDown;
				dlg.MessageBoxIcon = icon;
				dlg.Text = text;
				dlg.MsgForUser = message;
				dlg.EnableDoNotShowAgainCheckbox = enableDoNotShowAgainCheckbox; // do this after setting styles
				dlg.BoxIsChecked = doNotShowAgainChoice;
				dlg.EnableAutoClose = enableAutoClose;
				dlg.AutoCloseCountDown = autoCloseCountDown;
				m_AutoCloseTimeout = false;
				// if main form is minimized (can happen if we are invoked from
				// a message on the iPhone thread etc.) position window relative to
				// center of screen, since main form is not visible.  This prevents
				// the dialog from showing up all the way at top left.
				if (owner == G.MainForm && G.MainForm.bAppIsMinimized)
				{
					dlg.StartPosition = FormStartPosition.CenterScreen;
				}
				System.Windows.Forms.DialogResult dr = dlg.ShowDialog(owner);
				doNotShowAgainChoice = dlg.BoxIsChecked;
				return dr;
			}
		}
        static public System.Windows.Forms.DialogResult CreateAndShowDialog(
            System.Windows.Forms.Control owner,
            System.Drawing.Icon icon,
            string text,
            string message,
            bool enableDoNotShowAgainCheckbox,
            ref bool doNotShowAgainChoice,
            bool enableAutoClose,
            int autoCloseCountDown,
            bool bShowCountDown,
            string CancelButtonText, 
            string OkButtonText)
        {
			if (owner == null)
			{
				owner = G.MainForm;
			}
			if (owner != null && owner.InvokeRequired)
			{
				object[] args = new object[] { owner, icon, text, message, enableDoNotShowAgainCheckbox, doNotShowAgainChoice, enableAutoClose, autoCloseCountDown, bShowCountDown, CancelButtonText, OkButtonText};
				System.Windows.Forms.DialogResult result = (System.Windows.Forms.DialogResult)owner.Invoke(new CreateAndShowDialog_CustomOkButtonText_Delegate(CreateAndShowDialog), args);
				doNotShowAgainChoice = (bool)args[5];
				return result;
			}

            using (CDoNotShowAgainDialog dlg = new CDoNotShowAgainDialog())
            {
                if (CancelButtonText == null || CancelButtonText == "")

                {
                    dlg.m_Button_Cancel.Hide();
                }
                else
                {
                    dlg.m_Button_Cancel.Text = CancelButtonText;
                    dlg.m_Button_Cancel.Show();
                }
                if (OkButtonText == null || OkButtonText == "")
                {
                    dlg.m_ButtonOk.Hide();
                }
                else
                {
                    dlg.m_ButtonOk.Text = OkButtonText;
                    dlg.m_ButtonOk.Show();
                }
                dlg.ShowCountdown = bShowCountDown;
                dlg.MessageBoxIcon = icon;
                dlg.Text = text;
                dlg.MsgForUser = message;
                dlg.EnableDoNotShowAgainCheckbox = enableDoNotShowAgainCheckbox;
                dlg.BoxIsChecked = doNotShowAgainChoice;
                dlg.EnableAutoClose = enableAutoClose;
                dlg.AutoCloseCountDown = autoCloseCountDown;
                m_AutoCloseTimeout = false;
                // if main form is minimized (can happen if we are invoked from
                // a message on the iPhone thread etc.) position window relative to
                // center of screen, since main form is not visible.  This prevents
                // the dialog from showing up all the way at top left.
                if (owner == G.MainForm && G.MainForm.bAppIsMinimized)
                {
                    dlg.StartPosition = FormStartPosition.CenterScreen;
                }
				System.Windows.Forms.DialogResult dr = dlg.ShowDialog(owner);
                doNotShowAgainChoice = dlg.BoxIsChecked;
                return dr;
            }
        }
        #endregion

        #region Private methods

        private CDoNotShowAgainDialog() // don't allow instantiation
        {
			Form ff = G.MainForm; // HACK to make sure G is loaded in IDE, otherwise MainForm.Designer crashes ????
			InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.None; 
            m_iconMessageBox = SystemIcons.Information;
        }
        #endregion

        #region Class public members

        public string MsgForUser
        {
            set { m_MsgForUser.Text = value; }
        }

        public bool BoxIsChecked
        {
            get { return m_CheckBoxDoNotShowAgain.Checked; }
            set { m_CheckBoxDoNotShowAgain.Checked = value; }
        }

        #endregion

		#region  Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void m_ButtonOk_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

        private void m_Timer_AutoClose_Tick(object sender, System.EventArgs e)
        {
			if (m_countDown <= 0)
			{
				m_Timer_AutoClose.Enabled = false;
				m_AutoCloseTimeout = true;
				// Ends the dialog as its Cancel button does: Mono enables again the forms ShowDialog disabled (the owner among them) only once a result is set, not on Hide.
				this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				return;
			}
			m_Label_AutoClose.Text = string.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				Properties.Resources.DoNotShowAgainDialog_AutoCloseIn0Sec,
				m_countDown--);
        }

		private void m_Picture_MessageBox_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawIconUnstretched(m_iconMessageBox, new Rectangle(0,0,m_iconMessageBox.Width, m_iconMessageBox.Height));
        }

        private void CDoNotShowAgainDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                G.MainForm.Enable_Timer_Watchdog(false);
            }
            else
            {
                EnableAutoClose = false; // kills timer
                G.MainForm.Enable_Timer_Watchdog(true);
                if (this.Owner != null)
                {
                    Owner.Activate();
                }
            }
        }

		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDoNotShowAgainDialog));
            this.m_MsgForUser = new System.Windows.Forms.Label();
            this.m_CheckBoxDoNotShowAgain = new System.Windows.Forms.CheckBox();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_Label_AutoClose = new System.Windows.Forms.Label();
            this.m_Timer_AutoClose = new System.Windows.Forms.Timer(this.components);
            this.m_Picture_MessageBox = new System.Windows.Forms.PictureBox();
            this.m_Button_Cancel = new System.Windows.Forms.Button();
            this.m_tableLayoutPanel_BottomControls = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanel_TopControls = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanel_TopLevel = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture_MessageBox)).BeginInit();
            this.m_tableLayoutPanel_BottomControls.SuspendLayout();
            this.m_tableLayoutPanel_TopControls.SuspendLayout();
            this.m_tableLayoutPanel_TopLevel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_MsgForUser
            // 
            resources.ApplyResources(this.m_MsgForUser, "m_MsgForUser");
            this.m_MsgForUser.MaximumSize = new System.Drawing.Size(300, 0);
            this.m_MsgForUser.Name = "m_MsgForUser";
            // 
            // m_CheckBoxDoNotShowAgain
            // 
            resources.ApplyResources(this.m_CheckBoxDoNotShowAgain, "m_CheckBoxDoNotShowAgain");
            this.m_CheckBoxDoNotShowAgain.Name = "m_CheckBoxDoNotShowAgain";
            // 
            // m_ButtonOk
            // 
            resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
            this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.Click += new System.EventHandler(this.m_ButtonOk_Click);
            // 
            // m_Label_AutoClose
            // 
            resources.ApplyResources(this.m_Label_AutoClose, "m_Label_AutoClose");
            this.m_Label_AutoClose.Name = "m_Label_AutoClose";
            // 
            // m_Timer_AutoClose
            // 
            this.m_Timer_AutoClose.Interval = 990;
            this.m_Timer_AutoClose.Tick += new System.EventHandler(this.m_Timer_AutoClose_Tick);
            // 
            // m_Picture_MessageBox
            // 
            resources.ApplyResources(this.m_Picture_MessageBox, "m_Picture_MessageBox");
            this.m_Picture_MessageBox.Name = "m_Picture_MessageBox";
            this.m_Picture_MessageBox.TabStop = false;
            this.m_Picture_MessageBox.Paint += new System.Windows.Forms.PaintEventHandler(this.m_Picture_MessageBox_Paint);
            // 
            // m_Button_Cancel
            // 
            resources.ApplyResources(this.m_Button_Cancel, "m_Button_Cancel");
            this.m_Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Button_Cancel.Name = "m_Button_Cancel";
            // 
            // m_tableLayoutPanel_BottomControls
            // 
            resources.ApplyResources(this.m_tableLayoutPanel_BottomControls, "m_tableLayoutPanel_BottomControls");
            this.m_tableLayoutPanel_BottomControls.Controls.Add(this.m_Button_Cancel, 2, 0);
            this.m_tableLayoutPanel_BottomControls.Controls.Add(this.m_ButtonOk, 1, 0);
            this.m_tableLayoutPanel_BottomControls.Controls.Add(this.m_Label_AutoClose, 0, 0);
            this.m_tableLayoutPanel_BottomControls.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this.m_tableLayoutPanel_BottomControls.Name = "m_tableLayoutPanel_BottomControls";
            // 
            // m_tableLayoutPanel_TopControls
            // 
            resources.ApplyResources(this.m_tableLayoutPanel_TopControls, "m_tableLayoutPanel_TopControls");
            this.m_tableLayoutPanel_TopControls.Controls.Add(this.m_MsgForUser, 1, 0);
            this.m_tableLayoutPanel_TopControls.Controls.Add(this.m_Picture_MessageBox, 0, 0);
            this.m_tableLayoutPanel_TopControls.Name = "m_tableLayoutPanel_TopControls";
            // 
            // m_tableLayoutPanel_TopLevel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel_TopLevel, "m_tableLayoutPanel_TopLevel");
            this.m_tableLayoutPanel_TopLevel.Controls.Add(this.m_tableLayoutPanel_BottomControls, 0, 2);
            this.m_tableLayoutPanel_TopLevel.Controls.Add(this.m_CheckBoxDoNotShowAgain, 0, 1);
            this.m_tableLayoutPanel_TopLevel.Controls.Add(this.m_tableLayoutPanel_TopControls, 0, 0);
            this.m_tableLayoutPanel_TopLevel.Name = "m_tableLayoutPanel_TopLevel";
            // 
            // CDoNotShowAgainDialog
            // 
            this.AcceptButton = this.m_ButtonOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Button_Cancel;
            this.Controls.Add(this.m_tableLayoutPanel_TopLevel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CDoNotShowAgainDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.CDoNotShowAgainDialog_Load);
            this.VisibleChanged += new System.EventHandler(this.CDoNotShowAgainDialog_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture_MessageBox)).EndInit();
            this.m_tableLayoutPanel_BottomControls.ResumeLayout(false);
            this.m_tableLayoutPanel_BottomControls.PerformLayout();
            this.m_tableLayoutPanel_TopControls.ResumeLayout(false);
            this.m_tableLayoutPanel_TopControls.PerformLayout();
            this.m_tableLayoutPanel_TopLevel.ResumeLayout(false);
            this.m_tableLayoutPanel_TopLevel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void CDoNotShowAgainDialog_Load(object sender, EventArgs e)
        {

        }

    }
}
