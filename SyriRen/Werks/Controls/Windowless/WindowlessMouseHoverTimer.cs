/*
 * Fires one delayed hover notification on whichever windowless control last called Start, using a
 * WinForms timer set to the system mouse hover time. Start switches the tracked control and arms
 * the timer. Cancel disarms it, either always or only when the given control is the tracked one.
 * The tick handler disarms the timer before notifying, so each arming gives at most one
 * OnMouseHover call. Dispose cancels and then releases the timer.
 */
namespace SyriRen.Werks.Controls.Windowless
{
    using System;
    using System.Windows.Forms;

    public class WindowlessMouseHoverTimer : IDisposable
    {
        private const int SPI_GETMOUSEHOVERTIME_WIN9X = 400;

        private WindowlessControl m_currentItem = null;
        private Timer m_mouseHoverTimer = null;

        public WindowlessMouseHoverTimer()
        {
            m_mouseHoverTimer = new Timer();
            int timer = SystemInformation.MouseHoverTime;
            // A reported hover time of zero would make the timer useless, so the fixed fallback
            // interval is used instead.
            if (timer == 0)
                timer = SPI_GETMOUSEHOVERTIME_WIN9X;

            m_mouseHoverTimer.Interval = timer;
            m_mouseHoverTimer.Tick += new EventHandler(OnTick);
        }

        public void Cancel()
        {
            m_mouseHoverTimer.Enabled = false;
            m_currentItem = null;
        }

        public void Cancel(WindowlessControl item)
        {
            if (item == m_currentItem)
                this.Cancel();
        }

        public void Dispose()
        {
            if (m_mouseHoverTimer != null)
            {
                this.Cancel();
                m_mouseHoverTimer.Dispose();
                m_mouseHoverTimer = null;
            }
        }

        private void OnTick(object sender, EventArgs e)
        {            
            // Disabling first makes the timer one-shot; without it the control would get
            // OnMouseHover again every interval while the pointer rests.
            m_mouseHoverTimer.Enabled = false;  // stop it
            if (m_currentItem != null)
                m_currentItem.OnMouseHover(EventArgs.Empty);
        }

        public void Start(WindowlessControl item)
        {
            // Passing m_currentItem always matches inside Cancel, so a different item always stops
            // the old countdown. The same item is not cancelled, and Enabled is just set to true
            // again.
            if (item != m_currentItem)
                this.Cancel(m_currentItem);    // cancel the timer operation if active for the old control                    

            m_currentItem = item;
            // Start(null) therefore only stops tracking and leaves the timer off.
            if (m_currentItem != null)
                m_mouseHoverTimer.Enabled = true;
        }
    }
}
