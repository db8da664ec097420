// Stand-in for the Telerik WinForms controls: the labels of the scheduler's hour ruler.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Telerik.WinControls.Paint;

namespace Telerik.WinControls.UI
{
    public enum RulerTimeFormat
    {
        hours12,
        hours24
    }

    public class RulerRenderer
    {
        protected RulerPrimitive ruler;

        public RulerRenderer(RulerPrimitive ruler)
        {
            this.ruler = ruler;
        }

        /// <summary>
        /// Draws the label of an hour; bounds is the hour's first row of the ruler.
        /// </summary>
        public virtual void RenderHour(IGraphics g, int hour, RectangleF bounds)
        {
            string label = DateTime.Today.AddHours(hour).ToString(ruler.RulerTimeFormat == RulerTimeFormat.hours24 ? "H:00" : "h tt", CultureInfo.CurrentCulture);
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Far })
            {
                g.DrawString(label, bounds, ruler.Font, ruler.ForeColor, ContentAlignment.TopRight, format, Orientation.Horizontal, false);
            }
        }

        /// <summary>
        /// Draws the label of a row within an hour; by default there is none.
        /// </summary>
        public virtual void RenderSubHour(IGraphics g, RectangleF bounds)
        {
        }
    }
}
