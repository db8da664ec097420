/*
 * Plays a sound that ships as a localized resource chosen by a BuiltInAlertSoundId, keeping its
 * own in-memory copy of the data.
 */
using System.IO;
using Syriren.Core.Attributes;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.Alerts
{
   public class BuiltInAlertSound : AlertSound
   {
      private Stream m_soundStream;


      /// <summary>
      /// The base Id is the enum name, which is also the key AlertSounds stores this sound under.
      /// </summary>
      public BuiltInAlertSound(BuiltInAlertSoundId soundId)
         : base(soundId.ToString())
      {
         DisplayName = EnumAttributeHelper.GetDescription(soundId, Resources.ResourceManager);

         string soundResourceStreamName = EnumAttributeHelper.GetResourceStreamName(soundId);
         Stream soundStream = ResourceLoader.Current.TryLoadLocalizedStreamResource(soundResourceStreamName, false);
         // When the resource is missing, m_soundStream stays null and CanPlaySound returns false,
         // so the base play methods return without playing.
         if(soundStream != null)
         {
            CopyStream(soundStream);
            Player.Stream = m_soundStream;
         }
      }

      #region Properties
      public Stream SoundStream
      {
         get { return m_soundStream; }
      }
      #endregion

      
      public override bool CanPlaySound
      {
         get { return (m_soundStream != null); }
      }

      protected override void PrepareToPlay()
      {
         base.PrepareToPlay();
         // CopyStream leaves the memory stream positioned at its end, so rewinding here lets every
         // play read the sound from its first byte.
         Player.Stream.Seek(0, SeekOrigin.Begin);
      }

      private void CopyStream(Stream soundStream)
      {
         if (soundStream != null)
         {
            // The capacity is preset to the source length; the loop copies 4096-byte chunks until
            // Read returns 0.
            MemoryStream mem = new MemoryStream((int)soundStream.Length);
            byte[] buf = new byte[4096];
            int read = 0;
            while ((read = soundStream.Read(buf, 0, 4096)) > 0)
            {
               mem.Write(buf, 0, read);
            }
            m_soundStream = mem;
         }
      }
   }
}
