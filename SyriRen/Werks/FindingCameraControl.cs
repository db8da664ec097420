using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Fills an image window while its camera is being looked for: a message over a progress bar
    /// that runs from 0 to 1 as the search time passes.
    /// </summary>
    public class FindingCameraControl : NoRecordingControl
    {
        private float m_progressValue;

        public float ProgressValue
        {
            get { return m_progressValue; }
            set
            {
                m_progressValue = Math.Max(0f, Math.Min(1f, value));
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bar = new Rectangle(ClientSize.Width / 4, ClientSize.Height * 2 / 3, ClientSize.Width / 2, 6);
            using (var brush = new SolidBrush(C.Color_CalbeliaTealAccent))
            using (var pen = new Pen(ForeColor))
            {
                e.Graphics.FillRectangle(brush, bar.X, bar.Y, bar.Width * m_progressValue, bar.Height);
                e.Graphics.DrawRectangle(pen, bar);
            }
        }
    }
}
