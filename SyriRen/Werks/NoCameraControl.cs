namespace SyriRen.Werks
{
    /// <summary>
    /// Fills the image window of a camera that is offline, with the camera's title and why it
    /// shows no video.
    /// </summary>
    public class NoCameraControl : NoRecordingControl
    {
        /// <summary>
        /// The camera the window shows; null when none.
        /// </summary>
        public ICamera Camera { get; set; }

        public System.Drawing.Font ButtonFont { get; set; }
    }
}
