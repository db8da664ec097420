using System.Drawing;
using System.Threading;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    /// <summary>
    /// Warns when, once the cameras have had time to be found, fewer of them answer than are
    /// expected, which mostly means a camera is plugged in where the powerline network does not
    /// reach it. The user can turn the warning off.
    /// </summary>
    public class CameraLocationWarningDialog
    {
        public static readonly CameraLocationWarningDialog CameraLocationCheck = new CameraLocationWarningDialog();

        public bool DoNotShowAgain { get; set; }

        /// <summary>
        /// Returns at once; the check runs once the given time has passed.
        /// </summary>
        public void CheckAsync(int delayMilliseconds)
        {
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(state =>
            {
                timer.Dispose();
                Check();
            }, null, delayMilliseconds, Timeout.Infinite);
        }

        private void Check()
        {
            if (DoNotShowAgain || G.CameraMgr.u8NumCameras_Detected >= G.CameraMgr.u8NumCamerasExpected)
            {
                return;
            }

            bool doNotShowAgain = false;
            CDoNotShowAgainDialog.CreateAndShowDialog(G.MainForm, SystemIcons.Warning, Resources.Warning,
                                                      Resources.Settings_Diagnostics_Powerline_NoCameraWarning,
                                                      true, ref doNotShowAgain, false, 0, false, null);
            DoNotShowAgain = doNotShowAgain;
        }
    }
}
