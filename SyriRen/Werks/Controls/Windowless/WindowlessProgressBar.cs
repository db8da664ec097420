/*
 * Draws a row of tick images in which the leading share is drawn as full ticks, with Value as the
 * filled fraction. Setting a different Value invalidates the control, so the host repaints it
 * through Paint.
 */
using System.Drawing;

namespace SyriRen.Werks.Controls.Windowless
{
    class WindowlessProgressBar : WindowlessControl
    {
        float m_value = 0;

        public WindowlessProgressBar(IWindowlessHost owner)
            : base(owner)
        {
        }

        public float Value
        {
            get
            {
                return m_value;
            }
            set
            {
                if (m_value != value)
                {
                    m_value = value;
                    Invalidate();
                }
            }
        }
        public Bitmap ImageTick_Empty { get; set; }

        public Bitmap ImageTick_Full { get; set; }

        public int TickSpacing { get; set; }
        
        public override void Paint(Graphics graphics)
        {
            int TickWidth = ImageTick_Empty.Width + TickSpacing;
            int TickCount = Width / TickWidth;

            int TickFilled = (int)(TickCount * Value);

            // TickCount comes from integer division, and the loop is inclusive, so TickCount + 1
            // ticks are drawn. For example, Width 100 with an 8-pixel empty tick and spacing 2
            // gives TickWidth 10 and TickCount 10. Value 0.5 then gives TickFilled 5, so indices 0
            // to 5 are full and 6 to 10 are empty.
            for (int index = 0; index <= TickCount; index++)
            {
                // The Value > 0 test keeps index 0 empty at zero, since TickFilled is then 0 and
                // would otherwise match it.
                if (index <= TickFilled && Value > 0)
                    graphics.DrawImageUnscaled(ImageTick_Full, this.Left + index * TickWidth, Top);
                else
                    graphics.DrawImageUnscaled(ImageTick_Empty, Left + index * TickWidth, Top);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ImageTick_Empty = null;
                this.ImageTick_Full = null;
            }
            base.Dispose(disposing);
        }
    }
}
