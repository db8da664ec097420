namespace SyriRen.Interop
{
    /// <summary>
    /// Window message numbers and hit-test results.
    /// </summary>
    public static class WindowsMessage
    {
        public const int WM_NCHITTEST = 0x0084;
        public const int HTCAPTION = 2;
    }
}
