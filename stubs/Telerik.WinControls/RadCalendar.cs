// Stand-in for the Telerik WinForms controls: a month calendar that picks one date, moves by month
// (or by year with the fast buttons) and shows its special days in bold.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public enum DayNameFormat
    {
        Full,
        Short,
        Shortest
    }

    /// <summary>
    /// Telerik's calendar day also carries settings such as recurrence and an image; this stub
    /// keeps only the date, with the time of day dropped, and the grid marks it only by drawing it
    /// bold.
    /// </summary>
    public class RadCalendarDay
    {
        public RadCalendarDay(DateTime date)
        {
            Date = date.Date;
        }

        public DateTime Date { get; private set; }
    }

    /// <summary>
    /// The month on show: from its first to its last day.
    /// </summary>
    public class CalendarView
    {
        private readonly RadCalendar calendar;

        internal CalendarView(RadCalendar calendar)
        {
            this.calendar = calendar;
        }

        public DateTime ViewStartDate
        {
            get { return new DateTime(calendar.FocusedDate.Year, calendar.FocusedDate.Month, 1); }
        }

        public DateTime ViewEndDate
        {
            get { return ViewStartDate.AddMonths(1).AddDays(-1); }
        }
    }

    public class RadCalendar : RadControl
    {
        private const int Weeks = 6;
        private readonly List<DateTime> selectedDates = new List<DateTime>();
        private DateTime selectedDate;
        private DateTime focusedDate = DateTime.Today;

        public RadCalendar()
        {
            RangeMinDate = new DateTime(1900, 1, 1);
            RangeMaxDate = new DateTime(2099, 12, 31);
            DefaultView = new CalendarView(this);
            SpecialDays = new ObservableCollection<RadCalendarDay>();
            SpecialDays.CollectionChanged += delegate { Invalidate(); };
            DayNameFormat = DayNameFormat.Short;
            CellAlign = ContentAlignment.MiddleCenter;
            TitleAlign = System.Windows.Forms.VisualStyles.ContentAlignment.Center;
            HeaderHeight = 17;
            HeaderWidth = 17;
            ZoomFactor = 1;
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised when another month comes into view.
        /// </summary>
        public event EventHandler ViewChanged;

        public DateTime RangeMinDate { get; set; }

        public DateTime RangeMaxDate { get; set; }

        /// <summary>
        /// Setting another date raises SelectionChanged; the month on show stays until FocusedDate moves.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                value = value.Date;
                if (selectedDates.Count == 1 && selectedDate == value)
                {
                    return;
                }
                selectedDate = value;
                selectedDates.Clear();
                selectedDates.Add(value);
                Invalidate();
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only one date can be selected. This read-only view is empty until SelectedDate is first
        /// set and holds exactly that date afterwards, whereas Telerik's SelectedDates can be added
        /// to for multiple selection.
        /// </summary>
        public IList<DateTime> SelectedDates
        {
            get { return selectedDates.AsReadOnly(); }
        }

        /// <summary>
        /// The date whose month is on show.
        /// </summary>
        public DateTime FocusedDate
        {
            get { return focusedDate; }
            set
            {
                bool otherMonth = value.Year != focusedDate.Year || value.Month != focusedDate.Month;
                focusedDate = value.Date;
                Invalidate();
                if (otherMonth && ViewChanged != null)
                {
                    ViewChanged(this, EventArgs.Empty);
                }
            }
        }

        public CalendarView DefaultView { get; private set; }

        public ObservableCollection<RadCalendarDay> SpecialDays { get; private set; }

        public DayNameFormat DayNameFormat { get; set; }

        public ContentAlignment CellAlign { get; set; }

        public System.Windows.Forms.VisualStyles.ContentAlignment TitleAlign { get; set; }

        /// <summary>
        /// Height of the title and day name rows.
        /// </summary>
        public int HeaderHeight { get; set; }

        /// <summary>
        /// Width of each navigation button.
        /// </summary>
        public int HeaderWidth { get; set; }

        /// <summary>
        /// Cells are drawn at their own size; a factor of 1 is the only one shown.
        /// </summary>
        public float ZoomFactor { get; set; }

        public Image NavigationPrevImage { get; set; }

        public Image NavigationNextImage { get; set; }

        public Image FastNavigationPrevImage { get; set; }

        public Image FastNavigationNextImage { get; set; }

        private DateTime FirstShownDate
        {
            get
            {
                DateTime first = DefaultView.ViewStartDate;
                return first.AddDays(-((7 + (int)first.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) % 7));
            }
        }

        /// <summary>
        /// Navigation buttons in order: fast back, back, forward, fast forward.
        /// </summary>
        private Rectangle NavigationBounds(int index)
        {
            int left = index < 2 ? index * HeaderWidth : ClientSize.Width - (4 - index) * HeaderWidth;
            return new Rectangle(left, 0, HeaderWidth, HeaderHeight);
        }

        private Rectangle CellBounds(int index)
        {
            int top = 2 * HeaderHeight;
            int width = ClientSize.Width / 7;
            int height = (ClientSize.Height - top) / Weeks;
            return new Rectangle(index % 7 * width, top + index / 7 * height, width, height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Image[] images = { FastNavigationPrevImage, NavigationPrevImage, NavigationNextImage, FastNavigationNextImage };
            string[] arrows = { "<<", "<", ">", ">>" };
            for (int i = 0; i < 4; i++)
            {
                if (images[i] != null)
                {
                    g.DrawImage(images[i], NavigationBounds(i));
                }
                else
                {
                    TextRenderer.DrawText(g, arrows[i], Font, NavigationBounds(i), ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                }
            }

            TextFormatFlags titleFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
            titleFlags |= TitleAlign == System.Windows.Forms.VisualStyles.ContentAlignment.Center ? TextFormatFlags.HorizontalCenter : TitleAlign == System.Windows.Forms.VisualStyles.ContentAlignment.Right ? TextFormatFlags.Right : 0;
            Rectangle title = Rectangle.FromLTRB(2 * HeaderWidth, 0, ClientSize.Width - 2 * HeaderWidth, HeaderHeight);
            TextRenderer.DrawText(g, FocusedDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture), Font, title, ForeColor, titleFlags);

            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            string[] dayNames = DayNameFormat == DayNameFormat.Full ? format.DayNames : DayNameFormat == DayNameFormat.Short ? format.AbbreviatedDayNames : format.ShortestDayNames;
            DateTime first = FirstShownDate;
            for (int column = 0; column < 7; column++)
            {
                Rectangle cell = CellBounds(column);
                Rectangle dayName = new Rectangle(cell.Left, HeaderHeight, cell.Width, HeaderHeight);
                TextRenderer.DrawText(g, dayNames[(int)first.AddDays(column).DayOfWeek], Font, dayName, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            TextFormatFlags cellFlags = TextFormatFlags.SingleLine;
            cellFlags |= ((int)CellAlign & 0x222) != 0 ? TextFormatFlags.HorizontalCenter : ((int)CellAlign & 0x444) != 0 ? TextFormatFlags.Right : 0;
            cellFlags |= ((int)CellAlign & 0x070) != 0 ? TextFormatFlags.VerticalCenter : ((int)CellAlign & 0x700) != 0 ? TextFormatFlags.Bottom : 0;
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                for (int i = 0; i < 7 * Weeks; i++)
                {
                    DateTime date = first.AddDays(i);
                    Rectangle cell = CellBounds(i);
                    if (selectedDates.Contains(date))
                    {
                        g.FillRectangle(SystemBrushes.Highlight, cell);
                    }
                    if (date == DateTime.Today)
                    {
                        g.DrawRectangle(SystemPens.ControlDark, cell.Left, cell.Top, cell.Width - 1, cell.Height - 1);
                    }
                    bool isSpecial = false;
                    foreach (RadCalendarDay day in SpecialDays)
                    {
                        isSpecial |= day.Date == date;
                    }
                    Color color = selectedDates.Contains(date) ? SystemColors.HighlightText : date.Month == FocusedDate.Month && IsInRange(date) ? ForeColor : SystemColors.GrayText;
                    TextRenderer.DrawText(g, date.Day.ToString(CultureInfo.CurrentCulture), isSpecial ? bold : Font, cell, color, cellFlags);
                }
            }
        }

        /// <summary>
        /// Only left clicks on the navigation buttons and day cells are handled; unlike Telerik's
        /// calendar, this stub has no keyboard navigation or selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            int[] months = { -12, -1, 1, 12 };
            for (int i = 0; i < 4; i++)
            {
                if (NavigationBounds(i).Contains(e.Location))
                {
                    DateTime target = FocusedDate.AddMonths(months[i]);
                    if (target.AddDays(1 - target.Day) <= RangeMaxDate && target.AddDays(1 - target.Day).AddMonths(1) > RangeMinDate)
                    {
                        FocusedDate = target;
                    }
                    return;
                }
            }
            for (int i = 0; i < 7 * Weeks; i++)
            {
                DateTime date = FirstShownDate.AddDays(i);
                if (CellBounds(i).Contains(e.Location) && IsInRange(date))
                {
                    SelectedDate = date;
                    FocusedDate = date;
                    return;
                }
            }
        }

        private bool IsInRange(DateTime date)
        {
            return date >= RangeMinDate.Date && date <= RangeMaxDate.Date;
        }
    }
}
