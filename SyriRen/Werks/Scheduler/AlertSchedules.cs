/*
 * Holds a process-wide dictionary of schedules keyed by their ID. It is filled once, on first use
 * of the class, from the schedules that G.RemoteViewing.GetSchedules places in a
 * ScheduleCollection.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Scheduler.Dialogs;
using SyriRen.Werks;
using SyriRen.Logging;
using System.Windows.Forms;

namespace SyriRen.Werks.Scheduler
{
    public class AlertSchedules
    {
        public class AvailableScheduleDictionary : Dictionary<Guid, ScheduleInfo>
        {
            /// <summary>
            /// Forwards to the base indexer, so reading a missing key throws KeyNotFoundException
            /// and setting a key adds or replaces it.
            /// </summary>
            new public ScheduleInfo this[Guid key]
            {
                get { return base[key]; }
                set { base[key] = value; }
            }
        }

        static AlertSchedules()
        {
            m_availableAlertSchedules = new AvailableScheduleDictionary();
            InitializeUserSchedules();
        }

        private static void InitializeUserSchedules()
        {
            ScheduleCollection schedules = new ScheduleCollection();
            var remoteViewing = SyriRen.Werks.G.RemoteViewing;
            remoteViewing.GetSchedules(schedules);
            foreach(ScheduleInfo item in schedules)
            {
                // Add throws on a duplicate ID; thrown inside the static constructor, it surfaces
                // as a TypeInitializationException and leaves the class unusable for the rest of
                // the process.
                m_availableAlertSchedules.Add(item.ID, item);
            }
        }

        private static AvailableScheduleDictionary m_availableAlertSchedules;
        public static AvailableScheduleDictionary AvailableAlertSchedules { get { return m_availableAlertSchedules; } }
    }
}
