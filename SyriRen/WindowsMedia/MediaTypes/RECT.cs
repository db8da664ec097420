using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MediaTypes
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
