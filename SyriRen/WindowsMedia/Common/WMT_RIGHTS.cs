namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// Rights requested when a reader is created; the program reads only unprotected files.
    /// </summary>
    public enum WMT_RIGHTS : uint
    {
        WMT_RIGHT_NO_DRM = 0
    }
}
