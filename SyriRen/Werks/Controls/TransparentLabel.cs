using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A label that lets its parent's background show through.
    /// </summary>
    public class TransparentLabel : Label
    {
        public TransparentLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }
    }
}
