using System.Drawing;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// A windowless host whose content is taller than its view and scrolls.
    /// </summary>
    public interface IWindowlessScrollableHost : IWindowlessHost
    {
        event PropertyValueChangedHandler<Size> ContentSizeChanged;

        event PropertyValueChangedHandler<Size> ContainerSizeChanged;

        event PropertyValueChangedHandler<Point> ContentScrolled;

        Point ScrollPosition { get; }

        void TryScroll(Point value);
    }
}
