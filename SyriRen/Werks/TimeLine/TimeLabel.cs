namespace SyriRen.Werks.TimeLine
{
    using System;
    using System.Globalization;
    using SyriRen.Werks.Controls.Windowless;
    using SyriRen.Werks.Utilities;

    /// <summary>
    /// Class for drawing the time label on the timeline control.
    /// </summary>
    public class TimeLabel : WindowlessLabel
    {
        #region Auto-generated
        /// <summary>
        /// The date.
        /// </summary>
        private DateTime m_date;
        #endregion

        /// <summary>
        /// Initializes a new instance of the TimeLabel class.
        /// </summary>
        /// <param name="owner">The windowless host.</param>
        public TimeLabel(IWindowlessHost owner)
            : base(owner)
        {
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Foreground = C.Color_CalbeliaGray7;
        }

        /// <summary>
        /// Gets or sets the Date.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return m_date;
            }
            
            set
            {
                if (m_date != value)
                {
                    m_date = value;
                    string format;

                    // Whole-minute times use the short pattern and drop the seconds; other times
                    // show them.
                    if (m_date.Second == 0)
                    {
                        // Removing the space before the AM/PM designator keeps labels compact,
                        // e.g. "h:mm tt" becomes "h:mmtt". Cultures without that space are
                        // unchanged.
                        format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Replace(" t", "t");
                    }
                    else
                    {
                        format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern.Replace(" t", "t");
                    }

                    Text = m_date.ToString(format);
                }
            }
        }
    }
}
