/*
 * Plays a sound file from a path given at construction.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Media;
using SyriRen.Logging;

namespace SyriRen.Werks.Alerts
{
   public class CustomAlertSound : AlertSound
   {
      private string m_soundLocation;

      public CustomAlertSound(string soundId, string soundDisplayName, string soundLocation)
         : base(soundId, soundDisplayName)
      {
         SoundLocation = soundLocation;
      }

      #region Properties
      public string SoundLocation
      {
         get { return m_soundLocation; }
         set 
         { 
            // The path is always stored, but it is passed to the player only if the file exists at
            // the moment it is set.
            m_soundLocation = value;
            if (File.Exists(m_soundLocation))
            {
               Player.SoundLocation = m_soundLocation;
            }
         }
      }
      #endregion

      public override bool CanPlaySound
      {
         // Checked on every call, so removing the file after it was set makes the play methods
         // return early.
         get { return ((m_soundLocation != null) && File.Exists(m_soundLocation)); }
      }
   }
}
