namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// UI states for camera action list items.
    /// </summary>
    public enum CameraActionState
    {
        /// <summary>
        /// Each state picks how a camera action item is shown.
        /// </summary>
        Default,
        Running,
        Error,
        Warning,
        Info,
        Question,
        Disabled
    }
}
