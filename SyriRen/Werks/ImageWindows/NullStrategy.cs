using System.Drawing;

namespace SyriRen.Werks.ImageWindows
{
    /// <summary>
    /// The layout of no image at all.
    /// </summary>
    public class NullStrategy : ImagesLayoutStrategy
    {
        public NullStrategy(bool symmetric)
            : base(ImageLayoutStyle.Undefined, symmetric)
        {
        }

        protected override Rectangle GetWindowBounds(int index, Rectangle area)
        {
            return Rectangle.Empty;
        }
    }
}
