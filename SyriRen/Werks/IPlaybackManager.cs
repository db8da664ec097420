namespace SyriRen.Werks
{
    /// <summary>
    /// The playback clock shared by all cameras in search mode.
    /// </summary>
    public interface IPlaybackManager
    {
        /// <summary>
        /// The time shown now, as a Windows file time.
        /// </summary>
        long CurrentReferenceTime { get; }
    }
}
