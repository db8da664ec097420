/*
 * A windowless shuttle wheel turns a mouse drag or a programmatic bump into a signed bin from -10
 * to 10, and turns that bin into a playback rate. Pressing captures the mouse, and each drag point
 * above the center goes through RotateJogWheel, which converts the pointer angle into a bin; Bump
 * and Reset set bins directly. SetJogWheel is where the bin changes: it recomputes the rate,
 * passes it to both playback components, updates the caption and tooltip, and repaints. Paint
 * turns the wheel image 7 degrees per bin and shows the rate text only while dragging or while the
 * bump timer runs.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.Controls
{
    class PlaybackShuttle : WindowlessButton
    {
        private const double R2D = 180.0 / Math.PI;

        PointF m_center;
        double m_ffRate;
        /// <summary>
        /// Current bin. It starts at 0, which matches the 1.0 rate set in the constructor, so Reset
        /// does nothing while the bin is already 0.
        /// </summary>
        sbyte m_s8AngleBin;

        private double m_ffStep;
        private Timer m_Timer_BumpJogWheel;

        public PlaybackShuttle(IWindowlessHost owner)
            : base(owner)
        {
            ImageNormal = MyBitmaps.Jog_ShuttleWheel;
            ImagePressed = MyBitmaps.Jog_ShuttleWheel_Down;

            TextAlign = ContentAlignment.BottomCenter;
            TextNormalColor = TextHotColor = TextPressedColor = Color.White;

            BottomMargin = (int)(7*1.3);

            // Step is the tenth root of 8, about 1.231, so bin 10 gives 8x, bin -10 gives 0.125x
            // and bin 3 gives about 1.87x.
            m_ffStep = Math.Pow(8.0, 1.0 / 10.0);
            m_ffRate = 1.0;
            ToolTipText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MainForm_PlaybackSpeedTooltip_High_Format, m_ffRate);
        }

        public double PlaybackRate
        {
            get { return m_ffRate; }
        }

        public void Reset()
        {
            SetJogWheel(0);
        }

        public void Bump(sbyte delta)
        {
            // The sum is computed as int and then clamped to [-10, 10]. For example, bin 8 plus
            // delta 5 gives 10.
            sbyte n = 0;
            if (delta >= 0)
            {
                if ((delta + m_s8AngleBin) > 9)
                    n = 10;
                else
                    n = (sbyte)(delta + m_s8AngleBin);
            }
            else
            {
                if ((m_s8AngleBin + delta) < -9)
                    n = -10;
                else
                    n = (sbyte)(m_s8AngleBin + delta);
            }

            // The timer is created once, on first use. Its tick puts the normal image back after
            // one second.
            if (m_Timer_BumpJogWheel == null)
            {
                m_Timer_BumpJogWheel = new Timer();
                m_Timer_BumpJogWheel.Interval = 1000;
                m_Timer_BumpJogWheel.Tick += delegate
                {
                    m_Timer_BumpJogWheel.Stop();

                    ImageNormal = MyBitmaps.Jog_ShuttleWheel;

                    Invalidate();
                };
            }

            // Stopping before starting restarts the countdown, so repeated bumps keep the pressed
            // look until one second after the last bump.
            m_Timer_BumpJogWheel.Stop();
            m_Timer_BumpJogWheel.Start();

            ImageNormal = ImagePressed;

            SetJogWheel(n);
        }

        protected override void SetBounds(Rectangle value)
        {
            base.SetBounds(value);

            // The center includes Left and Top, so it is in host coordinates. Paint uses it as the
            // rotation pivot, and RotateJogWheel compares mouse points against it.
            m_center = new PointF(Left + Width / 2.0f, Top + Height / 2.0f);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Capture keeps move events arriving when the drag leaves the control's bounds.
            Owner.SetCapture(this);

            RotateJogWheel(e.Location);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsMouseDown)
                RotateJogWheel(e.Location);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Owner.ReleaseCapture(this);
        }

        public override void Paint(System.Drawing.Graphics graphics)
        {
            // Seven degrees per bin is the same factor RotateJogWheel divides by, so the wheel
            // follows the pointer in 7 degree steps.
            double angle = (m_s8AngleBin * 7.0);

            // Redraw jog wheel according to the rotation angle
            graphics.TranslateTransform(m_center.X, m_center.Y);
            graphics.RotateTransform((float)angle);
            {
                graphics.TranslateTransform(-m_center.X, -m_center.Y);

                DrawCurrentImage(graphics);
            }

            // This reverses the rotation, so the caption is drawn upright.
            graphics.TranslateTransform(m_center.X, m_center.Y);
            graphics.RotateTransform((float)-angle);
            graphics.TranslateTransform(-m_center.X, -m_center.Y);

            if (IsMouseDown || (m_Timer_BumpJogWheel != null && m_Timer_BumpJogWheel.Enabled))
                DrawCurrentText(graphics);
        }


        // Ignore mouse positions outside [-75, 75] degrees above the center
        private void RotateJogWheel(Point mouse)
        {
            double dx = mouse.X - m_center.X;
            double dy = mouse.Y - m_center.Y;

            // Screen y grows downward, so dy >= 0 means the pointer is level with or below the
            // center.
            if (dy >= 0.0)
                return;

            // Atan2 gives -90 for straight up, so adding 90 maps up to 0, right to positive and
            // left to negative. For example, up-right at dy -1 and dx 1 gives -45 + 90 = 45.
            double angle = 90.0 + Math.Atan2(dy, dx) * R2D;

            if (angle > 75.0)
                return;

            if (angle < -75.0)
                return;

            // The cast truncates toward zero: 45/7 = 6.4 gives bin 6, and -6.4 gives -6.
            var n = (sbyte)(angle / 7.0);

            SetJogWheel(n);
        }

        private void SetJogWheel(sbyte s8AngleBin)
        {
            if (s8AngleBin != m_s8AngleBin)
            {
                m_s8AngleBin = s8AngleBin;

                m_ffRate = Math.Pow(m_ffStep, s8AngleBin);
                if (m_ffRate > 8.0)
                {
                    m_ffRate = 8.0;
                }
                else if (m_ffRate < 0.1)
                {
                    m_ffRate = 0.1;
                }

                CMeldeToDxCam.SetPlaybackRate(m_ffRate);
                G.CameraMgr.PBTimeManager.PlaybackRate = m_ffRate;

                string tooltip;
                // Rates of 1.0 or more use the high tooltip format; rates below 1.0 use the low
                // one.
                if (m_ffRate >= 1.0)
                {
                    tooltip = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MainForm_PlaybackSpeedTooltip_High_Format, m_ffRate);
                }
                else
                {
                    tooltip = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MainForm_PlaybackSpeedTooltip_Low_Format, m_ffRate);
                }

                Text = m_ffRate.ToString("f1", CultureInfo.CurrentCulture) + " x"; ;

                ToolTipText = tooltip;
            
                Invalidate();
            }
        }
    }
}
