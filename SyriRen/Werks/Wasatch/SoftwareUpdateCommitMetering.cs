using System;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// This class is intended to ensure that multiple calls from the NVR are spread
    /// some amount of time (at least 1 second)
    /// </summary>
    internal static class SoftwareUpdateCommitMetering
    {
        public static void WaitForTurn()
        {
            TimeSpan timeToWait;
            // Waiting inside the lock makes concurrent callers leave one at a time, each at least
            // a second after the last.
            lock (m_lock)
            {
                timeToWait = m_lastTurn + _timeBetweenTurns - DateTime.Now;
                if (timeToWait.Ticks > 0)
                {
                    // Returns early once the terminating event is set.
                    G.WerksTerminatingEvent.WaitOne(timeToWait);
                }

                m_lastTurn = DateTime.Now;
            }
        }

        private static object m_lock = new object();
        private static DateTime m_lastTurn = DateTime.MinValue;
        private static readonly TimeSpan _timeBetweenTurns = new TimeSpan(0, 0, 1);
    }
}
