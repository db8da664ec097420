namespace SyriRen.Werks
{
    /// <summary>
    /// Modes of the DVSS
    /// </summary>
    public enum DvssModes
    {
        /// <summary>Unknown mode of the DVSS</summary>
        Undefined = -1,
        /// <summary>Current video from cameras is displayed</summary>
        LiveView = 0,
        /// <summary>Previously recorded video segments are displayed</summary>
        Search = 1
    }
}
