using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// A duration, or a time since 1.1.1601, in 100 nanosecond increments; one increment is one
    /// TimeSpan tick.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REFERENCE_TIME
    {
        public Int64 ReferenceTime;

        public static REFERENCE_TIME FromTimeSpan(TimeSpan timeSpan)
        {
            REFERENCE_TIME referenceTime;
            referenceTime.ReferenceTime = timeSpan.Ticks;
            return (referenceTime);
        }

        public static TimeSpan ToTimeSpan(REFERENCE_TIME referenceTime)
        {
            return (new TimeSpan(referenceTime.ReferenceTime));
        }
    }
}
