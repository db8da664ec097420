/*
 * Builds a fixed-size modal warning with a message and three buttons. Each button closes the form
 * with its own DialogResult, so the caller reads the user's choice from the value ShowDialog
 * returns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Tells the user the security key entered does not match the HomePlug password. Closes with
    /// Retry to enter it again, Abort to use the default key, or Cancel.
    /// </summary>
    public class SecurityKeyMismatchRetryDialog : Form
    {
        public SecurityKeyMismatchRetryDialog()
        {
            Text = Properties.Resources.BEC_PasswordMismatchTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The 360 by 130 client area leaves a 12 pixel margin on each side of the label (12 +
            // 336 + 12 = 360). The button row at y = 98, with the default 23 pixel button height,
            // ends at 121.
            ClientSize = new Size(360, 130);

            Label message = new Label();
            message.Location = new Point(12, 12);
            message.Size = new Size(336, 76);
            message.Text = Properties.Resources.BEC_PasswordMismatchWarning;

            Button retryButton = new Button();
            retryButton.Location = new Point(111, 98);
            retryButton.Text = "Retry";
            retryButton.DialogResult = DialogResult.Retry;

            Button useDefaultButton = new Button();
            useDefaultButton.Location = new Point(192, 98);
            useDefaultButton.Text = "Use Default";
            // Use Default has no result of its own, so it is reported as Abort; callers must test
            // for Abort to detect this choice.
            useDefaultButton.DialogResult = DialogResult.Abort;

            Button cancelButton = new Button();
            cancelButton.Location = new Point(273, 98);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { message, retryButton, useDefaultButton, cancelButton });
            // Enter picks Retry and Esc picks Cancel; closing the window with its title bar button
            // also returns Cancel.
            AcceptButton = retryButton;
            CancelButton = cancelButton;
        }
    }
}
