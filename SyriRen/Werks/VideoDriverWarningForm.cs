/*
 * Builds a fixed-size dialog in code that names a graphics adapter and its driver version in one
 * message, with a single OK button to close it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Warns that the graphics adapter runs a driver version known to cause video problems.
    /// </summary>
    public class VideoDriverWarningForm : Form
    {
        public VideoDriverWarningForm(string graphicsAdapterDescription, Version driverVersion)
        {
            Text = "Video Driver Warning";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 130);

            Label message = new Label();
            message.Location = new Point(12, 12);
            message.Size = new Size(336, 76);
            // {0} takes the adapter description and {1} the version, so the placeholders appear in
            // the opposite order to the arguments. Version prints its dotted parts.
            message.Text = string.Format(CultureInfo.CurrentCulture,
                "Driver version {1} of the graphics adapter {0} is known to cause problems showing video. Please install a newer driver for this adapter.",
                graphicsAdapterDescription, driverVersion);

            Button okButton = new Button();
            okButton.Location = new Point(273, 98);
            okButton.Text = Properties.Resources.OK;
            okButton.DialogResult = DialogResult.OK;

            Controls.AddRange(new Control[] { message, okButton });
            AcceptButton = okButton;
            // OK is both the accept and the cancel button, so Enter and Escape both close the
            // dialog with OK.
            CancelButton = okButton;
        }
    }
}
