using System.Collections.Generic;

namespace SyriRen.Werks.Scheduler
{
    /// <summary>
    /// The time spans of a schedule.
    /// </summary>
    public interface ISpanCollection : ICollection<ScheduleSpanInfo>
    {
    }
}
