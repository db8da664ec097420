// Stand-in for the Telerik WinForms controls: a scheduler showing a day or a week of days in rows of
// RangeFactor minutes beside an hour ruler. Dragging over cells selects them; dragging an appointment
// moves it (applied on release) and dragging its top or bottom edge resizes it through the
// ResizeBehavior; Delete removes the selected appointment, a double-click asks for the edit dialog and
// a right-click for a context menu.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Telerik.WinControls.UI.Scheduler;

namespace Telerik.WinControls.UI
{
    public class RadScheduler : RadControl, ISchedulerData
    {
        private const int ResizeGrip = 4;
        private readonly VScrollBar scrollBar = new VScrollBar();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly SchedulerWeekView weekView;
        private readonly SchedulerDayView dayView;
        private SchedulerViewType activeViewType = SchedulerViewType.Week;
        private CultureInfo culture = CultureInfo.CurrentCulture;
        private string headerFormat = "dddd";
        private string appointmentTitleFormat;
        private bool showAppointmentStatus = true;
        private IEvent selectedAppointment;
        private SchedulerCellElement anchorCell;
        private AppointmentResizingBehavior resizing;
        private AppointmentElement movedElement;
        private SchedulerCellElement moveStartCell;
        private TimeSpan moveOffset;
        private RadElement hoveredElement;
        private int rowHeight;
        private int columnWidth;

        public RadScheduler()
        {
            CurrentDate = DateTime.Today;
            weekView = new SchedulerWeekView(this);
            dayView = new SchedulerDayView(this);
            Appointments = new SchedulerAppointmentCollection();
            Appointments.CollectionChanged += delegate { RefreshLayout(); };
            Backgrounds = new List<AppointmentBackgroundInfo>
            {
                new AppointmentBackgroundInfo(1, Color.White, Color.White),
                new AppointmentBackgroundInfo(2, Color.FromArgb(255, 220, 220), Color.FromArgb(240, 160, 160))
            };
            SchedulerElement = new RadSchedulerElement(this);
            AccessibleInterval = new DateTimeInterval();
            BackColor = Color.White;
            scrollBar.ValueChanged += delegate { RefreshLayout(); };
            Controls.Add(scrollBar);
            RefreshLayout();
        }

        public event EventHandler<SchedulerContextMenuShowingEventArgs> ContextMenuShowing;

        public event EventHandler<AppointmentEditDialogShowingEventArgs> AppointmentEditDialogShowing;

        public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

        public event EventHandler<SchedulerViewChangedEventArgs> ActiveViewChanged;

        public SchedulerAppointmentCollection Appointments { get; private set; }

        /// <summary>
        /// Fills for appointments, chosen by their BackgroundId.
        /// </summary>
        public List<AppointmentBackgroundInfo> Backgrounds { get; private set; }

        public RadSchedulerElement SchedulerElement { get; private set; }

        public SchedulerViewType ActiveViewType
        {
            get { return activeViewType; }
            set
            {
                if (value == activeViewType)
                {
                    return;
                }
                SchedulerView oldView = ActiveView;
                activeViewType = value;
                RefreshLayout();
                if (ActiveViewChanged != null)
                {
                    ActiveViewChanged(this, new SchedulerViewChangedEventArgs(oldView, ActiveView));
                }
            }
        }

        public SchedulerView ActiveView
        {
            // Any view type other than Week gives the day view here, so choosing Month, Timeline
            // or another type still shows days in rows. Telerik shows the view of the chosen type.
            get { return activeViewType == SchedulerViewType.Week ? (SchedulerView)weekView : dayView; }
        }

