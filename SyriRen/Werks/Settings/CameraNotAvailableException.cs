using System;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// Thrown by a settings page when its camera is not detected and ready.
    /// </summary>
    public class CameraNotAvailableException : Exception
    {
        public CameraNotAvailableException()
            : base("The camera is not available.")
        {
        }
    }
}
