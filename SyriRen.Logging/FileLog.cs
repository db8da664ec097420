/*
 * Writes formatted log lines to a UTF-8 file and rotates between two paths to bound disk use. The
 * constructor derives a second path from the configured one. OpenCurrent makes the more recently
 * written of the two the live file and opens it for append. Write filters each message through
 * IsCategoryEnabled, formats it, and rotates once the live file would pass half of MaxSize. All
 * file access is serialized on m_lock, Write opens the stream itself if Open was never called, and
 * Close writes a final line before releasing the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
namespace SyriRen.Logging
{
    public class FileLog : ILog, IDisposable
    {
        //protected fields
        protected string m_name;
        /// <summary>
        /// Path of the live log file; rotation moves it to m_fileNameSecondary, so at most two
        /// generations are kept on disk.
        /// </summary>
        protected string m_fileNamePrimary = null;
        protected string m_fileNameSecondary = null;
        /// <summary>
        /// Null whenever no file is open; IsOpen, Write, Flush and Close all test it, and Write
        /// opens the file on demand while it is null.
        /// </summary>
        protected FileStream m_fileStream = null;
        /// <summary>
        /// Maps a category name to whether it is enabled; when the map itself is null, every
        /// category passes the category check.
        /// </summary>
        protected Dictionary<string, bool> m_categories = null;
        protected object m_lock = new object();
        /// <summary>
        /// Combined budget for both files: Write rotates once the live file would exceed half this
        /// value, so the two files together stay near it.
        /// </summary>
        protected int m_maxSize = int.MaxValue;
        protected bool m_useTimeStamp = true;
        protected LogLevel m_allowedLogLevel = LogLevel.Info;
        /// <summary>
        /// Constructor
        /// </summary>
        public FileLog(string name, FileLogSettingsItem settings, Dictionary<string, bool> categories)
        {
            //initialize necessary variables
            m_name = name;
            m_fileNamePrimary = settings.FullPath;
            m_maxSize = settings.MaxSize;
            m_useTimeStamp = settings.UseTimeStamp;
            m_allowedLogLevel = settings.LogLevel;
            m_categories = categories;
            // Inserts " 2" before the extension in the same directory, so C:\logs\app.log pairs
            // with C:\logs\app 2.log; a bare name such as app.log has an empty directory part and
            // yields app 2.log.
            m_fileNameSecondary = Path.Combine(
                Path.GetDirectoryName(m_fileNamePrimary), string.Format(CultureInfo.InvariantCulture, "{0} 2{1}",
                Path.GetFileNameWithoutExtension(m_fileNamePrimary), Path.GetExtension(m_fileNamePrimary)));
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~FileLog()
        {
            // With disposing false nothing is closed, so the file is released only through Dispose
            // or Close.
            Dispose(false);
        }
        /// <summary>
        /// Closes the log file when disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_fileStream != null)
            {
                Close();
            }
        }
        /// <summary>
        /// IDisposable.Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// MaxSize Property
        /// </summary>
        public int MaxSize
        {
            get
            {
                return m_maxSize;
            }
            set
            {
                m_maxSize = value;
            }
        }
        /// <summary>
        /// FileNamePrimary Property
        /// </summary>
        public string FileNamePrimary
        {
            get { return m_fileNamePrimary; }
        }
        /// <summary>
        /// FileNameSecondary Property
        /// </summary>
        public string FileNameSecondary
        {
            get { return m_fileNameSecondary; }
        }
        /// <summary>
        /// Name Property
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        public bool IsCategoryEnabled(LogLevel level, string category)
        {
            // Rejects everything when logging is Off, any message whose own level is Off, and any
            // message whose LogLevel value is greater than the allowed one, so the result depends
            // on the numeric order of the LogLevel members.
            if (m_allowedLogLevel == LogLevel.Off || level == LogLevel.Off || level > m_allowedLogLevel)
            {
                return false;
            }
            // A null category, or no category table, skips this check; otherwise the category must
            // be listed and set to true, so names missing from the table are dropped.
            if(category != null && m_categories != null)
            {
                if (!m_categories.ContainsKey(category) || ! m_categories[category])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Opens the log file for writing.
        /// </summary>
        public void Open()
        {
            lock (m_lock)
            {
                OpenCurrent();
            }
        }
        /// <summary>
        /// IsOpen Property
        /// </summary>
        public bool IsOpen
        {
            get { return (m_fileStream != null); }
        }
        /// <summary>
        /// ReOpen() closes a currently open log file and opens the log file
        /// using the currently set file name.
        /// </summary>
        public void ReOpen()
        {
            lock (m_lock)
            {
                // Checking here means an empty path fails before the currently open file is
                // closed.
                if (m_fileNamePrimary == null || m_fileNamePrimary.Length < 1)
                {
                    throw new Exception("SyriRen.Logging.FileLog ReOpen - no file name set.");
                }
                if (m_fileStream != null)
                {
                    // Close writes its closing line into the old file before OpenCurrent opens a
                    // stream again.
                    Close();
                }
                OpenCurrent();
            }
        }
        public void Write(string message)
        {
            // The short overloads default to Info level and the Commander category, which is
            // filtered like any other category.
            Write(LogLevel.Info, "Commander", message);
        }
        public void Write(LogLevel level, string message)
        {
            Write(level, "Commander", message);
        }
        public void Write(string category, string message)
        {
            Write(LogLevel.Info, category, message);
        }
        /// <summary>
        /// Writes the given level, category and message out to the log.
        /// </summary>
        public void Write(LogLevel level, string category, string message)
        {
            // Filtering happens before taking the lock, so suppressed messages cost no locking or
            // file access.
            if(!IsCategoryEnabled(level, category))
            {
                return;
            }
            lock (m_lock)
            {
                if (m_fileStream == null)
                {
                    // An exception from OpenCurrent is not caught here and reaches the caller.
                    OpenCurrent();
                }
                if (m_fileStream != null)
                {
                    string prefix = String.Empty;
                    string levelString = String.Empty;
                    // Any level not listed, including Info, is written as INFO.
                    switch (level)
                    {
                        case LogLevel.Off: levelString = "OFF"; break;
                        case LogLevel.Error: levelString = "ERROR"; break;
                        case LogLevel.Verbose: levelString = "VERBOSE"; break;
                        case LogLevel.Warning: levelString = "WARNING"; break;
                        default: levelString = "INFO"; break;
                    }
                    if (m_useTimeStamp)
                    {
                        DateTime currentDateTime = DateTime.Now;
                        // Uses local time on a 12-hour clock with an AM/PM marker; the thread id
                        // is 8-digit hex (thread 12 becomes 0x0000000c), the level is left-aligned
                        // in 9 characters and the category in 60, and each line ends in CRLF.
                        prefix = String.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd hh:mm:ss:fff tt} 0x{1:x8} {2,-9} {3,-60} : {4}\r\n",
                            currentDateTime, Thread.CurrentThread.ManagedThreadId, levelString, category, message);
                    }
                    else
                    {
                        prefix = String.Format(CultureInfo.InvariantCulture, "0x{0:x8} {1,-9} {2,-60} : {3}\r\n",
                            Thread.CurrentThread.ManagedThreadId, levelString, category, message);
                    }
                    // The size check below counts these encoded bytes, not characters.
                    byte[] text = Encoding.UTF8.GetBytes(prefix);
                    long fileLength = 0;
                    try
                    {
                        fileLength = m_fileStream.Length;
                    }
                    catch (ObjectDisposedException objDispExcp)
                    {
                        // possible access after object has been disposed, possibly in the GC thread ?
                        Trace.WriteLine(
                            string.Format(CultureInfo.InvariantCulture, "{0}.{1}, exception: {2}",
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name, objDispExcp));
                        // The formatted line goes to trace output instead, and nothing is written
                        // to the file.
                        Trace.WriteLine(prefix);
                        return;
                    }
                    // Integer halving: with MaxSize 1000000 the live file rotates when its length
                    // plus this line would exceed 500000, and with the default int.MaxValue it
                    // effectively never rotates. The line that triggers rotation is written to the
                    // fresh file.
                    if (text.Length + fileLength > m_maxSize / 2)
                    {
                        // The live file has to be closed before it can be moved or overwritten.
                        m_fileStream.Close();
                        m_fileStream = null;
                        try
                        {
                            // Deleting first lets File.Move succeed, because the move does not
                            // overwrite an existing target.
                            if (File.Exists(m_fileNameSecondary))
                            {
                                File.Delete(m_fileNameSecondary);
                            }
                            if (File.Exists(m_fileNamePrimary))
                            {
                                File.Move(m_fileNamePrimary, m_fileNameSecondary);
                            }
                        }
                        catch (Exception)
                        {
                            // underlying file system could be a remote file system that has "issues".
                            // assume file is read-only, unset "read-only" attribute and try again

                            try
                            {
                                // Fallback clears read-only on the secondary and copies the live
                                // file over it; if this fails too, the new primary below is
                                // created regardless.
                                FileAttributes attributes = File.GetAttributes(m_fileNameSecondary);
                                attributes = attributes & ~(FileAttributes.ReadOnly);
                                File.SetAttributes(m_fileNameSecondary, attributes);
                                File.Copy(m_fileNamePrimary, m_fileNameSecondary, true);
                            }
                            catch (Exception)
                            {
                                // all failed.
                            }
                        }
                        try
                        {
                            // FileMode.Create truncates any file still at the primary path, so a
                            // BOM is written because the file starts empty.
                            m_fileStream = new FileStream(m_fileNamePrimary, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                            if (m_fileStream != null)
                            {
                                byte[] preamble = new UTF8Encoding(true).GetPreamble();
                                m_fileStream.Write(preamble, 0, preamble.Length);
                            }
                        }
                        catch(Exception)
                        {
                            // On failure the message is dropped and the stream stays null, so the
                            // next Write tries again through OpenCurrent.
                            m_fileStream = null;
                            return;
                        }
                    }
                    m_fileStream.Write(text, 0, text.Length);
                    // Flushing after every line keeps the file current for other readers, which
                    // FileShare.ReadWrite allows.
                    m_fileStream.Flush();
                }
            }
        }
        /// <summary>
        /// Flushes all data to disk.
        /// </summary>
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
        /// <summary>
        /// Closes the log file which is currently open.
        /// </summary>
        public void Close()
        {
            lock (m_lock)
            {
                if (null != m_fileStream)
                {
                    // Goes through the normal Write path, so it is filtered like any Info message
                    // in the Commander category and may itself trigger rotation; the nested lock
                    // is re-entrant on the same thread.
                    Write("Log File Closed");
                    m_fileStream.Flush();
                    m_fileStream.Close();
                    m_fileStream = null;
                }
            }
        }
        /// <summary>
        /// OpenCurrent() opens the file currently specified
        /// by FileNamePrimary.
        /// </summary>
        protected void OpenCurrent()
        {
            // Takes no lock itself; Open, ReOpen and Write all call it while holding m_lock.
            if (m_fileNamePrimary == null || m_fileNameSecondary == null)
            {
                throw new Exception("Unable to open the log file, because the log file name has not been set.");
            }
            string file = m_fileNamePrimary;
            try
            {
                // Determine which file to use for logging.  Always use the most-recent.
                if (File.Exists(m_fileNamePrimary) && File.Exists(m_fileNameSecondary))
                {
                    // When the secondary was written more recently, the files are swapped through
                    // a temporary name so the newer content sits at the primary path; a failed
                    // swap is ignored and the primary is used as it is.
                    if (File.GetLastWriteTime(m_fileNamePrimary).CompareTo(File.GetLastWriteTime(m_fileNameSecondary)) < 0)
                    {
                        // Swap file paths so we always log into the same path and file path always has the most-recent log
                        string tempPath = m_fileNameSecondary + "~.~tmp";
                        try
                        {
                            if (File.Exists(tempPath))
                            {
                                File.Delete(tempPath);
                            }
                            File.Move(m_fileNameSecondary, tempPath);
                            File.Move(m_fileNamePrimary, m_fileNameSecondary);
                            File.Move(tempPath, m_fileNamePrimary);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                bool createNew = true;
                // A missing or empty file gets a UTF-8 BOM, while a non-empty one is appended to
                // without one.
                if (File.Exists(file))
                {
                    FileInfo f = new FileInfo(file);
                    if (f.Length > 0)
                    {
                        // if file exists and file length is greater than 0
                        // we must be "appending"
                        createNew = false;
                    }
                }
                m_fileStream = new FileStream( file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                if (m_fileStream != null)
                {
                    if (createNew)
                    {
                        byte[] preamble = new UTF8Encoding(true).GetPreamble();
                        m_fileStream.Write(preamble, 0, preamble.Length);
                    }
                    // Each open adds a line break, separating sessions in the same file.
                    byte[] text = Encoding.UTF8.GetBytes("\r\n");
                    m_fileStream.Write(text, 0, text.Length);
                }
            }
            catch (Exception)
            {
                // Releases a partly opened stream and rethrows, leaving m_fileStream null.
                if (m_fileStream != null)
                {
                    m_fileStream.Flush();
                    m_fileStream.Close();
                    m_fileStream = null;
                }
                throw;
            }
        }
    }
}
