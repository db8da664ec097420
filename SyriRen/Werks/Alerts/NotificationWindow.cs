using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Interop;
using SyriRen.Werks.Controls.Windowless;

namespace SyriRen.Werks.Alerts {
    /// <summary>
    /// A window that slides it's way out of the bottom right corner. If you click on the
    /// notification itself, it will bring the main app window up and close the notification.
    /// Otherwise, it will slide closed after some period of time. Hovering over the window
    /// will ensure it is not closed automatically.
    /// </summary>
    public class NotificationWindow  : WindowlessHostLayeredUpdate{
        NotificationWindowParameters m_parameters;
        private WindowlessLabel m_headingLabel;
        private WindowlessLabel m_subheadLabel;
        private WindowlessButton m_thumbnail;
        private Point m_lastMouseDownPoint;
        private Timer m_timer;
        private System.ComponentModel.IContainer components;
        private bool m_allowAutoClose = true;

        /// <summary>
        /// Controls are created before Parameters is set because the setter writes straight to the
        /// labels and thumbnail.
        /// </summary>
        public NotificationWindow(NotificationWindowParameters parameters) {
            InitializeWindowlessControls();
            m_timer = new Timer();
            // Auto-close delay in milliseconds: the window starts sliding away 5 seconds after it
            // is shown or the mouse leaves it.
            m_timer.Interval = 5000;
            m_timer.Tick += new EventHandler(m_timer_Tick);
            Parameters = parameters;
            m_lastMouseDownPoint = new Point(-1,-1);
            // Forced on top only when no form of this application is active, matching
            // ShowWithoutActivation.
            TopMost = ActiveForm == null;
            Show();
        }

        void InitializeWindowlessControls() {
            WindowlessControls.AddRange( new WindowlessControl[] {
                m_headingLabel = new WindowlessLabel(this),
                m_subheadLabel = new WindowlessLabel(this),
                m_thumbnail = new WindowlessButton(this)
            } );

            m_headingLabel.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Point);
            m_headingLabel.Foreground = C.Color_CalbeliaGray7;
            m_headingLabel.TextWrap = true;
            m_headingLabel.TextTrimming = StringTrimming.EllipsisCharacter;

