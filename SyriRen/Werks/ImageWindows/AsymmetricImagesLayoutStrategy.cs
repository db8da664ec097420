using System;
using System.Drawing;

namespace SyriRen.Werks.ImageWindows
{
    /// <summary>
    /// One large image in the top left corner, two cells wide and high, and the other images in
    /// the cells to its right and below it, row by row. Hands out one shared layout instance per
    /// camera count, from 0 to 16.
    /// </summary>
    public class AsymmetricImagesLayoutStrategy : ImagesLayoutStrategy
    {
        public static ImagesLayoutStrategy GetStrategyForLayout(ImageLayoutStyle layout)
        {
            return m_asymmetricLayouts[(long)layout];
        }

        public static ImagesLayoutStrategy GetStrategyForImagesCount(int camerasCount)
        {
            return m_asymmetricLayouts[camerasCount];
        }

        private AsymmetricImagesLayoutStrategy(int imagesCount)
            : base((ImageLayoutStyle)imagesCount, false)
        {
        }

        protected override Rectangle GetWindowBounds(int index, Rectangle area)
        {
            if (ImagesCount == 1)
            {
                return CalculateWindowBounds(0, area, 1, 1, Spacing, Spacing, ImageAspectRatio);
            }

            // The large image takes four cells, so a grid of n x n cells holds n * n - 3 images.
            int columns = Math.Max(3, (int)Math.Ceiling(Math.Sqrt(ImagesCount + 3)));
            if (index == 0)
            {
                return Rectangle.Union(CalculateWindowBounds(0, area, columns, columns, Spacing, Spacing, ImageAspectRatio),
                                       CalculateWindowBounds(columns + 1, area, columns, columns, Spacing, Spacing, ImageAspectRatio));
            }

            int cell = 0;
            for (int remaining = index; remaining > 0; )
            {
                cell++;
                if (cell % columns >= 2 || cell / columns >= 2)
                {
                    remaining--;
                }
            }
            return CalculateWindowBounds(cell, area, columns, columns, Spacing, Spacing, ImageAspectRatio);
        }

        private static readonly ImagesLayoutStrategy[] m_asymmetricLayouts = CreateLayouts();

        private static ImagesLayoutStrategy[] CreateLayouts()
        {
            var layouts = new ImagesLayoutStrategy[17];
            layouts[0] = new NullStrategy(false);
            for (int count = 1; count < layouts.Length; count++)
            {
                layouts[count] = new AsymmetricImagesLayoutStrategy(count);
            }
            return layouts;
        }
    }
}
