/*
 * Builds a single shared table that maps each notification background type to its loaded image and
 * layout settings. The static constructor creates the dictionary and fills it before any code can
 * read Backgrounds, so callers always see all seven entries. Only the two motion-detected types
 * get a 36-pixel horizontal text offset and thumbnail use. The rest keep the defaults of a zero
 * offset and no thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SyriRen.Werks.Alerts {
    /// <summary>
    /// Resource manager for the different notification window background types
    /// </summary>
    public class NotificationWindowBackgrounds {
        private static Dictionary<NotificationWindowBackgroundType, NotificationWindowBackground> m_backgrounds;

        /// <summary>
        /// Constructor
        /// </summary>
        static NotificationWindowBackgrounds() {
            m_backgrounds = new Dictionary<NotificationWindowBackgroundType, NotificationWindowBackground>();
            // Runs once per application domain. If anything throws here, such as a bitmap load,
            // the type stays unusable for the rest of the process.
            InitializeBackgrounds();
        }

        /// <summary>
        /// Load up the bitmaps and set offsets and orientations.
        /// </summary>
        private static void InitializeBackgrounds() {
            NotificationWindowBackground indoor = new NotificationWindowBackground(NotificationWindowBackgroundType.IndoorMotionDetected, @"SyriRen.Werks.Images.Notifications.IndoorMotionDetectedNotification.png");
            indoor.TextOffset = new Size(36, 0);
            indoor.UsesThumbnailImage = true;
            NotificationWindowBackground outdoor = new NotificationWindowBackground(NotificationWindowBackgroundType.OutdoorMotionDetected, @"SyriRen.Werks.Images.Notifications.OutdoorMotionDetectedNotification.png");
            outdoor.TextOffset = new Size(36, 0);
            outdoor.UsesThumbnailImage = true;
            NotificationWindowBackground indoorFull = new NotificationWindowBackground(NotificationWindowBackgroundType.Indoor, @"SyriRen.Werks.Images.Notifications.IndoorNotification.png");
            NotificationWindowBackground outdoorFull = new NotificationWindowBackground(NotificationWindowBackgroundType.Outdoor, @"SyriRen.Werks.Images.Notifications.OutdoorNotification.png");
            NotificationWindowBackground general = new NotificationWindowBackground(NotificationWindowBackgroundType.WerksGeneral, @"SyriRen.Werks.Images.Notifications.GeneralNotification.png");
            // Three types share one resource name, but each builds its own
            // NotificationWindowBackground, so that image is loaded three times into separate
            // bitmaps.
            NotificationWindowBackground problem = new NotificationWindowBackground(NotificationWindowBackgroundType.WerksProblem, @"SyriRen.Werks.Images.Notifications.GeneralNotification.png");
            NotificationWindowBackground problemInternal = new NotificationWindowBackground(NotificationWindowBackgroundType.Problem, @"SyriRen.Werks.Images.Notifications.GeneralNotification.png");
            // Dictionary.Add throws on a repeated key, so every type added here must be distinct.
            m_backgrounds.Add(indoor.Type, indoor);
            m_backgrounds.Add(outdoor.Type, outdoor);
            m_backgrounds.Add(indoorFull.Type, indoorFull);
            m_backgrounds.Add(outdoorFull.Type, outdoorFull);
            m_backgrounds.Add(general.Type, general);
            m_backgrounds.Add(problem.Type, problem);
            m_backgrounds.Add(problemInternal.Type, problemInternal);
        }

        /// <summary>
        /// Get a dictionary of background types and their actual backgrounds and data.
        /// </summary>
        public static Dictionary<NotificationWindowBackgroundType, NotificationWindowBackground> Backgrounds {
            // Returns the live dictionary, not a copy, so a change made by one caller is seen by
            // every other user of the table.
            get { return m_backgrounds; }
        }
    }
}
