/*
 * Shows a camera search model on screen: a message label and a progress bar at the top, with a
 * wrapping grid of camera pictures painted below them. Setting DataSource hooks the model's
 * PropertyChanged. Each change refreshes the progress, the message and the hooked camera list, and
 * is marshalled onto the control's thread when it is raised elsewhere. The list's ListChanged only
 * triggers a repaint, so OnPaint reads the list afresh each time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Shows the camera search: its progress, its message and one picture per camera slot.
    /// </summary>
    public class CameraSearchControl : UserControl
    {
        /// <summary>
        /// Every picture is drawn scaled into this box, whatever its own size.
        /// </summary>
        private static readonly Size _cameraImageSize = new Size(64, 48);
        private const int _cameraSpacing = 8;

        private CameraSearchViewModel m_dataSource;
        private BindingList<CameraData> m_cameras;
        private float m_progress;
        private Label m_messageLbl;
        private ProgressBar m_progressBar;

        public CameraSearchControl()
        {
            m_messageLbl = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 40 };
            m_progressBar = new ProgressBar { Dock = DockStyle.Top, Maximum = 100 };
            Controls.Add(m_progressBar);
            // Added last, the label docks first, so it sits above the progress bar; OnPaint starts
            // the pictures below the bar's bottom edge.
            Controls.Add(m_messageLbl);
            DoubleBuffered = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CameraSearchViewModel DataSource
        {
            get { return m_dataSource; }
            set
            {
                // Unhooks the old model first so it stops refreshing this control once replaced.
                if (m_dataSource != null)
                {
                    m_dataSource.PropertyChanged -= DataSource_PropertyChanged;
                }
                m_dataSource = value;
                if (m_dataSource != null)
                {
                    m_dataSource.PropertyChanged += DataSource_PropertyChanged;
                }
                UpdateFromDataSource();
            }
        }

        /// <summary>
        /// Search progress from 0 to 1; larger values show a full bar.
        /// </summary>
        public float Progress
        {
            get { return m_progress; }
            set
            {
                m_progress = value;
                // For example, 0.456 becomes 45 after truncation and negatives become 0, keeping
                // the value inside the bar's 0..100 range.
                m_progressBar.Value = (int)(Math.Max(0f, Math.Min(1f, value)) * 100);
            }
        }

        private void DataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may arrive on another thread; BeginInvoke queues the refresh on the
            // UI thread without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateFromDataSource));
            }
            else
            {
                UpdateFromDataSource();
            }
        }

        private void UpdateFromDataSource()
        {
            var cameras = m_dataSource == null ? null : m_dataSource.Cameras;
            // Rehooks ListChanged only when the model hands out a different list object, so a
            // replaced list is followed and the same list is never hooked twice.
            if (!ReferenceEquals(cameras, m_cameras))
            {
                if (m_cameras != null)
                {
                    m_cameras.ListChanged -= Cameras_ListChanged;
                }
                m_cameras = cameras;
                if (m_cameras != null)
                {
                    m_cameras.ListChanged += Cameras_ListChanged;
                }
            }

            if (m_dataSource != null)
            {
                Progress = m_dataSource.ProgressPercent;
                m_messageLbl.Text = m_dataSource.ProgressMessage;
            }
            Invalidate();
        }

        private void Cameras_ListChanged(object sender, ListChangedEventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_cameras == null)
            {
                return;
            }

            var x = 0;
            var y = m_progressBar.Bottom + _cameraSpacing;
            foreach (var camera in m_cameras)
            {
                // Wraps before a picture would cross the right edge. With a client width of 200,
                // pictures go at x 0 and 72; the third would end at 208, so it starts a new row 56
                // pixels lower.
                if (x + _cameraImageSize.Width > ClientSize.Width)
                {
                    x = 0;
                    y += _cameraImageSize.Height + _cameraSpacing;
                }
                // A slot with no picture stays blank but still takes its place, keeping the slots
                // in list order.
                if (camera.Image != null)
                {
                    e.Graphics.DrawImage(camera.Image, new Rectangle(new Point(x, y), _cameraImageSize));
                }
                x += _cameraImageSize.Width + _cameraSpacing;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks both the model and its camera list.
                DataSource = null;
            }
            base.Dispose(disposing);
        }
    }
}
