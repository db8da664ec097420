namespace SyriRen.Werks
{
    using System;

    /// <summary>
    /// The playback buttons, the shuttle wheel and the calendar of search mode.
    /// </summary>
    public interface IPlaybackController
    {
        event EventHandler<CalendarDateChangedEventArgs> CalendarDateChanged;

        PlaybackStates PlaybackState { get; set; }
        double PlaybackRate { get; }
        DateTime CalendarDate { get; }
        bool CalendarContainsFocus { get; }

        void ResetJogWheel();
        void BumpJogWheel(sbyte s8Delta);
        void PlayForward();
        void SetCalendarDate(DateTime value, bool allowEvent);
        void InitCalendar();
        void ResetCalendarBoldDates();
        void UpdateCalendarBoldDates();
    }
}
