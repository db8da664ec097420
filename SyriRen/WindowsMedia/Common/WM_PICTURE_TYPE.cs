namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// Picture type byte of the WM/Picture attribute.
    /// </summary>
    public enum WM_PICTURE_TYPE : byte
    {
        NotListed = 0
    }
}
