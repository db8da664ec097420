namespace SyriRen.Werks
{
    using System.ComponentModel;
    using System.Drawing;
    using SyriRen.Werks.Settings;

    /// <summary>
    /// The pan/tilt/zoom panel as the main window and window manager see it: which camera it
    /// shows, and the zoom limits of that camera.
    /// </summary>
    public interface IPtzController
    {
        BindingList<CameraInfo> Cameras { get; }

        sbyte SelectedCameraNumber { get; set; }

        ICamera SelectedCamera { get; }

        Size MaxZoomOutPtzSize { get; }

        Size MaxZoomInPtzSize { get; }

        /// <summary>
        /// Reads the selected camera's position again and updates the panel.
        /// </summary>
        void RefreshPtz();
    }
}
