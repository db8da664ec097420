/*
 * Keeps one process-wide dictionary of alert sounds keyed by Id and saves or loads its custom
 * entries as text. The static constructor fills it with a "None" placeholder and then one built-in
 * sound per BuiltInAlertSoundId name, so these entries exist before any caller reads
 * AvailableAlertSounds. SaveState writes only the CustomAlertSound entries. RestoreState reads
 * them back in the same positional order and adds or replaces entries by Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using SyriRen.Werks.Properties;
using Syriren.Core.Attributes;

namespace SyriRen.Werks.Alerts
{
   #region AlertSounds

   public class AvailableAlertSoundDictionary : Dictionary<string, AlertSound>
   {
      /// <summary>
      /// Hides the base indexer but behaves the same way: reading a missing key throws
      /// KeyNotFoundException, and writing adds a new entry or replaces an existing one.
      /// </summary>
      public new AlertSound this[string key]
      {
         get { return base[key]; }
         set { base[key] = value; }
      }

      /// <summary>
      /// Maps an enum value to its name, so a member named X reads key "X". That matches the Id
      /// that BuiltInAlertSound passes to its base from soundId.ToString().
      /// </summary>
      public AlertSound this[BuiltInAlertSoundId key]
      {
         get { return base[key.ToString()]; }
         set { base[key.ToString()] = value; }
      }
   }

   public class AlertSounds
   {
      private const string _customAlertSoundCount = "CustomAlertSoundCount";
      private const string _customAlertSound = "CustomAlertSound";
      private const int _persVersion = 1;

      private static AvailableAlertSoundDictionary m_availableAlertSounds;

      static AlertSounds()
      {
         m_availableAlertSounds = new AvailableAlertSoundDictionary();
         // Create an empty "No Sound" entry.
         m_availableAlertSounds.Add("None", new PlaceHolderAlertSound("None", Resources.AlertSoundNone));
         // Runs after "None" is added. Add throws ArgumentException on a duplicate key, so an enum
         // name equal to "None" would make this static constructor throw.
         InitializeBuiltInSounds();
      }

      private static void InitializeBuiltInSounds()
      {
         foreach (string soundId in Enum.GetNames(typeof(BuiltInAlertSoundId)))
         {
            // Enum.Parse turns each name back into its value so that the sound is built from the
            // enum member itself.
            BuiltInAlertSoundId builtInSoundId = (BuiltInAlertSoundId)Enum.Parse(typeof(BuiltInAlertSoundId), soundId);
            BuiltInAlertSound sound = new BuiltInAlertSound(builtInSoundId);
            m_availableAlertSounds.Add(sound.Id, sound);
         }
      }

      public static AvailableAlertSoundDictionary AvailableAlertSounds
      {
         get { return m_availableAlertSounds; }
      }

      public static void RestoreState(StreamReader sr)
      {
         // alert sounds only supported with 2.00.20 and later
         if (CPers.CompareFileVersionToVersion(2, 0, 20) >= 0)
         {
            string line;
            string key;
            string action;
            string value;
            int numCustomAlertSounds = 0;

			   // The first line carries the custom sound count in its value field. If no line is
			   // read, the count stays 0 and the loop is skipped.
			   if (CPers.GetParamsFromNextLine(sr, out line, out key, out action, out value))
            {
               numCustomAlertSounds = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            // Each sound takes exactly three lines, read by position: Id, then display name, then
            // location. Keys are not checked, so the order must match what SaveState writes.
            for (int i = 0; i < numCustomAlertSounds; i ++)
            {
               string id = null;
               string displayName = null;
               string location = null;

               if (CPers.GetParamsFromNextLine(sr, out line, out key, out action, out value))
               {
                  id = value;
               }
               if (CPers.GetParamsFromNextLine(sr, out line, out key, out action, out value))
               {
                  displayName = value;
               }
               if (CPers.GetParamsFromNextLine(sr, out line, out key, out action, out value))
               {
                  location = value;
               }

               // A sound with any empty part is skipped, but its three lines have already been
               // read, so later sounds stay aligned.
               if (!string.IsNullOrEmpty(id) && 
                   !string.IsNullOrEmpty(displayName) && 
                   !string.IsNullOrEmpty(location))
               {
                  // Assigning through the indexer replaces an existing entry with the same Id
                  // instead of throwing, so restoring a second time does not fail.
                  m_availableAlertSounds[id] = new CustomAlertSound(id, displayName, location);
               }
            }
         }
      }

      public static void SaveState(StreamWriter sw)
      {
         string line;

         // Custom sounds are gathered first so the header line can state their count before their
         // own lines are written.
         Dictionary<string, CustomAlertSound> customAlertSounds = new Dictionary<string, CustomAlertSound>();
         foreach (string soundId in m_availableAlertSounds.Keys)
         {
            AlertSound sound = m_availableAlertSounds[soundId];
            if (sound is CustomAlertSound)
            {
               customAlertSounds[soundId] = sound as CustomAlertSound;
            }
         }

         line = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.AlertSounds, _persVersion, _customAlertSoundCount, customAlertSounds.Count);
         sw.WriteLine(line);

         // ctr numbers the sounds from 0. For example, two custom sounds give a count of 2 in the
         // header, then three lines tagged CustomAlertSound:0 and three lines tagged
         // CustomAlertSound:1.
         int ctr = 0;
         foreach (string soundId in customAlertSounds.Keys)
         {
            CustomAlertSound sound = customAlertSounds[soundId];

            line = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:Id:{2}", _customAlertSound, ctr, sound.Id);
            sw.WriteLine(line);
            line = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:DisplayName:{2}", _customAlertSound, ctr, sound.DisplayName);
            sw.WriteLine(line);
            line = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:SoundLocation:{2}", _customAlertSound, ctr, sound.SoundLocation);
            sw.WriteLine(line);
            ctr++;
         }
         // A lone "/" line ends the section.
         sw.WriteLine("/");
      }
   }
   #endregion AlertSounds
}
