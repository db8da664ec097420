using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    /// <summary>
    /// Asks the user for a camera's new number; the spinner runs from 1 to the maximum set with
    /// SetSpinMax.
    /// </summary>
    public class CChangeCameraNumberForm : Form
    {
        private readonly NumericUpDown m_spinCameraNumber = new NumericUpDown();

        public CChangeCameraNumberForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(200, 48);

            m_spinCameraNumber.Location = new Point(12, 14);
            m_spinCameraNumber.Width = 80;
            // Value must stay within Minimum..Maximum or NumericUpDown throws
            // ArgumentOutOfRangeException, so SetCameraToChange needs a camera numbered 1 or
            // higher.
            m_spinCameraNumber.Minimum = 1;

            Button okButton = new Button();
            okButton.Text = Resources.OK;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(110, 12);
            AcceptButton = okButton;

            Controls.Add(m_spinCameraNumber);
            Controls.Add(okButton);
        }

        /// <summary>
        /// Call this before SetCameraToChange, which only ever raises Maximum; a later call could
        /// set it below the selected camera's number.
        /// </summary>
        public void SetSpinMax(byte u8Max)
        {
            m_spinCameraNumber.Maximum = u8Max;
        }

        public void SetCameraToChange(ICamera camera)
        {
            Text = camera.strCamNameNotNullOrEmpty;
            // The camera's own number stays selectable even above the maximum.
            m_spinCameraNumber.Maximum = System.Math.Max(m_spinCameraNumber.Maximum, camera.s8CameraNumber);
            // Maximum has to be raised before Value is set; in the other order a number above the
            // old maximum throws.
            m_spinCameraNumber.Value = camera.s8CameraNumber;
        }

        public sbyte GetNewCameraNumber()
        {
            // The spinner keeps Value inside its range, so the result lies between 1 and the
            // maximum.
            return (sbyte)m_spinCameraNumber.Value;
        }
    }
}
