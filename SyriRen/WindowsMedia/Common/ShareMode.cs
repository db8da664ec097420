namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// Sharing mode passed to IWMMetadataEditor2.OpenEx.
    /// </summary>
    public enum ShareMode : uint
    {
        FILE_SHARE_NONE = 0,
        FILE_SHARE_READ = 1
    }
}
