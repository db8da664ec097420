using Syriren.Core.Attributes;

namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// The sounds built into the program. The name is the sound's id in the settings file; the
   /// sound itself is the embedded .wav named by ResourceStreamName.
   /// </summary>
   public enum BuiltInAlertSoundId
   {
      /// <summary>
      /// Members take implicit values from 0 in declaration order, so inserting one shifts the
      /// number of every later member. Renaming a member loses any saved choice that uses it, since
      /// the settings file stores the name. ResourceStreamName must match the embedded resource's
      /// full manifest name: default namespace, then folder path, then file name.
      /// </summary>
      [Description("BuiltInAlertSoundId_Alert_Description", "Alert")]
      [ResourceStreamName("SyriRen.Werks.Sounds.Alert.wav")]
      Alert,
      [Description("BuiltInAlertSoundId_MotionDetected_Description", "Motion Detected")]
      [ResourceStreamName("SyriRen.Werks.Sounds.MotionDetected.wav")]
      MotionDetected,
      [Description("BuiltInAlertSoundId_MotionDetected2_Description", "Motion Detected 2")]
      [ResourceStreamName("SyriRen.Werks.Sounds.MotionDetected2.wav")]
      MotionDetected2,
      [Description("BuiltInAlertSoundId_CameraFound_Description", "Camera Found")]
      [ResourceStreamName("SyriRen.Werks.Sounds.CameraFound.wav")]
      CameraFound,
      [Description("BuiltInAlertSoundId_CameraNotDetected_Description", "Camera Not Detected")]
      [ResourceStreamName("SyriRen.Werks.Sounds.CameraNotDetected.wav")]
      CameraNotDetected,
      [Description("BuiltInAlertSoundId_Reconnect_Description", "Reconnect")]
      [ResourceStreamName("SyriRen.Werks.Sounds.Reconnect.wav")]
      Reconnect,
      [Description("BuiltInAlertSoundId_RemoteConnection_Description", "Remote Connection")]
      [ResourceStreamName("SyriRen.Werks.Sounds.RemoteConnection.wav")]
      RemoteConnection,
      [Description("BuiltInAlertSoundId_RemoteDisconnection_Description", "Remote Disconnection")]
      [ResourceStreamName("SyriRen.Werks.Sounds.RemoteDisconnection.wav")]
      RemoteDisconnection,
      [Description("BuiltInAlertSoundId_Problem_Description", "Problem")]
      [ResourceStreamName("SyriRen.Werks.Sounds.Problem.wav")]
      Problem,
      [Description("BuiltInAlertSoundId_CashRegister_Description", "Cash Register")]
      [ResourceStreamName("SyriRen.Werks.Sounds.CashRegister.wav")]
      CashRegister,
      [Description("BuiltInAlertSoundId_SchedulerEventBegin_Description", "Schedule Begins")]
      [ResourceStreamName("SyriRen.Werks.Sounds.SchedulerEventBegin.wav")]
      SchedulerEventBegin,
      [Description("BuiltInAlertSoundId_SchedulerEventEnd_Description", "Schedule Ends")]
      [ResourceStreamName("SyriRen.Werks.Sounds.SchedulerEventEnd.wav")]
      SchedulerEventEnd,
      [Description("BuiltInAlertSoundId_ArmCarAlarm_Description", "Car Alarm")]
      [ResourceStreamName("SyriRen.Werks.Sounds.ArmCarAlarm.wav")]
      ArmCarAlarm,
      [Description("BuiltInAlertSoundId_HomeAlarm_Description", "Home Alarm")]
      [ResourceStreamName("SyriRen.Werks.Sounds.HomeAlarm.wav")]
      HomeAlarm,
      [Description("BuiltInAlertSoundId_SciFiAlarm_Description", "Sci-Fi Alarm")]
      [ResourceStreamName("SyriRen.Werks.Sounds.SciFiAlarm.wav")]
      SciFiAlarm,
      [Description("BuiltInAlertSoundId_LargeGuardDog_Description", "Large Guard Dog")]
      [ResourceStreamName("SyriRen.Werks.Sounds.LargeGuardDog.wav")]
      LargeGuardDog,
      [Description("BuiltInAlertSoundId_SmallGuardDog_Description", "Small Guard Dog")]
      [ResourceStreamName("SyriRen.Werks.Sounds.SmallGuardDog.wav")]
      SmallGuardDog,
      /// <summary>
      /// New sounds go below this last member so earlier members keep their numbers, each with both
      /// attributes and a matching embedded .wav.
      /// </summary>
      [Description("BuiltInAlertSoundId_HorseWhinny_Description", "Horse Whinny")]
      [ResourceStreamName("SyriRen.Werks.Sounds.HorseWhinny.wav")]
      HorseWhinny
   }
}
