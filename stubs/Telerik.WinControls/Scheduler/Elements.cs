// Stand-in for the Telerik WinForms controls: the elements of the scheduler's day view (header, ruler,
// cells and appointments), laid out by RadScheduler.
using System;
using System.Drawing;
using Telerik.WinControls.Paint;
using Telerik.WinControls.UI.Scheduler;

namespace Telerik.WinControls.UI
{
    public class RadSchedulerElement : RadElement
    {
        internal RadSchedulerElement(RadScheduler scheduler)
        {
            Scheduler = scheduler;
            ResizeBehavior = new AppointmentResizingBehavior(this);
            ViewElement = new SchedulerDayViewElement(scheduler);
            Children.Add(ViewElement);
        }

        public RadScheduler Scheduler { get; private set; }

        /// <summary>
        /// Applies the resizing of appointments by their top and bottom edges.
        /// </summary>
        public AppointmentResizingBehavior ResizeBehavior { get; set; }

        public SchedulerDayViewElement ViewElement { get; private set; }
    }

    public class SchedulerDayViewElement : RadElement
    {
        internal SchedulerDayViewElement(RadScheduler scheduler)
        {
            HeaderElement = new DayViewHeader();
            DataAreaElement = new DayViewDataAreaElement(scheduler);
            Children.Add(HeaderElement);
            Children.Add(DataAreaElement);
        }

        public DayViewHeader HeaderElement { get; private set; }

        public DayViewDataAreaElement DataAreaElement { get; private set; }
    }

    /// <summary>
    /// One row of the day view: a RangeFactor long slot of one day.
    /// </summary>
    public class SchedulerCellElement : RadElement
    {
        internal SchedulerCellElement(DateTime date, bool endsHour)
        {
            Date = date;
            BorderRightColor = Color.FromArgb(200, 200, 200);
            BorderBottomColor = endsHour ? BorderRightColor : Color.FromArgb(230, 230, 230);
            BorderBottomWidth = 1f;
        }

        /// <summary>
        /// Start of the cell's slot.
        /// </summary>
        public DateTime Date { get; private set; }

        public bool Selected { get; internal set; }

        public Color BorderRightColor { get; set; }

        public Color BorderBottomColor { get; set; }

        public float BorderBottomWidth { get; set; }
    }

    /// <summary>
    /// The part of an appointment shown in one day; Start and End are that part's.
    /// </summary>
    public class AppointmentElement : RadElement
    {
        internal AppointmentElement(IEvent appointment, DateTime start, DateTime end, SchedulerView view)
        {
            Appointment = appointment;
            Start = start;
            End = end;
            View = view;
        }

        public IEvent Appointment { get; private set; }

        public DateTime Start { get; internal set; }

        public DateTime End { get; internal set; }

        public SchedulerView View { get; private set; }

        public RadScheduler Scheduler
        {
            get { return View.Scheduler; }
        }
    }

    /// <summary>
    /// The hour ruler left of the cells. It draws the hour lines and marks, and its RulerRenderer
    /// the labels.
    /// </summary>
    public class RulerPrimitive : RadElement
    {
        private readonly RadScheduler scheduler;

        internal RulerPrimitive(RadScheduler scheduler)
        {
            this.scheduler = scheduler;
            RulerRenderer = new RulerRenderer(this);
            ShowCurrentTime = true;
        }

        public RulerRenderer RulerRenderer { get; set; }

        public bool ShowCurrentTime { get; set; }

        public RulerTimeFormat RulerTimeFormat { get; set; }

        public int RulerWidth
        {
            get { return View.RulerWidth; }
        }

        public ScaleRange RangeFactor
        {
            get { return View.RangeFactor; }
        }

        public Font Font
        {
            get { return scheduler.Font; }
        }

        public Color ForeColor
        {
            get { return scheduler.ForeColor; }
        }

        private SchedulerDayViewBase View
        {
            get { return (SchedulerDayViewBase)scheduler.ActiveView; }
        }

        internal void Paint(Graphics g, int rowHeight, int scroll)
        {
            Rectangle bounds = ControlBoundingRectangle;
            int minutes = (int)RangeFactor;
            int rowsPerHour = 60 / minutes;
            g.FillRectangle(SystemBrushes.Control, bounds);
            IGraphics graphics = new RadGdiGraphics(g);
            using (Pen pen = new Pen(Color.FromArgb(200, 200, 200)))
            {
                for (int row = 0; row < 1440 / minutes; row++)
                {
                    RectangleF rowBounds = new RectangleF(bounds.Left, bounds.Top + row * rowHeight - scroll, bounds.Width, rowHeight);
                    if (row % rowsPerHour == 0)
                    {
                        g.DrawLine(pen, bounds.Left, rowBounds.Top, bounds.Right, rowBounds.Top);
                        RulerRenderer.RenderHour(graphics, row / rowsPerHour, rowBounds);
                    }
                    else
                    {
                        g.DrawLine(pen, bounds.Right - View.RulerScaleSize, rowBounds.Top, bounds.Right, rowBounds.Top);
                        RulerRenderer.RenderSubHour(graphics, rowBounds);
                    }
                }
                g.DrawLine(pen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom);
            }
            if (ShowCurrentTime)
            {
                int y = bounds.Top + (int)(DateTime.Now.TimeOfDay.TotalMinutes * rowHeight / minutes) - scroll;
                g.DrawLine(Pens.Red, bounds.Left, y, bounds.Right, y);
            }
        }
    }
}

namespace Telerik.WinControls.UI.Scheduler
{
    public class DayViewHeader : RadElement
    {
        public int HeaderHeight { get; internal set; }
    }

    public class DayViewDataAreaElement : RadElement
    {
        private readonly RadScheduler scheduler;

        internal DayViewDataAreaElement(RadScheduler scheduler)
        {
            this.scheduler = scheduler;
            Ruler = new RulerPrimitive(scheduler);
            Table = new DayViewAppointmentsTable();
            Children.Add(Ruler);
            Children.Add(Table);
        }

        public RulerPrimitive Ruler { get; private set; }

        public DayViewAppointmentsTable Table { get; private set; }

        /// <summary>
        /// Lays the cells and appointments out again for the appointments' current times.
        /// </summary>
        public void UpdateLayout()
        {
            scheduler.RefreshLayout();
        }
    }

    /// <summary>
    /// Holds the day view's cells, followed by its appointment elements.
    /// </summary>
    public class DayViewAppointmentsTable : RadElement
    {
    }
}
