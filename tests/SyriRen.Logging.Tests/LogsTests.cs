/*
 * Initializes the application logs once for the test class, with their locations pointing at a
 * fresh temporary directory, and removes them afterwards. Each test opens a log by its name and
 * reads the text files it wrote there. The tests check rollover of the event log, filtering by
 * level and category, the tamper log's own file, and the fallback for an unknown log name. All
 * tests share the same log files, so the assertions look for their own entries rather than exact
 * file contents.
 */
using System;
using System.IO;
using SyriRen.Logging;
using Xunit;

namespace SyriRen.Logging.Tests
{
    /// <summary>
    /// Starts the logs of App.config once, as the program does, writing under a fresh directory.
    /// </summary>
    public class LogsFixture : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each run gets its own directory
        /// name.
        /// </summary>
        public readonly string Directory = Path.Combine(Path.GetTempPath(), "SyriRenLogs" + Guid.NewGuid().ToString("N"));

        public LogsFixture()
        {
            System.IO.Directory.CreateDirectory(Directory);
            LogLocationDictionary locations = new LogLocationDictionary();
            // The two location names are the keys the log configuration can refer to. TestLogs
            // points into the fresh directory.
            locations.Add("ApplicationDirectory", AppDomain.CurrentDomain.BaseDirectory);
            locations.Add("TestLogs", Directory);
            Logs.InitializeApplicationLogs(locations);
        }

        public void Dispose()
        {
            // The logs are uninitialized before the directory is deleted, so no open log still
            // writes into it.
            Logs.UninitializeApplicationLogs();
            System.IO.Directory.Delete(Directory, true);
        }
    }

    public class LogsTests : IClassFixture<LogsFixture>
    {
        private readonly LogsFixture m_fixture;

        public LogsTests(LogsFixture fixture)
        {
            m_fixture = fixture;
        }

        private string Read(string fileName)
        {
            string path = Path.Combine(m_fixture.Directory, fileName);
            // A missing file reads as empty, so Contains fails with its own message instead of a
            // file exception, and DoesNotContain passes.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        [Fact]
        public void EventLogWritesToItsFileAndRollsOverAtItsSize()
        {
            ILog log = Logs.OpenNamedLog("Commander Event Log");
            // This writes "entry 000" through "entry 059", zero-padded by D3.
            for (int i = 0; i < 60; i++)
            {
                log.Write(LogLevel.Error, string.Format("entry {0:D3}", i));
            }

            string primary = Read("Commander Event Log.txt");
            string secondary = Read("Commander Event Log 2.txt");
            Assert.Contains("entry 059", primary);
            Assert.Contains("ERROR", primary);
            // "entry 04" matches any of entries 040 to 049, so the second file must hold entries
            // older than the newest ones.
            Assert.Contains("entry 04", secondary);
            // The first entry is in neither file, so content rolled out of the second file is
            // gone.
            Assert.DoesNotContain("entry 000", secondary + primary);
            // The primary file never exceeds 2000 bytes.
            Assert.True(new FileInfo(Path.Combine(m_fixture.Directory, "Commander Event Log.txt")).Length <= 2000);
        }

        [Fact]
        public void TamperLogWritesToItsFile()
        {
            Logs.OpenNamedLog("Tamper Log").Write("recording deleted: cam1.mp4");

            Assert.Contains("recording deleted: cam1.mp4", Read("Tamper Log.txt"));
        }

        [Fact]
        public void EventLogDropsEntriesAboveItsLevelAndOfDisabledCategories()
        {
            ILog log = Logs.OpenNamedLog("Commander Event Log");
            // This writes one Debug entry, one Warn entry in the XMPP category, one in an unlisted
            // category and one with no category. Only the last may appear.
            log.Write(LogLevel.Debug, "debug entry");
            log.Write(LogLevel.Warn, "XMPP", "xmpp entry");
            log.Write(LogLevel.Warn, "Other", "unlisted entry");
            log.Write(LogLevel.Warn, "kept entry");

            // Both files are read because a rollover, including one caused by the other test's
            // entries, may have moved these lines into the second file.
            string text = Read("Commander Event Log.txt") + Read("Commander Event Log 2.txt");
            Assert.DoesNotContain("debug entry", text);
            Assert.DoesNotContain("xmpp entry", text);
            Assert.DoesNotContain("unlisted entry", text);
            Assert.Contains("kept entry", text);
        }

        [Fact]
        public void UnknownLogNameGivesALogThatCanBeWritten()
        {
            ILog log = Logs.OpenNamedLog("No Such Log");

            // An unknown name yields a DebuggerLog, not null, so callers can write without
            // checking.
            Assert.IsType<DebuggerLog>(log);
            log.Write(LogLevel.Error, "still writable");
        }
    }
}
