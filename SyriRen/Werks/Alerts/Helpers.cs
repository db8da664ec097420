/*
 * Plain data holders: camera details (name, MAC address, number, enabled flag, schedule ID) and
 * recipient details (name, e-mail address, attachment type).
 */
namespace SyriRen.Werks.Alerts
{
   #region AlertCamera
   public class AlertCamera
   {
      public AlertCamera()
      {
         // int.MaxValue is the number used when none is given.
         Number = int.MaxValue;
      }
      public AlertCamera(string name,
                         string macAddress,
                         bool isEnabled,
                         string scheduleID)
      {
         Name = name;
         MacAddress = macAddress;
         IsEnabled = isEnabled;
         ScheduleID = scheduleID;
         Number = int.MaxValue;
      }
      public AlertCamera(string name,
                         string macAddress,
                         int number,
                         bool isEnabled,
                         string scheduleID)
      {
         Name = name;
         MacAddress = macAddress;
         // Numbers of 0 or less become int.MaxValue; for example, 3 stays 3 and 0 becomes
         // int.MaxValue.
         Number = (number > 0) ? number : int.MaxValue;
         IsEnabled = isEnabled;
         ScheduleID = scheduleID;
      }
      /// <summary>
      /// Goes through the five-argument constructor, so the same number rule applies; int.MaxValue
      /// and positive numbers copy unchanged. A null cam throws NullReferenceException.
      /// </summary>
      public AlertCamera(AlertCamera cam)
         : this(cam.Name, cam.MacAddress, cam.Number, cam.IsEnabled, cam.ScheduleID)
      {
      }

      #region Properties

      public string Name { get; set; }

      public string MacAddress { get; set; }

      public int Number { get; set; }

      public bool IsEnabled { get; set; }

      public string ScheduleID { get; set; }

      #endregion
   }
   #endregion
   #region AlertRecipient
   public class AlertRecipient
   {
      #region Properties
      public string Name { get; set; }

      public string EmailAddress { get; set; }

      public AlertAttachmentType AttachmentType { get; set; }

      #endregion
   }
   #endregion
}
