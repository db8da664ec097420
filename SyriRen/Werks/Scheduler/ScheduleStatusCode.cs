namespace SyriRen.Werks.Scheduler
{
    /// <summary>
    /// Result of storing a schedule with the online service; the error names match the error codes
    /// the service returns.
    /// </summary>
    public enum ScheduleStatusCode
    {
        Success,
        ErrorUnknown,
        EmptyScheduleName,
        ScheduleNameTooLong,
        NoScheduleSpans,
        DuplicateScheduleName,
        InvalidSpanRange,
        OverlappingSpans,
        InvalidCurrentPassword
    }
}
