using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A list view that paints through a back buffer, so frequent updates do not flicker.
    /// </summary>
    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            DoubleBuffered = true;
        }
    }
}
