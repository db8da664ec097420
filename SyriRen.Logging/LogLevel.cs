namespace SyriRen.Logging
{
    /// <summary>
    /// Severity of a log entry. Lower values are more severe: a log writes an entry whose level is
    /// at or below its configured level, and Off writes nothing. The other names are the ones
    /// callers use for the same levels.
    /// </summary>
    public enum LogLevel
    {
        Off = 0,
        Forced = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Verbose = 5,

        ERROR = Error,
        Unexpected = Error,
        Fatal = Error,
        Critical = Error,
        Critical_2 = Error,
        Alert = Error,
        SEVERE = Error,
        Exception = Error,
        ErrorOrException = Error,
        WARNING = Warning,
        WARN = Warning,
        Warn = Warning,
        INFO = Info,
        Information = Info,
        Informational = Info,
        Status = Info,
        Audit = Info,
        Build = Info,
        CONFIG = Info,
        Debug = Verbose,
        debug = Verbose,
        DEBG = Verbose,
        Debug1 = Verbose,
        Debug2 = Verbose,
        Debug3 = Verbose,
        DETAIL = Verbose,
        Diagnostic = Verbose,
        InfoDebug = Verbose,
        Stream = Verbose
    }
}
