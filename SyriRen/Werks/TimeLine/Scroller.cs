/*
 * A repeat button for scrolling the timeline, set up once in its constructor with a one-pixel
 * pressed offset and a left or right arrow image picked by the direction it is given.
 */
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.TimeLine
{
    class Scroller : WindowlessRepeatButton
    {
        #region Auto-generated
        /// <summary>
        /// Direction enum
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// Left direction
            /// </summary>
            Left = 0,

            /// <summary>
            /// Right direction
            /// </summary>
            Right = 1
        }
        #endregion
        /// <summary>
        /// The direction is read only here to pick the image; the button keeps no record of it.
        /// </summary>
        public Scroller(IWindowlessHost owner, Direction direction)
            : base(owner)
        {
            PressedOffsetY = 1;
            // Any value other than Left, including an undefined value cast to Direction, gets the
            // right-arrow image.
            if (direction == Direction.Left)
            {
                ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ScrollLeft.png", false);
            }
            else
            {
                ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ScrollRight.png", false);
            }
        }
    }
}
