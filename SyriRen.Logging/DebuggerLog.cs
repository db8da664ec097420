/*
 * Sends log messages to an attached debugger through Debugger.Log, after filtering them by a
 * severity threshold and an optional map of enabled categories. Each Write overload funnels into
 * the three-argument form, which repeats the test in IsCategoryEnabled. It then builds the line
 * under a lock, adding an optional invariant-culture timestamp and a "* " marker for errors. Open,
 * ReOpen, Flush and Close do nothing, and IsOpen reports whether a debugger is currently logging
 * rather than any state of this object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

namespace SyriRen.Logging
{
    public class DebuggerLog : ILog
    {
        protected string m_name = null;

        protected object m_lock = new object();

        /// <summary>
        /// Applies as-is when the parameterless constructor is used, together with a null name, no
        /// timestamp and no category map.
        /// </summary>
        protected LogLevel m_allowedLogLevel = LogLevel.Info;

        protected bool m_useTimeStamp;

        /// <summary>
        /// When null, every category passes; otherwise a category must be a key here and be mapped
        /// to true.
        /// </summary>
        protected Dictionary<string, bool> m_categories = null;

        public DebuggerLog(){}

        public DebuggerLog(string name, DebuggerLogSettingsItem settings, Dictionary<string, bool> categories)
        {
            m_name = name;
            // The settings argument is dereferenced directly, so a null settings object throws
            // NullReferenceException here.
            m_useTimeStamp = settings.UseTimeStamp;
            m_allowedLogLevel = settings.LogLevel;
            m_categories = categories;
        }

        #region ILog Members

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public bool IsCategoryEnabled(LogLevel level, string category)
        {
            // Levels compare by enum value: a request whose value is larger than the threshold is
            // refused, and Off on either side refuses everything.
            if (m_allowedLogLevel == LogLevel.Off ||
                level == LogLevel.Off ||
                level > m_allowedLogLevel)
            {
                return false;
            }

            // A null category always passes, even when a category map exists.
            if (category != null && m_categories != null)
            {
                // A category missing from the map is treated the same as one configured as
                // disabled.
                if (!m_categories.ContainsKey(category) || !m_categories[category])
                {
                    return false;
                }
            }
            return true;
        }

        public void Open() { }

        public bool IsOpen
        {
            get
            {
                return Debugger.IsLogging();
            }
        }

        public void ReOpen() { }

        public void Write(string message)
        {
            Write(LogLevel.Info, null, message);
        }

        public void Write(LogLevel level, string message)
        {
            Write(level, null, message);
        }

        public void Write(string category, string message)
        {
            Write(LogLevel.Info, category, message);
        }

        public void Write(LogLevel level, string category, string message)
        {
            if (m_allowedLogLevel == LogLevel.Off ||
                level == LogLevel.Off ||
                level > m_allowedLogLevel)
            {
                return;
            }

            if (category != null && m_categories != null)
            {
                if (!m_categories.ContainsKey(category) || !m_categories[category])
                {
                    return;
                }
            }

            // Serializes formatting and the Debugger.Log call across threads that share this
            // instance.
            lock (m_lock)
            {
                string messageString;
                if (m_useTimeStamp)
                {
                    DateTime now = DateTime.Now;
                    if (level == LogLevel.Error)
                    {
                        // The format uses a 12-hour clock with AM/PM (hh, tt) and milliseconds
                        // (fff), built with invariant culture so output does not depend on the
                        // machine's locale.
                        messageString = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0:yyyy/MM/dd hh:mm:ss:fff tt}: * {1}\r\n", now, message);
                    }
                    else
                    {
                        messageString = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0:yyyy/MM/dd hh:mm:ss:fff tt}:   {1}\r\n", now, message);
                    }
                }
                else
                {
                    if (level == LogLevel.Error)
                    {
                        messageString = string.Format(
                            CultureInfo.InvariantCulture,
                            "* {0}\r\n", message);
                    }
                    else
                    {
                        // The two leading spaces keep non-error lines aligned with error lines
                        // that start with "* ".
                        messageString = string.Format(
                            CultureInfo.InvariantCulture,
                            "  {0}\r\n", message);
                    }
                }
                // The level's numeric value becomes the debugger's level argument, and the
                // category is passed through unchanged, null included.
                Debugger.Log((int)level, category, messageString);
            }
        }

        public void Flush() { }
        public void Close() { }
        #endregion
    }
}
