using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A tool tip that, when owner drawn, paints itself in its own BackColor and ForeColor.
    /// </summary>
    public class GarlanixToolTip : ToolTip
    {
        public GarlanixToolTip(IContainer container)
            : base(container)
        {
            Draw += OnDraw;
        }

        private void OnDraw(object sender, DrawToolTipEventArgs e)
        {
            using (Brush back = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }
            e.DrawBorder();
            TextRenderer.DrawText(e.Graphics, e.ToolTipText, e.Font, e.Bounds, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
