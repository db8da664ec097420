using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// A surface that holds, paints and feeds input to <see cref="WindowlessControl"/>s.
    /// </summary>
    public interface IWindowlessHost : ISynchronizeInvoke
    {
        WindowlessControlContainer WindowlessControls { get; }

        Font Font { get; set; }

        Font ButtonFont { get; set; }

        Cursor Cursor { get; set; }

        event EventHandler CursorChanged;

        Rectangle Bounds { get; set; }

        bool Visible { get; set; }

        bool DesignMode { get; }

        IntPtr Handle { get; }

        bool IsHandleCreated { get; }

        bool IsDisposed { get; }

        void Invalidate();

        void Invalidate(Rectangle rect);

        Rectangle RectangleToScreen(Rectangle rect);

        void SetCapture(WindowlessControl control);

        void ReleaseCapture(WindowlessControl control);

        /// <summary>
        /// Shows the tool tip of <paramref name="control"/>, or hides it when null.
        /// </summary>
        void UpdateToolTip(WindowlessControl control);

        new IAsyncResult BeginInvoke(Delegate method, params object[] args);
    }
}
