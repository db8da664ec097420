/*
 * Scheduler model that keeps ScheduleInfo items by string id, reports writes as
 * ScheduleStatusCode, and raises ScheduleListChanged.
 */
using System;

namespace SyriRen.Werks.Scheduler
{
    public interface IScheduleModel
    {
        event EventHandler ScheduleListChanged;

        ScheduleCollection GetSchedules();
        ScheduleInfo GetSchedule (string id);
        ScheduleStatusCode PostSchedule (ScheduleInfo schedule);
        ScheduleStatusCode UpdateSchedule(ScheduleInfo schedule);
        ScheduleStatusCode SaveSchedule(ScheduleInfo schedule);
        bool DeleteSchedule(ScheduleInfo schedule);
        ScheduleInfo CreateSchedule();
    }
}
