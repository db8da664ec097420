using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    /// <summary>
    /// A see-through window laid over an image window while it shows video: it carries the full
    /// view button, selects the camera on a click and opens the camera's right-click menu, which
    /// the image window below also opens where the see-through pixels pass the click on.
    /// </summary>
    public class VideoHoverWindow : WindowlessHostLayered
    {
        private readonly WindowlessButton m_fullViewButton;

        public VideoHoverWindow(ICamera camera, CImageWindow imageWindow)
            : base(255)
        {
            Camera = camera;
            ImageWindow = imageWindow;

            WindowlessControls.AddRange(new WindowlessControl[] { m_fullViewButton = new WindowlessButton(this) });
            m_fullViewButton.ImageNormal = Resources.Button_FullScreen;
            m_fullViewButton.ImageHot = Resources.Button_FullScreen_Down;
            m_fullViewButton.ToolTipText = Resources.Window_Tooltip_ToggleFullView;
            m_fullViewButton.Click += (sender, e) => ToggleFullView();
        }

        public ICamera Camera { get; set; }

        public CImageWindow ImageWindow { get; set; }

        /// <summary>
        /// Live view or playback, which decides the right-click menu.
        /// </summary>
        public DvssModes Mode { get; set; }

        public bool IsMouseOverControl
        {
            get { return ClientRectangle.Contains(PointToClient(Cursor.Position)); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Size size = m_fullViewButton.ImageNormal.Size;
            m_fullViewButton.Bounds = new Rectangle(ClientSize.Width - size.Width - 4, 4, size.Width, size.Height);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            ToggleFullView();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ICamera camera = Camera;
            if (camera == null)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                G.WindowMgr.SelectWindow(camera.s8CameraNumber);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ShowCameraMenu(this, e.Location);
            }
        }

        /// <summary>
        /// The camera's right-click menu for live view or playback, at the given place.
        /// </summary>
        public void ShowCameraMenu(Control control, Point location)
        {
            ICamera camera = Camera;
            if (camera != null)
            {
                ContextMenu menu = Mode == DvssModes.Search
                                   ? new CRightClickMenu_PB(camera.s8CameraNumber, true).RCMenu
                                   : new CRightClickMenu(camera.s8CameraNumber).RCMenu;
                menu.Show(control, location);
            }
        }

        private void ToggleFullView()
        {
            if (ImageWindow != null)
            {
                ImageWindow.ToggleFullView();
            }
        }
    }
}
