/*
 * Draws the hour labels of a Telerik scheduler ruler. The constructor reads the current culture to
 * choose a 12-hour or 24-hour format and caches the labels for midnight and noon. FormatHourString
 * returns those cached labels for hours 0 and 12 and bare numbers for the other hours. RenderHour
 * draws each label right-aligned inside a margin, and on a half-hour scale it centres the label
 * over the two rows that make up an hour. CalculateDesiredRulerWidth sizes the ruler from the two
 * cached labels. Sub-hour slots get no labels.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Globalization;
using Telerik.WinControls.Paint;
using Telerik.WinControls.UI;

#endregion

namespace SyriRen.Werks.Scheduler
{
    public class SchedulerRulerRenderer : RulerRenderer
    {
        /// <summary>
        /// Taken off the label width in RenderHour and added back in CalculateDesiredRulerWidth, so
        /// the text stays clear of the schedule area.
        /// </summary>
        private const float _rightMargin = 10;  // pixels
        private string m_midnightString;
        private string m_noonString;

        public SchedulerRulerRenderer(RulerPrimitive ruler) : base(ruler)
        {
            UpdateLabelCacheForCulture();
        }

        public int CalculateDesiredRulerWidth(Graphics g, int maxWidth)
        {
            // Only the midnight and noon labels are measured, on the view that they are the widest
            // labels. For example, if the widest is 30.4 px, the result is 30.4 + 10 + 2 = 42.4,
            // and the int cast truncates it to 42.
            var midnightSize = g.MeasureString(m_midnightString, ruler.Font, maxWidth, GetStringFormat());
            var noonSize = g.MeasureString(m_noonString, ruler.Font, maxWidth, GetStringFormat());

            var widestString = Math.Max(midnightSize.Width, noonSize.Width);
            return (int)(widestString + _rightMargin + 2); // 2 Pixels of padding make the text look much nicer
        }

        public override void RenderHour(IGraphics g, int hour, RectangleF bounds)
        {
            var labelText = FormatHourString(hour);
            var labelAlignment = ContentAlignment.TopRight;

            var labelBounds = new RectangleF(
                bounds.Location,
                new SizeF(
                    bounds.Width - _rightMargin, // Adjsut Width to give a right margin so we don't run up against the schedule
                    bounds.Height
                )
            );

            using (var stringFormat = GetStringFormat())
            {
                if (ruler.RangeFactor == ScaleRange.HalfHour)
                {
                    var labelSize = g.MeasureString(labelText, ruler.Font, stringFormat);
                    // On a half-hour scale an hour covers two rows of bounds.Height, so this
                    // centres the label across both rows. For example, with a height of 20 and a
                    // label height of 14, the shift is (40 - 14) / 2 = 13.
                    var verticalShift = (bounds.Height * 2 - labelSize.Height) / 2;
                    labelBounds.Location = new PointF(labelBounds.Left, labelBounds.Top + verticalShift);
                    labelBounds.Height = labelSize.Height;

                    // The vertical position is already set by the shift above, so the alignment
                    // only needs to be Middle.
                    labelAlignment = ContentAlignment.MiddleLeft;
                }

                g.DrawString(
                    labelText,
                    labelBounds,
                    ruler.Font,
                    ruler.ForeColor,
                    labelAlignment,
                    stringFormat,
                    System.Windows.Forms.Orientation.Horizontal,
                    false
                );
            }
        }

        public override void RenderSubHour(IGraphics g, RectangleF bounds)
        {
            // Just draw the markers to give you an idea of how far off the hour line you are. No labels
        }

        protected void UpdateLabelCacheForCulture()
        {
            // A capital H in the short time pattern, as in "HH:mm", means a 24-hour clock, and
            // midnight is then shown as "0".
            if (DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("H"))
            {
                ruler.RulerTimeFormat = RulerTimeFormat.hours24;
                m_midnightString = "0";
            }
            else
            {
                ruler.RulerTimeFormat = RulerTimeFormat.hours12;
                // Formats today's midnight with only the hour and the AM/PM designator, which
                // gives "12 AM" in en-US.
                m_midnightString = String.Format(CultureInfo.CurrentCulture, "{0:h tt}", DateTime.Now.Date); // Use a date just to give us a valid DateTime struct
            }

            m_noonString = SchedulerResources.RulerNoonLabel;
        }

        /// <summary>
        /// In 24-hour mode, 15 gives "15". In 12-hour mode, 9 gives "9" and 15 gives "3". Hours 0
        /// and 12 always use the cached labels.
        /// </summary>
        protected string FormatHourString(int hour)
        {
            if (hour == 0)
                return m_midnightString;
            if (hour == 12)
                return m_noonString;

            if (ruler.RulerTimeFormat == RulerTimeFormat.hours24)
                return hour.ToString(CultureInfo.CurrentCulture);

            if (hour < 12)
                return hour.ToString(CultureInfo.CurrentCulture);

            return (hour - 12).ToString(CultureInfo.CurrentCulture);
        }

        protected StringFormat GetStringFormat()
        {
            // GenericTypographic leaves out the default padding so the measured sizes match what
            // is drawn, and Far pushes the text to the right. The caller owns the returned object,
            // and RenderHour disposes it through using.
            return new StringFormat(StringFormat.GenericTypographic)
            {
                Alignment = StringAlignment.Far
            };
        }
    }
}
