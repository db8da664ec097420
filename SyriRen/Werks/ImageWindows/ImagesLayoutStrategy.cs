using System;
using System.Drawing;
using System.Globalization;

namespace SyriRen.Werks.ImageWindows
{
    /// <summary>
    /// Places the image windows of one layout in the video area. The value of the layout is the
    /// number of images it shows.
    /// </summary>
    public abstract class ImagesLayoutStrategy
    {
        /// <summary>
        /// Aspect ratio of the camera video, kept by every image window.
        /// </summary>
        protected const float ImageAspectRatio = 1.3333334f;

        /// <summary>
        /// Pixels between two image windows.
        /// </summary>
        protected const int Spacing = 2;

        protected ImagesLayoutStrategy(ImageLayoutStyle layout, bool symmetric)
        {
            Layout = layout;
            Symmetric = symmetric;
        }

        public ImageLayoutStyle Layout { get; private set; }

        public bool Symmetric { get; private set; }

        public int ImagesCount
        {
            get { return (int)Layout; }
        }

        public void SetWindowSizeAndLocation(IImageWindow window, Rectangle containerArea)
        {
            Rectangle bounds = GetWindowBounds(window.s8WindowIndex, containerArea);
            window.TiledLocation = bounds.Location;
            window.TiledSize = bounds.Size;
        }

        /// <summary>
        /// Bounds of the image window with the given index in the area.
        /// </summary>
        protected abstract Rectangle GetWindowBounds(int index, Rectangle area);

        /// <summary>
        /// Bounds of the cell at index (counted row by row) of a grid of columns x rows cells, the
        /// cells keeping the aspect ratio and the spacings between them. The grid is as large as
        /// fits in the area and centred in it.
        /// </summary>
        public static Rectangle CalculateWindowBounds(int index, Rectangle area, int columns, int rows, int horizontalSpacing, int verticalSpacing, float aspectRatio)
        {
            float cellWidth = Math.Max(0f, Math.Min((area.Width - (columns - 1) * horizontalSpacing) / (float)columns,
                                                    (area.Height - (rows - 1) * verticalSpacing) / (float)rows * aspectRatio));
            float cellHeight = cellWidth / aspectRatio;
            float left = area.Left + (area.Width - columns * cellWidth - (columns - 1) * horizontalSpacing) / 2;
            float top = area.Top + (area.Height - rows * cellHeight - (rows - 1) * verticalSpacing) / 2;

            float x = left + (index % columns) * (cellWidth + horizontalSpacing);
            float y = top + (index / columns) * (cellHeight + verticalSpacing);
            return Rectangle.FromLTRB((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x + cellWidth), (int)Math.Round(y + cellHeight));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}({1})", GetType().Name, ImagesCount);
        }
    }
}
