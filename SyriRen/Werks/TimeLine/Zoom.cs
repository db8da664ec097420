namespace SyriRen.Werks.TimeLine
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Class holding zoom information for timeline.
    /// </summary>
    public class Zoom
    {
        #region Auto-generated
        /// <summary>
        /// The zoom display resolution.
        /// </summary>
        private readonly double m_ticksPerPixel;
        #endregion

        /// <summary>
        /// Initializes a new instance of the Zoom class.
        /// </summary>
        /// <param name="columnWidth">The column width.</param>
        /// <param name="referenceSpan">The reference span.</param>
        public Zoom(int columnWidth, TimeSpan referenceSpan)
        {
            // Pixels per column become ticks per pixel; e.g. a one hour span over a 120 pixel
            // column gives 36,000,000,000 / 120 = 300,000,000 ticks per pixel. A zero column width
            // gives infinity, not an exception, because the division is done in double.
            m_ticksPerPixel = (double)referenceSpan.Ticks / columnWidth;
            ReferenceSpan = referenceSpan;
        }

        /// <summary>
        /// Gets the scaling of time for the time resolution.
        /// </summary>
        public double ReferenceTicksPerPixel
        {
            get { return m_ticksPerPixel; }
        }

        /// <summary>
        /// Gets the timespan.
        /// </summary>
        public TimeSpan ReferenceSpan { get; private set; }

        /// <summary>
        /// Returns a string representation of the zoom.
        /// </summary>
        /// <returns>A string that represent the zoom info.</returns>
        public override string ToString()
        {
            // Only the largest non-zero component is shown, so a span of 1 hour 30 minutes reads
            // as "1 h". Days are ignored, so a span of exactly one day has zero hours, zero
            // minutes and zero seconds and shows "0 s".
            if (ReferenceSpan.Hours != 0)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", ReferenceSpan.Hours, TimeLineResources.HoursAbbrev);
            }

            if (ReferenceSpan.Minutes != 0)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", ReferenceSpan.Minutes, TimeLineResources.MinutesAbbrev);
            }

            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", ReferenceSpan.Seconds, TimeLineResources.SecondsAbbrev);
        }
    }
}
