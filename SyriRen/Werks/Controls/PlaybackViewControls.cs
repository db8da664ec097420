using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// Hosts the playback buttons and the calendar, and forwards the playback members to
    /// PlaybackControls.
    /// </summary>
    public class PlaybackViewControls : UserControl, IPlaybackController
    {
        #region Constructor, controls, and Public Interface

        private PlaybackControls m_playbackControls;
        private Telerik.WinControls.UI.RadCalendar m_calendarControl;
        private Telerik.WinControls.RadThemeManager radThemeManager1;
        private GarlanixToolTip m_ToolTip;
        
        public PlaybackViewControls()
        {
            InitializeComponent();            
            // Runs before the handlers are attached, so no date-changed event is raised during
            // construction.
            SetCalendarDate( DateTime.Today, false );
            m_calendarControl.SelectedDate = m_calendarControl.FocusedDate = this.m_lastSelectedDate = DateTime.Today;
            m_ToolTip.SetToolTip(m_calendarControl, Properties.Resources.MainForm_CalendarTooltip_SelectDateBoldDatesHaveVideo);
            // Replaces the designer's minimum. FromFileTime converts to local time.
            m_calendarControl.RangeMinDate = DateTime.FromFileTime(C.s64EarliestLegalFileTime);

            m_calendarControl.SelectionChanged += CalendarControl_SelectionChanged;
            m_calendarControl.ViewChanged      += CalendarControl_ViewChanged;

            // The flag stays false until construction is done.
            m_dateChangeEventEnabled = true;
        }
        #region PlaybackControl methods

        public PlaybackStates PlaybackState
        {
            get { return m_playbackControls.PlaybackState; }
            set { m_playbackControls.PlaybackState = value; }
        }

        public double PlaybackRate
        {
            get { return m_playbackControls.PlaybackRate; }
        }

        public void ResetJogWheel() { m_playbackControls.ResetJogWheel(); }

        public void BumpJogWheel(sbyte s8Delta) { m_playbackControls.BumpJogWheel(s8Delta); }

        #endregion


        #region CalenderControl methods

        public DateTime CalendarDate { get { return m_calendarControl.SelectedDate; } }

        public event EventHandler<CalendarDateChangedEventArgs> CalendarDateChanged;

        public bool CalendarContainsFocus { get { return m_calendarControl.ContainsFocus; } }

        public DateTime CalendarMinDate { get { return m_calendarControl.RangeMinDate; } }

        public DateTime CalendarMaxDate { get { return m_calendarControl.RangeMaxDate; } }

        /// <summary>
        /// Public method to SET the calendar date, and optionally raise the date-changed event.
        /// </summary>
        public void SetCalendarDate(DateTime value, bool allowEvent)
        {
            // Only the date part is used. The time of day is ignored.
            DateTime date = value.Date;

            // If the calendar is already on the correct date exit, otherwise we get an event when we don't want one.
            if (m_calendarControl.SelectedDate == date) return;

            try
            {
                if (!allowEvent) { m_dateChangeEventEnabled = false; }
                m_calendarControl.SelectedDate = date;
                m_calendarControl.FocusedDate = date;
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(String.Format(@"Exception setting CalendarDate to {0}. {1}", date, ex), true);
            }
            finally
            {
                // The event is re-enabled in finally, even when setting the date throws. Such
                // exceptions are logged, not rethrown.
                if (!allowEvent) { m_dateChangeEventEnabled = true; }
            }
        }



        /// <summary>
        /// Used by view mode to time/calendar when date changes (event fired by calendar control)
        /// </summary>
        private void CalendarControl_SelectionChanged( object sender, EventArgs e )
        {
            // An empty selection, for example after deselecting the only date, is replaced by the
            // last selected date.
            if ( m_calendarControl.SelectedDates.Count == 0 )
            {
                //user has selected an empty list, restore the last selected date
                m_calendarControl.SelectedDate = m_lastSelectedDate;
            }

            if ( m_calendarControl.SelectedDate != m_lastSelectedDate )
            {
                DateTime prevDate = m_lastSelectedDate;
                m_lastSelectedDate = m_calendarControl.SelectedDate;

                // While events are suppressed, the last selected date is still updated, so later
                // comparisons use the new date.
                if (m_dateChangeEventEnabled)
                {
                    // The handler is copied before the null check, so an unsubscribe between the
                    // check and the call cannot leave it null.
                    EventHandler<CalendarDateChangedEventArgs> handler = CalendarDateChanged;
                    if (handler != null)
                    {
                        handler(this, new CalendarDateChangedEventArgs(prevDate, m_lastSelectedDate));
                    }
                }
            }
        }




        /// <summary>
        /// Event handler for Telerik CalendarControl.ViewChanged.
        /// 
        /// When the user navigates the calendar view to another month, the
        /// selection is moved into that month, keeping the day of the month
        /// where it exists, so that the selection follows the visible month.
        /// The bold dates of the old month are cleared.
        /// </summary>
        private void CalendarControl_ViewChanged( object sender, EventArgs e )
        {
            DateTime earliest = m_calendarControl.DefaultView.ViewStartDate;
            DateTime latest = m_calendarControl.DefaultView.ViewEndDate;

            // Move the selection into the viewed month, keeping the day where possible.
            if ( (m_calendarControl.SelectedDate < earliest) ||
                 (m_calendarControl.SelectedDate > latest) )
            {
                // These bold days belong to the month being left.
                this.m_calendarControl.SpecialDays.Clear();
                int year = latest.Year;
                int month = latest.Month;
                // The day is clamped to the last day of the view. Example: 31 March moved into a
                // view ending 29 February 2024 gives 29 February.
                int day = Math.Min( m_calendarControl.SelectedDate.Day, latest.Day );
                DateTime result = new DateTime( year, month, day );

                try
                {
                    m_calendarControl.SelectedDate = result;
                    m_calendarControl.FocusedDate = result;
                }
                catch ( Exception ex ) { G.MsgToEventLog( String.Format( @"Exception setting CalendarDate to {0}. {1}", result, ex ), true ); }
            }
        }


        #endregion

        #endregion

        #region Variables



        private DateTime m_lastSelectedDate;
        private bool m_dateChangeEventEnabled;
        private long m_CalendarMinDate;
        private long m_CalendarMaxDate;
        /// <summary>
        /// The month whose bold days are shown. DateTime.MinValue means none.
        /// </summary>
        private DateTime m_dtMonthYearForBoldedDates;
        #endregion Variables




        #region Public Interface

        public void PlayForward()
        {
            // This behaves like a Play click, so calling it while playing pauses.
            m_playbackControls.m_Button_PlayFwd_Click( null, null );
        }


        public void InitCalendar()
        {
            m_CalendarMinDate = m_calendarControl.RangeMinDate.ToFileTime();
            m_CalendarMaxDate = m_calendarControl.RangeMaxDate.ToFileTime();
        }


        /// <summary>
        /// Clamps in place to the bounds cached by InitCalendar, which must run first. Example: a
        /// value below the minimum becomes the minimum.
        /// </summary>
        public void EnsureValidFileTimeForCalendar( ref long fileTime )
        {
            if ( fileTime < m_CalendarMinDate )
                fileTime = m_CalendarMinDate;
            if ( fileTime > m_CalendarMaxDate )
                fileTime = m_CalendarMaxDate;
        }


        /// <summary>
        /// Resets calendar bold dates such that the next call to UpdateCalendarBoldDates( DateTime month )
        /// will compute and display the new values.
        /// </summary>
        /// <seealso cref="UpdateCalendarBoldDates(System.DateTime)"/>
        public void ResetCalendarBoldDates()
        {
            // No selectable date falls in January of year 1, so the next check always sees a
            // different month.
            m_dtMonthYearForBoldedDates = DateTime.MinValue;
            // The marker is written on the UI thread and read on pool threads. The barriers keep
            // the write and the reads ordered around it.
            Thread.MemoryBarrier();
            UpdateCalendarBoldDates(); // Just call it.  It will call the other one after calculating the month...
        }

        /// <summary>
        /// Determines whether <see cref="UpdateCalendarBoldDates()"/> or <see cref="UpdateCalendarBoldDates(System.DateTime)"/>
        /// actually needs to update dates before calculating and displaying them.
        /// </summary>
        /// <param name="date"><see cref="DateTime"/> value (just month and year are used for this function)
        /// for which the bold days are to be computed otherwise</param>
        public bool IsCalendarBoldDatesNeedToUpdate(DateTime date) 
        {
            Thread.MemoryBarrier();
            DateTime dtSnapshot = m_dtMonthYearForBoldedDates;
            return !SameMonth(date, dtSnapshot);
        }
        
        /// <summary>
        /// Updates the calendar bold dates unconditionally, regardless of whether the month in effect
        /// has changed since last calculating bold dates.
        /// </summary>
        public void UpdateCalendarBoldDates()
        {
            // If we're not on the main thread, reinvoke on that thread...
            if (this.InvokeRequired)
            {
                // Marshalled because the selected date is read from the control.
                this.BeginInvoke(new MethodInvoker(UpdateCalendarBoldDates));
                return;
            }
            UpdateCalendarBoldDates(m_calendarControl.SelectedDate);
        }

        /// <summary>
        /// Does not update the calendar bold dates unless the month provided is different from the
        /// month for which the bolded dates were last calculated.
        /// </summary>
        /// <param name="month">A <see cref="DateTime"/> value whose month and year select the bold days to compute</param>
        public void UpdateCalendarBoldDates(DateTime month)
        {
            if (IsCalendarBoldDatesNeedToUpdate(month))
            {
                // The scan runs on a pool thread. The month is passed as the work item state.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ComputeBoldedDates_WorkerThread), month);
            }
        }

        private void ComputeBoldedDates_WorkerThread(object o)
        {
            DateTime fromDateTime = (DateTime)o;
            // Checked again on the pool thread because an earlier request for the same month may
            // have finished meanwhile. Two requests can still compute at once, since the marker is
            // set only when results are applied on the UI thread.
            if (!IsCalendarBoldDatesNeedToUpdate(fromDateTime))
            {
                return; // The bold dates for this month are already up to date
            }

            List<DateTime> boldDates = new List<DateTime>(31);

            DateTime firstDayOfMonth = new DateTime(fromDateTime.Year, fromDateTime.Month, 1);

            int yyyy = firstDayOfMonth.Year;
            int mm   = firstDayOfMonth.Month;

            int daysInMonth = DateTime.DaysInMonth(yyyy, mm);
            // Index 0 is unused so that day numbers index directly. February 2023 gives 29 slots.
            int[] boldedDays = new int[daysInMonth + 1];

            // Camera numbers 1 through 16 are scanned. A missing camera or one without segments
            // adds nothing.
            for (byte cam = 1; cam <= 16; cam++)
            {
                CCamera cc = G.CameraMgr.CameraNumber2Camera((sbyte)cam);
                if (cc == null || cc.VideoSegments == null) continue; // Skip this camera

                for (int dd = 1; dd <= daysInMonth; dd++)
                {
                    // A day already bolded by one camera is not checked again for the remaining
                    // cameras.
                    if (boldedDays[dd] != 0) continue;  // Bolded on another camera already

                    DateTime startOfDay = new DateTime(yyyy, mm, dd);
                    DateTime startOfDayPlus1 = startOfDay.AddDays(1);
                    DateTime endOfDay = startOfDayPlus1.AddTicks(-1);

                    SyriRen.Werks.RecordedVideo.VideoSegment seg = cc.VideoSegments.FindEarliestOnOrAfter(startOfDay);
                    // A day is bold when the earliest segment starting at or after midnight begins
                    // before the day's last tick.
                    if (seg != null && seg.StartTime < endOfDay && !boldDates.Contains(startOfDay))
                    {
                        boldDates.Add(startOfDay);
                        boldedDays[dd] = 1;
                        continue;
                    }
                }
            }

            this.BeginInvoke(new Action<DateTime, List<DateTime>>(UpdateCalendarBoldDates), fromDateTime, boldDates);
        }

        /// <summary>
        /// Updates the calendar with the new bold dates. Call this routine on the main thread!
        /// </summary>
        /// <param name="newMonth">The <see cref="DateTime"/> value of the month for which the current bold dates were computed.</param>
        /// <param name="newBoldDates">An <see cref="IList{T}"/> of <see cref="DateTime" /> values to which the calendar should be updated.</param>
        private void UpdateCalendarBoldDates(DateTime newMonth, IList<DateTime> newBoldDates)
        {
            // The result is dropped if the user moved to another month while it was computed. The
            // marker then stays stale, so a later request recomputes.
            if (!SameMonth(m_calendarControl.SelectedDate, newMonth)) return;
            m_dtMonthYearForBoldedDates = newMonth;
            Thread.MemoryBarrier();
            
            // SpecialDays is left untouched when both the old and the new sets are empty.
            if (m_calendarControl.SpecialDays.Count == 0 && newBoldDates.Count == 0) return;
            if (m_calendarControl.SpecialDays.Count > 0) m_calendarControl.SpecialDays.Clear();
            if (newBoldDates.Count == 0) return;

            foreach (DateTime date in newBoldDates)
            {
                m_calendarControl.SpecialDays.Add(new Telerik.WinControls.UI.RadCalendarDay(date));
            }
        }

        /// <summary>
        /// Day and time are ignored.
        /// </summary>
        private bool SameMonth(DateTime dt1, DateTime dt2) 
        { return (dt1.Year == dt2.Year) && (dt1.Month == dt2.Month);}

        #endregion Methods


        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        } // Dispose(bool disposing)



        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackViewControls));
            Telerik.WinControls.ThemeSource themeSource1 = new Telerik.WinControls.ThemeSource();
            this.m_calendarControl = new Telerik.WinControls.UI.RadCalendar();
            this.radThemeManager1 = new Telerik.WinControls.RadThemeManager();
            this.m_playbackControls = new SyriRen.Werks.Controls.PlaybackControls();
            this.m_ToolTip = new Werks.Controls.GarlanixToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_calendarControl)).BeginInit();
            this.SuspendLayout();
            // 
            // m_calendarControl
            // 
            this.m_calendarControl.AllowToolTips = false;
            this.m_calendarControl.BackColor = System.Drawing.Color.White;
            this.m_calendarControl.CellAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_calendarControl.DayNameFormat = Telerik.WinControls.UI.DayNameFormat.Short;
            this.m_calendarControl.FastNavigationNextImage = ((System.Drawing.Image)(resources.GetObject("m_calendarControl.FastNavigationNextImage")));
            this.m_calendarControl.FastNavigationPrevImage = ((System.Drawing.Image)(resources.GetObject("m_calendarControl.FastNavigationPrevImage")));
            this.m_calendarControl.FocusedDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.m_calendarControl.HeaderHeight = 17;
            this.m_calendarControl.HeaderWidth = 17;
            this.m_calendarControl.Location = new System.Drawing.Point(34, 21);
            this.m_calendarControl.Name = "m_calendarControl";
            this.m_calendarControl.NavigationNextImage = ((System.Drawing.Image)(resources.GetObject("m_calendarControl.NavigationNextImage")));
            this.m_calendarControl.NavigationPrevImage = ((System.Drawing.Image)(resources.GetObject("m_calendarControl.NavigationPrevImage")));
            this.m_calendarControl.RangeMaxDate = new System.DateTime(2099, 12, 30, 0, 0, 0, 0);
            this.m_calendarControl.RangeMinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.m_calendarControl.RootElement.ControlBounds = new System.Drawing.Rectangle(34, 21, 257, 227);
            this.m_calendarControl.Size = new System.Drawing.Size(204, 143);
            this.m_calendarControl.TabIndex = 2;
            this.m_calendarControl.Text = "radCalendar1";
            this.m_calendarControl.ThemeName = "CommanderTheme";
            this.m_calendarControl.TitleAlign = System.Windows.Forms.VisualStyles.ContentAlignment.Center;
            this.m_calendarControl.ZoomFactor = 1F;
            // 
            // radThemeManager1
            // 
            themeSource1.StorageType = Telerik.WinControls.ThemeStorageType.Resource;
            themeSource1.ThemeLocation = "SyriRen.Werks.Controls.CommanderTheme-Calendar.xml";
            this.radThemeManager1.LoadedThemes.AddRange(new Telerik.WinControls.ThemeSource[] {
            themeSource1});
            // 
            // m_playbackControls
            // 
            this.m_playbackControls.BackColor = System.Drawing.Color.Transparent;
            this.m_playbackControls.ButtonFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_playbackControls.Location = new System.Drawing.Point(6, 181);
            this.m_playbackControls.Name = "m_playbackControls";
            this.m_playbackControls.PlaybackState = SyriRen.Werks.PlaybackStates.Stopped;
            this.m_playbackControls.Size = new System.Drawing.Size(258, 123);
            this.m_playbackControls.TabIndex = 1;
            this.m_playbackControls.Text = "playbackControls1";
            // 
            // m_ToolTip
            // 
            this.m_ToolTip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.m_ToolTip.ForeColor = System.Drawing.Color.White;
            this.m_ToolTip.OwnerDraw = true;
            // 
            // PlaybackViewControls
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.m_calendarControl);
            this.Controls.Add(this.m_playbackControls);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PlaybackViewControls";
            this.Size = new System.Drawing.Size(270, 320);
            ((System.ComponentModel.ISupportInitialize)(this.m_calendarControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
