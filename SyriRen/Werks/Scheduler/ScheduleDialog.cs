/*
 * Provides a modal editor for a weekly schedule on a RadScheduler week view, where each
 * appointment is a busy span and the result is kept as minute offsets from the start of the
 * displayed week. On Load, the spans of Schedule become appointments, or a default name is shown
 * when Schedule is null. Mouse selections and context-menu commands then add, copy, paste, edit
 * and delete appointments. Each addition or duration change restarts a 10 ms timer whose tick
 * merges the changed appointment with any it overlaps or touches, then reapplies a midnight
 * workaround that stores an end of exactly 00:00 as 23:59:19 of the day before. Save turns
 * appointments back into clamped minute offsets and passes the schedule to G.ScheduleDomainModel,
 * as Delete does for removal; both set DialogResult only when the call succeeds.
 */
namespace SyriRen.Werks.Scheduler
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Globalization;
   using System.IO;
   using System.Windows.Forms;
   using Telerik.WinControls;
   using Telerik.WinControls.UI;
   using Telerik.WinControls.UI.Scheduler;
   using SyriRen.Controls;
   using SyriRen.Logging;
   using SyriRen.Werks.Properties;
   
   public class ScheduleDialog : Form
   {
      /// <summary>
      /// Offsets are minutes from the view's start date, so a schedule spans 0 through 10080
      /// minutes (7 × 24 × 60); SaveToSchedule clamps every span into this range.
      /// </summary>
      const int _minStartTime = 0;
      const int _maxStopTime = 10080;
      const int _secondsInAMinute = 60;
      /// <summary>
      /// 60 − 19 = 41 seconds: subtracting it from a 00:00 end gives 23:59:19, and adding it back
      /// to 23:59:19 restores 00:00. The constant refers to one declared after it, which C#
      /// constants allow.
      /// </summary>
      const int _midnightWorkAroundAdjust = _secondsInAMinute - _midnightWorkAroundSeconds;
      /// <summary>
      /// An end whose seconds equal 19 is treated as carrying the midnight workaround by
      /// AdjustEndToWorkaroundMidnightIssue, SaveToSchedule and the tooltip handler.
      /// </summary>
      const int _midnightWorkAroundSeconds = 19;

      /// <summary>
      /// Appointment under the pointer when the appointment menu opened; set in
      /// RadScheduler_ContextMenuShowing and cleared by each menu command after use.
      /// </summary>
      AppointmentElement m_appointmentElementForContextMenu;
      /// <summary>
      /// Cell under the pointer when the cell menu opened; New and Paste read it and then clear it.
      /// </summary>
      SchedulerCellElement m_cellElementForContextMenu;
      /// <summary>
      /// Schedule being edited, where null means a new one. InitializeFromSchedule reads it on
      /// Load, so it must be assigned before the form loads; SaveToSchedule creates it when null
      /// and rewrites its name and spans.
      /// </summary>
      public ScheduleInfo Schedule;
      /// <summary>
      /// Length taken by Copy; zero means nothing has been copied and keeps both Paste items
      /// disabled.
      /// </summary>
      TimeSpan m_copiedAppointmentDuration = TimeSpan.Zero;
      /// <summary>
      /// Zero time of day, compared with TimeOfDay to detect an end of exactly midnight.
      /// </summary>
      readonly TimeSpan _midnight = new TimeSpan(0);

      IContainer components;
      Panel SchedulePanel;
      TableLayoutPanel ButtonTableLayoutPanel;
      Button ButtonCancel;
      Button ButtonSave;
      Button ButtonDelete;
      Label TitleLabel;
      Label SubTitleLabel;
      TableLayoutPanel ScheduleNameTableLayoutPanel;
      Label ScheduleNameLabel;
      TextBox ScheduleNameTextBox;
      Label InstructionsLabel;
      RadScheduler RadScheduler;
      RadThemeManager RadThemeManager;
      System.Windows.Forms.Timer AppointmentMergeCheckTimer;
      RadContextMenu AppointmentContextMenu;
      RadMenuItem DeleteMenuItem;
      RadMenuItem CopyMenuItem;
      RadContextMenu CellContextMenu;
      RadMenuItem NewMenuItem;
      RadMenuItem PasteMenuItem;
      RadMenuItem EditMenuItem;
      RadMenuItem PasteOnTopMenuItem;
      RadMenuSeparatorItem Separator1MenuItem;

      /// <summary>
      /// Controls are built first because InitializeScheduleControl reads LoadedThemes[0], the menu
      /// items and the scheduler created in InitializeComponent.
      /// </summary>
      public ScheduleDialog()
      {
         InitializeComponent();
         InitializeScheduleControl();
      }

      void InitializeScheduleControl()
      {
         // Initialize from theme.
         string themeFile = Path.Combine(G.GetExecutableDirectory(), "CommanderSchedulerTheme.xml");
         // With a theme file next to the executable, the embedded theme source added in
         // InitializeComponent is switched to file storage and reloaded, so the file replaces the
         // built-in theme.
         if (File.Exists(themeFile))
         {
            ThemeSource themeSource = RadThemeManager.LoadedThemes[0];
            themeSource.StorageType = ThemeStorageType.File;
            themeSource.ThemeLocation = themeFile;
            themeSource.ReloadThemeFromStorage();
         }
            
         // Start the week on Sunday, regardless of locale.
         CultureInfo cultureInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();
         // Spans are minute offsets from ActiveView.StartDate, so the first day of the week
         // decides what offset 0 means; the culture is cloned because CurrentCulture may be
         // read-only.
         cultureInfo.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Sunday;
         RadScheduler.Culture = (CultureInfo) cultureInfo;

         // Initialization based on view.
         SchedulerWeekView schedulerWeekView = RadScheduler.GetWeekView();
         if (schedulerWeekView != null)
         {
            schedulerWeekView.ShowAllDayArea = false;
            schedulerWeekView.WorkTime = new TimeInterval(new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0));
         }
         
         RadScheduler.AppointmentTitleFormat = " ";

         ((SchedulerDayViewBase) RadScheduler.ActiveView).RangeFactor = ScaleRange.HalfHour;
         
         // InitializeRuler and the lines above cast ActiveView to SchedulerDayViewBase, which
         // relies on the week view chosen in InitializeComponent.
         InitializeRuler();

         // The second entry in the scheduler's background list is restyled as a gray gradient.
         AppointmentBackgroundInfo nonWorkingHourBackground = RadScheduler.Backgrounds[1] as AppointmentBackgroundInfo;
         nonWorkingHourBackground.BackColor = Color.FromArgb(208, 208, 208);
         nonWorkingHourBackground.BackColor2 = Color.FromArgb(162, 162, 162);
         
         // Collection changes drive both the merge timer and whether Save is enabled.
         RadScheduler.Appointments.CollectionChanged += new Telerik.WinControls.Data.NotifyCollectionChangedEventHandler(Appointments_CollectionChanged);
         EditMenuItem.Click += new EventHandler(EditMenuItem_Click);
         CopyMenuItem.Click += new EventHandler(CopyMenuItem_Click);
         DeleteMenuItem.Click += new EventHandler(DeleteMenuItem_Click);
         NewMenuItem.Click += new EventHandler(NewMenuItem_Click);
         PasteMenuItem.Click += new EventHandler(PasteMenuItem_Click);
         PasteOnTopMenuItem.Click += new EventHandler(PasteOnTopMenuItem_Click);
         CellContextMenu.DropDownClosed += new EventHandler(CellContextMenu_DropDownClosed);
         // ActiveViewChanged reinstalls this behavior if a view change puts another one in its
         // place.
         RadScheduler.SchedulerElement.ResizeBehavior = new CustomResizeBehavior(RadScheduler);
         RadScheduler.ActiveViewChanged += new EventHandler<SchedulerViewChangedEventArgs>(ActiveViewChanged);
      }

      /// <summary>
      /// Sets the ruler scale, hides the current-time marker and installs a SchedulerRulerRenderer
      /// after first using it to measure the width the ruler needs.
      /// </summary>
      void InitializeRuler()
      {
         // Custom renderer to restore border around left bottom ruler corner.
         
         // Adjust ruler.
         ((SchedulerDayViewBase) RadScheduler.ActiveView).RulerScaleSize = 6;
         
         SchedulerDayViewElement schedulerDayViewElement = RadScheduler.SchedulerElement.ViewElement as SchedulerDayViewElement;
         RulerPrimitive ruler = schedulerDayViewElement.DataAreaElement.Ruler;
         ruler.ShowCurrentTime = false;
         
         SchedulerRulerRenderer rulerRenderer = new SchedulerRulerRenderer(ruler);

         using (Graphics graphics = RadScheduler.CreateGraphics())
         {
            // A quarter of the scheduler width is passed to the measurement, and the result is
            // applied only when it is wider than the current ruler, so the ruler is never narrowed
            // here.
            int desiredRulerWidth = rulerRenderer.CalculateDesiredRulerWidth(graphics, RadScheduler.Width / 4);
            if (desiredRulerWidth > ruler.RulerWidth)
            {
               ((SchedulerDayViewBase) RadScheduler.ActiveView).RulerWidth = desiredRulerWidth;
            }
         }
         
         ruler.RulerRenderer = rulerRenderer;
      }

      /// <summary>
      /// Gives the last cell of each day a 1-pixel bottom border in its right-border color. A
      /// cell's stop is its Date plus the range factor in minutes; with 30, the 23:30 cell stops at
      /// 00:00 and is the one marked.
      /// </summary>
      void InitializeBottomRowBorder()
      {
         int rangeMinutes = (int) ((SchedulerDayViewBase) RadScheduler.ActiveView).RangeFactor;
         DateTime start = RadScheduler.ActiveView.StartDate;

         // Set border color and width on each bottom cell.
         foreach (SchedulerCellElement cell in SchedulerUIHelper.GetCells(RadScheduler))
         {
            // Look at stop time, not cell start time.
            DateTime displayedCellStop = cell.Date;
            DateTime actualCellStop = displayedCellStop.AddMinutes(rangeMinutes);
            TimeSpan actualCellStopTimeOfDay = actualCellStop.TimeOfDay;
            if (actualCellStopTimeOfDay.CompareTo(_midnight) == 0)
            {
               cell.BorderBottomColor = cell.BorderRightColor;
               cell.BorderBottomWidth = 1f;
            }
         }
      }

      /// <summary>
      /// Borders come before the spans are loaded; both need the view's cells and start date, and
      /// InitializeFromSchedule needs Schedule assigned by the caller.
      /// </summary>
      void ScheduleDialog_Load(object sender, EventArgs e)
      {
         InitializeBottomRowBorder();
         InitializeFromSchedule();
      }
      
      void Appointments_CollectionChanged(object sender, Telerik.WinControls.Data.NotifyCollectionChangedEventArgs e)
      {
         if (e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.Add ||
             (e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.ItemChanged &&
              e.PropertyName == "Duration"))
         {
            // Only the first new item is queued, and Tag holds a single appointment, so a second
            // event before the tick replaces the first.
            if (e.NewItems.Count > 0)
            {
               Appointment newOrUpdatedAppointment = (Appointment) e.NewItems[0];
               AppointmentMergeCheckTimer.Tag = newOrUpdatedAppointment;
               if (AppointmentMergeCheckTimer.Enabled)
               {
                  AppointmentMergeCheckTimer.Stop();
               }
               // Stopping and starting resets the 10 ms interval, so the merge runs once after a
               // burst of changes, outside the scheduler's own event, on the last appointment
               // reported.
               AppointmentMergeCheckTimer.Start();
            }
         }
         
         if (e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.Add ||
             e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.Batch ||
             e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.Remove ||
             e.Action == Telerik.WinControls.Data.NotifyCollectionChangedAction.Reset)
         {
            // Save stays disabled while the scheduler holds no appointments.
            ButtonSave.Enabled = RadScheduler.Appointments.Count > 0;
         }
      }

      /// <summary>
      /// The merge compares true-midnight ends and may set End to an exact midnight, so the
      /// workaround has to be reapplied after it.
      /// </summary>
      void AppointmentMergeCheckTimer_Tick(object sender, EventArgs e)
      {
         AppointmentMergeCheckTimer.Stop();
         
         Appointment newOrUpdatedAppointment = (Appointment) AppointmentMergeCheckTimer.Tag;
         MergeAppointmentWithOverlappingAppointments(newOrUpdatedAppointment);
         AdjustEndToWorkaroundMidnightIssue(newOrUpdatedAppointment);
      }
      
      /// <summary>
      /// Cases: an end of exactly 00:00 loses 41 s (Tue 00:00 becomes Mon 23:59:19); seconds of 19
      /// not just before midnight gain 41 s (10:00:19 becomes 10:01:00); seconds of 59 lose 40 s
      /// (23:59:59 becomes 23:59:19). An end already at 23:59:19 and any other end are left as they
      /// are.
      /// </summary>
      void AdjustEndToWorkaroundMidnightIssue(Appointment newOrUpdatedAppointment)
      {
         DateTime end = newOrUpdatedAppointment.End;
         TimeSpan endTimeOfDay = end.TimeOfDay;

         if (endTimeOfDay.CompareTo(_midnight) == 0)
         {
            // Workaround to represent true midnight endTimeOfDay in the scheduler.
            newOrUpdatedAppointment.End = end.AddSeconds(-_midnightWorkAroundAdjust);
         }
         else
         {
            if (end.Second == _midnightWorkAroundSeconds)
            {
               // Restore workaround when clicking on Save button.
               if (end.AddSeconds(_midnightWorkAroundAdjust).TimeOfDay.CompareTo(_midnight) != 0)
               {
                  newOrUpdatedAppointment.End = end.AddSeconds(_midnightWorkAroundAdjust);
               }
            }
            else if (end.Second == 59)
            {
               // Second : 59 is set after cell context menu "Paste on top" action.
               newOrUpdatedAppointment.End = end.AddSeconds(-(_secondsInAMinute - 1 - _midnightWorkAroundSeconds));
            }
         }
      }

      void EditMenuItem_Click(object sender, EventArgs e)
      {
         if (m_appointmentElementForContextMenu != null)
         {
            // ShowEditDialog does nothing when the appointment has no element inside the current
            // week.
            ShowEditDialog(m_appointmentElementForContextMenu.Appointment);
            m_appointmentElementForContextMenu = null;
         }
      }

      void CopyMenuItem_Click(object sender, EventArgs e)
      {
         if (m_appointmentElementForContextMenu != null)
         {
            // Only the duration is kept; both Paste commands place it at a new start.
            m_copiedAppointmentDuration = m_appointmentElementForContextMenu.Appointment.Duration;
            m_appointmentElementForContextMenu = null;
         }
      }

      /// <summary>
      /// Adds a span that starts where the clicked appointment starts and lasts the copied
      /// duration. The new appointment is the one the merge timer reports, so the merge keeps it,
      /// deletes the appointment underneath and stretches the new one over their union.
      /// </summary>
      void PasteOnTopMenuItem_Click(object sender, EventArgs e)
      {
         if (m_appointmentElementForContextMenu != null)
         {
            DateTime start = m_appointmentElementForContextMenu.Start;
            DateTime end = m_appointmentElementForContextMenu.Start;
            AddNewScheduleSpan(start, end.Add(m_copiedAppointmentDuration));
            m_appointmentElementForContextMenu = null;
         }
      }

      void DeleteMenuItem_Click(object sender, EventArgs e)
      {
         if (m_appointmentElementForContextMenu != null)
         {
            SchedulerUIHelper.DeleteAppointment(m_appointmentElementForContextMenu.Appointment, RadScheduler);
            m_appointmentElementForContextMenu = null;
         }
      }

      /// <summary>
      /// Adds a two-hour span starting at the clicked cell.
      /// </summary>
      void NewMenuItem_Click(object sender, EventArgs e)
      {
         if (m_cellElementForContextMenu != null)
         {
            DateTime start = m_cellElementForContextMenu.Date;
            DateTime end = m_cellElementForContextMenu.Date;
            AddNewScheduleSpan(start, end.AddHours (2));
            m_cellElementForContextMenu = null;
         }
      }
      
      void PasteMenuItem_Click(object sender, EventArgs e)
      {
         if (m_cellElementForContextMenu != null)
         {
            DateTime start = m_cellElementForContextMenu.Date;
            DateTime end = m_cellElementForContextMenu.Date;
            AddNewScheduleSpan(start, end.Add(m_copiedAppointmentDuration));
            m_cellElementForContextMenu = null;
         }
      }
      
      /// <summary>
      /// Clears the cell selection left by the right-click once the menu closes; the dates are only
      /// used to learn whether any cell is selected.
      /// </summary>
      void CellContextMenu_DropDownClosed(object sender, EventArgs e)
      {
         DateTime start = DateTime.MaxValue;
         DateTime stop = DateTime.MinValue;
         if (GetSelectedDates(out start, out stop))
         {
            SchedulerUIHelper.ResetCellsSelection(RadScheduler);
         }
      }
         
      /// <summary>
      /// The menu is chosen by element type, and each Paste item is enabled only once something has
      /// been copied.
      /// </summary>
      void RadScheduler_ContextMenuShowing(object sender, SchedulerContextMenuShowingEventArgs e)
      {
         if (e.Element is AppointmentElement)
         {
            m_appointmentElementForContextMenu = e.Element as AppointmentElement;
            PasteOnTopMenuItem.Enabled = m_copiedAppointmentDuration != TimeSpan.Zero;
            e.ContextMenu = AppointmentContextMenu.DropDown;
         }
         else if (e.Element is SchedulerCellElement)
         {
            m_cellElementForContextMenu = e.Element as SchedulerCellElement;
            PasteMenuItem.Enabled = m_copiedAppointmentDuration != TimeSpan.Zero;
            e.ContextMenu = CellContextMenu.DropDown;
         }
         else
         {
            // No context menu (i.e. element can be header cells, ruler cells, toolbar elements etc.).
            e.Cancel = true;
         }
      }

      /// <summary>
      /// The built-in dialog is cancelled and replaced by ShowEditDialog, which first clamps the
      /// appointment to the displayed week.
      /// </summary>
      void RadScheduler_AppointmentEditDialogShowing(object sender, AppointmentEditDialogShowingEventArgs e)
      {
         e.Cancel = true;
         ShowEditDialog(e.Appointment);
      }

      /// <summary>
      /// A left mouse-up turns the current cell selection into a new span. For example, a single
      /// 30-minute cell at 09:00 gives 09:00–09:30 from GetSelectedDates, which is stretched to
      /// 09:00–10:00.
      /// </summary>
      void RadScheduler_MouseUp(object sender, MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Left)
         {
            DateTime start = DateTime.MaxValue;
            DateTime stop = DateTime.MinValue;
            if (GetSelectedDates(out start, out stop))
            {
               // Set default of one hour for a click rather than a drag.
               if (stop.Subtract(start).TotalHours < 1)
               {
                  stop = start.AddHours(1);
               }
               
               AddNewScheduleSpan(start, stop);
            }
         }
      }
      
      void ButtonDelete_Click(object sender, EventArgs e)
      {
         DialogResult result = MessageBox.Show(this, SchedulerResources.DeleteScheduleConfirmation, SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
         if (result == DialogResult.OK)
         {
            bool deleteScheduleSuccess = false;
            using (WaitCursor waitCursor = new WaitCursor())
            {
               // The wait cursor covers only the domain call; on success the dialog closes with
               // Abort.
               deleteScheduleSuccess = G.ScheduleDomainModel.DeleteSchedule(Schedule);
            }
            if (!deleteScheduleSuccess)
            {
               MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, SchedulerResources.ScheduleCommitDeleteProblemMessage, ScheduleNameTextBox.Text), SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
               // The result is set only here: Mono closes a modal form as soon as its DialogResult
               // is set, so a refused delete leaves it unset and the dialog stays open.
               DialogResult = DialogResult.Abort;
            }
         }
      }
      
      void ButtonSave_Click(object sender, EventArgs e)
      {
         // The trimmed name is written back into the box, so SaveToSchedule stores it without
         // surrounding spaces.
         string newScheduleName = ScheduleNameTextBox.Text.Trim();
         
         if (!string.IsNullOrEmpty(newScheduleName))
         {
            ScheduleNameTextBox.Text = newScheduleName;

            ScheduleStatusCode result = ScheduleStatusCode.ErrorUnknown;
            
            string originalScheduleName = "";
            if (Schedule != null)
            {
               originalScheduleName = Schedule.Name;
            }
            
            using (WaitCursor waitCursor = new WaitCursor())
            {
               result = SaveToSchedule();
            }
            
            if (result != ScheduleStatusCode.Success)
            {
               if (result == ScheduleStatusCode.DuplicateScheduleName)
               {
                  MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, SchedulerResources.ScheduleNameDuplicateError, newScheduleName), SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                  // SaveToSchedule wrote the refused name into Schedule before saving, so it is
                  // rolled back here. A new schedule has no original name and keeps the refused
                  // one until the next Save overwrites it.
                  if (Schedule != null && !string.IsNullOrEmpty(originalScheduleName))
                  {
                     Schedule.Name = originalScheduleName;
                  }
               }
               else if (result == ScheduleStatusCode.InvalidCurrentPassword)
               {
                  MessageBox.Show(this, Resources.AccountCredentialsChanged,
                                  SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OK,
                                  MessageBoxIcon.Error);
               }
               else
               {
                  MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, SchedulerResources.ScheduleCommitSaveProblemMessage, newScheduleName), SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
               }
            }
            else
            {
               // Set only once the save succeeded, as with Delete, so a refused name keeps the
               // dialog open with its edits.
               DialogResult = DialogResult.OK;
            }
         }
         else
         {
            MessageBox.Show(this, SchedulerResources.ScheduleNameRequiredConfirmation, SchedulerResources.ScheduleConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            ScheduleNameTextBox.Focus();
         }
      }

      /// <summary>
      /// Rebuilds appointments from minute offsets. For example, Start 60 and Stop 1440 give first
      /// day 01:00 to second day 00:00, which is stored as first day 23:59:19.
      /// </summary>
      void InitializeFromSchedule()
      {
         if (Schedule == null)
         {
            // Add new.
            ScheduleNameTextBox.Text = SchedulerResources.NewScheduleDefaultName;
            ButtonDelete.Enabled = false;
         }
         else
         {
            DateTime startOfWeek = RadScheduler.ActiveView.StartDate;
            ScheduleNameTextBox.Text = Schedule.Name;
            if (Schedule.Spans != null)
            {
               foreach (ScheduleSpanInfo scheduleSpanInfo in Schedule.Spans)
               {
                  DateTime start = startOfWeek.AddMinutes(scheduleSpanInfo.Start);
                  DateTime end = startOfWeek.AddMinutes(scheduleSpanInfo.Stop);

                  // Workaround true midnight issue.
                  TimeSpan endTimeOfDay = end.TimeOfDay;
                  if (endTimeOfDay.CompareTo(_midnight) == 0)
                  {
                     end = end.AddSeconds(-_midnightWorkAroundAdjust);
                  }

                  // Each add restarts the merge timer with the newest span, so after loading only
                  // the last span gets a merge pass.
                  AddNewScheduleSpan(start, end);
               }
            }
         }
      }
      
      /// <summary>
      /// Overwrites the name and replaces every span with the current appointments, then returns
      /// the domain model's status for the caller to report.
      /// </summary>
      ScheduleStatusCode SaveToSchedule()
      {
         if (Schedule == null)
         {
            // Assigning here means a failed first save leaves Schedule non-null, so a retry takes
            // the update branch.
            Schedule = new ScheduleInfo(ScheduleNameTextBox.Text, Guid.Empty, true, new SpanCollection());
         }
         else
         {
            Schedule.Name = ScheduleNameTextBox.Text;
         }
         
         Schedule.Spans.Clear();
         DateTime startOfWeek = RadScheduler.ActiveView.StartDate;
         foreach (Appointment appointment in RadScheduler.Appointments)
         {
            DateTime appointmentStart = appointment.Start;
            TimeSpan startDateTimeSpan = appointmentStart.Subtract(startOfWeek);
            DateTime appointmentEnd = appointment.End;
            TimeSpan endDateTimeSpan = appointmentEnd.Subtract(startOfWeek);
            
            // Adjust for true midnight workaround.
            if (endDateTimeSpan.Seconds == _midnightWorkAroundSeconds)
            {
               endDateTimeSpan = endDateTimeSpan.Add(new TimeSpan(0, 0, _midnightWorkAroundAdjust));
            }

            // The int casts drop partial minutes, and the clamps keep offsets between 0 and 10080
            // for spans reaching outside the week.
            int start = Math.Max((int) startDateTimeSpan.TotalMinutes, _minStartTime);
            int stop = Math.Min((int) endDateTimeSpan.TotalMinutes, _maxStopTime);
            Schedule.Spans.Add(new ScheduleSpanInfo(start, stop));
         }

         return G.ScheduleDomainModel.SaveSchedule(Schedule);
      }
      
      /// <summary>
      /// Finds the earliest and latest selected cells, starting from opposite extremes, so start
      /// &lt;= stop holds only if at least one cell is selected. Stop is moved to the end of the
      /// last cell: cells at 09:00 and 09:30 with a 30-minute range give 09:00–10:00.
      /// </summary>
      bool GetSelectedDates(out DateTime start, out DateTime stop)
      {
         start = DateTime.MaxValue;
         stop = DateTime.MinValue;
         
         SchedulerDayViewElement schedulerDayViewElement = RadScheduler.SchedulerElement.ViewElement as SchedulerDayViewElement;
         foreach (RadElement radElement in schedulerDayViewElement.DataAreaElement.Table.Children)
         {
            SchedulerCellElement cell = radElement as SchedulerCellElement;
            if (cell != null && cell.Selected)
            {
               if (cell.Date < start)
               {
                  start = cell.Date;
               }
					
               if (cell.Date > stop)
               {
                  stop = cell.Date;
               }
            }
         }

         if (start <= stop)
         {
            stop = stop.AddMinutes((int) ((SchedulerDayViewBase) RadScheduler.ActiveView).RangeFactor);
            return true;
         }

         return false;
      }

      /// <summary>
      /// Matches by reference and returns the first element of that appointment lying wholly
      /// between the view start and the end of its last day, or null if there is none.
      /// </summary>
      AppointmentElement GetAppointmentElementFromEvent(IEvent appointmentEvent)
      {
         DateTime viewStart = RadScheduler.ActiveView.StartDate;
         DateTime viewEnd = RadScheduler.ActiveView.EndDate.GetEndOfDay();

         List<AppointmentElement> appointmentElements = SchedulerUIHelper.GetAppointmentElements(RadScheduler);
         foreach (AppointmentElement appointmentElement in appointmentElements)
         {
            if (appointmentElement.Appointment == appointmentEvent)
            {
               if (viewStart.CompareTo(appointmentElement.Start) <= 0 && viewEnd.CompareTo(appointmentElement.End) >= 0)
               {
                  return appointmentElement;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Forces a layout pass so the elements reflect a changed start or end before the lookup.
      /// </summary>
      AppointmentElement GetUpdatedAppointmentElementFromEvent(IEvent appointment)
      {
         SchedulerDayViewElement schedulerDayViewElement = (SchedulerDayViewElement) RadScheduler.SchedulerElement.ViewElement;
         schedulerDayViewElement.DataAreaElement.UpdateLayout();
         return GetAppointmentElementFromEvent(appointment);
      }
      
      /// <summary>
      /// Adding raises CollectionChanged, which enables Save and queues the merge for this
      /// appointment; the new appointment is then shown selected.
      /// </summary>
      Appointment AddNewScheduleSpan(DateTime start, DateTime stop)
      {
         Appointment newAppointment = new Appointment(start, stop);
         newAppointment.Status = AppointmentStatus.Busy;
         newAppointment.BackgroundId = 2;
         
         RadScheduler.Appointments.Add(newAppointment);
         SchedulerUIHelper.ResetCellsSelection(RadScheduler);
         SchedulerUIHelper.SelectAppointment(RadScheduler, newAppointment, true);
         
         return newAppointment;
      }
      
      /// <summary>
      /// Clamps the appointment into [view start, view start + 7 days] and fetches its element
      /// again if either end moved. An Abort result from the edit dialog deletes the appointment.
      /// </summary>
      void ShowEditDialog(IEvent appointment)
      {
         AppointmentElement appointmentElement = GetAppointmentElementFromEvent(appointment);
         if (appointmentElement != null)
         {
            DateTime startDate = RadScheduler.ActiveView.StartDate;
            DateTime endDate = RadScheduler.ActiveView.StartDate.AddDays(7);

            bool needsUpdate = false;
            if (appointment.Start < startDate)
            {
               appointment.Start = startDate;
               needsUpdate = true;
            }

            if (appointment.End > endDate)
            {
               appointment.End = endDate;
               needsUpdate = true;
            }

            if (needsUpdate)
            {
               appointmentElement = GetUpdatedAppointmentElementFromEvent(appointment);
            }
            
            using (EditAppointmentDialogController appointmentDialogController = new EditAppointmentDialogController())
            {
               appointmentDialogController.EditAppointment(appointment, null);
               appointmentDialogController.SetRange(startDate, endDate);
               appointmentDialogController.SetActiveAppointmentElement(appointmentElement);
               appointmentDialogController.SetCulture(RadScheduler.Culture);
            
               DialogResult dialogResult = appointmentDialogController.ShowDialog();
               if (dialogResult == DialogResult.Abort)
               {
                  // Appointment deleted.
                  SchedulerUIHelper.DeleteAppointment(appointment, RadScheduler);
               }
            }
         }
      }
      
      /// <summary>
      /// Works on a copy so the scheduler's appointment is untouched, and normalizes every
      /// workaround form to a true midnight. For example, Mon 23:59:19 stays unchanged through the
      /// adjustment, then +41 s gives Tue 00:00; an original Tue 00:00 first becomes Mon 23:59:19
      /// and then returns to Tue 00:00.
      /// </summary>
      Appointment PrepareAppointmentToMerge(Appointment original)
      {
         Appointment appointment = new Appointment(original.Start, original.End);
         AdjustEndToWorkaroundMidnightIssue(appointment);
         DateTime end = appointment.End;
         DateTime endNoWorkaround = end.AddSeconds(_midnightWorkAroundAdjust);
         TimeSpan endnoWorkaroundTimeOfDay = endNoWorkaround.TimeOfDay;
         if (endnoWorkaroundTimeOfDay.CompareTo(_midnight) == 0)
         {
            appointment.End = endNoWorkaround;
         }

         return appointment;
      }

      /// <summary>
      /// Grows [minStart, maxEnd] from the changed appointment by absorbing other appointments,
      /// deletes them and gives their union to the changed one. Touching ends count, so 09:00–11:00
      /// next to 11:00–13:00 becomes 09:00–13:00.
      /// </summary>
      void MergeAppointmentWithOverlappingAppointments(Appointment newOrUpdatedAppointment)
      {
         Appointment appointment = PrepareAppointmentToMerge(newOrUpdatedAppointment);
         
         DateTime minStart = appointment.Start;
         DateTime maxEnd = appointment.End;
         
         List<Appointment> overlappingAppointments = new List<Appointment>();
         foreach (Appointment comparison in RadScheduler.Appointments)
         {
            if (newOrUpdatedAppointment != comparison)
            {
               Appointment comparisonAppointment = PrepareAppointmentToMerge(comparison);
               DateTime comparisonStart = comparisonAppointment.Start;
               DateTime comparisonEnd = comparisonAppointment.End;
               
               // This one covers the current start (start ≤ minStart ≤ end), so the range extends
               // left.
               if (comparisonStart <= minStart && comparisonEnd >= minStart)
               {
                  minStart = comparisonStart;
                  if (!overlappingAppointments.Contains(comparison))
                  {
                     overlappingAppointments.Add(comparison);
                  }
               }

               // This one covers the current end, so the range extends right.
               if (comparisonEnd >= maxEnd && comparisonStart <= maxEnd)
               {
                  maxEnd = comparisonEnd;
                  if (!overlappingAppointments.Contains(comparison))
                  {
                     overlappingAppointments.Add(comparison);
                  }
               }

               // This one lies wholly inside the range built so far.
               if (comparisonStart >= minStart && comparisonEnd <= maxEnd)
               {
                  if (!overlappingAppointments.Contains(comparison))
                  {
                     overlappingAppointments.Add(comparison);
                  }
               }
            }
         }

         // Deletion waits until after the loop because the loop enumerates
         // RadScheduler.Appointments itself.
         foreach (Appointment name in overlappingAppointments)
         {
            SchedulerUIHelper.DeleteAppointment(name, RadScheduler);
         }

         if (newOrUpdatedAppointment.Start != minStart)
         {
            newOrUpdatedAppointment.Start = minStart;
         }

         if (newOrUpdatedAppointment.End != maxEnd)
         {
            newOrUpdatedAppointment.End = maxEnd;
         }
      }

      /// <summary>
      /// Shows start and end with the workaround undone, so Sun 22:00–23:59:19 displays as Sun
      /// 22:00 to Mon 00:00. The dates then differ, which selects the multiple-day format.
      /// </summary>
      void RadScheduler_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
      {
         AppointmentElement appointmentElement = sender as AppointmentElement;
         if (appointmentElement != null)
         {
            DateTime start = appointmentElement.Appointment.Start;
            DateTime end = appointmentElement.Appointment.End;
            
            if (end.Second == _midnightWorkAroundSeconds)
            {
               end = end.AddSeconds(_midnightWorkAroundAdjust);
            }

            if (start.Date != end.Date)
            {
               e.ToolTipText = string.Format(CultureInfo.CurrentCulture, SchedulerResources.ScheduleTooltipMultipleDayTimeSpan, start, end);
            }
            else
            {
               e.ToolTipText = string.Format(CultureInfo.CurrentCulture, SchedulerResources.ScheduleTooltipSingleDayTimeSpan, start, end);
            }
         }
      }
      
      void ActiveViewChanged(object sender, SchedulerViewChangedEventArgs e)
      {
         // Reinstalls the custom resize behavior only when the view change has replaced it.
         if (!(RadScheduler.SchedulerElement.ResizeBehavior is CustomResizeBehavior))
         {
            RadScheduler.SchedulerElement.ResizeBehavior = new CustomResizeBehavior(RadScheduler);
         }
      }

      protected override void Dispose(bool disposing)
      {
         // The timer and both context menus were created with the components container, so
         // disposing it releases them as well.
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds and lays out the controls. The en-US culture set here is replaced in
      /// InitializeScheduleControl. The theme source added here becomes LoadedThemes[0]. Cancel
      /// closes through its DialogResult, while Save and Delete set DialogResult in code; Enter
      /// triggers Save through AcceptButton.
      /// </summary>
      void InitializeComponent()
      {
         components = new Container();
         ComponentResourceManager resources = new ComponentResourceManager(typeof(ScheduleDialog));
         DateTimeInterval accessibleInterval = new DateTimeInterval();
         ThemeSource themeSource = new ThemeSource();
         SchedulePanel = new Panel();
         RadScheduler = new RadScheduler();
         InstructionsLabel = new Label();
         ScheduleNameTableLayoutPanel = new TableLayoutPanel();
         ScheduleNameLabel = new Label();
         ScheduleNameTextBox = new TextBox();
         ButtonTableLayoutPanel = new TableLayoutPanel();
         ButtonCancel = new Button();
         ButtonSave = new Button();
         ButtonDelete = new Button();
         TitleLabel = new Label();
         SubTitleLabel = new Label();
         RadThemeManager = new RadThemeManager();
         AppointmentMergeCheckTimer = new System.Windows.Forms.Timer(components);
         AppointmentContextMenu = new RadContextMenu(components);
         EditMenuItem = new RadMenuItem();
         CopyMenuItem = new RadMenuItem();
         PasteOnTopMenuItem = new RadMenuItem();
         Separator1MenuItem = new RadMenuSeparatorItem();
         DeleteMenuItem = new RadMenuItem();
         CellContextMenu = new RadContextMenu(components);
         NewMenuItem = new RadMenuItem();
         PasteMenuItem = new RadMenuItem();
         SchedulePanel.SuspendLayout();
         ((ISupportInitialize) RadScheduler).BeginInit();
         ScheduleNameTableLayoutPanel.SuspendLayout();
         ButtonTableLayoutPanel.SuspendLayout();
         SuspendLayout();

         // SchedulePanel
         resources.ApplyResources(SchedulePanel, "SchedulePanel");
         SchedulePanel.BackColor = Color.White;
         SchedulePanel.Controls.Add(RadScheduler);
         SchedulePanel.Controls.Add(InstructionsLabel);
         SchedulePanel.Controls.Add(ScheduleNameTableLayoutPanel);
         SchedulePanel.Name = "SchedulePanel";

         // RadScheduler
         accessibleInterval.End = new DateTime(0);
         RadScheduler.AccessibleInterval = accessibleInterval;
         RadScheduler.ActiveViewType = SchedulerViewType.Week;
         RadScheduler.AllowToolTips = true;
         resources.ApplyResources(RadScheduler, "RadScheduler");
         RadScheduler.AppointmentTitleFormat = null;
         RadScheduler.Culture = new CultureInfo("en-US");
         RadScheduler.DataSource = null;
         RadScheduler.GroupType = GroupType.None;
         RadScheduler.HeaderFormat = "dddd";
         RadScheduler.Name = "RadScheduler";
         RadScheduler.RootElement.Padding = (System.Windows.Forms.Padding) resources.GetObject("RadScheduler.RootElement.Padding");
         RadScheduler.ShowAppointmentStatus = false;
         RadScheduler.ShowNavigationElements = false;
         RadScheduler.ThemeName = "CommanderSchedulerTheme";
         RadScheduler.MouseUp += new MouseEventHandler(RadScheduler_MouseUp);
         RadScheduler.ContextMenuShowing += new EventHandler<SchedulerContextMenuShowingEventArgs>(RadScheduler_ContextMenuShowing);
         RadScheduler.AppointmentEditDialogShowing += new EventHandler<AppointmentEditDialogShowingEventArgs>(RadScheduler_AppointmentEditDialogShowing);
         RadScheduler.ToolTipTextNeeded += new ToolTipTextNeededEventHandler(RadScheduler_ToolTipTextNeeded);

         // InstructionsLabel
         resources.ApplyResources(InstructionsLabel, "InstructionsLabel");
         InstructionsLabel.Name = "InstructionsLabel";

         // ScheduleNameTableLayoutPanel
         resources.ApplyResources(ScheduleNameTableLayoutPanel, "ScheduleNameTableLayoutPanel");
         ScheduleNameTableLayoutPanel.Controls.Add(ScheduleNameLabel, 0, 0);
         ScheduleNameTableLayoutPanel.Controls.Add(ScheduleNameTextBox, 2, 0);
         ScheduleNameTableLayoutPanel.Name = "ScheduleNameTableLayoutPanel";

         // ScheduleNameLabel
         resources.ApplyResources(ScheduleNameLabel, "ScheduleNameLabel");
         ScheduleNameLabel.Name = "ScheduleNameLabel";

         // ScheduleNameTextBox
         resources.ApplyResources(ScheduleNameTextBox, "ScheduleNameTextBox");
         ScheduleNameTextBox.Name = "ScheduleNameTextBox";

         // ButtonTableLayoutPanel
         resources.ApplyResources(ButtonTableLayoutPanel, "ButtonTableLayoutPanel");
         ButtonTableLayoutPanel.Controls.Add(ButtonCancel, 3, 0);
         ButtonTableLayoutPanel.Controls.Add(ButtonSave, 2, 0);
         ButtonTableLayoutPanel.Controls.Add(ButtonDelete, 0, 0);
         ButtonTableLayoutPanel.Name = "ButtonTableLayoutPanel";

         // ButtonCancel
         resources.ApplyResources(ButtonCancel, "ButtonCancel");
         ButtonCancel.DialogResult = DialogResult.Cancel;
         ButtonCancel.Name = "ButtonCancel";
         ButtonCancel.UseVisualStyleBackColor = true;

         // ButtonSave
         resources.ApplyResources(ButtonSave, "ButtonSave");
         ButtonSave.Name = "ButtonSave";
         ButtonSave.UseVisualStyleBackColor = true;
         ButtonSave.Click += new EventHandler(ButtonSave_Click);

         // ButtonDelete
         resources.ApplyResources(ButtonDelete, "ButtonDelete");
         ButtonDelete.Name = "ButtonDelete";
         ButtonDelete.UseVisualStyleBackColor = true;
         ButtonDelete.Click += new EventHandler(ButtonDelete_Click);

         // TitleLabel
         resources.ApplyResources(TitleLabel, "TitleLabel");
         TitleLabel.Name = "TitleLabel";

         // SubTitleLabel
         resources.ApplyResources(SubTitleLabel, "SubTitleLabel");
         SubTitleLabel.Name = "SubTitleLabel";

         // RadThemeManager
         themeSource.StorageType = ThemeStorageType.Resource;
         themeSource.ThemeLocation = "Scheduler.CommanderSchedulerTheme.xml";
         RadThemeManager.LoadedThemes.AddRange(new ThemeSource[] { themeSource });

         // AppointmentMergeCheckTimer
         AppointmentMergeCheckTimer.Interval = 10;
         AppointmentMergeCheckTimer.Tick += new EventHandler(AppointmentMergeCheckTimer_Tick);

         // AppointmentContextMenu
         AppointmentContextMenu.Items.AddRange(new RadItem[] { EditMenuItem, CopyMenuItem, PasteOnTopMenuItem, Separator1MenuItem, DeleteMenuItem });

         // EditMenuItem
         EditMenuItem.Image = Resources.Edit_16x16;
         EditMenuItem.Name = "EditMenuItem";
         resources.ApplyResources(EditMenuItem, "EditMenuItem");

         // CopyMenuItem
         CopyMenuItem.Image = Resources.Copy_16x16;
         CopyMenuItem.Name = "CopyMenuItem";
         resources.ApplyResources(CopyMenuItem, "CopyMenuItem");

         // PasteOnTopMenuItem
         PasteOnTopMenuItem.Image = Resources.Paste_16x16;
         PasteOnTopMenuItem.Name = "PasteOnTopMenuItem";
         resources.ApplyResources(PasteOnTopMenuItem, "PasteOnTopMenuItem");

         // Separator1MenuItem
         Separator1MenuItem.Name = "Separator1MenuItem";
         resources.ApplyResources(Separator1MenuItem, "Separator1MenuItem");

         // DeleteMenuItem
         DeleteMenuItem.Image = Resources.Delete_16x16;
         DeleteMenuItem.Name = "DeleteMenuItem";
         resources.ApplyResources(DeleteMenuItem, "DeleteMenuItem");

         // CellContextMenu
         CellContextMenu.Items.AddRange(new RadItem[] { NewMenuItem, PasteMenuItem });

         // NewMenuItem
         NewMenuItem.Image = Resources.NewDocument_16x16;
         NewMenuItem.Name = "NewMenuItem";
         resources.ApplyResources(NewMenuItem, "NewMenuItem");

         // PasteMenuItem
         PasteMenuItem.Image = Resources.Paste_16x16;
         PasteMenuItem.Name = "PasteMenuItem";
         resources.ApplyResources(PasteMenuItem, "PasteMenuItem");

         // ScheduleDialog
         AcceptButton = ButtonSave;
         resources.ApplyResources(this, "$this");
         AutoScaleMode = AutoScaleMode.Font;
         BackColor = Color.FromArgb(230, 230, 230);
         CancelButton = ButtonCancel;
         Controls.Add(SubTitleLabel);
         Controls.Add(TitleLabel);
         Controls.Add(ButtonTableLayoutPanel);
         Controls.Add(SchedulePanel);
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "ScheduleDialog";
         ShowIcon = false;
         ShowInTaskbar = false;
         SizeGripStyle = SizeGripStyle.Show;
         Load += new EventHandler(ScheduleDialog_Load);
         SchedulePanel.ResumeLayout(false);
         ((ISupportInitialize) RadScheduler).EndInit();
         ScheduleNameTableLayoutPanel.ResumeLayout(false);
         ScheduleNameTableLayoutPanel.PerformLayout();
         ButtonTableLayoutPanel.ResumeLayout(false);
         ResumeLayout(false);
         PerformLayout();
      }
   }
}