            m_subheadLabel.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Point);
            m_subheadLabel.Foreground = C.Color_CalbeliaGray7;
            m_subheadLabel.TextTrimming = StringTrimming.EllipsisCharacter;
        }

        /// <summary>
        /// These parameters direct how the notification window displays itself.
        /// </summary>
        public virtual NotificationWindowParameters Parameters {
            // Setting a new value disposes the previous parameters, including their thumbnail
            // image, so the caller gives up ownership of what it passes in. A null value throws on
            // the next line.
            get { return m_parameters; }
            set {
                if (m_parameters != null) {
                    m_parameters.Dispose();
                }
                m_parameters = value;
                m_headingLabel.Text = m_parameters.Headline;
                m_subheadLabel.Text = m_parameters.SubHeadline;
                CopyBitmaps();
            }
        }

        /// <summary>
        /// Copies the bitmaps from the parameters into the window.
        /// </summary>
        void CopyBitmaps() {
            // The background is copied so the shared bitmap in NotificationWindowBackgrounds is
            // never handed to the form to own or dispose.
            if (m_parameters.NotificationBackground.BackgroundImage != null) {
                BackgroundImage = new Bitmap(m_parameters.NotificationBackground.BackgroundImage);
            }
            if (m_parameters.ThumbnailImage != null) {
                if (m_thumbnail.ImageNormal != null) {
                    m_thumbnail.ImageNormal.Dispose();
                }
                m_thumbnail.ImageNormal = new Bitmap(m_parameters.ThumbnailImage);
            }
            // If no new thumbnail is supplied, an image from earlier parameters stays visible.
            m_thumbnail.Visible = m_thumbnail.ImageNormal != null;
        }

        /// <summary>
        /// Lay out the controls on screen
        /// </summary>
        /// <param name="levent">Layout event args. Not used.</param>
        protected override void OnLayout(LayoutEventArgs levent) {
            base.OnLayout(levent);
            // Text starts 14 pixels from the top; with a thumbnail it moves below the image plus a
            // 5 pixel gap, and the heading shrinks from two lines (36) to one (18). For example a
            // 60 pixel thumbnail puts the heading at 79.
            int textTopOffset = 14;
            int headingHeight = 36;

            if (m_thumbnail.Visible) {
                    m_thumbnail.Bounds = new Rectangle(12, textTopOffset, m_thumbnail.ImageNormal.Width, m_thumbnail.ImageNormal.Height);
                    textTopOffset += m_thumbnail.ImageNormal.Height + 5;
                    headingHeight = 18;
            }
            m_headingLabel.Bounds = new Rectangle(12, textTopOffset, 120, headingHeight);
            m_subheadLabel.Bounds = new Rectangle(12, m_headingLabel.Bottom + 2, 120, 18);
        }

        /// <summary>
        /// Called when the form loads
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // With no parameters the window is neither placed nor animated, and the close timer
            // never starts.
            if (m_parameters == null) {
                return;
            }
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // The window sits 2 pixels in from the working area's right and bottom edges, raised
            // further by OffsetFromBottom so stacked alerts do not overlap.
            Location = new Point(workingArea.Right - Width - 2, workingArea.Bottom - Height - m_parameters.OffsetFromBottom - 2);
            // Both calls hide the window without activating it so AnimateWindow can slide it in
            // from hidden; the topmost flag is set first, then the window is raised within that
            // band.
            User32.SetWindowPos(Handle, User32.HWND_TOPMOST, 0, 0, 0, 0, User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOMOVE | User32.SetWindowPosFlags.SWP_NOACTIVATE | User32.SetWindowPosFlags.SWP_HIDEWINDOW);
            User32.SetWindowPos(Handle, User32.HWND_TOP, 0, 0, 0, 0, User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOMOVE | User32.SetWindowPosFlags.SWP_NOACTIVATE | User32.SetWindowPosFlags.SWP_HIDEWINDOW);
            User32.AnimateWindow(Handle, 400, User32.AnimateWindowFlags.AW_VER_NEGATIVE | User32.AnimateWindowFlags.AW_SLIDE);
            m_allowAutoClose = true;
            m_timer.Start();
            Update();
        }

        protected override bool ShowWithoutActivation {
            get {
                return ActiveForm != null;
            }
        }

        /// <summary>
        /// Called when the control is clicked
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
            // X stays -1 until a mouse-down is seen on the form, so a click without one closes the
            // alert without calling back.
            if (m_lastMouseDownPoint.X >= 0) {
                if (m_parameters.ClickWindowCallback != null) {
                    m_parameters.ClickWindowCallback(this, EventArgs.Empty);
                } else if (G.MainForm != null) {
                    G.MainForm.UserRequestedShow();
                }
            }
            m_allowAutoClose = false;
            m_timer.Stop();
            // Auto-close is switched off before sliding out, so a tick already queued through
            // BeginInvoke will not act.
            User32.AnimateWindow(Handle, 100, User32.AnimateWindowFlags.AW_VER_POSITIVE | User32.AnimateWindowFlags.AW_SLIDE);
            Close();
        }

        /// <summary>
        /// Called when the mouse goes down
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            m_lastMouseDownPoint = e.Location;
        }

        /// <summary>
        /// Called when the mouse gets over the window
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            // Hovering stops the countdown; leaving restarts it for the full 5 seconds.
            m_allowAutoClose = false;
            m_timer.Stop();
        }

        /// <summary>
        /// Called when the mouse leaves the window
        /// </summary>
        /// <param name="e">Event params</param>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            m_allowAutoClose = true;
            m_timer.Start();
        }

        /// <summary>
        /// Called when the timer ticks
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event params</param>
        private void m_timer_Tick(object sender, EventArgs e) {
            // The timer is one-shot per showing; it is restarted only on mouse leave.
            m_timer.Stop();
            if (m_allowAutoClose) {
                User32.AnimateWindow(Handle, 750, User32.AnimateWindowFlags.AW_VER_POSITIVE | User32.AnimateWindowFlags.AW_SLIDE);
                // The close is deferred to the next message so a click handled during the
                // slide-out can clear m_allowAutoClose first.
                BeginInvoke(new MethodInvoker(AutoCloseIfAllowed));
            }
        }

        /// <summary>
        /// Called when the timer ticks. To make sure the user didn't just click the
        /// window, we need to verify in the next message loop that we can close it.
        /// </summary>
        void AutoCloseIfAllowed() {
            if (m_allowAutoClose) {
                Close();
            } else {
                // If auto-close was cancelled while sliding out, the window is shown again instead
                // of closing.
                Visible = true;
            }
        }

        /// <summary>
        /// Tidy up this class when we're done with it.
        /// </summary>
        /// <param name="disposing">Whether to dispose of managed objects</param>
        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            if (disposing) {
                m_timer.Dispose();
                if (m_thumbnail.ImageNormal != null) {
                    m_thumbnail.ImageNormal.Dispose();
                    m_thumbnail.ImageNormal = null;
                }
                if (m_parameters != null) {
                    // Disposing the parameters also disposes the thumbnail image that the caller
                    // passed in.
                    m_parameters.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationWindow));
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.Disable;
            BackColor = System.Drawing.Color.White;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;            
            Name = "NotificationWindow";
            
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            TopMost = true;
            ResumeLayout(false);
        }

    }
}
