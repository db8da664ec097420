using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A side bar step label that shows DoneImage in place of its text once its step is done.
    /// </summary>
    public class StepControl : Label
    {
        private bool m_isDone;

        public Image DoneImage { get; set; }

        public bool IsDone
        {
            get { return m_isDone; }
            set
            {
                m_isDone = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_isDone && DoneImage != null)
            {
                DrawImage(e.Graphics, DoneImage, ClientRectangle, ContentAlignment.MiddleCenter);
            }
            else
            {
                base.OnPaint(e);
            }
        }
    }
}
