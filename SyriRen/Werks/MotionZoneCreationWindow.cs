/*
 * Draws a motion zone outline over a screen area in a topmost, click-through layered popup. The
 * constructor creates the window at the target rectangle, creates a pen, and sets a white colour
 * key, plus partial alpha when the outside area should be translucent. Setting MotionZoneRectangle
 * invalidates the window. The next paint then raises WM_ERASEBKGND, where all drawing happens.
 * WndProc sends destroy, erase, paint and hit-test messages to the handlers and passes everything
 * else to NativeWindow. The pen lives until WM_DESTROY.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Interop;
using static SyriRen.Interop.Gdi32;
using static SyriRen.Interop.User32;

namespace SyriRen.Werks
{
    /// <summary>
    /// Layered, click-through popup window placed over the target area in screen coordinates.
    /// It outlines the motion zone rectangle and can make the area outside the zone translucent.
    /// </summary>
    class MotionZoneCreationWindow : NativeWindow 
    {
        #region Constants
        protected const uint WS_POPUP = 0x80000000U;
        protected const uint WS_VISIBLE = 0x10000000U;
        protected const uint WS_DISABLED = 0x08000000U;
        protected const uint WS_EX_TOPMOST = 0x00000008U;
        protected const uint WS_EX_TRANSPARENT = 0x00000020U;
        protected const uint WS_EX_LAYERED = 0x00080000U;
        protected const uint WS_EX_NOACTIVATE = 0x08000000U;
        protected const int HTNOWHERE = 0;
        protected const int HTCLIENT = 1;
        protected const int HTCAPTION = 2;
        protected const int HTTRANSPARENT = -1;
        protected const int WM_CREATE = 0x0001;
        protected const int WM_DESTROY = 0x0002;
        protected const int WM_NCDESTROY = 0x0082;
        protected const int WM_ERASEBKGND = 0x0014;
        protected const int WM_PAINT = 0x000F;
        protected const int WM_NCHITTEST = 0x0084;
        #endregion Constants

        #region Private Variables
        /// <summary>
        /// Cached window handle that all User32 calls use; kept in sync by OnHandleChange and
        /// cleared on WM_NCDESTROY.
        /// </summary>
        protected IntPtr m_hWnd = IntPtr.Zero;
        protected IntPtr m_hPen = IntPtr.Zero;
        /// <summary>
        /// Client area covering the whole window, built from the target width and height, so the
        /// background fill covers everything.
        /// </summary>
        protected RECT m_clientRect;
        /// <summary>
        /// Zone in client coordinates, passed to GDI Rectangle as left, top, right, bottom; it
        /// starts empty until the property is set.
        /// </summary>
        protected RECT m_zoneRect;
        protected bool m_excludedAreaTranslucent;
        #endregion Private Variables

        #region Constructor
        public MotionZoneCreationWindow(Rectangle targetRectInScreen, COLORREF lineColor, bool excludedAreaTranslucent)
        {
            CreateParams cp = new CreateParams();
            cp.Caption = string.Format(CultureInfo.InvariantCulture, "SyriRen Motion Zone Creation Window");
            cp.ClassStyle = 0;
            cp.ClassName = null; // Class name null turns this into the NativeWindow class name
            cp.Parent = IntPtr.Zero;
            cp.X = targetRectInScreen.X;
            cp.Y = targetRectInScreen.Y;
            cp.Width = targetRectInScreen.Width;
            cp.Height = targetRectInScreen.Height;

            // WS_DISABLED keeps the popup from taking input, and WS_VISIBLE shows it as soon as
            // the handle exists.
            cp.Style = unchecked((int)(WS_POPUP | WS_VISIBLE | WS_DISABLED));
            cp.ExStyle = unchecked((int)(WS_EX_TOPMOST | WS_EX_TRANSPARENT | WS_EX_LAYERED | WS_EX_NOACTIVATE | 0x08000000));
            
            // Built before CreateHandle because messages can arrive during window creation.
            m_clientRect = new RECT(targetRectInScreen.Width, targetRectInScreen.Height);

            // Created before the handle so the pen exists by the time any erase message is
            // handled.
            m_hPen = Gdi32.CreatePen(PenStyle.PS_SOLID, 1, lineColor);
            m_excludedAreaTranslucent = excludedAreaTranslucent;
            this.CreateHandle(cp);
            m_hWnd = this.Handle;

            // White is the colour key, so any pixel painted pure white is fully see-through.
            // Without translucency, the white background and the white zone interior both vanish
            // and only the pen outline remains.
            LayeredWindowFlags flags = LayeredWindowFlags.LWA_COLORKEY;
            COLORREF crKey = Gdi32.RGB(255, 255, 255);
            byte alphaValue = 255;
            if (m_excludedAreaTranslucent)
            {
                // Alpha 99 out of 255 makes the black outside area roughly 39% opaque. The white
                // zone interior is still removed by the colour key, which leaves a clear hole.
                alphaValue = 99;
                flags |= LayeredWindowFlags.LWA_ALPHA;
            }
            User32.SetLayeredWindowAttributes(m_hWnd, crKey, alphaValue, flags);
        }
        #endregion Constructor

        #region Properties
        public bool Visible
        {
            get { return  User32.IsWindowVisible(m_hWnd); }
            set { User32.ShowWindow(m_hWnd, (value ? User32.ShowWindowFlags.SW_SHOW : User32.ShowWindowFlags.SW_HIDE)); }
        }

        public RECT MotionZoneRectangle
        {
            get { return m_zoneRect; }
            set
            {
                m_zoneRect = value;
                // Passing true asks for the background to be erased, so the next BeginPaint sends
                // WM_ERASEBKGND and the new zone is drawn.
                User32.InvalidateRect(m_hWnd, IntPtr.Zero, true);
            }
        }
        #endregion Properties

        #region Overridden Functions
        [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void OnHandleChange()
        {
            m_hWnd = this.Handle;
            base.OnHandleChange();
        }
        #endregion Overridden Functions

        #region Event Handlers
        protected void OnDestroy()
        {
            // The zero check together with the reset keeps the pen from being deleted twice if
            // WM_DESTROY comes again.
            if (m_hPen != IntPtr.Zero)
            {
                Gdi32.DeleteObject(m_hPen);
                m_hPen = IntPtr.Zero;
            }
        }

        protected void OnFinalMessage()
        {
            // Clears the handle after the last message so later Visible or MotionZoneRectangle
            // calls do not use a handle that no longer exists.
            m_hWnd = IntPtr.Zero;
        }

        protected void OnEraseBackground(ref Message message, ref bool handled)
        {
            // For WM_ERASEBKGND, WParam carries the device context to draw on.
            IntPtr hDC = message.WParam;
            if (m_excludedAreaTranslucent)
                User32.FillRect(hDC, ref m_clientRect, Gdi32.GetStockObject(StockObjectType.BLACK_BRUSH));
            else
                User32.FillRect(hDC, ref m_clientRect, Gdi32.GetStockObject(StockObjectType.WHITE_BRUSH));

            IntPtr oldPen = Gdi32.SelectObject(hDC, m_hPen);
            IntPtr oldBrush = Gdi32.SelectObject(hDC, Gdi32.GetStockObject(StockObjectType.WHITE_BRUSH));
            // Draws the border with the selected pen and fills the inside with the white brush,
            // which the colour key turns transparent.
            Gdi32.Rectangle(hDC, m_zoneRect.left, m_zoneRect.top, m_zoneRect.right, m_zoneRect.bottom);
            // The old objects are put back so the pen is no longer selected into the DC when
            // OnDestroy deletes it.
            Gdi32.SelectObject(hDC, oldBrush);
            Gdi32.SelectObject(hDC, oldPen);

            // A nonzero result tells Windows the background has been erased.
            message.Result = new IntPtr(1);
            handled = true;
        }

        protected void OnPaint(ref Message message, ref bool handled)
        {
            // Call BeginPaint through native so we don't deadlock on load
            PAINTSTRUCT paint = new PAINTSTRUCT();
            User32.BeginPaint(message.HWnd, ref paint);
            // Note that this call is also done through native as user32
            // is the one that posts WM_PAINT to the queue in the first place.
            User32.EndPaint(message.HWnd, ref paint);
            // Painting only validates the update region, because all drawing already happened
            // during the erase step; otherwise WM_PAINT would keep coming.
            message.Result = IntPtr.Zero;
            handled = true;
        }

        [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message message)
        {
            // Messages that are not handled here, including WM_DESTROY and WM_NCDESTROY after
            // their cleanup, still reach the base procedure so NativeWindow can finish its own
            // handle release.
            bool handled = false;

            switch (message.Msg)
            {
                case WM_DESTROY:
                    OnDestroy();
                    break;
                case WM_NCDESTROY:
                    OnFinalMessage();
                    break;
                case WM_ERASEBKGND:
                    OnEraseBackground(ref message, ref handled);
                    break;
                case WM_PAINT:
                    OnPaint(ref message, ref handled);
                    break;
                case WM_NCHITTEST:
                    message.Result = new IntPtr(HTTRANSPARENT); // Make window always transparent
                    handled = true;
                    break;
            }

            if (!handled)
                base.WndProc(ref message);
        }
        #endregion Event Handlers
    }
}
