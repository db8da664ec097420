/*
 * Draws a tilted pie with visible depth and tracks the slice under the mouse. Each paint sums the
 * non-negative weights, centres the top ellipse in the control, then walks the slices with
 * ForEachSlice three times: stacked darker copies for the side, the top surfaces, then the labels.
 * Mouse moves hit-test the top ellipse through ItemAt, and SetFocusedItem switches the focused
 * style and tool tip. The item collection subscribes to each item's Changed event, so editing,
 * adding or removing a slice repaints the control.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyriRen.Controls.PieChart
{
    /// <summary>
    /// A tilted pie chart with depth. The item under the mouse is drawn in the focused style and
    /// shows its tool tip.
    /// </summary>
    public class PieChartControl : Control
    {
        /// <summary>
        /// Always draws every non-empty label. FitOnly drops a label taller than the arc its slice
        /// spans at the label's distance from the centre. Never skips the label pass entirely.
        /// </summary>
        public enum TextDisplayTypes
        {
            Always,
            FitOnly,
            Never
        }

        /// <summary>
        /// How the top surface of the slices is drawn.
        /// </summary>
        public class PieChartStyle
        {
            public PieChartStyle()
            {
                // Surfaces start fully opaque with no lightening, so SurfaceColor returns the
                // item's own colour.
                SurfaceAlphaTransparency = 1f;
            }

            /// <summary>Opacity of the surface, 0 to 1.</summary>
            public float SurfaceAlphaTransparency { get; set; }

            /// <summary>How far the surface colour is lightened towards white, 0 to 1.</summary>
            public float SurfaceBrightnessFactor { get; set; }
        }

        public class PieChartItemEventArgs : EventArgs
        {
            public PieChartItemEventArgs(PieChartItem item)
            {
                Item = item;
            }

            public PieChartItem Item { get; private set; }
        }

        public class PieChartItemFocusEventArgs : PieChartItemEventArgs
        {
            public PieChartItemFocusEventArgs(PieChartItem item)
                : base(item)
            {
            }
        }

        /// <summary>
        /// Hooks each inserted item's Changed to the owner and unhooks it on removal or clear, so a
        /// removed item stops repainting the control; every change to the list also invalidates.
        /// </summary>
        private class ItemCollection : Collection<PieChartItem>
        {
            private readonly PieChartControl m_owner;

            public ItemCollection(PieChartControl owner)
            {
                m_owner = owner;
            }

            protected override void InsertItem(int index, PieChartItem item)
            {
                base.InsertItem(index, item);
                item.Changed += m_owner.Item_Changed;
                m_owner.Invalidate();
            }

            protected override void RemoveItem(int index)
            {
                this[index].Changed -= m_owner.Item_Changed;
                base.RemoveItem(index);
                m_owner.Invalidate();
            }

            protected override void ClearItems()
            {
                foreach (PieChartItem item in this)
                {
                    item.Changed -= m_owner.Item_Changed;
                }
                base.ClearItems();
                m_owner.Invalidate();
            }
        }

        private readonly ToolTip m_toolTip = new ToolTip();
        private PieChartItem m_focusedItem;

        public PieChartControl()
        {
            // Double buffering with all painting in WM_PAINT keeps the layered redraw from
            // flickering, and ResizeRedraw repaints on resize because the layout is centred on the
            // client size.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.SupportsTransparentBackColor, true);
            Items = new ItemCollection(this);
            ItemStyle = new PieChartStyle();
            FocusedItemStyle = new PieChartStyle();
            TextDisplayMode = TextDisplayTypes.FitOnly;
            Radius = 100f;
            Thickness = 10f;
            // Pi/6 is a 30 degree tilt; with the default radius of 100 the top ellipse is 200 wide
            // and 2 * 100 * sin(30°) = 100 tall.
            Inclination = (float)(Math.PI / 6.0);
        }

        public Collection<PieChartItem> Items { get; private set; }
        public PieChartStyle ItemStyle { get; private set; }
        public PieChartStyle FocusedItemStyle { get; private set; }
        public TextDisplayTypes TextDisplayMode { get; set; }
        public float Radius { get; set; }
        public float Thickness { get; set; }
        /// <summary>Turn of the first slice's start, in radians.</summary>
        public float Rotation { get; set; }
        /// <summary>Tilt of the pie towards the viewer, in radians.</summary>
        public float Inclination { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            double total = TotalWeight();
            // A zero or all-negative total draws nothing, which also keeps ForEachSlice from
            // dividing by zero.
            if (total <= 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            RectangleF top = TopRectangle();
            // Only the cosine share of the thickness shows below the top; the defaults give 10 *
            // cos(30°) = 8.66, truncated to 8 one-pixel layers.
            int depth = (int)(Thickness * Math.Cos(Inclination));

            // The sides are the slices stacked from the bottom up in a darker shade.
            for (int d = depth; d > 0; d--)
            {
                ForEachSlice(total, (item, start, sweep) =>
                {
                    using (Brush brush = new SolidBrush(ControlPaint.Dark(item.Color, 0.1f)))
                    {
                        g.FillPie(brush, top.X, top.Y + d, top.Width, top.Height, start, sweep);
                    }
                });
            }
            // The tops are drawn after every side layer so they cover the upper edge of the stack;
            // the focused item uses FocusedItemStyle.
            ForEachSlice(total, (item, start, sweep) =>
            {
                PieChartStyle style = (item == m_focusedItem) ? FocusedItemStyle : ItemStyle;
                using (Brush brush = new SolidBrush(SurfaceColor(item.Color, style)))
                {
                    g.FillPie(brush, top.X, top.Y, top.Width, top.Height, start, sweep);
                }
            });
            if (TextDisplayMode != TextDisplayTypes.Never)
            {
                ForEachSlice(total, (item, start, sweep) => DrawItemText(g, top, item, start, sweep));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetFocusedItem(ItemAt(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetFocusedItem(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Item_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void SetFocusedItem(PieChartItem item)
        {
            // Repainting and resetting the tool tip only on a real change keeps mouse movement
            // within one slice from redrawing; a null item clears the tip text.
            if (item != m_focusedItem)
            {
                m_focusedItem = item;
                m_toolTip.SetToolTip(this, (item != null) ? item.ToolTipText : null);
                Invalidate();
            }
        }

        private double TotalWeight()
        {
            double total = 0;
            foreach (PieChartItem item in Items)
            {
                total += Math.Max(item.Weight, 0);
            }
            return total;
        }

        private RectangleF TopRectangle()
        {
            // The top is 2 * Radius wide, flattened by the sine of the tilt, and centred
            // vertically together with the depth below it; with the defaults a 300x200 control
            // puts it at (50, 45.67), 200x100.
            float height = (float)(2 * Radius * Math.Sin(Inclination));
            float depth = (float)(Thickness * Math.Cos(Inclination));
            return new RectangleF(Width / 2f - Radius, (Height - depth - height) / 2f, 2 * Radius, height);
        }

        private void ForEachSlice(double total, Action<PieChartItem, float, float> action)
        {
            // Angles are degrees clockwise from the x-axis, as GDI+ pie calls take them, starting
            // at Rotation; weights 1 and 3 give a slice at 0 sweeping 90 and one at 90 sweeping
            // 270. Zero-sweep items are skipped.
            float start = (float)(Rotation * 180.0 / Math.PI);
            foreach (PieChartItem item in Items)
            {
                float sweep = (float)(Math.Max(item.Weight, 0) / total * 360.0);
                if (sweep > 0)
                {
                    action(item, start, sweep);
                }
                start += sweep;
            }
        }

        private void DrawItemText(Graphics g, RectangleF top, PieChartItem item, float start, float sweep)
        {
            if (string.IsNullOrEmpty(item.Text))
            {
                return;
            }
            // The label sits on the slice's middle angle, 0.3 of the ellipse's width and height
            // from the centre, which is 60% of the way to the rim.
            double angle = (start + sweep / 2) * Math.PI / 180.0;
            PointF center = new PointF(top.X + top.Width / 2, top.Y + top.Height / 2);
            PointF at = new PointF(center.X + (float)(Math.Cos(angle) * top.Width * 0.3),
                                   center.Y + (float)(Math.Sin(angle) * top.Height * 0.3));
            SizeF size = g.MeasureString(item.Text, Font);
            // Arc length at the label's distance, estimated from the height only: a 10 degree
            // slice on a 100-high top gives 0.1745 * 30 = 5.2 pixels, too short for one line of
            // text under FitOnly, while 90 degrees gives 47.1. Text width is not compared.
            double arc = sweep * Math.PI / 180.0 * top.Height * 0.3;
            if (TextDisplayMode == TextDisplayTypes.FitOnly && size.Height > arc)
            {
                return;
            }
            using (Brush brush = new SolidBrush(ForeColor))
            {
                g.DrawString(item.Text, Font, brush, at.X - size.Width / 2, at.Y - size.Height / 2);
            }
        }

        private PieChartItem ItemAt(Point pt)
        {
            double total = TotalWeight();
            RectangleF top = TopRectangle();
            // With no weight or a flat top, for example zero inclination, there is nothing to hit,
            // and the scaling below would divide by zero.
            if (total <= 0 || top.Height <= 0)
            {
                return null;
            }
            // Scaling makes the top ellipse a unit circle; any point outside it, including the
            // visible sides, hits no item.
            double dx = (pt.X - (top.X + top.Width / 2)) / (top.Width / 2);
            double dy = (pt.Y - (top.Y + top.Height / 2)) / (top.Height / 2);
            if (dx * dx + dy * dy > 1)
            {
                return null;
            }
            // The clockwise angle less Rotation is wrapped into [0, 360), so -30 becomes 330;
            // slices are then matched against offsets counted from 0, because Rotation is already
            // taken out of the angle.
            double angle = Math.Atan2(dy, dx) * 180.0 / Math.PI - Rotation * 180.0 / Math.PI;
            angle = ((angle % 360) + 360) % 360;
            PieChartItem found = null;
            double start = 0;
            ForEachSlice(total, (item, s, sweep) =>
            {
                if (found == null && angle >= start && angle < start + sweep)
                {
                    found = item;
                }
                start += sweep;
            });
            return found;
        }

        private static Color SurfaceColor(Color color, PieChartStyle style)
        {
            // Alpha is the clamped transparency scaled to 0..255, and each channel moves the
            // fraction f of the way to 255: red 100 with f 0.5 becomes 100 + 77 = 177.
            float f = style.SurfaceBrightnessFactor;
            return Color.FromArgb((int)(255 * Math.Max(0f, Math.Min(1f, style.SurfaceAlphaTransparency))),
                color.R + (int)((255 - color.R) * f),
                color.G + (int)((255 - color.G) * f),
                color.B + (int)((255 - color.B) * f));
        }
    }
}
