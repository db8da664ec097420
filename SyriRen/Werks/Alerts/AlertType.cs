namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// The events that can raise a desktop alert. The names are written to the settings file and
   /// read back with Enum.Parse, so a member must never be renamed.
   /// </summary>
   public enum AlertType
   {
      [AlertTypeIsPerCamera]
      MotionDetected,
      NewCameraDiscovered,
      ExistingCameraDiscovered,
      ExistingCameraDiscoveredAfterMissing,
      ExistingCameraNotDetected,
      LiveRemoteViewingStarted,
      LiveRemoteViewingStopped,
      RecordedRemoteViewingStarted,
      RecordedRemoteViewingStopped,
      RemoteViewingUnexpectedDisconnection,
      RemoteViewingReconnectionAfterDisconnection,
      RegisteredProductsChanged,
      CameraSettingsChangedRemotely,
      OnlineStoredVideoDeletedRemotely,
      OverloadStateEnter,
      OverloadStateExit,
      HitLocalQuotaSinceChange,
      SchedulerEventBegin,
      SchedulerEventEnd
   }
}
