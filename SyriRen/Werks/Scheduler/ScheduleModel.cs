/*
 * Handles schedule reads and writes by handing each call to the manager returned by
 * G.RemoteViewing, which is fetched again on every call rather than kept in a field. Reads create
 * an empty container and let the manager fill it. SaveSchedule sends a new schedule to
 * PostSchedule and an existing one to UpdateSchedule. A successful post or delete raises
 * ScheduleListChanged asynchronously, but an update does not. The event is the only state the
 * class holds.
 */
#region Using Directives

using System;

using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;

#endregion

namespace SyriRen.Werks.Scheduler
{
    class ScheduleModel : IScheduleModel
    {
        public event EventHandler ScheduleListChanged;

        #region IScheduleModel Members
        public ScheduleCollection GetSchedules()
        {
            // The collection is created here and passed in for the manager to populate, then
            // returned as it stands after the call.
            var schedules = new ScheduleCollection();
            var remoteViewingManager = G.RemoteViewing;
            remoteViewingManager.GetSchedules(schedules);

            return schedules;
        }

        public ScheduleInfo GetSchedule(String id)
        {
            var schedule = new ScheduleInfo();
            var remoteViewingManager = G.RemoteViewing;
            remoteViewingManager.GetSchedule(id, schedule);

            return schedule;
        }

        public ScheduleStatusCode PostSchedule(ScheduleInfo schedule)
        {
            var remoteViewingManager = G.RemoteViewing;
            ScheduleStatusCode statusCode = remoteViewingManager.PostSchedule(schedule);

            if (statusCode == ScheduleStatusCode.Success)
            {
                // Raised only on Success, so a failed post never tells listeners the list changed.
                EventHelper.FireEventAsync(ScheduleListChanged, this, EventArgs.Empty, G.WerksEventLog);
            }

            return statusCode;
        }

        public ScheduleStatusCode UpdateSchedule(ScheduleInfo schedule)
        {
            var remoteViewingManager = G.RemoteViewing;
            // No ScheduleListChanged is raised here, so listeners are not told about edits that go
            // through this path.
            ScheduleStatusCode statusCode = remoteViewingManager.UpdateSchedule(schedule);

            return statusCode;
        }

        public ScheduleStatusCode SaveSchedule(ScheduleInfo schedule)
        {
            // A schedule that is not editable never reaches the manager and returns ErrorUnknown.
            ScheduleStatusCode statusCode = ScheduleStatusCode.ErrorUnknown;

            if (schedule.IsEditable)
            {
                // An ID of Guid.Empty marks a schedule the manager has not seen yet, so it is
                // posted instead of updated.
                if (schedule.ID == Guid.Empty)
                {
                    statusCode = PostSchedule(schedule);
                }
                else
                {
                    statusCode = UpdateSchedule(schedule);
                }
            }

            return statusCode;
        }

        public Boolean DeleteSchedule(ScheduleInfo schedule)
        {
            var remoteViewingManager = G.RemoteViewing;
            var success = remoteViewingManager.DeleteSchedule(schedule);

            if (success)
            {
                EventHelper.FireEventAsync(ScheduleListChanged, this, EventArgs.Empty, G.WerksEventLog);
            }
            return success;
        }

        public ScheduleInfo CreateSchedule()
        {
            // Nothing is sent to the manager until SaveSchedule is called with this object.
            return new ScheduleInfo();
        }
        #endregion
    }
}
