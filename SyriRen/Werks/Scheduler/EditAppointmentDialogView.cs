/*
 * Drives a popup dialog that shows an appointment's start and end and lets the user edit them.
 * Each is stored as a TimeSpan whose ticks are read as an absolute DateTime, so its Days part
 * picks the weekday and its Hours and Minutes give the time of day. Two ValueTypeWrapper fields
 * hold the values, and each is linked through Tag to a weekday combo box and a time picker. Their
 * PropertyChanged handlers push changes into those controls and the read-only labels, while user
 * edits pass through step arithmetic, clamping to the min/max window and the ValidateRange event
 * before being stored. OnViewLoad fills the combos, sets formats and subscribes the handlers; the
 * dialog closes with OK on save, Cancel, or Abort on delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Telerik.WinControls.UI;
namespace SyriRen.Werks.Scheduler
{
    public partial class EditAppointmentDialogView : ShapedForm, IShadowedForm<EditAppointmentDialogView>
    {
        /// <summary>
        /// Used both as the shadow form's thickness and, doubled, in the shadow triangle's vertical
        /// shift.
        /// </summary>
        private const int itemShadowPadding = 8;
        private const int radius = 7;
        private TimeSpan m_Step;
        /// <summary>
        /// Minutes moved per minute-field change of a picker, and the gap GetMinMaxDate keeps
        /// between the start and end limits; fixed at 15 by the constructor.
        /// </summary>
        private readonly int m_StepMinutes;
        private readonly EditAppointmentDialogShape shape;
        /// <summary>
        /// m_MinDate's ticks as a TimeSpan; only its Days part is used, as day zero for the weekday
        /// combo index.
        /// </summary>
        private TimeSpan m_StartOfWeekTime;
        private DateTime m_MinDate;
        private DateTime m_MaxDate;
        /// <summary>
        /// Side the inner panel was last shifted toward; AdjustControls moves the panel relative to
        /// this, starting from Center.
        /// </summary>
        private Position m_LastPanelPosition;
        private IShadowForm<EditAppointmentDialogView> _shadowForm;

        /// <summary>
        /// Backing delegate for ValidateRange; the constructor adds the built-in min/max and
        /// start/end checks first, and Dispose clears it.
        /// </summary>
        private event EventHandler<ValidateRangeEventArgs<TimeSpan>> _validateRange;
        public event EventHandler<ValidateRangeEventArgs<TimeSpan>> ValidateRange{add{_validateRange+=value;}remove{_validateRange-=value;}}


        /// <summary>
        /// Direction of the current arrow-key press: KeyDown sets Init, the first value change
        /// under that press fixes Up or Down, and KeyUp resets to None. Up and Down double as the
        /// sign of the step.
        /// </summary>
        private enum UpDownDirection { None = 0, Init = 2, Up = 1, Down = -1 }
        private UpDownDirection _upDownDirection;
        /// <summary>
        /// Shared value holders for start and end; the matching combo box and picker carry the same
        /// instance in Tag, so handlers find the value to change from the sender.
        /// </summary>
        private readonly ValueTypeWrapper<TimeSpan> m_TimeFrom = new ValueTypeWrapper<TimeSpan>();
        private readonly ValueTypeWrapper<TimeSpan> m_TimeTo = new ValueTypeWrapper<TimeSpan>();
        private CultureInfo m_CurrentCulture = CultureInfo.CurrentCulture;
        private readonly ComponentResourceManager resources = new ComponentResourceManager(typeof(EditAppointmentDialogView));

        /// <summary>
        /// The designer layout must exist before the links and validators refer to the controls.
        /// The shape is built before TrianglePosition is set because that setter writes into it; no
        /// shadow is attached yet, so only the panel moves, from Center to Right, with a shift of 1
        /// * 10 / 2 = 5 px.
        /// </summary>
        public EditAppointmentDialogView()
        {
            InitializeComponent();
            SetupValidators();
            InitTimeEditorLinks();

            timeEditFrom.Tag = m_TimeFrom;
            cbDayNameFrom.Tag = m_TimeFrom;
            timeEditTo.Tag = m_TimeTo;
            cbDayNameTo.Tag = m_TimeTo;

            m_StepMinutes = 15;
            m_Step = TimeSpan.FromMinutes(m_StepMinutes);

            m_LastPanelPosition = Position.Center;

            shape = GetNewShape();
            TrianglePosition = Position.LeftCenter;

            Shape = shape;
        }

        /// <summary>
        /// Same as the default constructor followed by InitMinMaxDates.
        /// </summary>
        public EditAppointmentDialogView(DateTime minDate, DateTime maxDate) : this()
        {
            InitMinMaxDates(minDate, maxDate);
        }

        public EditAppointmentDialogView Form { get { return this; } }

        /// <summary>
        /// Attaches the shadow form and gives it a separate shape whose triangle shift is 8 * 2 + 7
        /// = 23. Until this runs, TrianglePosition changes affect only this form.
        /// </summary>
        public void Init(IShadowForm<EditAppointmentDialogView> shadow)
        {
            _shadowForm = shadow;
            _shadowForm.ShadowThickness = itemShadowPadding;
            var shadowShape = this.GetNewShape();
            shadowShape.TriangleVerticalShift = itemShadowPadding*2 + 7;
            _shadowForm.Shape = shadowShape;
        }

        public string ScheduleName
        {
            get{return lblCaption.Text;}
            set{lblCaption.Text = value;}
        }

        /// <summary>
        /// Read in OnViewLoad and FormatTime; set it before the form loads so the combos and picker
        /// formats use it.
        /// </summary>
        public CultureInfo Culture
        {
            get{return m_CurrentCulture;}
            set{m_CurrentCulture = value;}
        }

        /// <summary>
        /// The change handlers only react after Subscribe in OnViewLoad; before that, assigning
        /// just seeds the value shown on load.
        /// </summary>
        public TimeSpan TimeFrom
        {
            get { return m_TimeFrom.Value; }
            set{ m_TimeFrom.Value = value; }
        }

        public TimeSpan TimeTo
        {
            get { return m_TimeTo.Value; }
            set { m_TimeTo.Value = value; }
        }

        public TimeSpan Step
        {
            get { return m_Step; }
            set { m_Step = value; }
        }

        /// <summary>
        /// Reapplies the same mutated shape object to Shape, mirrors the side onto the shadow's
        /// shape and shifts the inner panel to the opposite side.
        /// </summary>
        public Position TrianglePosition
        {
            get{return shape.TrianglePosition;}
            set
            {
                shape.TrianglePosition = value;
                this.Shape = shape;
                ResetShadowShape(value);
                AdjustControls(value);
            }
        }

        /// <summary>
        /// Unsubscribes the handlers, so a call while the dialog is shown stops it reacting until
        /// OnViewLoad subscribes again. Index 0 of the weekday combos maps to minDate's day.
        /// </summary>
        public void InitMinMaxDates(DateTime minDate, DateTime maxDate)
        {
            Unsubscribe();
            m_MinDate = minDate;
            m_MaxDate = maxDate;
            m_StartOfWeekTime = TimeSpan.FromTicks(m_MinDate.Ticks);
        }

        /// <summary>
        /// Unsubscribing first keeps a second load from attaching the handlers twice.
        /// </summary>
        private void OnViewLoad(object sender, EventArgs e)
        {
            Unsubscribe();

            InitializeForCulture();
            SetEditMode(false);
            btnCancel.Select();

            timeEditFrom.CustomFormat = m_CurrentCulture.DateTimeFormat.ShortTimePattern;
            timeEditTo.CustomFormat = m_CurrentCulture.DateTimeFormat.ShortTimePattern;
            Subscribe();
            // The self-assignments come after Subscribe so that any change notification reaches
            // OnTimeFromChanged and OnTimeToChanged, which fill the combos, pickers and labels
            // from the stored values.
            m_TimeFrom.Value = m_TimeFrom.Value;
            m_TimeTo.Value = m_TimeTo.Value;
        }

        /// <summary>
        /// Both combos share this handler; the combo's Tag decides which value changes.
        /// </summary>
        private void OnDayNameSelectedIndexChanged(object sender, EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            SetDayBy(comboBox);
        }

        /// <summary>
        /// Keeps the combo and picker in step with the stored end value without re-triggering their
        /// own handlers; the labels are only rewritten while the read-only panel is visible.
        /// </summary>
        private void OnTimeToChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupDaySelector(cbDayNameTo);
            SetupTimeEditorValue(timeEditTo, m_TimeTo.Value);
            if (pnlShowTime.Visible)
            {
                lblTimeTo.Text = FormatTime(m_TimeTo.Value);
                lblDayNameTo.Text = GetDayNameBy(cbDayNameTo);
            }
        }

        /// <summary>
        /// Start-side counterpart of OnTimeToChanged.
        /// </summary>
        private void OnTimeFromChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupDaySelector(cbDayNameFrom);
            SetupTimeEditorValue(timeEditFrom, m_TimeFrom.Value);
            if (pnlShowTime.Visible)
            {
                lblTimeFrom.Text = FormatTime(m_TimeFrom.Value);
                lblDayNameFrom.Text = GetDayNameBy(cbDayNameFrom);
            }
        }

        /// <summary>
        /// Turns any change in the picker's minute field into exactly one step of m_StepMinutes.
        /// With no known direction it subtracts the new minute part from the old: a gap over 30
        /// means the field wrapped, so old 10:00 and new 10:59 give 0 - 59 = -59, sign -1, result
        /// -15. Otherwise the sign comes from comparing the full dates, so 10:45 to 10:46 gives
        /// +15.
        /// </summary>
        private int GetDeltaMinutes(DateTime newDate, DateTime oldDate)
        {
            int sign = (int)_upDownDirection;
            if (_upDownDirection == UpDownDirection.Init ||
                _upDownDirection == UpDownDirection.None)
            {
                int diff;
                diff = TimeSpan.FromTicks(oldDate.Ticks).Minutes - TimeSpan.FromTicks(newDate.Ticks).Minutes;
                if (Math.Abs(diff) > 30)
                {
                    sign = Math.Sign(diff);
                }
                else
                {
                    sign = newDate.CompareTo(oldDate);
                }
            }
            // On the first change of a key press the sign found above is remembered, so repeated
            // changes keep that direction even across a wrap.
            if (_upDownDirection == UpDownDirection.Init)
            {
                _upDownDirection = (UpDownDirection)sign;
            }
            return sign*m_StepMinutes;
        }

        /// <summary>
        /// Size of the last hour jump, reused when the hour field wraps around.
        /// </summary>
        private int m_LastDeltaHours = 1;

        /// <summary>
        /// Returns the signed number of hours to move. With no known direction, an hour gap over 12
        /// counts as a wrap: old 23 and new 0 give 23 - 0 = 23, sign +1 and the remembered size,
        /// which is +1 by default. A gap of exactly 4 becomes 1 with the sign of old minus new. Any
        /// other gap keeps its size and takes its sign from comparing the full dates, so 10 to 12
        /// gives +2.
        /// </summary>
        private int GetDeltaHours(DateTime newDate, DateTime oldDate)
        {
            int sign = (int)_upDownDirection;
            int diff = TimeSpan.FromTicks(oldDate.Ticks).Hours - TimeSpan.FromTicks(newDate.Ticks).Hours;
            if (_upDownDirection == UpDownDirection.Init ||
                _upDownDirection == UpDownDirection.None)
            {
                sign = Math.Sign(diff);
                if (Math.Abs(diff) > 12)
                {
                    diff = m_LastDeltaHours;
                }
                else if (Math.Abs(diff) == 4)
                {
                    diff = 1;
                }
                else
                {
                    sign = newDate.CompareTo(oldDate);
                }
                m_LastDeltaHours = Math.Abs(diff);
            }
            if (_upDownDirection == UpDownDirection.Init)
            {
                _upDownDirection = (UpDownDirection)sign;
            }
            // With a known direction, the size is the raw hour gap and the sign is the key
            // direction.
            return sign * Math.Abs(diff);
        }

        /// <summary>
        /// Builds the new stored value from the old one rather than copying the picker, so the date
        /// part survives and minutes move in whole steps. A minute-field change moves one step, an
        /// hour-field change moves by GetDeltaHours, and anything else takes the picker's ticks as
        /// they are.
        /// </summary>
        private void OnTimeEditValueChanged(object sender, EventArgs e)
        {
            var timeEdit = (DateTimePicker)sender;
            var tag = (ValueTypeWrapper<TimeSpan>)timeEdit.Tag;
            var time = TimeSpan.FromTicks(timeEdit.Value.Ticks);

            // Stored value read as a DateTime, for comparing with the picker's date.
            var oldDateTime = new DateTime(tag.Value.Ticks);
            int delta;
            TimeSpan newTimeValue;
            if (time.Minutes != tag.Value.Minutes)
            {
                delta = GetDeltaMinutes(timeEdit.Value, oldDateTime);
                newTimeValue = tag.Value + TimeSpan.FromMinutes(delta);
                newTimeValue = AdjustByMaxDate(sender, newTimeValue, oldDateTime, Math.Sign(delta));
            }
            else if (time.Hours != tag.Value.Hours)
            {
                delta = GetDeltaHours(timeEdit.Value, oldDateTime);
                newTimeValue = tag.Value + TimeSpan.FromHours(delta);
                newTimeValue = AdjustByMaxDate(sender, newTimeValue, oldDateTime, Math.Sign(delta));
                newTimeValue = AdjustByMinDate(sender, newTimeValue);
            }
            else
            {
                newTimeValue = TimeSpan.FromTicks(timeEdit.Value.Ticks);
            }
            // A rejected value leaves the wrapper unchanged; either way the picker is reset from
            // the stored value, so a rejected edit snaps back.
            if (DoValidate(newTimeValue, timeEdit))
            {
                tag.Value = newTimeValue;
            }
            SetupTimeEditorValue(timeEdit, tag.Value);
        }

        /// <summary>
        /// Clamps a step that overshoots the side's upper limit to that limit. When the old value
        /// equals DateHelper.GetEndOfDay(m_MaxDate) and the step goes down, one second is added to
        /// the new value instead.
        /// </summary>
        private TimeSpan AdjustByMaxDate(object sender, TimeSpan newTimeValue, DateTime oldDateTime, int sign)
        {
            DateTime minDT, maxDT;
            GetMinMaxDate(sender == timeEditFrom, out minDT, out maxDT);
            if (DateHelper.GetEndOfDay(m_MaxDate) == oldDateTime && -1 == sign)
            {
                newTimeValue += TimeSpan.FromSeconds(1);
            }
            else if (maxDT < new DateTime(newTimeValue.Ticks))
            {
                newTimeValue = TimeSpan.FromTicks(maxDT.Ticks);
            }
            return newTimeValue;
        }

        /// <summary>
        /// Raises a value below the side's lower limit to that limit.
        /// </summary>
        private TimeSpan AdjustByMinDate(object sender, TimeSpan newTimeValue)
        {
            DateTime minDT, maxDT;
            GetMinMaxDate(sender == timeEditFrom, out minDT, out maxDT);
            if (minDT > new DateTime(newTimeValue.Ticks))
            {
                newTimeValue = TimeSpan.FromTicks(minDT.Ticks);
            }
            return newTimeValue;
        }

        /// <summary>
        /// Copies the stored values into the combos and pickers before showing the edit panel, then
        /// moves the caret to the end picker's minute field. Layout is suspended so the panel swap
        /// is laid out once.
        /// </summary>
        private void OnEditClick(object sender, EventArgs e)
        {
            SuspendLayout();
            SetupDaySelector(cbDayNameFrom);
            SetupDaySelector(cbDayNameTo);
            timeEditFrom.Value = new DateTime(m_TimeFrom.Value.Ticks);
            timeEditTo.Value = new DateTime(m_TimeTo.Value.Ticks);
            SetEditMode(true);
            SelectMinutes(timeEditTo);
            ResumeLayout(true);
        }

        /// <summary>
        /// Unsubscribing stops picker events from changing the wrappers while the dialog closes, so
        /// TimeFrom and TimeTo keep the saved values.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Unsubscribe();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Unsubscribe();
        }

        /// <summary>
        /// Abort is the result callers receive for deletion.
        /// </summary>
        private void OnDeleteClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Unsubscribe();
        }

        /// <summary>
        /// Unit shift of the inner panel for each move from one panel position to another, in
        /// multiples of half the triangle width. All 20 pairs of distinct positions among Left,
        /// Top, Right, Bottom and Center are present, which covers every value GetPanelPosition
        /// returns.
        /// </summary>
        private readonly IDictionary<KeyValuePair<Position, Position>, Point> controlsMoveTable = new Dictionary<KeyValuePair<Position, Position>, Point>()
                                                                          {
                                                                              {new KeyValuePair<Position,Position>(Position.Left,Position.Left),new Point(0,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Top,Position.Top),new Point(0,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Right,Position.Right),new Point(0,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Bottom,Position.Bottom),new Point(0,0)},

                                                                              {new KeyValuePair<Position,Position>(Position.Center,Position.Left),new Point(-1,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Center,Position.Top),new Point(0,-1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Center,Position.Right),new Point(1,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Center,Position.Bottom),new Point(0,1)},
                                                                              
                                                                              {new KeyValuePair<Position,Position>(Position.Left,Position.Top),new Point(1,-1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Left,Position.Right),new Point(2,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Left,Position.Bottom),new Point(1,1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Left,Position.Center),new Point(1,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Right,Position.Bottom),new Point(-1,1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Right,Position.Left),new Point(-2,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Right,Position.Top),new Point(-1,-1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Right,Position.Center),new Point(-1,0)},
                                                                              {new KeyValuePair<Position,Position>(Position.Top,Position.Right),new Point(1,1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Top,Position.Bottom),new Point(0,2)},
                                                                              {new KeyValuePair<Position,Position>(Position.Top,Position.Left),new Point(-1,1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Top,Position.Center),new Point(0,1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Bottom,Position.Left),new Point(-1,-1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Bottom,Position.Top),new Point(0,-2)},
                                                                              {new KeyValuePair<Position,Position>(Position.Bottom,Position.Right),new Point(1,-1)},
                                                                              {new KeyValuePair<Position,Position>(Position.Bottom,Position.Center),new Point(0,-1)}                                                                              
                                                                          };

        /// <summary>
        /// Shifts the panel by the table's step times TriangleWidth / 2: with width 10, Center to
        /// Right adds 5 px to Left, and Right to Left subtracts 10. Unchanged positions return
        /// early, so the identity entries are never looked up.
        /// </summary>
        private void AdjustControls(Position newPosition)
        {
            var newPanelPosition = GetPanelPosition(newPosition);
            if (m_LastPanelPosition == newPanelPosition)
            {
                return;
            }
            Point shift = controlsMoveTable[new KeyValuePair<Position, Position>(m_LastPanelPosition, newPanelPosition)];
            controlsPanel.Left += shift.X * shape.TriangleWidth / 2;
            controlsPanel.Top += shift.Y * shape.TriangleWidth / 2;
            m_LastPanelPosition = newPanelPosition;
        }

        /// <summary>
        /// The panel goes to the side opposite the triangle; any position not listed gives Center.
        /// </summary>
        private Position GetPanelPosition(Position trianglePosition)
        {
            Position newPosition;
            switch (trianglePosition)
            {
                case Position.Top:
                    newPosition = Position.Bottom;
                    break;
                case Position.Bottom:
                    newPosition = Position.Top;
                    break;
                case Position.Left:
                case Position.LeftTop:
                case Position.LeftCenter:
                case Position.LeftBottom:
                    newPosition = Position.Right;
                    break;
                case Position.Right:
                case Position.RightCenter:
                case Position.RightTop:
                case Position.RightBottom:
                    newPosition = Position.Left;
                    break;
                default:
                    newPosition = Position.Center;
                    break;
            }
            return newPosition;
        }

        /// <summary>
        /// Drops seconds and fractions before formatting with the culture's short time pattern.
        /// </summary>
        private string FormatTime(TimeSpan time)
        {
            var dt = new DateTime(time.Ticks);
            var showTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
            return showTime.ToString(m_CurrentCulture.DateTimeFormat.ShortTimePattern, m_CurrentCulture.DateTimeFormat);
        }

        /// <summary>
        /// Swaps the read-only and edit panels and turns the main button into Save or Edit. Both
        /// handlers are removed before one is added, so the button carries exactly one of them
        /// whatever its prior state; its text comes from the btnSave and btnEdit resource entries.
        /// </summary>
        private void SetEditMode(bool isEdit)
        {
            pnlShowTime.Visible = !isEdit;
            pnlEditTime.Visible = isEdit;
            if (isEdit)
            {
                btnEdit.Text = resources.GetString("btnSave.Text");
                btnEdit.Click -= OnEditClick;
                btnEdit.Click -= OnSaveClick;
                btnEdit.Click += OnSaveClick;
            }
            else
            {
                btnEdit.Text = resources.GetString("btnEdit.Text");
                btnEdit.Click -= OnSaveClick;
                btnEdit.Click -= OnEditClick;
                btnEdit.Click += OnEditClick;
            }
        }

        /// <summary>
        /// Both combos get the same day-name items for the current culture; this has to run before
        /// any SelectedIndex is set.
        /// </summary>
        private void InitializeForCulture()
        {
            var daysOfWeek = TimeUtils.GetDayNamesWithIds(m_CurrentCulture);
            cbDayNameFrom.Items.Clear();
            cbDayNameFrom.Items.AddRange(daysOfWeek);

            cbDayNameTo.Items.Clear();
            cbDayNameTo.Items.AddRange(daysOfWeek);
        }

        /// <summary>
        /// Text of the combo item for the stored value's weekday, so the labels show the same day
        /// names as the combos.
        /// </summary>
        private string GetDayNameBy(ComboBox daySelector)
        {
            var tag = (ValueTypeWrapper<TimeSpan>)daySelector.Tag;
            object item = daySelector.Items[GetComboIndex(tag.Value)];
            return daySelector.GetItemText(item);
        }

        /// <summary>
        /// Only user changes count, because programmatic selection happens while the combo is
        /// unfocused or its handler is detached. The new value is the chosen weekday at the stored
        /// hour and minute with seconds cleared: index 2 with 09:30 stored gives day zero + 2 at
        /// 09:30. A rejected day resets the combo to the stored value.
        /// </summary>
        private void SetDayBy(ComboBox daySelector)
        {
            if (!daySelector.Focused)
            {
                return;
            }
            var tag = (ValueTypeWrapper<TimeSpan>)daySelector.Tag;
            TimeSpan newTimeValue = new TimeSpan(m_StartOfWeekTime.Days + daySelector.SelectedIndex, tag.Value.Hours, tag.Value.Minutes, 0);
            if (DoValidate(newTimeValue, _linkedTimeEditor[daySelector]))
            {
                tag.Value = newTimeValue;
            }
            else
            {
                SetupDaySelector(daySelector);
            }
        }

        /// <summary>
        /// The handler is detached while the index is set, so this sync does not loop back into
        /// SetDayBy.
        /// </summary>
        private void SetupDaySelector(ComboBox daySelector)
        {
            var tag = (ValueTypeWrapper<TimeSpan>)daySelector.Tag;
            daySelector.SelectedIndexChanged -= OnDayNameSelectedIndexChanged;
            daySelector.SelectedIndex = GetComboIndex(tag.Value);
            daySelector.SelectedIndexChanged += OnDayNameSelectedIndexChanged;
        }

        /// <summary>
        /// Weekday position counted from the minDate day; a value before that day gives a negative
        /// remainder, so stored values are expected to lie within the min/max window.
        /// </summary>
        private int GetComboIndex(TimeSpan time)
        {
            return (time.Days - m_StartOfWeekTime.Days)%7;
        }

        /// <summary>
        /// Setting the picker with its handler detached keeps OnTimeEditValueChanged from treating
        /// the sync as a user edit.
        /// </summary>
        private void SetupTimeEditorValue(DateTimePicker timeEditor, TimeSpan value)
        {
            timeEditor.ValueChanged -= OnTimeEditValueChanged;
            timeEditor.Value = new DateTime(value.Ticks);
            timeEditor.ValueChanged += OnTimeEditValueChanged;
        }

        /// <summary>
        /// Pairs with Unsubscribe; calls are expected to alternate, since each extra Subscribe adds
        /// another copy of every handler.
        /// </summary>
        private void Subscribe()
        {
            m_TimeFrom.PropertyChanged += OnTimeFromChanged;
            m_TimeTo.PropertyChanged += OnTimeToChanged;
            timeEditFrom.ValueChanged += OnTimeEditValueChanged;
            timeEditTo.ValueChanged += OnTimeEditValueChanged;
        }

        private void Unsubscribe()
        {
            m_TimeFrom.PropertyChanged -= OnTimeFromChanged;
            m_TimeTo.PropertyChanged -= OnTimeToChanged;
            timeEditFrom.ValueChanged -= OnTimeEditValueChanged;
            timeEditTo.ValueChanged -= OnTimeEditValueChanged;
        }

        /// <summary>
        /// Runs all ValidateRange handlers on one shared args object, whose IsStart is true only
        /// for the start picker; the result is IsValid as it stands after every handler has run.
        /// </summary>
        private bool DoValidate(TimeSpan newValue, DateTimePicker timeEditor)
        {
            var validate = _validateRange;
            var eventArgs = new ValidateRangeEventArgs<TimeSpan>(newValue, timeEditor == timeEditFrom, m_TimeFrom.Value, m_TimeTo.Value);
            if (validate != null)
            {
                validate(this, eventArgs);
            }
            return eventArgs.IsValid;
        }

        /// <summary>
        /// Accepts values within the side's limits from GetMinMaxDate, both ends included.
        /// </summary>
        private void ValidateMinMax(object sender, ValidateRangeEventArgs<TimeSpan> e)
        {
            DateTime newDateValue = new DateTime(e.NewValue.Ticks);
            DateTime minDateValue, maxDateValue;

            GetMinMaxDate(e.IsStart, out minDateValue, out maxDateValue);

            e.IsValid = (minDateValue.CompareTo(newDateValue) <= 0) && (maxDateValue.CompareTo(newDateValue) >= 0);
        }

        /// <summary>
        /// Keeps the start strictly before the current end and the end strictly after the current
        /// start; equal times are rejected.
        /// </summary>
        private void ValidateStartEnd(object sender, ValidateRangeEventArgs<TimeSpan> e)
        {
            TimeSpan timeEditorValue;
            if (e.IsStart)
            {
                timeEditorValue = e.NewValue;
                e.IsValid = timeEditorValue.CompareTo(m_TimeTo.Value) < 0;
            }
            else
            {
                timeEditorValue = e.NewValue;
                e.IsValid = m_TimeFrom.Value.CompareTo(timeEditorValue) < 0;
            }
        }

        /// <summary>
        /// Finds which field of the custom format holds minutes: "h:mm tt" with ":" as separator
        /// splits into h, mm and tt, which gives 1. Returns -1 when no field contains m.
        /// </summary>
        private int GetMinutesPosition()
        {
            string[] parts = timeEditTo.CustomFormat.Split(new[] { m_CurrentCulture.DateTimeFormat.TimeSeparator, " " }, StringSplitOptions.RemoveEmptyEntries);
            int pos = -1;
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Contains("m"))
                {
                    pos = i;
                    break;
                }
            }
            return pos;
        }

        /// <summary>
        /// Focuses the picker and sends that many Right-arrow presses so its selected field moves
        /// to minutes; at position 0 or -1 no keys are sent.
        /// </summary>
        private void SelectMinutes(DateTimePicker timeEditor)
        {
            timeEditTo.Select();
            if (timeEditor.Focused || timeEditor.Focus())
            {
                int pos = GetMinutesPosition();
                if (pos > 0) SendKeys.Send("{RIGHT " + pos + "}");
            }
        }

        /// <summary>
        /// Both the form's shape and the one Init gives the shadow start from these sizes, and
        /// AdjustControls relies on TriangleWidth for its shift.
        /// </summary>
        private EditAppointmentDialogShape GetNewShape()
        {
            var shape = new EditAppointmentDialogShape();
            shape.Radius = radius;
            shape.TriangleWidth = 10;
            shape.TriangleHeight = 12;
            return shape;
        }

        /// <summary>
        /// Mirrors a triangle side onto the shadow's shape and reassigns Shape to itself so the
        /// shadow form applies the change. Does nothing before Init, or when the shadow's shape is
        /// another type.
        /// </summary>
        private void ResetShadowShape(Position position)
        {
            if (_shadowForm == null)
            {
                return;
            }
            var shape = _shadowForm.Shape as EditAppointmentDialogShape;
            if (shape != null)
            {
                shape.TrianglePosition = position;
                _shadowForm.Shape = _shadowForm.Shape;
            }
        }
        /// <summary>
        /// Maps each wrapper, combo and picker to its side's picker, so SetDayBy can tell
        /// DoValidate which side a combo edits.
        /// </summary>
        readonly IDictionary<object, DateTimePicker> _linkedTimeEditor = new Dictionary<object,DateTimePicker>(4);

        private void InitTimeEditorLinks()
        {
            _linkedTimeEditor[m_TimeFrom] = timeEditFrom;
            _linkedTimeEditor[cbDayNameFrom] = timeEditFrom;
            _linkedTimeEditor[timeEditFrom] = timeEditFrom;

            _linkedTimeEditor[m_TimeTo] = timeEditTo;
            _linkedTimeEditor[cbDayNameTo] = timeEditTo;
            _linkedTimeEditor[timeEditTo] = timeEditTo;
        }

        private void SetupValidators()
        {
            ValidateRange += ValidateMinMax;
            ValidateRange += ValidateStartEnd;
        }

        /// <summary>
        /// Start may range from m_MinDate to m_MaxDate minus one step, and end from m_MinDate plus
        /// one step to m_MaxDate. This leaves room for at least a 15-minute appointment at either
        /// edge.
        /// </summary>
        private void GetMinMaxDate(bool isStart, out DateTime min, out DateTime max)
        {
            if (isStart)
            {
                min = m_MinDate;
                max = m_MaxDate.AddMinutes(-m_StepMinutes);
            }
            else
            {
                min = m_MinDate.AddMinutes(m_StepMinutes);
                max = m_MaxDate;
            }
        }
        #region For up/down arrows

        /// <summary>
        /// A new key press clears the remembered direction, so GetDeltaMinutes or GetDeltaHours
        /// sets it again from the first change.
        /// </summary>
        private void OnTimeEditKeyDown(object sender, KeyEventArgs e)
        {
            _upDownDirection = UpDownDirection.Init;
        }

        private void OnTimeEditKeyUp(object sender, KeyEventArgs e)
        {
            _upDownDirection = UpDownDirection.None;
        }
        #endregion

        /// <summary>
        /// When disposing, also drops all ValidateRange subscribers, including outside ones.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                _validateRange = null;
            }
            base.Dispose(disposing);
        }
    }
}