        /// <summary>
        /// Gives the culture of day names and of the first day of the week.
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                RefreshLayout();
            }
        }

        /// <summary>
        /// Date format of the day headers.
        /// </summary>
        public string HeaderFormat
        {
            get { return headerFormat; }
            set
            {
                headerFormat = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Format of the text shown in an appointment, given its start and end; null shows the times.
        /// </summary>
        public string AppointmentTitleFormat
        {
            get { return appointmentTitleFormat; }
            set
            {
                appointmentTitleFormat = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Shows a strip coloured by status at the left of each appointment.
        /// </summary>
        public bool ShowAppointmentStatus
        {
            get { return showAppointmentStatus; }
            set
            {
                showAppointmentStatus = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The view always shows the current week or day; the interval is kept as given.
        /// </summary>
        public DateTimeInterval AccessibleInterval { get; set; }

        /// <summary>
        /// The appointments are the ones added to Appointments; a data source is kept as given.
        /// </summary>
        public object DataSource { get; set; }

        /// <summary>
        /// Only stored: neither RefreshLayout nor OnPaint reads it, so Resource grouping lays
        /// nothing out per resource here. Telerik splits the view by resources.
        /// </summary>
        public GroupType GroupType { get; set; }

        /// <summary>
        /// No navigation elements are shown; a false value keeps it that way.
        /// </summary>
        public bool ShowNavigationElements { get; set; }

        internal DateTime CurrentDate { get; private set; }

        internal DayViewAppointmentsTable Table
        {
            get { return SchedulerElement.ViewElement.DataAreaElement.Table; }
        }

        internal IEvent SelectedAppointment
        {
            get { return selectedAppointment; }
            set
            {
                selectedAppointment = value;
                Invalidate();
            }
        }

        public SchedulerWeekView GetWeekView()
        {
            return ActiveView as SchedulerWeekView;
        }

        /// <summary>
        /// Places the header, ruler, cells (made anew when the view's days or rows change) and one
        /// element per day for each appointment.
        /// </summary>
        internal void RefreshLayout()
        {
            SchedulerDayViewBase view = (SchedulerDayViewBase)ActiveView;
            SchedulerDayViewElement viewElement = SchedulerElement.ViewElement;
            DayViewDataAreaElement dataArea = viewElement.DataAreaElement;
            DayViewAppointmentsTable table = dataArea.Table;
            int minutes = (int)view.RangeFactor;
            int rows = 1440 / minutes;
            DateTime start = view.StartDate;
            List<SchedulerCellElement> cells = SchedulerUIHelper.GetCells(this);
            if (cells.Count != rows * view.DayCount || cells[0].Date != start)
            {
                table.Children.Clear();
                for (int i = 0; i < rows * view.DayCount; i++)
                {
                    table.Children.Add(new SchedulerCellElement(start.AddDays(i / rows).AddMinutes(i % rows * minutes), (i % rows + 1) * minutes % 60 == 0));
                }
                cells = SchedulerUIHelper.GetCells(this);
            }

            Padding padding = RootElement.Padding;
            Rectangle bounds = new Rectangle(padding.Left, padding.Top, Math.Max(0, ClientSize.Width - padding.Horizontal), Math.Max(0, ClientSize.Height - padding.Vertical));
            int headerHeight = Font.Height + 8;
            int dataWidth = Math.Max(0, bounds.Width - scrollBar.Width);
            rowHeight = Font.Height + 6;
            viewElement.BoundingRectangle = bounds;
            viewElement.HeaderElement.HeaderHeight = headerHeight;
            viewElement.HeaderElement.BoundingRectangle = new Rectangle(view.RulerWidth, 0, Math.Max(0, dataWidth - view.RulerWidth), headerHeight);
            dataArea.BoundingRectangle = new Rectangle(0, headerHeight, dataWidth, Math.Max(0, bounds.Height - headerHeight));
            dataArea.Ruler.BoundingRectangle = new Rectangle(0, 0, view.RulerWidth, dataArea.BoundingRectangle.Height);
            table.BoundingRectangle = new Rectangle(view.RulerWidth, 0, Math.Max(0, dataWidth - view.RulerWidth), dataArea.BoundingRectangle.Height);
            columnWidth = table.BoundingRectangle.Width / view.DayCount;

            scrollBar.Bounds = new Rectangle(bounds.Right - scrollBar.Width, bounds.Top + headerHeight, scrollBar.Width, dataArea.BoundingRectangle.Height);
            scrollBar.Maximum = rows * rowHeight - 1;
            scrollBar.SmallChange = rowHeight;
            scrollBar.LargeChange = Math.Max(1, table.BoundingRectangle.Height);
            int scroll = scrollBar.Value;

            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].BoundingRectangle = new Rectangle(i / rows * columnWidth, i % rows * rowHeight - scroll, columnWidth, rowHeight);
            }

            while (table.Children.Count > cells.Count)
            {
                table.Children.RemoveAt(table.Children.Count - 1);
            }
            foreach (Appointment appointment in Appointments)
            {
                TimeSpan offset = movedElement != null && movedElement.Appointment == appointment ? moveOffset : TimeSpan.Zero;
                for (int day = 0; day < view.DayCount; day++)
                {
                    DateTime dayStart = start.AddDays(day);
                    DateTime segmentStart = appointment.Start + offset > dayStart ? appointment.Start + offset : dayStart;
                    DateTime segmentEnd = appointment.End + offset < dayStart.AddDays(1) ? appointment.End + offset : dayStart.AddDays(1);
                    if (segmentEnd <= segmentStart)
                    {
                        continue;
                    }
                    int top = (int)((segmentStart - dayStart).TotalMinutes * rowHeight / minutes) - scroll;
                    int bottom = (int)((segmentEnd - dayStart).TotalMinutes * rowHeight / minutes) - scroll;
                    AppointmentElement element = new AppointmentElement(appointment, segmentStart, segmentEnd, view);
                    element.BoundingRectangle = new Rectangle(day * columnWidth + 2, top, Math.Max(0, columnWidth - 8), bottom - top);
                    table.Children.Add(element);
                }
            }
            if (selectedAppointment != null && !Appointments.Contains((Appointment)selectedAppointment))
            {
                selectedAppointment = null;
            }
            Invalidate();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            RefreshLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RefreshLayout();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RefreshLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            SchedulerDayViewBase view = (SchedulerDayViewBase)ActiveView;
            SchedulerDayViewElement viewElement = SchedulerElement.ViewElement;
            Rectangle header = viewElement.HeaderElement.ControlBoundingRectangle;
            using (Pen pen = new Pen(Color.FromArgb(200, 200, 200)))
            {
                for (int day = 0; day < view.DayCount; day++)
                {
                    Rectangle dayHeader = new Rectangle(header.Left + day * columnWidth, header.Top, columnWidth, header.Height);
                    TextRenderer.DrawText(g, view.StartDate.AddDays(day).ToString(HeaderFormat, Culture), Font, dayHeader, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    g.DrawRectangle(pen, dayHeader.Left, dayHeader.Top, dayHeader.Width - 1, dayHeader.Height - 1);
                }
            }

            DayViewDataAreaElement dataArea = viewElement.DataAreaElement;
            g.SetClip(dataArea.ControlBoundingRectangle);
            foreach (SchedulerCellElement cell in SchedulerUIHelper.GetCells(this))
            {
                Rectangle r = cell.ControlBoundingRectangle;
                if (!r.IntersectsWith(dataArea.ControlBoundingRectangle))
                {
                    continue;
                }
                TimeSpan time = cell.Date.TimeOfDay;
                bool workTime = time >= view.WorkTime.Start && time < view.WorkTime.End;
                using (SolidBrush brush = new SolidBrush(cell.Selected ? Color.FromArgb(190, 215, 245) : workTime ? Color.White : Color.FromArgb(240, 240, 240)))
                using (Pen right = new Pen(cell.BorderRightColor))
                {
                    g.FillRectangle(brush, r);
                    g.DrawLine(right, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                }
                if (cell.BorderBottomWidth > 0)
                {
                    using (Pen bottom = new Pen(cell.BorderBottomColor, cell.BorderBottomWidth))
                    {
                        g.DrawLine(bottom, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                    }
                }
            }
            dataArea.Ruler.Paint(g, rowHeight, scrollBar.Value);

            Color[] statusColors = { Color.White, Color.LightBlue, Color.RoyalBlue, Color.Purple };
            foreach (AppointmentElement element in SchedulerUIHelper.GetAppointmentElements(this))
            {
                Rectangle r = element.ControlBoundingRectangle;
                if (r.Width <= 0 || r.Height <= 0)
                {
                    continue;
                }
                Appointment appointment = (Appointment)element.Appointment;
                AppointmentBackgroundInfo background = Backgrounds.Find(b => b.Id == appointment.BackgroundId) ?? Backgrounds[0];
                using (LinearGradientBrush brush = new LinearGradientBrush(r, background.BackColor, background.BackColor2, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, r);
                }
                if (ShowAppointmentStatus)
                {
                    using (SolidBrush brush = new SolidBrush(statusColors[(int)appointment.Status]))
                    {
                        g.FillRectangle(brush, r.Left, r.Top, 5, r.Height);
                    }
                }
                bool selected = appointment == selectedAppointment;
                using (Pen pen = new Pen(selected ? Color.Black : Color.Gray, selected ? 2 : 1))
                {
                    g.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);
                }
                string title = string.Format(Culture, AppointmentTitleFormat ?? "{0:t} - {1:t}", appointment.Start, appointment.End);
                TextRenderer.DrawText(g, title, Font, Rectangle.Inflate(r, -3, -2), ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
            g.ResetClip();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            RadElement element = HitTest(e.Location);
            AppointmentElement appointmentElement = element as AppointmentElement;
            SchedulerCellElement cell = element as SchedulerCellElement;
            if (appointmentElement != null)
            {
                SchedulerUIHelper.ResetCellsSelection(this);
                SelectedAppointment = appointmentElement.Appointment;
            }
            if (e.Button == MouseButtons.Left && appointmentElement != null)
            {
                Rectangle r = appointmentElement.ControlBoundingRectangle;
                if (e.Y >= r.Bottom - ResizeGrip && appointmentElement.End == appointmentElement.Appointment.End)
                {
                    resizing = SchedulerElement.ResizeBehavior;
                    resizing.BeginResize(appointmentElement, false);
                }
                else if (e.Y < r.Top + ResizeGrip && appointmentElement.Start == appointmentElement.Appointment.Start)
                {
                    resizing = SchedulerElement.ResizeBehavior;
                    resizing.BeginResize(appointmentElement, true);
                }
                else
                {
                    movedElement = appointmentElement;
                    moveStartCell = CellAt(e.Location);
                    moveOffset = TimeSpan.Zero;
                }
            }
            else if (cell != null && (e.Button == MouseButtons.Left || !cell.Selected))
            {
                SelectedAppointment = null;
                anchorCell = e.Button == MouseButtons.Left ? cell : null;
                SelectCells(cell, cell);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (resizing != null)
            {
                resizing.Resize(CellAt(e.Location));
            }
            else if (movedElement != null)
            {
                moveOffset = CellAt(e.Location).Date - moveStartCell.Date;
                RefreshLayout();
            }
            else if (anchorCell != null)
            {
                SelectCells(anchorCell, CellAt(e.Location));
            }
            else
            {
                RadElement element = HitTest(e.Location);
                AppointmentElement appointmentElement = element as AppointmentElement;
                Rectangle r = appointmentElement == null ? Rectangle.Empty : appointmentElement.ControlBoundingRectangle;
                Cursor = appointmentElement != null && (e.Y >= r.Bottom - ResizeGrip || e.Y < r.Top + ResizeGrip) ? Cursors.SizeNS : Cursors.Default;
                UpdateToolTip(element);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                IEvent moved = movedElement == null ? null : movedElement.Appointment;
                TimeSpan offset = moveOffset;
                EndDrag();
                if (moved != null && offset != TimeSpan.Zero)
                {
                    moved.Start += offset;
                    moved.End += offset;
                }
                RefreshLayout();
            }
            else if (e.Button == MouseButtons.Right)
            {
                SchedulerContextMenuShowingEventArgs args = new SchedulerContextMenuShowingEventArgs(HitTest(e.Location));
                if (ContextMenuShowing != null)
                {
                    ContextMenuShowing(this, args);
                }
                if (!args.Cancel && args.ContextMenu != null)
                {
                    args.ContextMenu.Show(this, e.Location);
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            EndDrag();
            RefreshLayout();
            AppointmentElement element = HitTest(e.Location) as AppointmentElement;
            // Raises the event only for an appointment under a left double-click, and no dialog
            // opens afterwards. Telerik shows its edit dialog unless the handler cancels it, and
            // also opens one for a new appointment on an empty cell.
            if (e.Button == MouseButtons.Left && element != null && AppointmentEditDialogShowing != null)
            {
                AppointmentEditDialogShowing(this, new AppointmentEditDialogShowingEventArgs(element.Appointment));
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            int value = scrollBar.Value - e.Delta / 120 * 3 * rowHeight;
            scrollBar.Value = Math.Max(0, Math.Min(value, scrollBar.Maximum - scrollBar.LargeChange + 1));
            base.OnMouseWheel(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && selectedAppointment != null)
            {
                SchedulerUIHelper.DeleteAppointment(selectedAppointment, this);
            }
            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void EndDrag()
        {
            if (resizing != null)
            {
                resizing.EndResize();
            }
            resizing = null;
            movedElement = null;
            moveOffset = TimeSpan.Zero;
            anchorCell = null;
        }

        /// <summary>
        /// The appointment or cell under the point, else the ruler or header, else null.
        /// </summary>
        private RadElement HitTest(Point point)
        {
            SchedulerDayViewElement viewElement = SchedulerElement.ViewElement;
            if (Table.ControlBoundingRectangle.Contains(point))
            {
                for (int i = Table.Children.Count - 1; i >= 0; i--)
                {
                    if (Table.Children[i].ControlBoundingRectangle.Contains(point))
                    {
                        return Table.Children[i];
                    }
                }
            }
            if (viewElement.DataAreaElement.Ruler.ControlBoundingRectangle.Contains(point))
            {
                return viewElement.DataAreaElement.Ruler;
            }
            return viewElement.HeaderElement.ControlBoundingRectangle.Contains(point) ? viewElement.HeaderElement : null;
        }

        /// <summary>
        /// The cell nearest the point, for drags that leave the cells.
        /// </summary>
        private SchedulerCellElement CellAt(Point point)
        {
            List<SchedulerCellElement> cells = SchedulerUIHelper.GetCells(this);
            int days = ((SchedulerDayViewBase)ActiveView).DayCount;
            int rows = cells.Count / days;
            Rectangle table = Table.ControlBoundingRectangle;
            int column = Math.Max(0, Math.Min(days - 1, (point.X - table.Left) / Math.Max(1, columnWidth)));
            int row = Math.Max(0, Math.Min(rows - 1, (point.Y - table.Top + scrollBar.Value) / Math.Max(1, rowHeight)));
            return cells[column * rows + row];
        }

        private void SelectCells(SchedulerCellElement from, SchedulerCellElement to)
        {
            DateTime first = from.Date < to.Date ? from.Date : to.Date;
            DateTime last = from.Date < to.Date ? to.Date : from.Date;
            foreach (SchedulerCellElement cell in SchedulerUIHelper.GetCells(this))
            {
                cell.Selected = cell.Date >= first && cell.Date <= last;
            }
            Invalidate();
        }

        private void UpdateToolTip(RadElement element)
        {
            if (element == hoveredElement)
            {
                return;
            }
            hoveredElement = element;
            ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs();
            if (AllowToolTips && element != null && ToolTipTextNeeded != null)
            {
                ToolTipTextNeeded(element, args);
            }
            toolTip.SetToolTip(this, args.ToolTipText);
        }
    }
}
