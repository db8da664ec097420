/*
 * Groups several ILog instances under one configured name and passes each ILog call on to them in
 * the order they were added. IsCategoryEnabled and IsOpen are true when at least one member log
 * says so, and both are false for an empty set. List.ForEach stops at the first log that throws,
 * so the logs after it miss that call.
 */
using System.Collections.Generic;

namespace SyriRen.Logging
{
    /// <summary>
    /// The logs configured under one name; each call is handed on to every log in the set.
    /// </summary>
    public class NamedLogSet : ILog
    {
        protected string m_name;

        protected List<ILog> m_logs = new List<ILog>();

        /// <summary>
        /// Only the name is taken from settings; the member logs are added afterwards through
        /// AddLog.
        /// </summary>
        public NamedLogSet(LogSettingsItem settings)
        {
            m_name = settings.Name;
        }

        public int LogCount
        {
            get { return m_logs.Count; }
        }

        public void AddLog(ILog log)
        {
            m_logs.Add(log);
        }

        public ILog GetLogAtIndex(int index)
        {
            return m_logs[index];
        }

        /// <summary>
        /// Hands back the removed log without closing it, leaving that to the caller.
        /// </summary>
        public ILog RemoveLogAt(int index)
        {
            ILog log = m_logs[index];
            m_logs.RemoveAt(index);
            return log;
        }

        #region ILog Members

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// True when any log in the set would write the entry.
        /// </summary>
        public bool IsCategoryEnabled(LogLevel level, string category)
        {
            return m_logs.Exists(log => log.IsCategoryEnabled(level, category));
        }

        public void Open()
        {
            m_logs.ForEach(log => log.Open());
        }

        /// <summary>
        /// True when any log in the set is open.
        /// </summary>
        public bool IsOpen
        {
            get { return m_logs.Exists(log => log.IsOpen); }
        }

        public void ReOpen()
        {
            m_logs.ForEach(log => log.ReOpen());
        }

        public void Write(string message)
        {
            m_logs.ForEach(log => log.Write(message));
        }

        public void Write(LogLevel level, string message)
        {
            m_logs.ForEach(log => log.Write(level, message));
        }

        public void Write(string category, string message)
        {
            m_logs.ForEach(log => log.Write(category, message));
        }

        public void Write(LogLevel level, string category, string message)
        {
            m_logs.ForEach(log => log.Write(level, category, message));
        }

        public void Flush()
        {
            m_logs.ForEach(log => log.Flush());
        }

        public void Close()
        {
            m_logs.ForEach(log => log.Close());
        }
        #endregion
    }
}
