using System.Globalization;
using System.Windows.Forms;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    /// <summary>
    /// Shows the firewall test result. Each linked program name opens its help topic; the linked
    /// phrase opens the firewall basics topic.
    /// </summary>
    public class CFirewallErrorForm : Form
    {
        private LinkLabel m_LinkLabel_Message;
        private Button m_Button_OK;

        public CFirewallErrorForm()
        {
            InitializeComponent();

            Icon = MyBitmaps.CommandCenterIcon;
            Text = Resources.SyriRenFirewallWarning;
        }

        /// <summary>
        /// Sets the text with no links; SetLink adds them afterwards.
        /// </summary>
        public void SetMessage(string strMessage)
        {
            m_LinkLabel_Message.Text = strMessage;
            // Links are character offsets into the text, so the ones for an earlier message are
            // dropped.
            m_LinkLabel_Message.Links.Clear();
        }

        public void SetLink(LinkArea area, CFirewallTest.BlockerInfo info)
        {
            // LinkData holds the help id; the click handler unboxes it to int, which works only
            // for a HelpIds or int value.
            m_LinkLabel_Message.Links.Add(area.Start, area.Length, info.BlockerHelpId);
        }

        public void SetLink(int s32Start, int s32Length, string strPhrase)
        {
            // This link always opens the firewall basics topic, whatever the phrase. A link that
            // overlaps one already added makes Links.Add throw.
            m_LinkLabel_Message.Links.Add(s32Start, s32Length, CMainForm.HelpIds.HID_Firewall_Basics);
        }

        private void m_LinkLabel_Message_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The topic id is handed to the help file as an invariant-culture decimal string.
            Help.ShowHelp(this, SyriRenCultureManager.FindHelpFileFullPath(), HelpNavigator.TopicId,
                          ((int)e.Link.LinkData).ToString(CultureInfo.InvariantCulture));
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.m_LinkLabel_Message = new System.Windows.Forms.LinkLabel();
            this.m_Button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_LinkLabel_Message
            // 
            this.m_LinkLabel_Message.AutoSize = true;
            this.m_LinkLabel_Message.Location = new System.Drawing.Point(12, 12);
            this.m_LinkLabel_Message.MaximumSize = new System.Drawing.Size(400, 0);
            this.m_LinkLabel_Message.Name = "m_LinkLabel_Message";
            this.m_LinkLabel_Message.TabIndex = 0;
            this.m_LinkLabel_Message.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_LinkLabel_Message_LinkClicked);
            // 
            // m_Button_OK
            // 
            this.m_Button_OK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.m_Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_Button_OK.Location = new System.Drawing.Point(337, 226);
            this.m_Button_OK.Name = "m_Button_OK";
            this.m_Button_OK.Size = new System.Drawing.Size(75, 23);
            this.m_Button_OK.TabIndex = 1;
            this.m_Button_OK.Text = "OK";
            // 
            // CFirewallErrorForm
            // 
            this.AcceptButton = this.m_Button_OK;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(424, 261);
            this.Controls.Add(this.m_LinkLabel_Message);
            this.Controls.Add(this.m_Button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CFirewallErrorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
