namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// Names of the extra settings an alert type may carry; each names the class that holds its
   /// value. The names are written to the settings file and read back with Enum.Parse.
   /// </summary>
   public enum AlertTypeExtendedParameterName
   {
      [AlertTypeExtendedParameterValueClass(typeof(AlertTypeTimeSpanParameterValue))]
      MinimumMotion,
      [AlertTypeExtendedParameterValueClass(typeof(AlertTypeTimeSpanParameterValue))]
      MaximumFrequency
   }
}
