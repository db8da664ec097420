namespace SyriRen.Werks
{
    /// <summary>
    /// Where the camera images are shown: in the main window or in a full-screen window.
    /// </summary>
    public enum WindowLayoutMode
    {
        Normal,
        FullScreen
    }
}
