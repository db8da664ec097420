/*
 * Builds a diagnostics zip archive on a background thread and shows its progress on this wizard
 * page. OnSetActive starts GenerateZipFile_NewThread whenever the wizard's selection differs from
 * the one last generated successfully. That thread opens the archive and runs a selection-specific
 * sequence of Zip and CreateAndZip steps, each given a slice of a 0–100 progress scale, then
 * finishes the archive and copies it to the desktop. Steps post progress through BeginInvoke to
 * OnProgress_Message, and the result goes to OnThreadComplete_Success or, on an unexpected
 * exception, to OnThreadComplete_Abort, so controls are touched only on the UI thread. Camera
 * report threads are started early in a Complete run and joined near its end; they share a locked
 * list of finished report files.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Reflection;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Logging;

using SyriRen.Werks;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Interop;

using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;
using Calbelia.Brarenia.DormeRa;
using LogLevel = SyriRen.Logging.LogLevel;

namespace SyriRen.Werks.Diagnostics
{
    /// <summary>
    /// One generation run is active at a time: m_workerThread is set when OnSetActive starts a run
    /// and is cleared by the worker's finally block, and OnQueryCancel uses it to tell whether a
    /// run is in progress.
    /// </summary>
    public class SendDiagnosticsGeneratePage : WizardPage
    {
		private const int ERROR_FILE_NOT_FOUND = 2;
		private const int ERROR_ACCESS_DENIED = 5;

		private SendDiagnosticsWizardInfo m_wizardInfo = null;
		/// <summary>
		/// True on the NT platform from version 5.1 upward; for example 5.0 gives false, while 5.1
		/// and 6.1 give true. Only CreateAndZipNetstatReport reads it.
		/// </summary>
		private bool m_isXpOrLater=false;
		/// <summary>
		/// Written on the UI thread when a run starts and set to null by the worker thread when the
		/// run ends, so it is read and cleared from two threads.
		/// </summary>
		private Thread m_workerThread=null;
		/// <summary>
		/// Set to None when a run starts and to the run's selection only after the archive is
		/// saved, so a failed or cancelled run leaves None and the next activation regenerates.
		/// </summary>
		private SendDiagnosticsWizardInfo.SendSelection m_lastSelectionGenerated;
        private System.Windows.Forms.Label m_Label_Status;
        private System.Windows.Forms.Label m_Label_StatusText;
        private System.Windows.Forms.Label m_Label_Description;
        private System.Windows.Forms.ProgressBar m_ProgressBar;
        private System.Windows.Forms.Label m_Label_Result;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Chains with a null sheet and null wizard info. WizardInfo must be set before
        /// OnSetActive, because OnSetActive and the worker thread dereference m_wizardInfo without
        /// a null check.
        /// </summary>
        public SendDiagnosticsGeneratePage()
            : this(null, null)
        {
            return;
        }

        public SendDiagnosticsGeneratePage(WizardSheet sheet, SendDiagnosticsWizardInfo wizardInfo)
            : base(sheet)
        {
            m_wizardInfo = wizardInfo;
            // Major above 5 passes outright; major 5 needs minor 1 or more.
            m_isXpOrLater = (Environment.OSVersion.Platform == PlatformID.Win32NT) &&
				((Environment.OSVersion.Version.Major > 5) ||
				(Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1));

            InitializeComponent();
        }

        /// <summary>
        /// The worker reads m_wizardInfo at each step rather than a copy, so setting this during a
        /// run changes the later steps' file names and selection.
        /// </summary>
        public SendDiagnosticsWizardInfo WizardInfo
        {
            get { return m_wizardInfo; }
            set { m_wizardInfo = value; }
        }

        /// <summary>
        /// Raised on the UI thread from OnThreadComplete_Success only, so cancelled or failed runs
        /// do not raise it.
        /// </summary>
        public event EventHandler Completed;

		/// <summary>
		/// Regenerates only when the selection changed since the last successful run; otherwise it
		/// keeps the existing archive and just re-enables navigation. Always returns 0.
		/// </summary>
		public override int OnSetActive()
		{
			if (m_lastSelectionGenerated != m_wizardInfo.Selection)
			{
				if (null != m_sheet)
				{
					// Disables every wizard button during generation; the completion handlers turn
					// Back, and on success Next, back on.
					m_sheet.SetWizardButtons(0);
				}

				// OnProgress_Message only ever raises the bar, so it must be reset to 0 here for a
				// new run to show progress.
				m_ProgressBar.Value = 0;
				
				m_Label_Result.Text = String.Empty;

                // A new thread is made on each regeneration, and the field keeps it so
                // OnQueryCancel can abort it.
                m_workerThread = new Thread(this.GenerateZipFile_NewThread);
				m_workerThread.Name = "GenerateZipFile_NewThread";

				bool lockTaken = false;
				try
				{
					// The shared lock is held only around Start, with lockTaken making sure Exit
					// runs only if Enter succeeded.
					Monitor.Enter(G.Lock_ThreadCreation, ref lockTaken);
					m_workerThread.Start();
				}
				finally
				{
					if (lockTaken) Monitor.Exit(G.Lock_ThreadCreation);
				}
			}
			else
			{
				if (null != m_sheet)
				{
					// Same selection as the last successful run: the archive already on disk is
					// reused.
					m_sheet.SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
				}
			}

			return (0);
		}

		/// <summary>
		/// Asks for confirmation only while a run is active. On Yes it aborts the worker and
		/// returns false; on No it returns true; with no run active it returns false.
		/// </summary>
		public override bool OnQueryCancel()
		{
			if (null != m_workerThread)
			{
				DialogResult messageBoxResult = MessageBox.Show(this,
					DiagnosticsResources.SendDiagnosticsWizard_ConfirmCancelMessage,
					DiagnosticsResources.SendDiagnosticsWizard_MessageBoxTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

				if (messageBoxResult == DialogResult.Yes)
				{
					m_Label_StatusText.Text = DiagnosticsResources.DiagnosticsSummaryForm_Status_Cancelling;
					// Copies the field first because the worker's finally block may set
					// m_workerThread to null between the check and the calls.
					Thread workerThread = m_workerThread;
					if (null != workerThread)
					{
						workerThread.Abort();
						// Waits at most 20 seconds for the abort to finish; the worker's
						// ThreadAbortException handler closes and deletes the partial archive in
						// that time.
						workerThread.Join(20000);
					}
					return (false);
				}
				return (true);
			}
			return (false);
		}

        public delegate void OnProgressMessageEventHandler(long workDone, long totalWork, string statusText);
        /// <summary>
        /// Maps workDone/totalWork onto the bar's range. For example, with Minimum 0, Maximum 100
        /// and totalWork 100, workDone 37 gives 0.37 × 100 = 37.
        /// </summary>
        public void OnProgress_Message(long workDone, long totalWork, string statusText)
        {
            int range = m_ProgressBar.Maximum - m_ProgressBar.Minimum;
            double workRatio = (workDone * 1.0) / (totalWork);
            int newProgressValue = (int)(workRatio * range);

            // Clamps work beyond totalWork, for example workDone 120 of 100, to the bar's Maximum.
            if (newProgressValue > m_ProgressBar.Maximum)
            {
                newProgressValue = m_ProgressBar.Maximum;
            }

            // The bar never moves back, and the status text changes only when the bar advances. So
            // a message posted at the same value as the previous one is dropped: the adapter
            // step's second message at 70 follows its first at 70 and is not shown.
            if (newProgressValue > m_ProgressBar.Value)
            {
                m_ProgressBar.Value = newProgressValue;

                if (statusText != m_Label_StatusText.Text)
                {
                    m_Label_StatusText.Text = statusText;
                }
            }
        }

        public delegate void OnThreadCompleteEventHandler();
        /// <summary>
        /// Posted only when the worker hits an unexpected exception; it leaves just Back enabled so
        /// the user cannot go forward without an archive.
        /// </summary>
        private void OnThreadComplete_Abort()
        {
            if (null != m_sheet)
            {
                m_sheet.SetWizardButtons(WizardButtons.Back);
            }

            m_Label_StatusText.Text = DiagnosticsResources.DiagnosticsSummaryForm_Status_Cancelled;
            m_ProgressBar.Value = 0;
        }

        /// <summary>
        /// Enables Back and Next, shows the archive name and formatted size, then raises Completed.
        /// </summary>
        private void OnThreadComplete_Success()
        {
            if (null != m_sheet)
            {
                m_sheet.SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
            }

            m_Label_StatusText.Text = DiagnosticsResources.DiagnosticsSummaryForm_Status_Complete;

            // The result line is shown only when a name is set and the measured size is above
            // zero.
            if (m_wizardInfo.ZipFileName != null && m_wizardInfo.ZipFileSize > 0)
            {
                m_Label_Result.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture,
					DiagnosticsResources.SendDiagnosticsWizard_DiagnosticsFileSuccessfullyCreated,
					Path.GetFileName(m_wizardInfo.ZipFileName), Shlwapi.StrFormatByteSize(m_wizardInfo.ZipFileSize));
            }

            if (null != Completed)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It creates the archive at m_wizardInfo.ZipFileName, runs the
        /// steps for the current selection in a fixed order with fixed progress slices out of
        /// totalWork 100, saves and copies the archive, and posts the outcome to the UI thread.
        /// </summary>
        public void GenerateZipFile_NewThread()
        {
            // Sets this thread's culture so resource strings and formatting here follow the
            // application's culture, not the system default.
            SyriRenCultureManager.SetThreadCulture();

            long totalWork = 100;
            // Marks no selection as generated until this run succeeds, so an abort or failure
            // forces the next activation to regenerate.
            m_lastSelectionGenerated = SendDiagnosticsWizardInfo.SendSelection.None;
            string zipFileName = m_wizardInfo.ZipFileName;

            ZipOutputStream s = null;
            // Entry names not flagged as Unicode by CreateNewZipEntry are encoded with this ANSI
            // code page of the current UI culture.
            ZipStrings.CodePage=System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ANSICodePage;

            try
            {
                // Controls belong to the UI thread, so progress is posted with BeginInvoke, which
                // queues the call and does not wait.
                this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                    new object[] { 0, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreatingDiagnosticsFile });

                // File.Create overwrites an existing file at that path; the FileStream is wrapped
                // by the zip stream and closed when the zip stream is closed.
                FileStream fs = File.Create(zipFileName);
                s = new ZipOutputStream(fs);
                // Level 9 is the library's highest compression level.
                s.SetLevel(9);

                s.SetComment(String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"{0}, computer {1}, user {2}\\{3}",
					G.GetWerksVersionInfo(), Environment.MachineName, Environment.UserDomainName, Environment.UserName));

                SendDiagnosticsWizardInfo.SendSelection s1 = m_wizardInfo.Selection;
                if (s1 == SendDiagnosticsWizardInfo.SendSelection.Complete)
                {
                    StartGenerateDiagnosticsForWasatchCameras();
                    ZipUserSettings(s, 5, 10, totalWork);
                    ZipFRWSettings(s, 10, 15, totalWork);
                    CreateAndZipSummaryInfo(s, 15, 20, totalWork);
                    ZipRecordingIndexFiles(s, 20, 25, totalWork);
                    CreateAndZipDxDiagReport(s, 25, 40, totalWork);
                    CreateAndZipInstalledProgramsReport(s, 40, 50, totalWork);
                    ZipNetworkRegistryKeys(s, 50, 55, totalWork);
                    CreateAndZipSysInfoReport(s, 55, 70, totalWork);
                    CreateAndZipAdaptorInfoReport(s, 70, 71, totalWork);
                    CreateAndZipHomePlugAVReport(s, 71, 72, totalWork);
                    CreateAndZipNetstatReport(s, 72, 74, totalWork);
                    CreateAndZipIpConfigReport(s, 74, 76, totalWork);
                    CreateAndZipArpReport(s, 76, 78, totalWork);
                    ZipInstallLogFiles(s, 78, 80, totalWork);
                    ZipMiniDumpFiles(s, 80, 85, totalWork);
					// Per-thread Join timeout: with more than 2 camera threads it is 30 seconds
					// per thread, for example 4 threads give 120000 ms; with 0 to 2 threads it is
					// 60000 ms.
					int waitCompleteTimeoutMs = (m_wasatchCameraDiagnosticsThreads.Count > 2) ? (m_wasatchCameraDiagnosticsThreads.Count * 30 * 1000) : 60000;
                    ZipWasatchCameraDiagnosticReports(s, 85, 93, totalWork, waitCompleteTimeoutMs);
                    ZipLogFiles(s, 93, 97, totalWork);
                    // The last step ends at 97, so the save message is shown at 97 and the bar
                    // reaches 100 only after saving.
                    this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                        new object[] { 97, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_SavingDiagnosticsFile });
                }
                else if (s1 == SendDiagnosticsWizardInfo.SendSelection.SummaryAndLogs)
                {
                    // Settings, summary and logs only, with wider slices spread over 5 to 80.
                    ZipUserSettings(s, 5, 15, totalWork);
                    ZipFRWSettings(s, 15, 25, totalWork);
                    CreateAndZipSummaryInfo(s, 25, 40, totalWork);
                    ZipRecordingIndexFiles(s, 40, 50, totalWork);
                    ZipInstallLogFiles(s, 50, 60, totalWork);
                    ZipLogFiles(s, 60, 80, totalWork);
					this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
						new object[] { 80, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_SavingDiagnosticsFile });
                }
                else if (s1 == SendDiagnosticsWizardInfo.SendSelection.MiniDumps)
                {
                    // Only minidumps, taking 10 to 80 of the scale; a selection matching none of
                    // these branches gives an archive with only its comment.
                    ZipMiniDumpFiles(s, 10, 80, totalWork);
					this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
						new object[] { 80, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_SavingDiagnosticsFile });
                }

                // Finish writes the archive's central directory, so the length read next includes
                // it; Close then releases the file before it is copied.
                s.Finish();
                m_wizardInfo.ZipFileSize = s.Length;
                s.Close();

                // The copy to the desktop overwrites any file of the same name. Its failure is
                // passed to G.MsgToEventLog and does not fail the run.
                string copyZipFileTo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Path.GetFileName(zipFileName));
                try
                {
                    File.Copy(zipFileName, copyZipFileTo, true);
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::{0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex),
						true);
                }

                this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                    new object[] { 100, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_SavedDiagnosticsFile });

                // Recorded only after the archive is saved, so OnSetActive skips regeneration only
                // for a completed archive.
                m_lastSelectionGenerated = s1;

				this.BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Success));
            }
            catch (ThreadAbortException)
            {
                G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Send info to support worker thread aborted."), true);
                // Finishing and closing the stream releases the file handle so the partial archive
                // can be deleted below.
                if (null != s && !s.IsFinished)
                {
                    s.Finish();
                    s.Close();
                }
                try
                {
                    // Deleting the partial archive keeps an incomplete file from being kept; a
                    // failure here is passed to G.MsgToEventLog.
                    if (File.Exists(zipFileName))
                    {
                        File.Delete(zipFileName);
                    }
                }
                catch (Exception ex2)
                {
                    G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Unexpected exception deleting Support Zip file. {0}", ex2), true);
                }
            }
            catch (Exception ex)
            {
                // Any other failure leaves m_lastSelectionGenerated at None, and the posted abort
                // handler shows the cancelled state.
                G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Unexpected exception in GenerateZipFile_NewThread. {0}",
					ex), true);
                this.BeginInvoke(new OnThreadCompleteEventHandler(this.OnThreadComplete_Abort));
            }
            finally
            {
                // Runs on success, abort and failure alike, so OnQueryCancel stops prompting once
                // the run has ended.
                m_workerThread = null;
            }
        }

        /// <summary>
        /// Flags the entry name as Unicode when any character is above 255. For example
        /// "Résumé.log" stays ANSI, encoded with the code page set in GenerateZipFile_NewThread,
        /// while a name containing 'Ж' (1046) is flagged.
        /// </summary>
        protected ZipEntry CreateNewZipEntry(string name)
        {
            ZipEntry ret = new ZipEntry(name);
            ret.IsUnicodeText = false;
            foreach (char ch in name)
            {
                if (ch > 255)
                {
                    ret.IsUnicodeText = true;
                    break;
                }
            }
            return (ret);
        }

        /// <summary>
        /// Adds one file under a folder prefix in the archive. It returns false when the file does
        /// not exist, and also when reading or writing throws, after passing the exception to
        /// G.MsgToEventLog.
        /// </summary>
        protected bool AddZipFileEntryWithDir(ZipOutputStream s, string fileName, string dirName)
        {
            if (File.Exists(fileName))
            {
                bool retval = false;
                try
                {
                    // FileShare.ReadWrite lets the file be read while another handle still has it
                    // open for writing, such as a live log.
                    FileStream fsIn = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    byte[] buffer = new byte[fsIn.Length];
                    fsIn.Read(buffer, 0, buffer.Length);

                    // dirName is joined with no separator, so it must end with one: "Install
                    // Logs\\" plus "setup.log" gives "Install Logs\setup.log".
                    string dirAndFileName = dirName + Path.GetFileName(fileName);
                    ZipEntry entry = CreateNewZipEntry(dirAndFileName);
                    entry.DateTime = File.GetLastWriteTime(fileName);
                    // The whole file is held in memory, so Size and Crc can be set on the entry
                    // before PutNextEntry.
                    entry.Size = buffer.Length;

                    fsIn.Close();

                    Crc32 crc32 = new Crc32();
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;

                    // Each entry is opened, written in one call and closed before the next entry,
                    // so entries never interleave.
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                    s.CloseEntry();
                    retval = true;
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::AddZipFileEntry: {0}",
						ex),
						true);
                }

                return (retval);
            }
            else
            {
                return (false);
            }
        }

		/// <summary>
		/// Same as AddZipFileEntryWithDir but the entry is named by the file name alone, so
		/// same-named files from different folders give entries with the same name.
		/// </summary>
		protected bool AddZipFileEntry(ZipOutputStream s, string fileName)
        {
			if (File.Exists(fileName))
            {
                bool retval = false;
                try
                {
                    FileStream fsIn = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    byte[] buffer = new byte[fsIn.Length];
                    fsIn.Read(buffer, 0, buffer.Length);

                    ZipEntry entry = CreateNewZipEntry(Path.GetFileName(fileName));
                    entry.DateTime = File.GetLastWriteTime(fileName);
                    entry.Size = buffer.Length;

                    fsIn.Close();

                    Crc32 crc32 = new Crc32();
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;

                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                    s.CloseEntry();
					retval = true;
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::AddZipFileEntry: {0}",
						ex),
						true);
                }

                return (retval);
            }
            else
            {
                return (false);
            }
        }

		/// <summary>
		/// Same read-and-add sequence, but the entry takes newName as given, so callers can give
		/// distinct names to files that share a name.
		/// </summary>
		protected bool AddZipFileEntryWithNewName(ZipOutputStream s, string fileName, string newName)
		{
			if (File.Exists(fileName))
			{
				bool retval = false;
				try
				{
					FileStream fsIn = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					byte[] buffer = new byte[fsIn.Length];
					fsIn.Read(buffer, 0, buffer.Length);

					ZipEntry entry = CreateNewZipEntry(newName);
					entry.DateTime = File.GetLastWriteTime(fileName);
					entry.Size = buffer.Length;

					fsIn.Close();

					Crc32 crc32 = new Crc32();
					crc32.Reset();
					crc32.Update(buffer);
					entry.Crc = crc32.Value;

					s.PutNextEntry(entry);
					s.Write(buffer, 0, buffer.Length);
					s.CloseEntry();
					retval = true;
				}
				catch (Exception ex)
				{
					G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::AddZipFileEntry: {0}",
						ex),
						true);
				}

				return (retval);
			}
			else
			{
				return (false);
			}
		}

        /// <summary>
        /// Adds the persistence file, any of the listed older settings file names and two further
        /// settings files from the per-application settings folder; absent files are skipped
        /// because AddZipFileEntry returns false for them.
        /// </summary>
        public bool ZipUserSettings(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddUserSettingsFile });

            string filePath = Path.Combine(G.GetSettingsPerApplicationFolder(),
                CPers.strPersistenceFilename);

            // When the persistence file does not exist yet, the main form is asked to save its
            // state so there is a file to add.
            if (!File.Exists(filePath))
            {
                G.MainForm.SaveState();
            }
            AddZipFileEntry(s, filePath);

            // Each candidate name is tried in turn and only the ones present are added.
            string[] oldSettingsFileNames = new string[] {
                "Commander.old.ini", "Commander.ini.old", "Commander.old", "Commanderold.ini", "OldCommander.ini", "Commander.old2.ini" };
            foreach (string settingsFileName in oldSettingsFileNames)
            {
                filePath = Path.Combine(G.GetSettingsPerApplicationFolder(), settingsFileName);
                AddZipFileEntry(s, filePath);
            }
            AddZipFileEntry(s, Path.Combine(G.GetSettingsPerApplicationFolder(), "CustomConfig.xml"));
            AddZipFileEntry(s, Path.Combine(G.GetSettingsPerApplicationFolder(), "DormeRa_Windows.user-settings"));
            return (retval);
        }


        /// <summary>
        /// Adds FRW.ini from the settings folder if it exists; only the start progress message is
        /// posted.
        /// </summary>
        public bool ZipFRWSettings(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddFirstRunWizardSettingsFile });

            string filePath = Path.Combine(G.GetSettingsPerApplicationFolder(), "FRW.ini");
            AddZipFileEntry(s, filePath);
            return (retval);
        }

        /// <summary>
        /// Finds the primary and secondary log file names and adds both, reporting progress at the
        /// start and at the middle of the slice.
        /// </summary>
        public bool ZipLogFiles(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddPrimaryEventLog });

            String fileNamePrimary = String.Empty;
            String fileNameSecondary = String.Empty;

            // A single FileLog gives its two names directly; any other log type leaves both names
            // empty.
            if (G.WerksEventLog is FileLog)
            {
                fileNamePrimary = ((FileLog)G.WerksEventLog).FileNamePrimary;
                fileNameSecondary = ((FileLog)G.WerksEventLog).FileNameSecondary;
            }
            else if (G.WerksEventLog is NamedLogSet)
            {
                NamedLogSet logSet = (NamedLogSet)G.WerksEventLog;
                // In a NamedLogSet every FileLog is checked and the last one found wins.
                for (int i = 0; i < logSet.LogCount; i++)
                {
                    ILog log = logSet.GetLogAtIndex(i);
                    if (log is FileLog)
                    {
                        fileNamePrimary = ((FileLog)log).FileNamePrimary;
                        fileNameSecondary = ((FileLog)log).FileNameSecondary;
                    }
                }
            }

            // An empty name makes File.Exists false, so nothing is added when no FileLog was
            // found.
            AddZipFileEntry(s, fileNamePrimary);

            // The midpoint uses integer division: for 93 to 97 it is 93 + 4/2 = 95; for 60 to 80
            // it is 60 + 20/2 = 70.
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { (long)(startWork + ((endWork - startWork) / 2)), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddSecondaryEventLog });
            AddZipFileEntry(s, fileNameSecondary);

            return (retval);
        }

        /// <summary>
        /// Writes the summary once per culture it offers into the settings folder and adds each
        /// file. It returns true only when every save and add ran without throwing.
        /// </summary>
        public bool CreateAndZipSummaryInfo(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_SavingSummaryFile });

            // Connect can return null, in which case nothing is written and the method returns
            // false.
            DiagnosticsSummary diagSummary = DiagnosticsSummary.Connect(this, null);
            if (diagSummary != null)
            {
                try
                {
                    string filePath = string.Empty;
            
                    foreach (System.Globalization.CultureInfo culture in diagSummary.Cultures)
                    {
                        filePath = Path.Combine(G.GetSettingsPerApplicationFolder(), DiagnosticsSummary.CulturedFileName(culture));
                        diagSummary.SaveToFile(filePath, culture);

                        AddZipFileEntry(s, filePath);
                    }
                    this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                        new object[] { (long)(startWork + ((endWork - startWork) / 2)), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddSummaryFile });

                    retval = true;
                }
                catch (Exception ex)
                {
                    G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::CreateAndZipSummaryInfo: {0}",
                        ex),
						true);
                }

                // Disconnect pairs with the successful Connect and runs even after an exception,
                // since the catch above handles it.
                DiagnosticsSummary.Disconnect(this);
            }

            return (retval);
        }

        /// <summary>
        /// Adds the MediaRecordingIndex.xml of each top-level folder under the root video
        /// directory. It returns false if the root is not valid or any add fails, and still adds
        /// the remaining indexes after a failure.
        /// </summary>
        public bool ZipRecordingIndexFiles(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = true;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddRecordingIndexFiles });

			if (!G.VideoFileManager.IsRootVideoDirectoryValid)
			{
				return (false);
			}
            DirectoryInfo diSettings = new DirectoryInfo(G.VideoFileManager.RootVideoDirectory);
            if (diSettings != null)
            {
                // Only direct subfolders are searched, so nested recordings are not included.
                DirectoryInfo[] diRecordings = diSettings.GetDirectories("*", SearchOption.TopDirectoryOnly);
                if (diRecordings != null)
                {
                    foreach (DirectoryInfo diRecording in diRecordings)
                    {
                        string recordingIndexFile = Path.Combine(diRecording.FullName, "MediaRecordingIndex.xml");
                        if (File.Exists(recordingIndexFile))
                        {
							// Each entry is prefixed with its sanitized folder name, so indexes
							// that all share one file name stay distinct in the archive.
							string newNameForZipEntry = FileSystemHelpers.SanitizeStringForUseInFileName(diRecording.Name) + " MediaRecordingIndex.xml";
							if (!AddZipFileEntryWithNewName(s, recordingIndexFile, newNameForZipEntry))
							{
								retval = false;
							}
                        }
                    }
                }
            }

            return retval;
        }

		/// <summary>
		/// Created by StartGenerateDiagnosticsForWasatchCameras. The thread list is used only by
		/// the generation thread; the file list is shared with the camera threads and guarded by
		/// locking on the list itself.
		/// </summary>
		private List<Thread> m_wasatchCameraDiagnosticsThreads = null;
		private List<String> m_wasatchCameraDiagnosticsFiles = null;
		/// <summary>
		/// Runs on its own camera thread. It asks the device's system management service to write a
		/// report zip into the settings folder and records its path; a device with no such service
		/// adds nothing, and exceptions are logged as warnings.
		/// </summary>
		private void GenerateDiagnosticsReportForWasatchCamera_NewThread(object state)
		{
			IDormeRaWasatchCameraDevice device = state as IDormeRaWasatchCameraDevice;
			if (device != null)
			{
				IMeldeToSystemManagementService systemManagementService = device.NvrCoreClient as IMeldeToSystemManagementService;
				if (systemManagementService != null)
				{
					try
					{
						// The report name holds the device's unique id and its sanitized name, so
						// each camera's report gets its own file.
						string reportFilename = String.Format(System.Globalization.CultureInfo.InvariantCulture,
							"CameraSupportInfo - {0} ({1}).zip",
							device.DeviceUniqueId, FileSystemHelpers.SanitizeStringForUseInFileName(device.DeviceName));
						string reportFile = Path.Combine(G.GetSettingsPerApplicationFolder(), reportFilename);
						IMeldeToStringMap diagnosticsReportCommandOptions;
						WelreRexUtil.CreateMeldeToStringMap(false, out diagnosticsReportCommandOptions);
						systemManagementService.GenerateDiagnosticsReport(reportFile, diagnosticsReportCommandOptions);
						// Several camera threads can add at once, so every access to the list
						// takes this lock.
						lock (m_wasatchCameraDiagnosticsFiles)
						{
							m_wasatchCameraDiagnosticsFiles.Add(reportFile);
						}
					}
					catch (Exception ex)
					{
						G.WerksEventLog.Write(LogLevel.Warn, String.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Unexpected exception in {0}.{1}: {2}",
							MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
					}
				}
			}
		}

		/// <summary>
		/// Starts one background report thread per detected camera for camera numbers 1 to 16. An
		/// exception for one camera is logged and the loop moves on to the next number.
		/// </summary>
		private void StartGenerateDiagnosticsForWasatchCameras()
		{
			m_wasatchCameraDiagnosticsThreads = new List<Thread>();
			m_wasatchCameraDiagnosticsFiles = new List<String>();
			for (sbyte cameraNumber = 1; cameraNumber <= 16; cameraNumber++)
			{
				try
				{
					CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNumber);
					if (camera != null && camera.IsWasatchCamera)
					{
						IDormeRaWasatchCameraDevice device = camera.WasatchCamera as IDormeRaWasatchCameraDevice;
						// Only devices that report DeviceDetected get a thread; other cameras are
						// skipped.
						if (device != null && device.DeviceDetected)
						{
							Thread generateDiagnosticsThread = new Thread(GenerateDiagnosticsReportForWasatchCamera_NewThread);
							// MTA apartment and background threads: a thread still running after
							// its Join timeout does not keep the process alive.
							generateDiagnosticsThread.SetApartmentState(ApartmentState.MTA);
							generateDiagnosticsThread.IsBackground = true;
							bool lockTaken = false;
							try
							{
								Monitor.Enter(G.Lock_ThreadCreation, ref lockTaken);
								generateDiagnosticsThread.Start(device);
							}
							finally
							{
								if (lockTaken) { Monitor.Exit(G.Lock_ThreadCreation); }
							}
							// Recorded so ZipWasatchCameraDiagnosticReports can join it later.
							m_wasatchCameraDiagnosticsThreads.Add(generateDiagnosticsThread);
						}
					}
				}
				catch (Exception ex)
				{
					G.WerksEventLog.Write(LogLevel.Warn, String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Unexpected exception in {0}.{1}: {2}",
						MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
				}
			}
		}

		/// <summary>
		/// Waits for the camera threads, then adds every report finished by then. It requires
		/// StartGenerateDiagnosticsForWasatchCameras to have run first and always returns true.
		/// </summary>
		public bool ZipWasatchCameraDiagnosticReports(ZipOutputStream s, long startWork, long endWork, long totalWork, int waitCompleteTimeoutMs)
		{
			bool retval = true;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateCameraDiagnosticsReports });

			// Joins run one after another, each with the full timeout, so the total wait can reach
			// the thread count times the timeout; a thread that times out keeps running and its
			// report is not added.
			foreach (Thread t in m_wasatchCameraDiagnosticsThreads)
			{
				if (t != null)
				{
					t.Join(waitCompleteTimeoutMs);
				}
			}

			List<String> reportFiles = new List<String>();
			// A snapshot is taken under the lock so the files can be zipped without holding it.
			lock (m_wasatchCameraDiagnosticsFiles)
			{
				reportFiles.AddRange(m_wasatchCameraDiagnosticsFiles);
			}
			// Progress is split evenly across reports: with 85 to 93 and 4 reports the updates
			// land at 87, 89, 91 and 93; with no reports the loop, and its division, never runs.
			long totalThreadCount = reportFiles.Count, processedThreadCount = 0;
			foreach (String reportFile in reportFiles)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { startWork + (long)((endWork - startWork) * (++processedThreadCount * 1.0 / totalThreadCount)),
					    totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateCameraDiagnosticsReports });
				AddZipFileEntry(s, reportFile);
			}
			// Both lists are emptied so a later run starts fresh.
			m_wasatchCameraDiagnosticsThreads.Clear();
			lock (m_wasatchCameraDiagnosticsFiles)
			{
				m_wasatchCameraDiagnosticsFiles.Clear();
			}
			return (retval);
		}

		/// <summary>
		/// Starts the process and waits for it to exit. With redirected output and a file name, it
		/// copies standard output to that file; otherwise it polls with a growing wait and posts
		/// progress. It returns true once the process has exited, and false if starting or waiting
		/// threw.
		/// </summary>
		public bool RunProcessAndWaitForExit(ProcessStartInfo startInfo, string redirectStdOutFileName, long startWork, long endWork, long totalWork,
			string waitMessage, int startWaitTimeMs, float nextWaitTimeOperand, int processWaitIncrementDivisor, int processWaitCountProgressMax)
		{
			bool retval = false;

			using (Process process = new Process())
			{
				try
				{
					process.StartInfo = startInfo;
					process.Start();

					// The long subtraction and division are done in integers before conversion to
					// float: for 25 to 40 with divisor 10, 15/10 gives 1.0 per loop.
					float progressPerLoop = (endWork - startWork) / processWaitIncrementDivisor;

					// The redirect path posts no progress of its own, so the wait arguments only
					// matter for the polling path.
					if (process.StartInfo.RedirectStandardOutput && redirectStdOutFileName != null && redirectStdOutFileName.Length > 0)
					{
						// Standard output is read to the end before waiting, so the child never
						// blocks on a full output pipe while this thread waits for it to exit.
						string output = process.StandardOutput.ReadToEnd();

						StreamWriter outputFile = File.CreateText(redirectStdOutFileName);
						outputFile.Write(output);
						outputFile.Flush();
						outputFile.Close();
						outputFile = null;

						process.WaitForExit();
					}
					else
					{
						// Each loop waits, counts, posts progress for the first
						// processWaitCountProgressMax loops, then grows the wait. DxDiag's values
						// wait 2000, 3000, 4500 ms and so on, with progress at 26 up to 33.
						bool localExited = process.HasExited;
						int localWaitTimeMs = startWaitTimeMs;
						int localProcessWaitCount = 0;
						while (!localExited)
						{
							process.WaitForExit(localWaitTimeMs);
							localProcessWaitCount++;
							if (localProcessWaitCount <= processWaitCountProgressMax)
							{
								this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
									new object[] { (long)(startWork + (localProcessWaitCount * progressPerLoop)), totalWork, waitMessage });
							}
							// The wait is multiplied each loop, so long-running tools are polled
							// less and less often.
							localWaitTimeMs = (int)(localWaitTimeMs * nextWaitTimeOperand);
							localExited = process.HasExited;
						}
					}

					process.Dispose();
                    retval = true;
				}
				catch (Win32Exception ex)
				{
					G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::RunProcessAndWaitForExit: {0}",
						ex),
						true);
				}
				catch (Exception ex)
				{
					G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Exception in SendDiagnosticsGeneratePage::RunProcessAndWaitForExit: {0}",
						ex),
						true);
				}
			}

			return (retval);
		}

		/// <summary>
		/// CCamMaint.GetAdapterDiagInfo is called with the report path, then the file is added if
		/// it exists. It returns the add result.
		/// </summary>
		public bool CreateAndZipAdaptorInfoReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateAdapterInfoFile });

			string reportFile = m_wizardInfo.AdaptorInfoReportFileName;
			CCamMaint.GetAdapterDiagInfo(reportFile);

			// The four-fifths point uses integer division: for 70 to 71 it is 70 + 4 × (1/5) = 70,
			// so this message does not move the bar and is dropped by OnProgress_Message.
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddAdapterInfoFile });

			retval = AddZipFileEntry(s, reportFile);

			return (retval);
		}


        /// <summary>
        /// Has the security service write HomePlug diagnostics to the report path, then adds that
        /// file. A missing service or an exception leaves no new file, and the add then returns
        /// false if none exists.
        /// </summary>
        public bool CreateAndZipHomePlugAVReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateHomePlugAVFile });

            string reportFile = m_wizardInfo.HomePlugAVReportFileName;

            try
            {
                // The service is looked up by name, and the cast yields null if the result does
                // not implement IDormeRaSecurityService.
                IDormeRaSecurityService securityService =
                DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
                if (securityService != null)
                {
                    securityService.NetworkInterfaceHomePlug.GenerateHomePlugDiagnostics(reportFile);
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Warn, String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Unexpected exception in {0}.{1}: {2}",
					MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
            }

            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddHomePlugAVFile });

            retval = AddZipFileEntry(s, reportFile);

            return (retval);
        }


        /// <summary>
        /// Writes every entry under the machine's Uninstall registry key to an XML report and adds
        /// it. It returns false if opening the key throws; otherwise it returns the add result.
        /// </summary>
        public bool CreateAndZipInstalledProgramsReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateInstalledProgramsReportFile });

            string reportFile = this.m_wizardInfo.InstalledProgramsReportFileName;

            RegistryKey reg = Registry.LocalMachine;
            RegistryKey installedPrograms;

            try
            {
                // The key is opened read-only; if it is absent, the later use throws into the
                // catch below, and the partly written report is still closed and added.
                installedPrograms = reg.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", false);
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(ex.ToString(), true);
                reg.Close();
                return false;
            }

            XmlTextWriter textWriter = null;
            try
            {
                textWriter = new XmlTextWriter(reportFile, Encoding.UTF8);
                textWriter.WriteStartDocument();
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartElement("InstalledPrograms");

                // The XML has the shape InstalledPrograms > Program(KeyName) > KeyValue(Name,
                // Value), one Program per subkey.
                string[] subKeys = installedPrograms.GetSubKeyNames();
                foreach (string subKeyName in subKeys)
                {
                    RegistryKey subKey = installedPrograms.OpenSubKey(subKeyName);

                    textWriter.WriteStartElement("Program");
                    textWriter.WriteAttributeString("KeyName", subKeyName);

                    string[] valueNames = subKey.GetValueNames();
                    foreach (string valueName in valueNames)
                    {
                        string valueNameStr = valueName.Trim();
                        // Value names that are empty or only whitespace, including the key's
                        // default value, are skipped.
                        if (!string.IsNullOrEmpty(valueNameStr))
                        {
                            string valueStr = string.Empty;
                            RegistryValueKind regValueKind = subKey.GetValueKind(valueName);
                            // Binary data is converted with G.ConvertToBinHex so it can be stored
                            // in an XML attribute.
                            if (regValueKind == RegistryValueKind.Binary)
                            {
                                byte[] valueByteData = (Byte[])subKey.GetValue(valueName);
                                valueStr = G.ConvertToBinHex(valueByteData);
                            }
                            else if (regValueKind == RegistryValueKind.MultiString)
                            {
                                // Multi-string parts are joined with spaces, leaving a trailing
                                // space: {"a","b"} gives "a b ".
                                string[] valueMultiStr = (string[])subKey.GetValue(valueName);
                                foreach (string multiStr in valueMultiStr)
                                {
                                    valueStr = valueStr + multiStr + " ";
                                }
                            }
                            else
                            {
                                valueStr = subKey.GetValue(valueName).ToString();
                            }
                            // Text is cut at the first embedded null and marked, so "abc\0def"
                            // becomes "abc {binary}".
                            if (valueStr.Contains("\0"))
                            {
                                string[] tmpStrs = valueStr.Split(new Char[] { '\0' }, 2); // Generally, use first null in a string as a terminator.
                                valueStr = tmpStrs[0] + " {binary}";
                            }
                            textWriter.WriteStartElement("KeyValue");
                            textWriter.WriteAttributeString("Name", valueName);
                            textWriter.WriteAttributeString("Value", valueStr);
                            textWriter.WriteEndElement();
                        }
                    }
                    textWriter.WriteEndElement();
                }
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Warn, String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Unexpected exception in {0}.{1}: {2}",
					MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
            }
            finally
            {
                // Closing the writer here flushes the report to disk before the file is read and
                // added below.
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }

            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddInstalledProgramsReportFile });
            return (AddZipFileEntry(s, reportFile));
        }


		/// <summary>
		/// Runs DxDiag to write an XML report to the report path and adds it only if the process
		/// ran to exit.
		/// </summary>
		public bool CreateAndZipDxDiagReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateDxDiagReportFile });

			string reportFile = m_wizardInfo.DxDiagReportFileName;
			ProcessStartInfo startInfo = new ProcessStartInfo("DxDiag.exe");
			startInfo.WorkingDirectory = Path.GetDirectoryName(reportFile);
			// The working directory is the report's folder and only its file name is passed, so
			// the output lands at the configured path; /whql:off skips the driver signature
			// checks.
			startInfo.Arguments = String.Format(System.Globalization.CultureInfo.InvariantCulture,
				"/whql:off /x \"{0}\"", Path.GetFileName(reportFile));
			startInfo.CreateNoWindow = true;
			startInfo.UseShellExecute = false;
			startInfo.ErrorDialog = false;

			// The polling starts at 2000 ms, grows by 1.5, uses 10 progress steps of the slice and
			// posts progress for at most 8 loops.
			retval = RunProcessAndWaitForExit(startInfo, null, startWork, endWork, totalWork,
				DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateDxDiagReportFile, 2000, 1.5f, 10, 8);

			if (retval)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddDxDiagReportFile });

				retval = AddZipFileEntry(s, reportFile);
			}

			return (retval);
		}

		/// <summary>
		/// Runs msinfo32 to save a report limited to the listed categories, then adds it if the
		/// process ran to exit.
		/// </summary>
		protected bool CreateAndZipSysInfoReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateSystemInfoFile });

			string reportFile = m_wizardInfo.SysInfoReportFileName;

			// msinfo32 is started by full path under the common program files folder.
			string redirectFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Microsoft Shared\\MSInfo\\msinfo32.exe");
			ProcessStartInfo startInfo = new ProcessStartInfo(redirectFile);
			startInfo.WorkingDirectory = Path.GetDirectoryName(reportFile);
			// The category list limits the report to display, network, storage, problem devices,
			// USB, running tasks and services.
			string categories = "+ComponentsDisplay+ComponentsNetwork+ComponentsStorage+ComponentsProblemDevices+ComponentsUSB+SWEnvRunningTasks+SWEnvServices";
			startInfo.Arguments = String.Format(System.Globalization.CultureInfo.InvariantCulture,
				"/nfo \"{0}\" /categories {1}", Path.GetFileName(reportFile), categories);
			startInfo.CreateNoWindow = true;
			startInfo.UseShellExecute = false;
			startInfo.ErrorDialog = false;

			// With 55 to 70 and divisor 10, each polling loop adds 1 unit, starting from a 1000 ms
			// wait that grows by 1.5.
			retval = RunProcessAndWaitForExit(startInfo, null, startWork, endWork, totalWork,
				DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateSystemInfoFile, 1000, 1.5f, 10, 8);

			if (retval)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddSystemInfoFile });

				retval = AddZipFileEntry(s, reportFile);
			}

			return (retval);
		}

		/// <summary>
		/// Captures netstat output into the report file and adds it.
		/// </summary>
		protected bool CreateAndZipNetstatReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateNetworkEndpointReportFile });

			string reportFile = m_wizardInfo.NetStatReportFileName;

			ProcessStartInfo startInfo = null;
			// -o, which adds owning process ids, is passed only on XP or later.
			if (m_isXpOrLater)
			{
				startInfo = new ProcessStartInfo("netstat.exe", "-ano");
			}
			else
			{
				startInfo = new ProcessStartInfo("netstat.exe", "-an");
			}

			startInfo.WorkingDirectory = Path.GetDirectoryName(reportFile);
			startInfo.CreateNoWindow = true;
			startInfo.ErrorDialog = false;
			startInfo.UseShellExecute = false;
			// Redirection sends RunProcessAndWaitForExit down its copy-to-file path, so the output
			// is written to reportFile.
			startInfo.RedirectStandardOutput = true;

			retval = RunProcessAndWaitForExit(startInfo, reportFile, startWork, endWork, totalWork,
				DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateNetworkEndpointReportFile, 500, 2.0f, 5, 4);

			if (retval)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddNetworkEndpointReportFile });

				retval = AddZipFileEntry(s, reportFile);
			}

			return (retval);
		}

		/// <summary>
		/// Captures ipconfig /all output into the report file and adds it, using the same redirect
		/// path as netstat.
		/// </summary>
		protected bool CreateAndZipIpConfigReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateIPConfigReportFile });

			string reportFile = m_wizardInfo.IpConfigReportFileName;

			ProcessStartInfo startInfo = new ProcessStartInfo("ipconfig.exe", "/all");
			startInfo.WorkingDirectory = Path.GetDirectoryName(reportFile);
			startInfo.CreateNoWindow = true;
			startInfo.ErrorDialog = false;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;

			retval = RunProcessAndWaitForExit(startInfo, reportFile, startWork, endWork, totalWork,
				DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateIPConfigReportFile, 500, 2.0f, 5, 4);

			if (retval)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddIPConfigReportFile });

				retval = AddZipFileEntry(s, reportFile);
			}

			return (retval);
		}

		/// <summary>
		/// Captures the arp -a table into the report file and adds it, using the same redirect
		/// path.
		/// </summary>
		protected bool CreateAndZipArpReport(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateArpReportFile });

			string reportFile = m_wizardInfo.ArpReportFileName;

			ProcessStartInfo startInfo = new ProcessStartInfo("arp.exe", "-a");
			startInfo.WorkingDirectory = Path.GetDirectoryName(reportFile);
			startInfo.CreateNoWindow = true;
			startInfo.ErrorDialog = false;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;

			retval = RunProcessAndWaitForExit(startInfo, reportFile, startWork, endWork, totalWork,
				DiagnosticsResources.SendDiagnosticsWizard_Progress_CreateArpReportFile, 500, 2.0f, 5, 4);

			if (retval)
			{
				this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
					new object[] { (long)(startWork + (4L * ((endWork - startWork) / 5))), totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddArpReportFile });

				retval = AddZipFileEntry(s, reportFile);
			}

			return (retval);
		}

        /// <summary>
        /// Exports the network control branch of HKLM as XML to the configured file and adds it. It
        /// returns false if the export yields null or anything throws.
        /// </summary>
        protected bool ZipNetworkRegistryKeys(ZipOutputStream s, long startWork, long endWork, long totalWork)
        {
            bool retval = false;
            this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
                new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddNetworkRegistryKeysFile });

            try
            {
                string rootPath = @"SYSTEM\CurrentControlSet\Control\Network\";
                XmlDocument doc = RegistryHelpers.SaveRegistryBranchAsXml(Registry.LocalMachine, rootPath);
                if (doc != null)
                {
                    XmlWriterSettings settings=new XmlWriterSettings();
                    // CloseOutput makes disposing the writer close its file, which must happen
                    // before AddZipFileEntry reads it.
                    settings.CloseOutput=true;
                    settings.ConformanceLevel=ConformanceLevel.Document;
                    settings.Encoding=System.Text.Encoding.UTF8;
                    settings.Indent=true;
                    settings.IndentChars="\t";
                    settings.NewLineChars="\r\n";
                    // Tab indents, CRLF line ends and one attribute per line keep the exported
                    // keys readable in a text editor.
                    settings.NewLineOnAttributes=true;

                    using (XmlNodeReader nr = new XmlNodeReader(doc))
                    {
                        using(XmlWriter xr = XmlWriter.Create(m_wizardInfo.NetworkRegistrySettingsFileName, settings))
                        {
                            xr.WriteNode(nr, false);
                        }
                    }

                    // Runs after both using blocks have disposed, so the XML is complete on disk.
                    retval = AddZipFileEntry(s, m_wizardInfo.NetworkRegistrySettingsFileName);
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.Warn, String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Unexpected exception in {0}.{1}: {2}",
					MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, ex));
            }

            return (retval);
        }

		/// <summary>
		/// Adds each install log under an "Install Logs" folder in the archive and always returns
		/// true; missing files are skipped.
		/// </summary>
		protected bool ZipInstallLogFiles(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddInstallLogs });

			string[] installLogFiles = m_wizardInfo.InstallLogFiles;
            if (installLogFiles != null)
            {
                if (installLogFiles.Length > 0)
                {
                    // Files are added from the last array element to the first.
                    for (int i = installLogFiles.Length - 1; i >= 0; i--)
                    {
                        AddZipFileEntryWithDir(s, installLogFiles[i], "Install Logs\\");
                    }
                }
            }

			retval = true;

			return (retval);
		}

		/// <summary>
		/// Adds the last IncludeLatestMiniDumpFilesCount existing dumps in sorted name order, then
		/// writes a fresh dump of this process, adds it and deletes it. It always returns true.
		/// </summary>
		protected bool ZipMiniDumpFiles(ZipOutputStream s, long startWork, long endWork, long totalWork)
		{
			bool retval = false;
			this.BeginInvoke(new OnProgressMessageEventHandler(this.OnProgress_Message),
				new object[] { startWork, totalWork, DiagnosticsResources.SendDiagnosticsWizard_Progress_AddMiniDumpFiles });

			string[] miniDumpFiles = m_wizardInfo.MiniDumpFiles;
			if (miniDumpFiles != null)
			{
				if (miniDumpFiles.Length > 0)
				{
					// Sorting puts the names in order so the loop below can take the last ones.
					Array.Sort(miniDumpFiles);

					int filesToInclude = m_wizardInfo.IncludeLatestMiniDumpFilesCount;
					// Walks down from the end: with 5 files and a count of 2 it adds indices 4 and
					// 3; a count of 0 adds none.
					for (int i = miniDumpFiles.Length - 1, filesIncluded = 0;
						(i >= 0) && (filesIncluded < filesToInclude);
						i--, filesIncluded++)
					{
						AddZipFileEntry(s, miniDumpFiles[i]);
					}
				}
			}

			// The new dump is written without UI and with thread information, and the process
			// continues afterwards.
			const ReportCrash.Options miniDumpGenerateOptions = ReportCrash.Options.NoUI | ReportCrash.Options.WriteMiniDump | ReportCrash.Options.Continue;
			const ReportCrash.MiniDumpType miniDumpGenerateType = ReportCrash.MiniDumpType.MiniDumpWithThreadInfo;
			if (ReportCrash.GenerateMiniDump(miniDumpGenerateOptions, miniDumpGenerateType))
			{
				string miniDumpLastFileFullPath = ReportCrash.GetLastMiniDumpFileFullPath();

				AddZipFileEntry(s, miniDumpLastFileFullPath);
				// The fresh dump is passed to G.DeleteFile once it is in the archive.
				G.DeleteFile(miniDumpLastFileFullPath);
			}
			
			retval = true;

			return (retval);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when called from Dispose rather than
            // a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the labels and progress bar and applies their text and layout from the page's
        /// localized resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendDiagnosticsGeneratePage));
            this.m_Label_Status = new System.Windows.Forms.Label();
            this.m_Label_StatusText = new System.Windows.Forms.Label();
            this.m_Label_Description = new System.Windows.Forms.Label();
            this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_Label_Result = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_Label_Status
            // 
            resources.ApplyResources(this.m_Label_Status, "m_Label_Status");
            this.m_Label_Status.Name = "m_Label_Status";
            // 
            // m_Label_StatusText
            // 
            resources.ApplyResources(this.m_Label_StatusText, "m_Label_StatusText");
            this.m_Label_StatusText.Name = "m_Label_StatusText";
            // 
            // m_Label_Description
            // 
            resources.ApplyResources(this.m_Label_Description, "m_Label_Description");
            this.m_Label_Description.Name = "m_Label_Description";
            // 
            // m_ProgressBar
            // 
            resources.ApplyResources(this.m_ProgressBar, "m_ProgressBar");
            this.m_ProgressBar.Name = "m_ProgressBar";
            // 
            // m_Label_Result
            // 
            resources.ApplyResources(this.m_Label_Result, "m_Label_Result");
            this.m_Label_Result.Name = "m_Label_Result";
            // 
            // SendDiagnosticsGeneratePage
            // 
            this.Controls.Add(this.m_Label_Result);
            this.Controls.Add(this.m_ProgressBar);
            this.Controls.Add(this.m_Label_Description);
            this.Controls.Add(this.m_Label_StatusText);
            this.Controls.Add(this.m_Label_Status);
            resources.ApplyResources(this, "$this");
            this.Name = "SendDiagnosticsGeneratePage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
