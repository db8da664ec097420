using System.Threading;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Runs the splash screen on a thread of its own, so it keeps painting while the main thread
    /// starts up. Every call does nothing while no splash screen is shown.
    /// </summary>
    public class SplashScreenProxy
    {
        private volatile SplashScreen m_splashScreen;

        public void CreateAndShowSplashScreen()
        {
            using (ManualResetEvent created = new ManualResetEvent(false))
            {
                Thread thread = new Thread(() =>
                {
                    SyriRenCultureManager.SetThreadCulture();
                    SplashScreen splashScreen = new SplashScreen();
                    m_splashScreen = splashScreen;
                    created.Set();
                    Application.Run(splashScreen);
                });
                thread.Name = "SplashScreen";
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                lock (G.Lock_ThreadCreation)
                {
                    thread.Start();
                }
                created.WaitOne();
            }
        }

        public void ChangeProgressText(string text)
        {
            SplashScreen splashScreen = m_splashScreen;
            if (splashScreen != null)
                splashScreen.ChangeProgressText_ThreadSafe_Async(text);
        }

        public void UpdateProgress(int progress, int totalProgress)
        {
            SplashScreen splashScreen = m_splashScreen;
            if (splashScreen != null)
                splashScreen.UpdateProgress_ThreadSafe_Async(progress, totalProgress);
        }

        public void SetTopMost(bool isTopMost)
        {
            SplashScreen splashScreen = m_splashScreen;
            if (splashScreen != null)
                splashScreen.SetTopMost_ThreadSafe_Sync(isTopMost);
        }

        public void Close()
        {
            SplashScreen splashScreen = m_splashScreen;
            m_splashScreen = null;
            if (splashScreen != null)
                splashScreen.Close_ThreadSafe_Async();
        }

        /// <summary>
        /// Leaves the splash screen up for the given time, then closes it; it blends out as it
        /// closes.
        /// </summary>
        public void CloseFadeOut(int milliseconds)
        {
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(state =>
            {
                timer.Dispose();
                Close();
            }, null, milliseconds, Timeout.Infinite);
        }
    }
}
