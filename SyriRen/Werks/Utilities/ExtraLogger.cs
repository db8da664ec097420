/*
 * A scope timer for log output. Constructing it writes a "Started" entry naming T, the method and
 * a sequence number. Write adds intermediate entries with the elapsed time, and Dispose writes the
 * opening text again, marked "Finished", with the total time. When the log is missing or closed,
 * or the level and category are disabled, the instance starts out disposed and every call does
 * nothing. SyriRenStackTracer supplies an optional filtered call stack for the opening entry.
 */
using System;
using System.IO;
using SyriRen.Logging;
using System.Diagnostics;
using System.Text;

namespace SyriRen.Werks.Utilities
{
    public struct ExtraLogger<T> : IDisposable
    {
        #region Facility

        /// <summary>
        /// A sequence number taken from the shared counter at construction; it lets the Started,
        /// intermediate and Finished entries of one scope be matched in the log.
        /// </summary>
        private readonly long m_counter;                        //initialized in a constructor
        /// <summary>
        /// Statics belong to each closed generic type, so ExtraLogger&lt;A&gt; and
        /// ExtraLogger&lt;B&gt; number their scopes independently.
        /// </summary>
        private static long g_counter = 0;

        private Stopwatch m_watcher;
        private StringBuilder m_message;
        private string m_method;
        private ILog m_log;
        private readonly LogLevel m_logLevel;
        private bool m_disposed;
        
        #endregion

        #region Ctor/Dtor

        public ExtraLogger(string methodName, Object methodArgs = null, ILog log = null, LogLevel logLevel = LogLevel.Debug,
            string logCategory = null, bool printStack = false)
        {
            m_counter = g_counter++;
            m_logLevel = logLevel;
            m_watcher = null; //postpone initialization until we definitely need a Logger
            m_method = methodName;
            m_message = null;
            m_log = log ?? G.WerksEventLog;
            // The category defaults to "Commander". m_disposed also serves as the flag that
            // logging is off for this scope.
            m_disposed = (m_log == null || !m_log.IsOpen ||
                          !m_log.IsCategoryEnabled(logLevel, logCategory ?? "Commander"));

            if (m_disposed)
                return;
            
            // Example: ExtraLogger<Foo> created with "Load" gives "Foo.Load", and Write and
            // Dispose reuse that prefix.
            m_method = string.Format("{0}.{1}", typeof(T).Name, methodName);
            m_message = new StringBuilder(200);
            m_message.AppendFormat(m_method);
            m_message.AppendFormat("({0}) #{1} <Started_> ", methodArgs, m_counter);
            if (printStack)
                m_log.Write(m_logLevel, (m_message.ToString() + new SyriRenStackTracer(2, false)));
            else
                m_log.Write(m_logLevel, m_message.ToString());
            // The timer starts only after the opening entry is written, so the reported times
            // leave out that write and any stack capture.
            m_watcher = Stopwatch.StartNew();
        }

        #endregion

        #region Methods

        public void Write(string message)
        {
            if (m_disposed)
                return;

            // ElapsedTicks are Stopwatch ticks, not TimeSpan ticks, so they are scaled by
            // _tickToNs. For example, at a 10 MHz Frequency one tick is 100 ns.
            var nanoseconds = (long) (m_watcher.ElapsedTicks*_tickToNs);
            m_log.Write(m_logLevel,
                        string.Format("{0} #{1}: '{2}' after {3} ms, ({4} ns)", m_method, m_counter, message,
                                      m_watcher.ElapsedMilliseconds, nanoseconds));
        }

        /// <summary>
        /// This is a struct, so each copy has its own m_disposed flag while all copies share one
        /// StringBuilder and log.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            
            m_watcher.Stop();
            // Reusing the opening text means the two entries differ only in the marker and the
            // timing. Both markers are ten characters long, so the rest of the text lines up.
            m_message.Replace("<Started_>", "<Finished>");
            var nanoseconds = (long)(m_watcher.ElapsedTicks * _tickToNs);
            m_message.AppendFormat(" after {0} ms, ({1} ns)", m_watcher.ElapsedMilliseconds, nanoseconds);
            // The references are dropped after the final write; m_disposed already stops any
            // further use of this copy.
            m_watcher = null;
            m_log.Write(m_logLevel, m_message.ToString());
            m_message = null;
            m_log = null;
            m_method = null;
        }        
        #endregion

        #region Data
        /// <summary>
        /// Factor converting stopwatch ticks to nanoseconds
        /// </summary>
        private static double _tickToNs = 1000000000.0 / Stopwatch.Frequency;
        #endregion
    }

    /// <summary>
    /// This class hides frames from non-SyriRen namespaces, System.* in particular
    /// </summary>
    public class SyriRenStackTracer : StackTrace
    {
        public SyriRenStackTracer() : base(1) {}

        public SyriRenStackTracer(bool fNeedFileInfo) : base(1, fNeedFileInfo) {}

        public SyriRenStackTracer(Exception e) : base(e) {}

        public SyriRenStackTracer(int skipFrames) : base(skipFrames) {}

        public SyriRenStackTracer(StackFrame frame) : base(frame) {}

        public SyriRenStackTracer(Exception e, bool fNeedFileInfo) : base(e, fNeedFileInfo) {}

        public SyriRenStackTracer(Exception e, int skipFrames) : base(e, skipFrames) {}

        public SyriRenStackTracer(int skipFrames, bool fNeedFileInfo) : base(skipFrames, fNeedFileInfo) {}

        public SyriRenStackTracer(System.Threading.Thread targetThread, bool needFileInfo) : base(targetThread, needFileInfo) {}

        public SyriRenStackTracer(Exception e, int skipFrames, bool fNeedFileInfo) : base(e, skipFrames, fNeedFileInfo) {}

        /// <summary>
        /// Rebuilds the base text line by line, leaving out frames that start with "   at System."
        /// and removing the "SyriRen.Werks." prefix from the rest. The loop stops at the first
        /// blank line, so nothing after it is included. The capacity is a guess of 160 characters
        /// per frame.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder(FrameCount * 160);
            result.AppendLine();
            string currentLine;
            using (StringReader reader = new StringReader(base.ToString()))
            {
                while (!string.IsNullOrWhiteSpace(currentLine = reader.ReadLine()))
                {
                    if (currentLine.StartsWith("   at System.") == false)
                        result.AppendLine(currentLine);
                }
            }
            result.Replace("SyriRen.Werks.", "");
            return result.ToString();
        }
    }
}
