using System;

namespace SyriRen.Werks
{
  /// <summary>
  /// CalendarDateChangedEventArgs extends <see cref="T:SyriRen.Werks.PropertyValueChangedEventArgs`1"/> with
  /// <see cref="System.DateTime"/> values to be used for calendar date changes in the <see cref="T:SyriRen.Werks.GarlanixViewCamCtrl"/> API and events.
  /// </summary>
  public class CalendarDateChangedEventArgs : PropertyValueChangedEventArgs<DateTime>
  {
    /// <summary>
    /// Raised as the PropertyName of every calendar date change, so handlers can compare against
    /// this constant.
    /// </summary>
    public const string PropName = "CalendarDate";

    public CalendarDateChangedEventArgs(DateTime oldCalendarDate, DateTime newCalendarDate)
        : base(PropName, oldCalendarDate, newCalendarDate)
    {
    }
  }
}
