using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SyriRen.Interop
{
    /// <summary>
    /// The gdi32.dll functions, structures and constants the program calls.
    /// </summary>
    public static class Gdi32
    {
        public enum PenStyle
        {
            PS_SOLID = 0
        }

        public enum StockObjectType
        {
            WHITE_BRUSH = 0,
            BLACK_BRUSH = 4
        }

        /// <summary>
        /// A Win32 colour value, 0x00BBGGRR.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COLORREF
        {
            public uint ColorDWORD;

            public COLORREF(byte red, byte green, byte blue)
            {
                ColorDWORD = (uint)red | ((uint)green << 8) | ((uint)blue << 16);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public ushort bmPlanes;
            public ushort bmBitsPixel;
            public IntPtr bmBits;
        }

        public static COLORREF RGB(byte red, byte green, byte blue)
        {
            return new COLORREF(red, green, blue);
        }

        [DllImport("gdi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, CopyPixelOperation dwRop);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(PenStyle fnPenStyle, int nWidth, COLORREF crColor);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "GetObject")]
        private static extern int GetObject(IntPtr hgdiobj, int cbBuffer, out BITMAP lpvObject);

        /// <summary>
        /// Reads the size and format of a GDI bitmap.
        /// </summary>
        public static int GetObject_Bitmap(IntPtr hBitmap, out BITMAP bitmap)
        {
            return GetObject(hBitmap, Marshal.SizeOf(typeof(BITMAP)), out bitmap);
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr GetStockObject(StockObjectType fnObject);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool Rectangle(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
    }
}
