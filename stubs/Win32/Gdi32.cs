// Stand-in for gdi32.dll: device contexts, pens, stock objects, bitmaps and BitBlt drawn with System.Drawing.
// A DC handle is the native Graphics of Mono's System.Drawing (what Graphics.GetHdc returns and
// Graphics.FromHdc takes); an HBITMAP is the native bitmap Bitmap.GetHbitmap returns.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Win32StandIn
{
    public static class Gdi32
    {
        private const int SRCCOPY = 0x00CC0020;
        private const int DSTINVERT = 0x00550009;
        private const int StockBase = 0x100;
        private const int BLACK_PEN = 7;
        private static readonly IntPtr DefaultBitmap = new IntPtr(StockBase + 0xFF);

        /// <summary>
        /// A device context: where it draws and what is selected into it. A memory DC draws on a
        /// surface of the screen's size, onto which a selected bitmap is copied.
        /// </summary>
        internal sealed class Dc
        {
            public Graphics Owner;
            public Graphics Graphics;
            public Bitmap Surface;
            public bool Screen;
            public IntPtr Pen = new IntPtr(StockBase + BLACK_PEN);
            public IntPtr Brush = new IntPtr(StockBase);
            public IntPtr Bitmap = DefaultBitmap;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public ushort bmPlanes;
            public ushort bmBitsPixel;
            public IntPtr bmBits;
        }

        private static readonly Dictionary<IntPtr, Dc> Dcs = new Dictionary<IntPtr, Dc>();
        private static readonly Dictionary<IntPtr, object> Objects = new Dictionary<IntPtr, object>();
        private static readonly object[] Stock =
        {
            Brushes.White, Brushes.LightGray, Brushes.Gray, Brushes.DarkGray, Brushes.Black, Brushes.Transparent,
            Pens.White, Pens.Black, Pens.Transparent
        };
        private static int s_nextObject = 0x10000;

        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        internal static IntPtr Register(Graphics graphics, Bitmap surface, bool screen)
        {
            // The Graphics that gave out the handle stays busy until released; drawing goes through another.
            IntPtr hdc = graphics.GetHdc();
            lock (Dcs)
            {
                Dcs[hdc] = new Dc { Owner = graphics, Graphics = Graphics.FromHdc(hdc), Surface = surface, Screen = screen };
            }
            return hdc;
        }

        /// <summary>
        /// The DC of a window, or of the screen for a zero handle.
        /// </summary>
        internal static IntPtr WindowDC(IntPtr hWnd)
        {
            return Register(Graphics.FromHwnd(hWnd), null, hWnd == IntPtr.Zero);
        }

        internal static Dc Of(IntPtr hdc)
        {
            lock (Dcs)
            {
                Dc dc;
                if (!Dcs.TryGetValue(hdc, out dc))
                {
                    // A DC that Windows Forms handed out itself (a paint message's WParam).
                    Dcs[hdc] = dc = new Dc { Graphics = Graphics.FromHdc(hdc) };
                }
                return dc;
            }
        }

        internal static object ObjectOf(IntPtr handle)
        {
            long stock = handle.ToInt64() - StockBase;
            if (stock >= 0 && stock < Stock.Length)
            {
                return Stock[stock];
            }
            lock (Objects)
            {
                object value;
                return Objects.TryGetValue(handle, out value) ? value : null;
            }
        }

        /// <summary>
        /// A brush handle: a stock brush, or a system colour index + 1 as FillRect takes it.
        /// </summary>
        internal static Brush BrushOf(IntPtr handle)
        {
            long value = handle.ToInt64();
            if (value > 0 && value <= 31)
            {
                KnownColor[] system = { KnownColor.ScrollBar, KnownColor.Desktop, KnownColor.ActiveCaption, KnownColor.InactiveCaption,
                    KnownColor.Menu, KnownColor.Window, KnownColor.WindowFrame, KnownColor.MenuText, KnownColor.WindowText };
                return value <= system.Length ? new SolidBrush(Color.FromKnownColor(system[value - 1])) : SystemBrushes.Control;
            }
            return ObjectOf(handle) as Brush ?? Brushes.Transparent;
        }

        /// <summary>
        /// Only a plain copy from a DC with a surface, or an inversion of the screen, works here.
        /// Other raster operations and sources fail, unlike gdi32, which takes them.
        /// </summary>
        public static int BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop)
        {
            Dc dest = Of(hdcDest);
            Rectangle area = new Rectangle(x, y, width, height);
            if (rop == DSTINVERT && dest.Screen)
            {
                ControlPaint.FillReversibleRectangle(area, Color.Black);
                return 1;
            }
            Bitmap source = hdcSrc != IntPtr.Zero ? Of(hdcSrc).Surface : null;
            if (rop != SRCCOPY || source == null)
            {
                return Native.Fail(87);
            }
            if (dest.Screen)
            {
                dest.Graphics.DrawImage(source, area, xSrc, ySrc, width, height, GraphicsUnit.Pixel);
                foreach (Form form in Application.OpenForms)
                {
                    DrawOnWindows(form, source, area, new Point(xSrc, ySrc));
                }
            }
            else
            {
                dest.Graphics.CompositingMode = CompositingMode.SourceCopy;
                dest.Graphics.DrawImage(source, area, xSrc, ySrc, width, height, GraphicsUnit.Pixel);
                dest.Graphics.CompositingMode = CompositingMode.SourceOver;
            }
            return 1;
        }

        /// <summary>
        /// Drawing on the screen also draws on the program's windows that cover the area, since
        /// X11 draws on the root window beneath them.
        /// </summary>
        private static void DrawOnWindows(Control control, Bitmap source, Rectangle area, Point from)
        {
            Rectangle client = control.RectangleToScreen(control.ClientRectangle);
            if (!control.Visible || !control.IsHandleCreated || !client.IntersectsWith(area))
            {
                return;
            }
            using (Graphics graphics = Graphics.FromHwnd(control.Handle))
            {
                graphics.DrawImage(source, new Rectangle(area.X - client.X, area.Y - client.Y, area.Width, area.Height),
                    from.X, from.Y, area.Width, area.Height, GraphicsUnit.Pixel);
            }
            foreach (Control child in control.Controls)
            {
                DrawOnWindows(child, source, area, from);
            }
        }

        /// <summary>
        /// The hdc is ignored, and the DC draws on a 32-bit surface the size of the virtual screen.
        /// In gdi32, a new memory DC starts with a one-by-one monochrome bitmap.
        /// </summary>
        public static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            Rectangle screen = SystemInformation.VirtualScreen;
            Bitmap surface = new Bitmap(Math.Max(1, screen.Right), Math.Max(1, screen.Bottom), PixelFormat.Format32bppArgb);
            return Register(Graphics.FromImage(surface), surface, false);
        }

        /// <summary>
        /// The style is ignored, so every pen drawn here is solid, unlike gdi32, which honours
        /// dashed and null pen styles.
        /// </summary>
        public static IntPtr CreatePen(int style, int width, uint color)
        {
            IntPtr handle = new IntPtr(Interlocked.Increment(ref s_nextObject));
            lock (Objects)
            {
                Objects[handle] = new Pen(Color.FromArgb((int)(color & 0xFF), (int)(color >> 8) & 0xFF, (int)(color >> 16) & 0xFF), Math.Max(1, width));
            }
            return handle;
        }

        public static int DeleteDC(IntPtr hdc)
        {
            Dc dc;
            lock (Dcs)
            {
                if (!Dcs.TryGetValue(hdc, out dc))
                {
                    return 0;
                }
                Dcs.Remove(hdc);
            }
            dc.Graphics.Dispose();
            if (dc.Owner != null)
            {
                dc.Owner.ReleaseHdc(hdc);
                dc.Owner.Dispose();
            }
            if (dc.Surface != null)
            {
                dc.Surface.Dispose();
            }
            return 1;
        }

        public static int DeleteObject(IntPtr handle)
        {
            if (ObjectOf(handle) != null)
            {
                lock (Objects)
                {
                    object pen;
                    if (Objects.TryGetValue(handle, out pen))
                    {
                        ((Pen)pen).Dispose();
                        Objects.Remove(handle);
                    }
                }
                return 1;
            }
            return Native.Bool(handle != IntPtr.Zero && handle != DefaultBitmap && GdipDisposeImage(handle) == 0);
        }

        /// <summary>
        /// Only bitmaps are described here, always as 32 bits per pixel. Pens, stock objects and a
        /// null buffer give 0, unlike gdi32, which describes pens and brushes, reports the bitmap's
        /// own depth and returns the needed size for a null buffer.
        /// </summary>
        public static int GetObject(IntPtr handle, int size, IntPtr buffer)
        {
            if (ObjectOf(handle) != null || handle == IntPtr.Zero || handle == DefaultBitmap || buffer == IntPtr.Zero || size < Marshal.SizeOf(typeof(BITMAP)))
            {
                return 0;
            }
            using (Image image = Image.FromHbitmap(handle))
            {
                BITMAP bitmap = new BITMAP { bmWidth = image.Width, bmHeight = image.Height, bmWidthBytes = image.Width * 4, bmPlanes = 1, bmBitsPixel = 32 };
                Marshal.StructureToPtr(bitmap, buffer, false);
            }
            return Marshal.SizeOf(typeof(BITMAP));
        }

        /// <summary>
        /// Indexes past the null pen, such as the stock fonts and the DC pen and brush, give a zero
        /// handle here, unlike gdi32.
        /// </summary>
        public static IntPtr GetStockObject(int index)
        {
            return index >= 0 && index < Stock.Length ? new IntPtr(StockBase + index) : IntPtr.Zero;
        }

        public static int Rectangle(IntPtr hdc, int left, int top, int right, int bottom)
        {
            Dc dc = Of(hdc);
            dc.Graphics.FillRectangle(BrushOf(dc.Brush), left, top, right - left, bottom - top);
            dc.Graphics.DrawRectangle((Pen)ObjectOf(dc.Pen), left, top, right - left - 1, bottom - top - 1);
            return 1;
        }

        public static IntPtr SelectObject(IntPtr hdc, IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            Dc dc = Of(hdc);
            object selected = ObjectOf(handle);
            IntPtr old;
            if (selected is Pen)
            {
                old = dc.Pen;
                dc.Pen = handle;
            }
            else if (selected is Brush)
            {
                old = dc.Brush;
                dc.Brush = handle;
            }
            else
            {
                old = dc.Bitmap;
                dc.Bitmap = handle;
                // Selecting a bitmap only copies it onto the surface, so later drawing does not
                // reach the bitmap, unlike gdi32, where the selected bitmap is what the DC draws
                // on.
                if (dc.Surface != null && handle != DefaultBitmap)
                {
                    using (Image image = Image.FromHbitmap(handle))
                    {
                        dc.Graphics.CompositingMode = CompositingMode.SourceCopy;
                        dc.Graphics.DrawImage(image, new Rectangle(Point.Empty, image.Size));
                        dc.Graphics.CompositingMode = CompositingMode.SourceOver;
                    }
                }
            }
            return old;
        }
    }
}
