/*
 * Base class for grid-style layouts. A shared table maps each image count from 0 to 16 to one
 * prebuilt strategy, and each strategy places its windows on a near-square grid sized from the
 * current image count.
 */
using System;
using System.Drawing;

namespace SyriRen.Werks.ImageWindows
{
    public abstract class SymmetricImagesLayoutStrategy : ImagesLayoutStrategy
    {
        #region Public Methods

        /// <summary>
        /// The enum value is used directly as the table index, so a layout style's number must
        /// equal the image count its strategy handles. Any value outside 0 to 16 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static ImagesLayoutStrategy GetStrategyForLayout(ImageLayoutStyle layout)
        {
            return m_symmetricLayouts[(long) layout];
        }

        public static ImagesLayoutStrategy GetStrategyForImagesCount(int camerasCount)
        {
            return m_symmetricLayouts[camerasCount];
        }

        #endregion

        #region Constructor

        protected SymmetricImagesLayoutStrategy(ImageLayoutStyle layout)
            : base(layout, true)
        {
        }

        #endregion

        /// <summary>
        /// The images fill a grid row by row, with as many columns as rows or one more.
        /// </summary>
        protected override Rectangle GetWindowBounds(int index, Rectangle area)
        {
            // For 5 images, columns is ceil(2.24) = 3 and rows is (5 + 2) / 3 = 2, giving a 3 by 2
            // grid with one cell left empty. Adding columns - 1 before the integer division rounds
            // the row count up.
            int columns = (int)Math.Ceiling(Math.Sqrt(ImagesCount));
            int rows = (ImagesCount + columns - 1) / columns;
            return CalculateWindowBounds(index, area, columns, rows, Spacing, Spacing, ImageAspectRatio);
        }

        /// <summary>
        /// Each instance is built once when the class is initialised and the same object is
        /// returned to every caller. Slot 0 holds a NullStrategy.
        /// </summary>
        private static readonly ImagesLayoutStrategy[] m_symmetricLayouts = new ImagesLayoutStrategy[]
        {
            // Index is number of cameras shown in layout.
            new NullStrategy(true), // 0 (error condition)
            new SymmetricOneImageLayoutStrategy(), // 1
            new SymmetricTwoImagesLayoutStrategy(), // 2
            new SymmetricThreeImagesLayoutStrategy(), // 3
            new SymmetricFourImagesLayoutStrategy(), // 4
            new SymmetricFiveImagesLayoutStrategy(), // 5
            new SymmetricSixImagesLayoutStrategy(), // 6
            new SymmetricSevenImagesLayoutStrategy(), // 7
            new SymmetricEightImagesLayoutStrategy(), // 8
            new SymmetricNineImagesLayoutStrategy(), // 9
            new SymmetricTenImagesLayoutStrategy(), // 10
            new SymmetricElevenImagesLayoutStrategy(), // 11
            new SymmetricTwelveImagesLayoutStrategy(), // 12
            new SymmetricThirteenImagesLayoutStrategy(), // 13
            new SymmetricFourteenImagesLayoutStrategy(), // 14
            new SymmetricFifteenImagesLayoutStrategy(), // 15
            new SymmetricSixteenImagesLayoutStrategy(), // 16
        };
    }
}
