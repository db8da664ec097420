/*
 * Draws a layered window through UpdateLayeredWindow, using per-pixel alpha instead of normal
 * painting. OnLayout sizes the window to its background image. Every invalidation calls
 * UpdateWindow, which turns that image into a GDI bitmap, paints the windowless controls onto it
 * and pushes the result to the screen at the window's current position. BackgroundImage must be a
 * non-null Bitmap before layout or invalidation happens.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyriRen.Interop;

namespace SyriRen.Werks.Controls.Windowless
{
    public class WindowlessHostLayeredUpdate : WindowlessHostLayered
    {
        private const int WS_EX_LAYERED = 0x00080000;

        private const int HTCAPTION = 0x2;
        private const int WM_NCHITTEST = 0x84;

        private const Int32 ULW_ALPHA = 0x00000002;
        private const Int32 ULW_COLORKEY = 0x00000001;

        private const byte AC_SRC_OVER = 0x00;
        private const byte AC_SRC_ALPHA = 0x01;        

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        private struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [DllImport("user32.dll", EntryPoint = "UpdateLayeredWindow", SetLastError = true, ExactSpelling = true)]
        private static extern Boolean UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref User32.POINT pptDst, ref User32.SIZE psize, IntPtr hdcSrc, ref User32.POINT pprSrc, Int32 crKey, ref BLENDFUNCTION pblend, Int32 dwFlags);

        protected void UpdateWindow()
        {
            
            Bitmap bitmap = this.BackgroundImage as Bitmap;
            IntPtr dcScreen = User32.GetDC(IntPtr.Zero);
            IntPtr dcMemory = Gdi32.CreateCompatibleDC( dcScreen );
            
            IntPtr handle = IntPtr.Zero;
            IntPtr handleOld = IntPtr.Zero;

            try
            {
                // GetHbitmap makes a separate GDI bitmap, so the controls drawn below change only
                // this copy and never BackgroundImage itself.
                handle = bitmap.GetHbitmap(Color.FromArgb(0));
                handleOld = Gdi32.SelectObject(dcMemory, handle);
                
                using( Graphics graphics = Graphics.FromHdc( dcMemory ) )
                {
                    // Covers the whole window rather than the invalidated region, so every update
                    // redraws all controls.
                    Rectangle rectangle = new Rectangle(0, 0, this.Width, this.Height);
                    PaintEventArgs e = new PaintEventArgs(graphics, rectangle);
                    this.WindowlessControls.OnPaint( e );

                    User32.SIZE size = new User32.SIZE(this.Width, this.Height);
                    User32.POINT pointSrouce = new User32.POINT(0, 0);
                    User32.POINT topPos = new User32.POINT(this.Left, this.Top);
                    BLENDFUNCTION blend = new BLENDFUNCTION();
                    blend.BlendOp = AC_SRC_OVER;
                    blend.BlendFlags = 0;
                    // A constant alpha of 255 leaves opacity entirely to each pixel's own alpha,
                    // which AC_SRC_ALPHA and ULW_ALPHA select.
                    blend.SourceConstantAlpha = 255;                    
                    blend.AlphaFormat = AC_SRC_ALPHA;

                    UpdateLayeredWindow(this.Handle, dcScreen, ref topPos, ref size, dcMemory, ref pointSrouce, 0, ref blend, ULW_ALPHA);
                }
            }
            finally
            {
                // Runs even when a step above throws. The old selection is restored before
                // DeleteObject so the bitmap is no longer selected into the DC when it is deleted.
                User32.ReleaseDC(IntPtr.Zero, dcScreen);
                if (handle != IntPtr.Zero)
                {
                    Gdi32.SelectObject(dcMemory, handleOld);
                    Gdi32.DeleteObject(handle);
                }

                Gdi32.DeleteDC(dcMemory);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Keeps the current position but forces the size to match the background image, so
            // UpdateWindow's Width and Height match the bitmap.
            this.Bounds = new Rectangle(this.Left, this.Top, this.BackgroundImage.Width, this.BackgroundImage.Height);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            this.UpdateWindow();
        }
    }
}
