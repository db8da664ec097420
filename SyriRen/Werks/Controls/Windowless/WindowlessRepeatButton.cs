/*
 * Raises Click over and over while the button is held. A press arms a one-shot timer for the
 * system double-click time. Each expiry raises Click and re-arms the timer with a shorter interval
 * the longer the press has lasted. Release, or leaving the button, stops it. The timer raises
 * Elapsed through the owner as ISynchronizeInvoke, so those clicks run on the host's thread.
 */
using System;
using System.Timers;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls.Windowless
{
    public class WindowlessRepeatButton : WindowlessButton
    {
        const double _buttonAutoRepeat_Fastest = 20;
        const double _buttonAutoRepeat_Faster = 50;
        const double _buttonAutoRepeat_Normal = 100;

        System.Timers.Timer m_autoRepeatTimer;
        DateTime m_autoRepeatStartTime = new DateTime();

        public WindowlessRepeatButton(IWindowlessHost owner)
            : base(owner)
        {
            NormalRepeatInterval = _buttonAutoRepeat_Normal;
            FasterRepeatInterval = _buttonAutoRepeat_Faster;
            FastestRepeatInterval = _buttonAutoRepeat_Fastest;

            m_autoRepeatTimer = new System.Timers.Timer();
            // The owner must implement ISynchronizeInvoke, or this cast throws
            // InvalidCastException.
            m_autoRepeatTimer.SynchronizingObject = (System.ComponentModel.ISynchronizeInvoke)owner;
            m_autoRepeatTimer.Elapsed += new ElapsedEventHandler(m_autoRepeatTimer_Elapsed);
        }

        public double NormalRepeatInterval { get; set; }

        public double FasterRepeatInterval { get; set; }

        public double FastestRepeatInterval { get; set; }

        public bool IsRepeatEnabled { get; private set; }

        #region Event handling

        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            
            EnableAutoRepeat();
        }

        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);

            DisableAutoRepeat();
        }

        public override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);

            DisableAutoRepeat();
        }

        void EnableAutoRepeat()
        {
            // Stopping first also resets the start time to now, and the speed ramp in the Elapsed
            // handler measures from that point.
            DisableAutoRepeat();

            m_autoRepeatTimer.Interval = SystemInformation.DoubleClickTime;
            m_autoRepeatTimer.AutoReset = false;
            m_autoRepeatTimer.Start();

            IsRepeatEnabled = true;
        }

        void DisableAutoRepeat()
        {
            m_autoRepeatStartTime = DateTime.Now;
            m_autoRepeatTimer.Stop();

            IsRepeatEnabled = false;
        }

        void m_autoRepeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnClick(EventArgs.Empty);

            if (Enabled == true && IsRepeatEnabled)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(m_autoRepeatStartTime);

                // The ramp counts from the press, including the first delay. Over 3 seconds uses
                // FastestRepeatInterval (20 ms by default). Over 1.5 seconds uses
                // FasterRepeatInterval (50 ms). Otherwise it uses NormalRepeatInterval (100 ms).
                if (elapsedTime > new TimeSpan(0, 0, 0, 3, 0))
                {
                    m_autoRepeatTimer.Interval = FastestRepeatInterval;
                }
                else
                {
                    if (DateTime.Now.Subtract(m_autoRepeatStartTime) > new TimeSpan(0, 0, 0, 1, 500))
                        m_autoRepeatTimer.Interval = FasterRepeatInterval;
                    else
                        m_autoRepeatTimer.Interval = NormalRepeatInterval;
                }

                // AutoReset stays off, so each tick is re-armed by hand after the interval
                // changes, and nothing repeats once Enabled or IsRepeatEnabled is false.
                m_autoRepeatTimer.AutoReset = false;
                m_autoRepeatTimer.Start();
            }
        }

        #endregion
    }
}
