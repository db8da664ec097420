namespace SyriRen.Werks.TimeLine
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using SyriRen.Werks.Controls.Windowless;
    using SyriRen.Werks.Properties;
    using SyriRen.Werks.RecordedVideo;
    using SyriRen.Werks.Utilities;

    /// <summary>
    /// Class for drawing the timeline grid.
    /// </summary>
    public class TimeLineGridControl : WindowlessScrollableControl
    {
        #region Auto-generated
        /// <summary>
        /// The Font to use for drawing the error thumbnail.
        /// </summary>
        private Font m_errorFont = new Font("Arial", 24F, FontStyle.Regular, GraphicsUnit.Point, 0);

        /// <summary>
        /// The pen to use for drawing the grid.
        /// </summary>
        private Pen m_gridPen;

        /// <summary>
        /// The pen to use for drawing the dashed grid lines.
        /// </summary>
        private Pen m_gridDashPen;

        /// <summary>
        /// The colour of the background.
        /// </summary>
        private Color m_gridBackgroundColor;

        /// <summary>
        /// The normal grid background color.
        /// </summary>
        private Color m_normalGridBackgroundColor;

        /// <summary>
        /// The error grid background color.
        /// </summary>
        private Color m_errorGridBackgroundColor;

        /// <summary>
        /// The image to use for drawing recorded segments.
        /// </summary>
        private Image m_segmentImage;

        /// <summary>
        /// The image to use for drawing recorded segments that have a video clip protection code.
        /// </summary>
        private Image m_segmentImage_Protected;

        /// <summary>
        /// The image to use for drawing recorded segments with pending downloads.
        /// </summary>
        private Image m_segmentImage_PendingDownload;

        /// <summary>
        /// The image to use for drawing recorded segments with pending downloads that have a video clip protection code.
        /// </summary>
        private Image m_segmentImage_PendingDownload_Protected;

        /// <summary>
        /// The StringFormat object for central alignment of error text.
        /// </summary>
        private StringFormat m_stringFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        /// <summary>
        /// The height of a grid row - also the record height for a camera.
        /// </summary>
        private int m_gridRowHeight;

        /// <summary>
        /// The width of each margin.
        /// </summary>
        private Padding m_gridMargins;

        /// <summary>
        /// The TimeLineContentProvider.
        /// </summary>
        private ITimeLineContentProvider m_dataProvider;
        #endregion

        /// <summary>
        /// Initializes a new instance of the TimeLineGridControl class.
        /// </summary>
        /// <param name="owner">The windowless host.</param>
        /// <param name="dataProvider">The data model.</param>
        /// <param name="gridMargins">The grid margins.</param>
        /// <param name="gridRowHeight">The grid row height.</param>
        public TimeLineGridControl(IWindowlessHost owner, ITimeLineContentProvider dataProvider, Padding gridMargins, int gridRowHeight)
            : base(owner)
        {
            m_gridRowHeight = gridRowHeight;
            m_gridMargins = gridMargins;
            m_dataProvider = dataProvider;

            // The first dash pen is replaced two lines below and never disposed. Only the later
            // instance is released in Dispose.
            m_gridDashPen = new Pen(C.Color_CalbeliaGray3);
            m_gridPen = new Pen(C.Color_CalbeliaGray3);
            m_gridDashPen = new Pen(C.Color_CalbeliaGray3);
            m_gridDashPen.DashStyle = DashStyle.Dash;

            m_normalGridBackgroundColor = Color.White;
            // This colour is only stored here; GridBackgroundColor decides what PaintBackground
            // fills.
            m_errorGridBackgroundColor = Color.FromArgb(255, 243, 143, 144);
            m_gridBackgroundColor = m_normalGridBackgroundColor;

            m_segmentImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.Segment.png", false);
            m_segmentImage_Protected = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.Segment_Protected.png", false);
            m_segmentImage_PendingDownload = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.Segment_PendingDownload.png", false);
            m_segmentImage_PendingDownload_Protected = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.Segment_PendingDownload_Protected.png", false);
        }

        /// <summary>
        /// Gets or sets the GridBackgroundColor.
        /// </summary>
        public Color GridBackgroundColor
        {
            get
            {
                return m_gridBackgroundColor;
            }

            set
            {
                m_gridBackgroundColor = value;
            }
        }

        /// <summary>
        /// Paint the background of the control.
        /// </summary>
        /// <param name="gfx">The Graphics object.</param>
        public override void PaintBackground(Graphics gfx)
        {
            // Background and grid lines are drawn onto the scrollable content surface. The base
            // call afterwards puts that content on the owner's graphics.
            using (Graphics graphics = CreateContentGraphics())
            {
                // Clearing to transparent leaves the margins outside the grid rectangle unpainted,
                // so the host shows through.
                graphics.Clear(Color.Transparent);

                using (SolidBrush brush = new SolidBrush(m_gridBackgroundColor))
                {
                    graphics.FillRectangle(brush, GetGridRect());
                }

                PaintGridLines(graphics);
            }

            base.PaintBackground(gfx);
        }

        /// <summary>
        /// Paint the control.
        /// </summary>
        /// <param name="ownerGfx">The graphics.</param>
        public override void Paint(Graphics ownerGfx)
        {
            using (Graphics graphics = CreateContentGraphics())
            {
                // When the provider reports errors, no segments are drawn. A centred error message
                // fills the grid instead.
                if (!m_dataProvider.HasErrors())
                {
                    PaintVideoSegments(graphics);
                }
                else
                {
                    graphics.DrawString(Resources.TimeLine_VideoDirectoryError, m_errorFont, Brushes.White, GetGridRect(), m_stringFormat);
                }
            }

            base.Paint(ownerGfx);
        }

        /// <summary>
        /// Gets camera index at a given point.
        /// </summary>
        /// <param name="mouseLocation">The location of the mouse.</param>
        /// <returns>The index of the camera at the mouse point.</returns>
        public int GetCameraIndexAt(Point mouseLocation)
        {
            // Scroll offset is added back so the index is taken in content coordinates. The grid's
            // top margin is not subtracted, and the result is neither clamped nor checked, so
            // points above or below the rows can yield negative or out-of-range indexes.
            int mouseToGridTop = mouseLocation.Y - Top;
            int mouseToScrolledGridTop = mouseToGridTop + ScrollPosition.Y;
            int cameraIndex = (mouseToScrolledGridTop / m_gridRowHeight);
            return cameraIndex;
        }

        /// <summary>
        /// Gets the Y - position of a camera.
        /// </summary>
        /// <param name="cameraIndex">The camera index.</param>
        /// <returns>The Y - position of the camera.</returns>
        public int GetCameraTopPosition(int cameraIndex)
        {
            // This is the inverse of GetCameraIndexAt: content row top minus scroll, again without
            // the top margin.
            int cameraTop = (cameraIndex * m_gridRowHeight) - ScrollPosition.Y;
            return cameraTop;
        }

        /// <summary>
        /// Gets the segment image size.
        /// </summary>
        /// <returns>A Size object.</returns>
        public Size GetSegmentImageSize()
        {
            // All segment images are assumed to share this size. It throws if the base segment
            // image failed to load.
            return m_segmentImage.Size;
        }

        /// <summary>
        /// Dispose of objects.
        /// </summary>
        /// <param name="disposing">True to dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // TryDispose is used because any pen or image may be null, for example after a
                // failed resource load.
                m_gridPen.TryDispose();
                m_gridPen = null;

                m_gridDashPen.TryDispose();
                m_gridDashPen = null;

                m_segmentImage.TryDispose();
                m_segmentImage = null;

                m_segmentImage_Protected.TryDispose();
                m_segmentImage_Protected = null;

                m_segmentImage_PendingDownload.TryDispose();
                m_segmentImage_PendingDownload = null;

                m_segmentImage_PendingDownload_Protected.TryDispose();
                m_segmentImage_PendingDownload_Protected = null;

                m_errorFont.TryDispose();
                m_errorFont = null;
                
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Paint grid lines.
        /// </summary>
        /// <param name="graphics">A Graphics object.</param>
        private void PaintGridLines(Graphics graphics)
        {
            Rectangle grid = GetGridRect();
            graphics.DrawRectangle(m_gridPen, grid);

            // Integer division drops a partial final row; e.g. content height 250 with row height
            // 40 gives 6 rows.
            int rowCount = ContentSize.Height / m_gridRowHeight;

            // The first row's top coincides with the rectangle's top border, so dashed separators
            // start at row 1.
            for (int cameraIndex = 1; cameraIndex < rowCount; cameraIndex++) // skip first line
            {
                var y = m_gridMargins.Top + (cameraIndex * m_gridRowHeight);
                graphics.DrawLine(m_gridDashPen, grid.Left, y, grid.Right, y);
            }

            foreach (var point in m_dataProvider.GetTimePoints())
            {
                // Each time point becomes a one pixel wide strip so the clip test can skip lines
                // outside the repainted area.
                var rect = new Rectangle(grid.Left + point.Pos, grid.Top, 1, grid.Height);
                if (graphics.Clip.IsVisible(rect))
                {
                    graphics.DrawLine(m_gridPen, rect.Left, rect.Top, rect.Left, rect.Bottom);
                }
            }
        }

        /// <summary>
        /// Paint the video segments.
        /// </summary>
        /// <param name="graphics">A Graphics object.</param>
        private void PaintVideoSegments(Graphics graphics)
        {
            // Nearest neighbour keeps stretched segment images sharp-edged instead of blurred at
            // clip boundaries. The old mode is restored afterwards.
            var oldInterpolationMode = graphics.InterpolationMode;
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

            // The index is an int, so the loop covers every camera the provider reports.
            for (int cameraIndex = 0; cameraIndex < m_dataProvider.GetTimeLineCamerasCount(); cameraIndex++)
            {
                if (!m_dataProvider.IsCameraSegmentsVisible(cameraIndex))
                {
                    continue;
                }

                var top = m_gridMargins.Top + (cameraIndex * m_gridRowHeight);
                var segments = m_dataProvider.GetVisibleVideoSegmentsForCameraTimeLine(cameraIndex);

                foreach (var videoSegment in segments)
                {
                    if (!m_dataProvider.IsSegmentVisible(videoSegment))
                    {
                        continue;
                    }

                    // Pending download takes priority over protection when choosing the image.
                    // Protection only picks the variant within each state.
                    var segmentImage = m_segmentImage;
                    if (videoSegment.PendingDownload)
                    {
                        segmentImage = videoSegment.IsProtected ? m_segmentImage_PendingDownload_Protected : m_segmentImage_PendingDownload;
                    }
                    else if (videoSegment.IsProtected)
                    {
                        segmentImage = m_segmentImage_Protected;
                    }

                    RectangleF destRectangle = m_dataProvider.CalculateSegmentArea(videoSegment, top, segmentImage.Height);
                    // The half pixel source offset lines the sampling up with pixel centres, so
                    // edge pixels are not half-sampled when the image is stretched.
                    var srcRectangle = new RectangleF(-0.5F, -0.5F, segmentImage.Width, segmentImage.Height);

                    graphics.DrawImage(
                        segmentImage,
                        destRectangle,
                        srcRectangle,
                        GraphicsUnit.Pixel);
                }
            }

            graphics.InterpolationMode = oldInterpolationMode;
        }

        /// <summary>
        /// Create a rectangle for the grid.
        /// </summary>
        /// <returns>A Rectangle object.</returns>
        private Rectangle GetGridRect()
        {
            // The grid is the content area minus all four margins. Content smaller than the
            // margins gives a negative width or height.
            return new Rectangle(m_gridMargins.Left, m_gridMargins.Top, ContentSize.Width - m_gridMargins.Left - m_gridMargins.Right, ContentSize.Height - m_gridMargins.Top - m_gridMargins.Bottom);
        }
    }
}
