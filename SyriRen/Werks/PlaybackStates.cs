namespace SyriRen.Werks
{
    /// <summary>
    /// State of recorded video playback, as the play button shows and sets it.
    /// </summary>
    public enum PlaybackStates
    {
        Stopped,
        Play_Fwd,
        Paused_Fwd
    }
}
