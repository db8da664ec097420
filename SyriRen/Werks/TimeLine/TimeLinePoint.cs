namespace SyriRen.Werks.TimeLine
{
    using System;

    /// <summary>
    /// Class holds time and position, used by data provider and accessors.
    /// </summary>
    public class TimeLinePoint
    {
        /// <summary>
        /// Initializes a new instance of the TimeLinePoint class.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="pos">The position.</param>
        public TimeLinePoint(DateTime time, int pos)
        {
            // Pos is a pixel offset added to the grid's left edge when a vertical time line is
            // drawn, so it is measured from the grid margin, not from the control edge.
            Time = time;
            Pos = pos;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Pos { get; private set; }
    }
}
