/*
 * Shows a bitmap in a borderless, topmost, disabled popup that does not take activation, and moves
 * it with the cursor during a drag. The constructor reads the bitmap's size, creates the window at
 * the target position with that size, and stores the mouse offset into it. Reposition then moves
 * the window so that this offset stays under the cursor. WndProc paints the bitmap, reports every
 * hit test as transparent so mouse input reaches the windows beneath, and deletes the bitmap on
 * WM_DESTROY, so the window owns the handle it was given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;
using System.Globalization;
using SyriRen.Interop;

namespace SyriRen.Controls
{
    /// <summary>
    /// Represents a window used for dragging a Bitmap image.
    /// </summary>
    public class ImageDragWindow : NativeWindow
    {
        #region Structs

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion
        #region Constants

        protected const uint WS_POPUP = 0x80000000u;
        protected const uint WS_VISIBLE = 0x10000000u;
        protected const uint WS_DISABLED = 0x08000000u;
        protected const uint WS_EX_TOPMOST = 0x00000008u;
        protected const uint WS_EX_NOACTIVATE = 0x08000000u;

        protected const int CS_SAVEBITS = 0x800;

        protected const int HTNOWHERE = 0;
        protected const int HTCLIENT = 1;
        protected const int HTCAPTION = 2;
        protected const int HTTRANSPARENT = -1;

        protected const int WM_CREATE = 1;
        protected const int WM_DESTROY = 2;
        protected const int WM_NCDESTROY = 130;

        protected const int WM_ERASEBKGND = 20;
        protected const int WM_PAINT = 15;

        protected const int WM_NCHITTEST = 132;

        #endregion
        #region Attributes

        protected IntPtr m_hWnd = IntPtr.Zero;

        protected IntPtr m_hBitmap = IntPtr.Zero;

        /// <summary>
        /// Width and height of the bitmap in pixels; they size both the window and the BitBlt in
        /// OnPaint.
        /// </summary>
        protected int m_bitmapWidth;

        protected int m_bitmapHeight;

        protected User32.RECT m_clientRect;

        /// <summary>
        /// Horizontal distance from the window's left edge to the cursor; Reposition subtracts it
        /// from the cursor position.
        /// </summary>
        protected int m_offsetX;

        protected int m_offsetY;

        // The Type of item being dragged
        protected Type m_dragType;

        #endregion
        #region Construction

        /// <summary>
        /// Constructs the object and initializes it with the bitmap.
        /// </summary>
        /// <param name="dragType">Type of item being dragged.</param>
        /// <param name="hBitmap">Bitmap to draw when WM_PAINT is received.</param>
        /// <param name="targetRectInScreen">The window rect, in Screen co-ordinates.</param>
        /// <param name="dragBeginOffset">Mouse offset into window from top,left.</param>
        public ImageDragWindow(Type dragType, IntPtr hBitmap, Rectangle targetRectInScreen, Point dragBeginOffset)
        {
            m_dragType = dragType;
            m_hBitmap = hBitmap;

            Gdi32.BITMAP b;
            // Reads the bitmap's BITMAP header, and only its dimensions are kept from it.
            Gdi32.GetObject_Bitmap(m_hBitmap, out b);

            m_bitmapWidth = b.bmWidth;
            m_bitmapHeight = b.bmHeight;

            CreateParams cp = new CreateParams();
            cp.Caption = string.Format(CultureInfo.InvariantCulture,
                "Calbelia Alert Commander Drag Image Window");
            // CS_SAVEBITS has the system save the screen pixels under the window, so moving it
            // restores them without asking the windows beneath to repaint.
            cp.ClassStyle = CS_SAVEBITS;
            cp.ClassName = null;
            cp.Parent = IntPtr.Zero;

            cp.X = targetRectInScreen.X;
            cp.Y = targetRectInScreen.Y;

            // The window takes the bitmap's size, not the target rectangle's; only the rectangle's
            // X and Y are used for position.
            cp.Width = m_bitmapWidth;
            cp.Height = m_bitmapHeight;

            // WS_DISABLED and WS_EX_NOACTIVATE keep the popup from taking input or focus away from
            // the window that runs the drag, and WS_VISIBLE shows it as soon as it is created.
            cp.Style = unchecked((int)(WS_POPUP | WS_VISIBLE | WS_DISABLED));
            cp.ExStyle = unchecked((int)(WS_EX_TOPMOST | WS_EX_NOACTIVATE));

            // Save this off for WM_ERASEBKGND
            m_clientRect = new User32.RECT(targetRectInScreen.Width, targetRectInScreen.Height);

            m_offsetX = dragBeginOffset.X;
            m_offsetY = dragBeginOffset.Y;

            // CreateHandle creates the native window at once, so messages such as WM_ERASEBKGND
            // and WM_PAINT can arrive from here on.
            CreateHandle(cp);
            m_hWnd = Handle;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets/sets the visibility flag.
        /// </summary>
        public bool Visible
        {
            get { return User32.IsWindowVisible(m_hWnd); }
            set { User32.ShowWindow(m_hWnd, (value) ? User32.ShowWindowFlags.SW_SHOW : User32.ShowWindowFlags.SW_HIDE); }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Repositions the window with the cursor pointer passed in screen coordinates.
        /// </summary>
        /// <param name="cursor">Cursor position, in Screen coordinates.</param>
        public void Reposition(Point cursor)
        {
            // Skips the move once WM_NCDESTROY has cleared m_hWnd or the handle no longer names a
            // window.
            if (m_hWnd != IntPtr.Zero && User32.IsWindow(m_hWnd))
            {
                // Puts the window's top-left corner at the cursor minus the stored offset; for
                // example, a cursor at (500,300) with an offset of (10,4) places it at (490,296),
                // and SWP_NOSIZE makes the zero width and height be ignored.
                User32.SetWindowPos(m_hWnd, User32.HWND_TOP,
                    cursor.X - m_offsetX,
                    cursor.Y - m_offsetY,
                    0,
                    0,
                    User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOACTIVATE | User32.SetWindowPosFlags.SWP_SHOWWINDOW);
            }
        }

        #endregion
        #region Implementation of NativeWindow

        /// <summary>
        /// Keeps the stored window handle in sync with the native window.
        /// </summary>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void OnHandleChange()
        {
            m_hWnd = Handle;
            base.OnHandleChange();
        }

        protected void OnDestroy()
        {
            if (m_hBitmap != IntPtr.Zero)
            {
                // The window frees the bitmap it was given, and zeroing the field makes later
                // erase and paint calls skip it rather than use a deleted handle.
                Gdi32.DeleteObject(m_hBitmap);
                m_hBitmap = IntPtr.Zero;
            }
        }

        protected void OnFinalMessage()
        {
            // Clearing the handle here makes Reposition a no-op after the window is gone.
            m_hWnd = IntPtr.Zero;
        }

        protected void OnEraseBackground(ref Message message, ref bool handled)
        {
            // No Background Bitmap, so as we didn't have a CS_HREDRAW|CS_VREDRAW, we must fill the background ourselves
            if (m_hBitmap == IntPtr.Zero)
            {
                IntPtr dc = message.WParam;
                // Brush for the system window color
                User32.FillRect(dc, ref m_clientRect, new IntPtr(6));
            }

            // A nonzero result tells Windows the background is erased, so no default erase runs
            // before OnPaint draws the bitmap.
            message.Result = new IntPtr(1);
            handled = true;
        }

        protected void OnPaint(ref Message message, ref bool handled)
        {
            User32.PAINTSTRUCT ps = new User32.PAINTSTRUCT();
            // BeginPaint supplies the DC and validates the update region, and it must be paired
            // with the EndPaint below or WM_PAINT keeps arriving.
            User32.BeginPaint(message.HWnd, ref ps);

            if (m_hBitmap != IntPtr.Zero)
            {
                IntPtr hDcSrc = Gdi32.CreateCompatibleDC(ps.hdc);
                // The DC's previous bitmap is kept so it can be selected back before the DC is
                // deleted, which leaves m_hBitmap free for DeleteObject in OnDestroy.
                IntPtr hBitmap = Gdi32.SelectObject(hDcSrc, m_hBitmap);
                Gdi32.BitBlt(ps.hdc, 0, 0, m_bitmapWidth, m_bitmapHeight, hDcSrc, 0, 0, CopyPixelOperation.SourceCopy);

                Gdi32.SelectObject(hDcSrc, hBitmap);
                Gdi32.DeleteDC(hDcSrc);
            }

            User32.EndPaint(message.HWnd, ref ps);

            message.Result = IntPtr.Zero;
            handled = true;
        }

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message message)
        {
            bool handled = false;
            switch (message.Msg)
            {
                // WM_DESTROY and WM_NCDESTROY leave handled false, so they still reach
                // base.WndProc after the local cleanup.
                case WM_DESTROY:
                    OnDestroy();
                    break;
                case WM_ERASEBKGND:
                    OnEraseBackground(ref message, ref handled);
                    break;
                case WM_PAINT:
                    OnPaint(ref message, ref handled);
                    break;
                case WM_NCHITTEST:
                    // Just say we aren't interested.
                    message.Result = new IntPtr(HTTRANSPARENT);
                    handled = true;
                    break;
                case WM_NCDESTROY:
                    OnFinalMessage();
                    break;
            }

            if (!handled)
            {
                base.WndProc(ref message);
            }
        }

        #endregion
    }
}
