using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Asks for one e-mail recipient address. It opens at the given screen point and closes with OK
    /// only when the address is valid.
    /// </summary>
    public class SetupEmailAddressForm : Form
    {
        private TextBox m_TextBox_EmailAddress;

        public SetupEmailAddressForm(Point screenLocation)
        {
            Text = Properties.Resources.SetupEmailAddressForm_AddEmailRecipient;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = screenLocation;
            ClientSize = new Size(300, 100);

            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12, 12);
            label.Text = Properties.Resources.SetupEmailAddressForm_EmailAddress;

            m_TextBox_EmailAddress = new TextBox();
            m_TextBox_EmailAddress.Location = new Point(12, 32);
            m_TextBox_EmailAddress.Width = 276;

            Button okButton = new Button();
            okButton.Location = new Point(132, 65);
            okButton.Text = Properties.Resources.OK;
            okButton.Click += new EventHandler(OkButton_Click);

            Button cancelButton = new Button();
            cancelButton.Location = new Point(213, 65);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { label, m_TextBox_EmailAddress, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Setting an address before the form is shown makes it an edit of that address.
        /// </summary>
        public string EmailAddress
        {
            get { return m_TextBox_EmailAddress.Text.Trim(); }
            set
            {
                m_TextBox_EmailAddress.Text = value;
                Text = Properties.Resources.SetupEmailAddressForm_EditEmailRecipient;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (!CMail.ValidateEmailAddress(EmailAddress))
            {
                MessageBox.Show(this,
                    Properties.Resources.SetupEmailAddressForm_InvalidEmailAddress,
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            else
            {
                // Set here rather than on the button, as a runtime may close the dialog as soon
                // as the button sets it, before this check.
                DialogResult = DialogResult.OK;
            }
        }
    }
}
