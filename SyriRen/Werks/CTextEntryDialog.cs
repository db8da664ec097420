using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// A small dialog asking for one line of text, such as the password, with up to three
    /// buttons; a button with no text is hidden.
    /// </summary>
    public class CTextEntryDialog : Form
    {
        /// <summary>
        /// Each value is an index into m_buttons.
        /// </summary>
        public enum OK_CANCEL_BTN_IDX
        {
            OK_BTN,
            CANCEL_BTN,
            OTHER_BTN
        }

        private Label m_instructionsLbl;
        private TextBox m_textFld;
        private FlowLayoutPanel m_buttonsPnl;
        private readonly Button[] m_buttons = new Button[3];

        public CTextEntryDialog()
        {
            InitializeComponent();
        }

        public bool bUsePasswordCharForText
        {
            get { return m_textFld.UseSystemPasswordChar; }
            set { m_textFld.UseSystemPasswordChar = value; }
        }

        public void SetTitle(string title)
        {
            Text = title;
        }

        public void SetInstructions(string instructions)
        {
            m_instructionsLbl.Text = instructions;
        }

        public void SetText(string text)
        {
            m_textFld.Text = text;
        }

        public string GetText()
        {
            return m_textFld.Text;
        }

        public void ShowTextEntryWindow(bool show)
        {
            m_textFld.Visible = show;
        }

        /// <summary>
        /// Sets a button's text and result; the default button answers the Enter key.
        /// </summary>
        public void SetButtonParameters(OK_CANCEL_BTN_IDX index, string text, DialogResult result, bool isDefault)
        {
            var button = m_buttons[(int)index];
            button.Text = text;
            button.DialogResult = result;
            // Null or empty text hides the button.
            button.Visible = !string.IsNullOrEmpty(text);
            if (isDefault)
            {
                // Enter presses the default button, and Escape presses the Cancel-result button. A
                // later call for another button replaces either.
                AcceptButton = button;
            }
            if (result == DialogResult.Cancel)
            {
                CancelButton = button;
            }
        }

        /// <summary>
        /// Buttons are added in reverse to a right-to-left panel, giving OK, Cancel, Other from
        /// left to right. Docked controls are laid out from the last added, so the label sits above
        /// the text field.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_instructionsLbl = new Label();
            this.m_textFld = new TextBox();
            this.m_buttonsPnl = new FlowLayoutPanel();
            this.m_buttonsPnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_instructionsLbl
            // 
            this.m_instructionsLbl.Dock = DockStyle.Top;
            this.m_instructionsLbl.Height = 48;
            this.m_instructionsLbl.Name = "m_instructionsLbl";
            // 
            // m_textFld
            // 
            this.m_textFld.Dock = DockStyle.Top;
            this.m_textFld.Name = "m_textFld";
            // 
            // m_buttonsPnl
            // 
            this.m_buttonsPnl.AutoSize = true;
            this.m_buttonsPnl.Dock = DockStyle.Bottom;
            this.m_buttonsPnl.FlowDirection = FlowDirection.RightToLeft;
            this.m_buttonsPnl.Name = "m_buttonsPnl";
            for (var i = m_buttons.Length - 1; i >= 0; i--)
            {
                m_buttons[i] = new Button { AutoSize = true, Visible = false };
                this.m_buttonsPnl.Controls.Add(m_buttons[i]);
            }
            // 
            // CTextEntryDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(360, 120);
            this.Controls.Add(this.m_textFld);
            this.Controls.Add(this.m_instructionsLbl);
            this.Controls.Add(this.m_buttonsPnl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = MyBitmaps.CommandCenterIcon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CTextEntryDialog";
            this.Padding = new Padding(12);
            this.ShowInTaskbar = false;
            this.m_buttonsPnl.ResumeLayout(false);
            this.m_buttonsPnl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
