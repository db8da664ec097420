/*
 * Keeps one UTF-8 text file in which each entry line starts with a local timestamp. Every member
 * that touches the stream takes m_lock, and Trim runs only while the stream is closed because it
 * rewrites the file. Write opens the file on demand, so entries are recorded even if Open was
 * never called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SyriRen.Logging
{
    /// <summary>
    /// Records every entry, whatever its level or category, with its time in one file. Entries
    /// older than MaxLengthDays are dropped when the log opens, and the oldest entries are dropped
    /// when a write would take the file past MaxSize.
    /// </summary>
    public class TamperLog : ILog
    {
        /// <summary>
        /// Fixed width of 19 characters; Trim parses exactly this prefix of each line to find its
        /// age.
        /// </summary>
        protected const string TimeFormat = "yyyy/MM/dd HH:mm:ss";
        protected string m_fileName;
        protected int m_maxSize;
        protected int m_maxLengthDays;
        /// <summary>
        /// Null while closed; IsOpen and the null checks depend on Close setting it back to null.
        /// </summary>
        protected FileStream m_fileStream = null;
        protected object m_lock = new object();

        public TamperLog(TamperLogSettingsItem settings)
        {
            m_fileName = settings.FullPath;
            m_maxSize = settings.MaxSize;
            m_maxLengthDays = settings.MaxLengthDays;
        }

        #region ILog Members

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(m_fileName); }
        }

        /// <summary>
        /// Every level except Off is accepted, and the category is ignored.
        /// </summary>
        public bool IsCategoryEnabled(LogLevel level, string category)
        {
            return level != LogLevel.Off;
        }

        public void Open()
        {
            lock (m_lock)
            {
                if (m_fileStream == null)
                {
                    // Trims first, so the file is rewritten while no stream is open on it.
                    Trim(m_maxSize);
                    // Append puts writes at the end; FileShare.ReadWrite lets other handles read
                    // or write the file meanwhile.
                    m_fileStream = new FileStream(m_fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
            }
        }

        public bool IsOpen
        {
            get { return (m_fileStream != null); }
        }

        public void ReOpen()
        {
            // Holding the lock across Close and Open keeps other writers out between them; the
            // lock is reentrant, so the nested locks do not block.
            lock (m_lock)
            {
                Close();
                Open();
            }
        }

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
            if (!IsCategoryEnabled(level, category))
            {
                return;
            }
            lock (m_lock)
            {
                // Only the time and message are written, as stamp, colon, space, message and CRLF;
                // level and category are not.
                byte[] text = Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0}: {1}\r\n",
                    DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture), message));
                // If the entry would pass m_maxSize, the file is trimmed to half the limit minus
                // the entry. With m_maxSize 1000 and a 50 byte entry, the file is cut to at most
                // 450 bytes and holds 500 after the write.
                if (m_fileStream != null && m_fileStream.Length + text.Length > m_maxSize)
                {
                    Close();
                    // If an entry is longer than half of m_maxSize, the limit goes below zero and
                    // every line is dropped.
                    Trim(m_maxSize / 2 - text.Length);
                }
                // Opens on the first write or reopens after a trim. Open does nothing if the file
                // is already open; after a trim, its own Trim with the full limit drops only lines
                // by age.
                Open();
                m_fileStream.Write(text, 0, text.Length);
                // Flushes after each entry, so the text is in the file before the lock is
                // released.
                m_fileStream.Flush();
            }
        }

        public void Flush()
        {
            lock (m_lock)
            {
                if (m_fileStream != null)
                {
                    m_fileStream.Flush();
                }
            }
        }

        public void Close()
        {
            lock (m_lock)
            {
                if (m_fileStream != null)
                {
                    m_fileStream.Close();
                    m_fileStream = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Drops the entries older than MaxLengthDays from the front of the closed file, and more
        /// of the oldest until it holds no more than limit bytes.
        /// </summary>
        protected void Trim(long limit)
        {
            // No file yet means nothing to drop.
            if (!File.Exists(m_fileName))
            {
                return;
            }
            List<string> lines = new List<string>(File.ReadAllLines(m_fileName, Encoding.UTF8));
            long size = new FileInfo(m_fileName).Length;
            int first = 0;
            for (; first < lines.Count; first++)
            {
                DateTime time;
                // A line counts as old only if it begins with a parsable stamp more than
                // m_maxLengthDays old. Lines without one, such as the later lines of a multi-line
                // message, are never old by themselves.
                bool old = lines[first].Length >= TimeFormat.Length &&
                    DateTime.TryParseExact(lines[first].Substring(0, TimeFormat.Length), TimeFormat,
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out time) &&
                    (DateTime.Now - time).TotalDays > m_maxLengthDays;
                // Stops at the first line that is neither old nor needed to reach the size limit.
                // Lines are dropped only from the front, so old lines behind a recent one stay.
                if (!old && size <= limit)
                {
                    break;
                }
                // Each dropped line counts its UTF-8 bytes plus two for CRLF: a 30 byte line
                // lowers size by 32.
                size -= Encoding.UTF8.GetByteCount(lines[first]) + 2;
            }
            if (first > 0)
            {
                lines.RemoveRange(0, first);
                // Rewrites the remaining lines with CRLF endings, or empties the file when none
                // are left.
                File.WriteAllText(m_fileName, lines.Count > 0 ? string.Join("\r\n", lines) + "\r\n" : string.Empty);
            }
        }
    }
}
