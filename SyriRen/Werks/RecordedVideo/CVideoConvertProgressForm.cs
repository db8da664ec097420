/*
 * Shows two labelled progress bars fed by the video converter, one for cameras and one for files.
 * Converter threads call the two UpdateProgress methods, which move to the UI thread with
 * BeginInvoke before touching any control. Both methods pass their numbers to ShowProgress, which
 * fits them into the bar's range. When the form first appears it reads the converter's current
 * figures itself, so progress reported before it opened is still shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// Shows the progress of CVideoFileFormatConverter, which reports to it from its own threads.
    /// A camera count below zero means the conversion it shows has finished, and the form closes.
    /// </summary>
    public class CVideoConvertProgressForm : Form
    {
        private Label m_Label_CamInfo;
        private ProgressBar m_ProgressBar_Cam;
        private Label m_Label_FileInfo;
        private ProgressBar m_ProgressBar_File;
        /// <summary>
        /// Volatile so a read from any thread sees the latest value written by OnShown or
        /// OnFormClosed.
        /// </summary>
        private volatile bool m_bFormVisible;

        public CVideoConvertProgressForm()
        {
            bDisplayForAllCameras = true;

            Text = Properties.Resources.ApplicationName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Each control is 376 pixels wide with a 12-pixel left inset, which leaves a matching
            // 12-pixel margin in the 400-pixel client width.
            ClientSize = new Size(400, 120);

            m_Label_CamInfo = new Label();
            m_Label_CamInfo.SetBounds(12, 10, 376, 20);
            m_ProgressBar_Cam = new ProgressBar();
            m_ProgressBar_Cam.SetBounds(12, 32, 376, 18);
            m_Label_FileInfo = new Label();
            m_Label_FileInfo.SetBounds(12, 62, 376, 20);
            m_ProgressBar_File = new ProgressBar();
            m_ProgressBar_File.SetBounds(12, 84, 376, 18);
            Controls.AddRange(new Control[] { m_Label_CamInfo, m_ProgressBar_Cam, m_Label_FileInfo, m_ProgressBar_File });
        }

        public bool bFormVisible
        {
            get { return m_bFormVisible; }
        }

        /// <summary>
        /// False while the form waits for the active cameras only.
        /// </summary>
        public bool bDisplayForAllCameras { get; set; }

        public void UpdateProgress_CamInfo(string progressText, int count, int totalCount)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the same call with the same arguments on the UI thread and
                // returns at once, so the reporting thread never waits for the UI.
                BeginInvoke(new Action<string, int, int>(UpdateProgress_CamInfo), progressText, count, totalCount);
                return;
            }

            // Only the camera channel checks this; a negative file count is simply clamped to 0 by
            // ShowProgress.
            if (count < 0)
            {
                Close();
                return;
            }
            ShowProgress(m_Label_CamInfo, m_ProgressBar_Cam, progressText, count, totalCount);
        }

        public void UpdateProgress_FileInfo(string progressText, int count, int totalCount)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, int, int>(UpdateProgress_FileInfo), progressText, count, totalCount);
                return;
            }

            ShowProgress(m_Label_FileInfo, m_ProgressBar_File, progressText, count, totalCount);
        }

        private static void ShowProgress(Label label, ProgressBar progressBar, string progressText, int count, int totalCount)
        {
            label.Text = progressText;
            // A total of zero or less becomes 1 so the bar always has a range, and Value is then
            // clamped into 0..Maximum. Example: count 7 of 5 shows 5 of 5, and count 0 of 0 shows
            // 0 of 1.
            progressBar.Maximum = Math.Max(totalCount, 1);
            progressBar.Value = Math.Max(0, Math.Min(count, progressBar.Maximum));
        }

        protected override void OnShown(EventArgs e)
        {
            // Set before base.OnShown, so Shown handlers already see the form as visible.
            m_bFormVisible = true;
            base.OnShown(e);

            CVideoFileFormatConverter converter = CVideoFileFormatConverter.GetInstance();
            UpdateProgress_FileInfo(converter.FileProgressString, converter.FileProgressCount, converter.FileProgressTotalCount);
            // Camera info comes last: if CameraProgressCount is already negative, this call closes
            // the form right after the file line is drawn.
            UpdateProgress_CamInfo(converter.CameraProgressString, converter.CameraProgressCount, converter.CameraProgressTotalCount);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cleared before base.OnFormClosed, so FormClosed handlers already see the form as not
            // visible.
            m_bFormVisible = false;
            base.OnFormClosed(e);
        }
    }
}
