/*
 * A bindable list of ScheduleInfo items that can be searched by Guid or by a Guid string.
 */
using System;
using System.ComponentModel;

namespace SyriRen.Werks.Scheduler
{
    public class ScheduleCollection : BindingList<ScheduleInfo>
    {
        public ScheduleInfo GetScheduleInfoById(string id)
        {
            // Guid.Parse throws on a null or badly formatted string, so no lookup is made.
            return GetScheduleInfoById(Guid.Parse(id));
        }

        public ScheduleInfo GetScheduleInfoById(Guid requestedId)
        {
            int index = IndexOf(requestedId);
            // An unknown id returns null instead of throwing.
            if (index < 0)
            {
                return null;
            }
            return Items[index];
        }

        public int IndexOf(Guid requestedId)
        {
            // A linear scan that skips null entries and returns the first match, so duplicates
            // after it are not found.
            for (int i = 0; i < Items.Count; i++)
            {
                var info = Items[i];
                if (info != null && info.ID == requestedId)
                {
                    return i;
                }
            }
            return -1;
        }

        public int IndexOf(string requestedId)
        {
            return IndexOf(Guid.Parse(requestedId));
        }
    }
}
