/*
 * Draws eight dots on a circle and fades them by their distance from a moving step. A 100 ms timer
 * advances the step and repaints on each tick. Busy switches visibility and the timer together, so
 * the animation runs only while the control is shown.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A spinning ring of dots, shown while <see cref="Busy"/> is true.
    /// </summary>
    public class BusyIndicator : Control
    {
        private const int Dots = 8;
        private readonly Timer m_timer = new Timer();
        private int m_step;

        public BusyIndicator()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            m_timer.Interval = 100;
            // The step wraps from 7 back to 0, so the brightest dot moves one place per tick.
            m_timer.Tick += (s, e) => { m_step = (m_step + 1) % Dots; Invalidate(); };
        }

        public bool Busy
        {
            get { return Visible; }
            set
            {
                Visible = value;
                m_timer.Enabled = value;
                if (value)
                {
                    // Raised above its siblings so it covers the controls it overlays.
                    BringToFront();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // For example, a 40x60 control gives size 20 and dot 5, so dot corners sit 15 px from
            // the middle, minus half a dot.
            int size = Math.Min(Width, Height) / 2;
            int dot = Math.Max(size / 4, 2);
            PointF center = new PointF(Width / 2f, Height / 2f);
            for (int i = 0; i < Dots; i++)
            {
                double angle = 2 * Math.PI * i / Dots;
                float x = center.X + (float)(Math.Cos(angle) * (size - dot)) - dot / 2f;
                float y = center.Y + (float)(Math.Sin(angle) * (size - dot)) - dot / 2f;
                // The dot at m_step is fully opaque (255). Each following index loses 25, down to
                // 80 for the dot just before the step.
                int alpha = 255 - ((i - m_step + Dots) % Dots) * 200 / Dots;
                using (Brush brush = new SolidBrush(Color.FromArgb(alpha, Color.Gray)))
                {
                    e.Graphics.FillEllipse(brush, x, y, dot, dot);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
