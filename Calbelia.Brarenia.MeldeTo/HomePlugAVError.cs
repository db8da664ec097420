namespace Calbelia.Brarenia.MeldeTo
{
    public enum HomePlugAVError : int
    {
        HomePlugAVError_Success = 0,
        HomePlugAVError_UpdateFailed = 1,
        /// <summary>
        /// The update took; the adapter runs the new firmware after its next reboot.
        /// </summary>
        HomePlugAVError_UpdateRebootRequired = 2,
    }
}
