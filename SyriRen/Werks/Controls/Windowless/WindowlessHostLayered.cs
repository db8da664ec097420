using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using SyriRen.Interop;

namespace SyriRen.Werks.Controls.Windowless {
    /// <summary>
    /// Form which can contain windowless controls
    /// </summary>
    public class WindowlessHostLayered : Form, IWindowlessHost, ISynchronizeInvoke {
        private const UInt32 WS_EX_LAYERED = 0x00080000;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowlessHostLayered"/> class.
        /// </summary>
        public WindowlessHostLayered(byte opacity) {
            // The container is created before InitializeComponent so it exists before any paint or
            // mouse override can run.
            WindowlessControls = new WindowlessControlContainer(this);
            InitializeComponent();
            // Pure green (0, 255, 0) matches the Lime BackColor set in InitializeComponent, so
            // unpainted background pixels become see-through under LWA_COLORKEY.
            Gdi32.COLORREF transparency = SyriRen.Interop.Gdi32.RGB(0, 255, 0); // Transparency key
            // LWA_ALPHA applies the opacity argument to the whole window on top of the colour key;
            // 255 is fully opaque and 0 is invisible.
            User32.LayeredWindowFlags layeredFlags = User32.LayeredWindowFlags.LWA_COLORKEY | User32.LayeredWindowFlags.LWA_ALPHA;
            // Set transparency and transparency key
            SyriRen.Interop.User32.SetLayeredWindowAttributes(this.Handle, transparency, opacity, layeredFlags);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowlessHostLayered"/> class.
        /// </summary>
        protected WindowlessHostLayered() {
            // Subclasses that use this constructor get the layered style from CreateParams but set
            // no colour key or alpha here, so they must supply their own content through
            // UpdateLayeredWindow or similar.
            WindowlessControls = new WindowlessControlContainer(this);
            InitializeComponent();
        }

        /// <summary>
        /// Gets the windowless controls.
        /// </summary>
        /// <value>The windowless controls.</value>
        public WindowlessControlContainer WindowlessControls { get; private set; }

        /// <summary>
        /// Gets the required creation parameters when the control handle is created.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                // The extended style is replaced rather than OR'd in, so any extended bits from
                // the base CreateParams are dropped and only WS_EX_LAYERED remains.
                createParams.ExStyle = (int) WS_EX_LAYERED;
                return createParams;
            }
        }

        /// <summary>
        /// Gets or sets the button font.
        /// </summary>
        /// <value>The button font.</value>
        public Font ButtonFont { get; set; }

        /// <summary>
        /// Captures the mouse to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        public void SetCapture(WindowlessControl control) {
            WindowlessControls.SetCapture(control);
            // Form-level capture keeps mouse messages coming to this window while a windowless
            // control holds capture, even when the pointer leaves the form.
            Capture = true;
        }

        /// <summary>
        /// Releases the mouse capture from the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        public void ReleaseCapture(WindowlessControl control) {
            WindowlessControls.ReleaseCapture(control);
            // Capture is cleared for the whole form whichever control is released, since only one
            // control can hold it at a time.
            Capture = false;
        }

        public void UpdateToolTip(WindowlessControl control) {
        }

        /// <summary>
        /// Paints the background of the form and its windowless controls.
        /// </summary>
        /// <param name="pe">A <see cref="System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs pe) {
            base.OnPaintBackground(pe);
            // The base background is painted first so the windowless controls draw over it and are
            // not overwritten.
            WindowlessControls.OnPaintBackground(pe);
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.Forms.Control.Paint"></see> event.
        /// </summary>
        /// <param name="pe">A <see cref="System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs pe) {
            base.OnPaint(pe);
            // Windowless controls paint after the base Paint event handlers, so they appear on top
            // of anything those handlers draw.
            WindowlessControls.OnPaint(pe);
        }

        private void DrawDebug(Graphics graphics) {
            Rectangle rectangle = new Rectangle(0, 0, Width, Height);
            rectangle.Inflate(-1, -1);
            graphics.DrawRectangle(Pens.Orange, rectangle);

            // draw debug info
            Rectangle bounds = RectangleToScreen(rectangle);
            Graphics graphics1 = graphics;
            Graphics graphics2 = graphics;
            TextRenderingHint temp1 = TextRenderingHint.SingleBitPerPixel;
            graphics2.TextRenderingHint = temp1;
            TextRenderingHint textRenderHint = temp1;
            graphics.DrawString(bounds.ToString(), Font, Brushes.Orange, 0, Height/2);
            graphics.DrawString(DateTime.Now.ToString(), Font, Brushes.Orange, 0, Height/2 + 15);
            graphics1.TextRenderingHint = textRenderHint;
        }

        /// <summary>
        /// <see cref="Control.MouseEnter"/>
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// <see cref="Control.MouseLeave"/>
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            // The container must be told the mouse has left so hovered or pressed controls can
            // reset their state.
            WindowlessControls.OnMouseLeave(e);
        }

        /// <summary>
        /// <see cref="Control.MouseDown"/>
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/></param>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            WindowlessControls.OnMouseDown(e);
        }

        /// <summary>
        /// <see cref="Control.MouseUp"/>
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/></param>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            WindowlessControls.OnMouseUp(e);
        }

        /// <summary>
        /// <see cref="Control.MouseMove"/>
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/></param>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            WindowlessControls.OnMouseMove(e);
        }

        /// <summary>
        /// <see cref="Control.MouseWheel"/>
        /// </summary>
        /// <param name="e"><see cref="MouseEventArgs"/></param>
        protected override void OnMouseWheel(MouseEventArgs e) {
            base.OnMouseWheel(e);
            WindowlessControls.OnMouseWheel(e);
        }

        #region IWindowlessHost Members

        bool IWindowlessHost.DesignMode {
            get { return DesignMode; }
        }

        #endregion

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // The form's own components are disposed before the windowless controls, and both only
            // when disposing is true; the finalizer path frees only what base.Dispose handles.
            if(disposing && components != null) {
                components.Dispose();
            }
            if (disposing) {
                WindowlessControls.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
            {
            this.SuspendLayout();
            // 
            // WindowlessHostLayered
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lime;
                       
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WindowlessHostLayered";            
            this.ShowInTaskbar = false;
            this.Text = "WindowlessHostLayered";
            this.ResumeLayout(false);

        }

        #region IWindowlessHost Members


        Rectangle IWindowlessHost.Bounds {
            get { return Bounds; }
            set { Bounds = value; }
        }

        bool IWindowlessHost.IsHandleCreated {
            get { return IsHandleCreated; }
        }

        bool IWindowlessHost.IsDisposed {
            get { return IsDisposed; }
        }

        void IWindowlessHost.Invalidate() {
            Invalidate();
        }

        void IWindowlessHost.Invalidate(Rectangle rc) {
            Invalidate(rc);
        }

        Rectangle IWindowlessHost.RectangleToScreen(Rectangle rc) {
            return RectangleToScreen(rc);
        }

        bool IWindowlessHost.Visible {
            get { return Visible; }
            set { Visible = value; }
        }

        /// <summary>
        /// Explicit interface events forward straight to the form's CursorChanged, so subscribers
        /// added through the interface are the same as those on the form.
        /// </summary>
        event EventHandler IWindowlessHost.CursorChanged {
            add { CursorChanged += value; }
            remove { CursorChanged -= value; }
        }

        #endregion

        
    }
}
