/*
 * Runs software update checks by starting an external launcher in the "LU" folder next to the
 * executable, and records the result in a background test flag. StartupCheckForUpdates creates a
 * weekly timer and starts an install-mode check right away. Each timer tick starts another
 * install-mode check and asks every detected camera to check for new firmware. The manual, startup
 * and periodic paths share one static process reference under one lock, and process_Exited reads
 * the launcher's result from the registry and clears that reference. SaveState and RestoreState
 * store a keyed table of next display times as colon-separated lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Xml;
using SyriRen.Logging;
using Microsoft.Win32;

namespace SyriRen.Werks
{
    /// <summary>
    /// All members are static, so all callers share the one timer, process reference, lock and
    /// display-time table.
    /// </summary>
    public class WerksUpdates
    {
        #region Persistence
        /// <summary>
        /// UpdateNextDisplayTimeCount is the third field of the header line that SaveState writes
        /// before the entries.
        /// </summary>
        private enum PersSubObj { UpdateNextDisplayTimeCount, UpdateNextDisplayTime };    // sub-object

        /// <summary>
        /// Writes a header line "{PersObj.UpdateService}:1:UpdateNextDisplayTimeCount:N", then one
        /// line per entry numbered from 1, then a lone "/". With two entries that makes four lines.
        /// </summary>
        public static void SaveState(StreamWriter sw)
        {
            string sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.UpdateService, 1, WerksUpdates.PersSubObj.UpdateNextDisplayTimeCount, s_updateNextDisplayTime.Count);
            sw.WriteLine(sLine);
            int iCount = 1;
            foreach (KeyValuePair<string, DateTime> kvp in s_updateNextDisplayTime)
            {
                // The key is the third field and the time the fourth. XmlConvert with Unspecified
                // writes an ISO 8601 time with no zone, which RestoreState reads back with
                // DateTime.Parse under the invariant culture.
                sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", PersObj.UpdateService, iCount++, kvp.Key, XmlConvert.ToString(kvp.Value, XmlDateTimeSerializationMode.Unspecified));
                sw.WriteLine(sLine);
            }
            // done
            sw.WriteLine("/");
        }
        
        /// <summary>
        /// Reads entries only when CPers.CompareFileVersionToVersion(2, 0, 6) returns zero or more.
        /// It reads the header line first, and its fourth field gives how many entry lines follow.
        /// </summary>
        public static void RestoreState(StreamReader sr)
        {
            // read in file version number
            int iFileVer= CPers.CompareFileVersionToVersion(2, 0, 6);
            if (iFileVer >= 0)
            {
                string s1, s2, s3, s4;
                int count = 0;
                // First line
                if (CPers.GetParamsFromNextLine(sr, out s1, out s2, out s3, out s4))
                {
                    try
                    {
                        // If the header line is missing or its count is not a number, count stays
                        // 0 and the loop below reads no entry lines.
                        count = Convert.ToInt32(s4, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Every line read counts toward count, even a line whose date fails to parse, so
                // the reader stays lined up with the lines SaveState wrote.
                for (int i = 0; i < count; ++i )
                {
                    if (CPers.GetParamsFromNextLine(sr, out s1, out s2, out s3, out s4))
                    {
                        // Loaded ok, add update
                        try
                        {
                            // Uses the indexer, so a repeated key replaces the earlier time
                            // instead of throwing. A bad date is skipped without any log entry.
                            s_updateNextDisplayTime[s3] = DateTime.Parse(s4, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Maps each key to a time. RestoreState fills it and SaveState writes it out.
        /// </summary>
        private static Dictionary<string, DateTime> s_updateNextDisplayTime = new Dictionary<string, DateTime>(); 

        /// <summary>
        /// Sets both the first delay and the repeat period of the timer, and is the number printed
        /// in the periodic log message.
        /// </summary>
        private const int _daysToCheck = 7;

        private static ManualResetEvent s_doneShowingNewMessage = new ManualResetEvent(true);
        /// <summary>
        /// The static field keeps the System.Threading.Timer reachable; without a live reference it
        /// could be garbage collected and stop firing.
        /// </summary>
        private static System.Threading.Timer s_updateCheckTimer = null;

        /// <summary>
        /// Non-null while a launcher process is being tracked. process_Exited sets it back to null.
        /// </summary>
        private static Process s_updateCheckProcess = null;
        /// <summary>
        /// Every path that reads or writes s_updateCheckProcess locks this object, including the
        /// Exited handler.
        /// </summary>
        private static Object s_updateCheckProcessLock = new Object();

        /// <summary>
        /// Returns the lowercase three-letter Windows language name of the UI culture, for example
        /// "ENU" becomes "enu" for US English.
        /// </summary>
        private static string setActiveLanguage()
        {
            String LgString = SyriRenCultureManager.UICulture.ThreeLetterWindowsLanguageName;
            return LgString.ToLower();
        }

        /// <summary>
        /// With bManual true the arguments are check-only, and otherwise they add /install. For
        /// version 2.1.5 and language "enu", the manual case gives "/check /version:2.1.5 /lang:enu
        /// /po:0 /prod:alert".
        /// </summary>
        private static ProcessStartInfo UpdateProcessInfo(bool bManual)
        {
            string strGenuineAppFolder = Path.GetDirectoryName(Application.ExecutablePath);
            string directory = Path.Combine(strGenuineAppFolder, "LU");
            // ToString(3) keeps only major, minor and build, so a fourth version part is not
            // passed.
            string applicationVersion = G.GetWerksVersion().ToString(3);
            string lang = setActiveLanguage();
            string parameters = String.Empty;

            if (bManual)
            {
                //Added these for interactive mode - these will override all other parameters
                parameters = "/check /version:" + applicationVersion + " /lang:" + lang + " /po:0 /prod:alert";
            }
            else
            {
                parameters = "/check /install /version:" + applicationVersion + " /lang:" + lang + " /po:0 /prod:alert";
            }

            // When a latest firmware file is known for this device type, its version is added to
            // the arguments below. When it is null, the plain arguments are used.
            FirmwareUpdateFile fuf = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[FirmwareDeviceType.Wasatch700x];
            ProcessStartInfo processInfo = new ProcessStartInfo(directory);
            processInfo.WorkingDirectory = directory;
            // Setting FileName here replaces the directory given to the constructor, so the
            // launcher executable is what actually runs.
            processInfo.FileName = Path.Combine(directory, "LULnchr.exe");

            if (fuf != null)
            {
                processInfo.Arguments = parameters + " /qs:h.fv=" + fuf.FirmwareVersion;
            }
            else
            {
                processInfo.Arguments = parameters;
            }

            processInfo.CreateNoWindow = true;
            // UseShellExecute must be false for CreateNoWindow to take effect.
            processInfo.UseShellExecute = false;
            // With no error dialog, a launcher that cannot start makes Start throw, and the
            // caller's catch logs the exception.
            processInfo.ErrorDialog = false;
            return processInfo;
        }

        // Manually kick off an application update check
        public static void ManualCheckForApplicationUpdates()
        {
            G.WerksEventLog.Write(LogLevel.DETAIL,
                                    string.Format(CultureInfo.InvariantCulture, "Getting software updates from explicit check by user."));

            lock (s_updateCheckProcessLock)
            {
                // already doing an update, exit the function.
                if (s_updateCheckProcess != null)
                {
                    // Returns without a new launch when the shared reference is still set.
                    return;
                }
                ProcessStartInfo processInfo = UpdateProcessInfo(true);

                // The reference is set inside the lock before Start, so the Exited handler and
                // other callers see it through the same lock.
                s_updateCheckProcess = new Process();
                try
                {
                    s_updateCheckProcess.Exited += new EventHandler(process_Exited);
                    s_updateCheckProcess.StartInfo = processInfo;
                    // Exited is raised only when EnableRaisingEvents is true, and the result
                    // handling in process_Exited depends on it.
                    s_updateCheckProcess.EnableRaisingEvents = true;
                    s_updateCheckProcess.Start();
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR,
                                 string.Format(CultureInfo.InvariantCulture,
                                               "Software Update: Unexpected error in {0}: {1}",
                                                MethodBase.GetCurrentMethod().Name, e));
                }
            }
        }

        /// <summary>
        /// Runs when a launcher exits. It reads LastHiLevelResult from the current user's updater
        /// registry key and sets Test_SoftwareUpdate.bTestResult true only for "-16", which the log
        /// text calls no updates available. Every other outcome sets it false.
        /// </summary>
        private static void process_Exited(object sender, EventArgs e)
        {
            lock (s_updateCheckProcessLock)
            {
                string lastHiLevelResult = string.Empty;
                try
                {
                    using (RegistryKey updaterKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Calbelia\AlertUpdater\Updater", RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        if (updaterKey != null)
                        {
                            Object lastResultObj = updaterKey.GetValue("LastHiLevelResult");
                            if (lastResultObj != null)
                            {
                                lastHiLevelResult = lastResultObj.ToString();
                            }
                        }
                    }
                    // If the key or the value is absent, lastHiLevelResult stays empty and falls
                    // through to the false branch.
                    if (lastHiLevelResult == "-16")
                    {
                        G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - No software updates are available for this version");
                        G.BkgdErrorChecker.Test_SoftwareUpdate.bTestResult = true;
                    }
                    else
                    {
                        // Only the listed codes get a log line. Any other code, including an empty
                        // result, is not logged but still sets the flag to false.
                        switch (lastHiLevelResult)
                        {
                            case "-10":
                                G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - update check canceled by user");
                                break;
                            case "-12":
                                G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - update check canceled by user at install time");
                                break;
                            case "-13":
                                G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - no internet connection, canceled by user");
                                break;
                            case "-14":
                                G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - user declined to download software update");
                                break;
                            case "-33":
                                G.WerksEventLog.Write(LogLevel.DETAIL, "Commander software update check - user canceled update during download.");
                                break;
                            default:
                                break;
                        }
                        G.BkgdErrorChecker.Test_SoftwareUpdate.bTestResult = false;
                    }
                }
                catch (Exception ex)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR,
                                 string.Format(CultureInfo.InvariantCulture,
                                               "Software Update: Unexpected error in {0}: {1}",
                                                MethodBase.GetCurrentMethod().Name, ex));

                }
                finally
                {
                    // The reference is cleared even after a registry or logging exception, so
                    // later manual and periodic checks are not blocked.
                    s_updateCheckProcess = null;
                }
            }
        }


        #endregion

        // Background update checking functions.

        // Called at boot up after the database has been opened.
        public static void StartupCheckForUpdates()
        {
            // The timer's first tick comes one full period after this call, so the immediate
            // checks below cover startup.
            G.WerksEventLog.Write(LogLevel.DETAIL,
                                    string.Format(CultureInfo.InvariantCulture, "Updating software from a startup check."));
            // everything turns on a timer, which will recall every x days to recheck for updates

            TimeSpan timerInterval = new TimeSpan(_daysToCheck, 0, 0, 0);    //check every 7 days
            // Due time and period are both seven days. The callback runs on a thread pool thread
            // with null state.
            s_updateCheckTimer = new System.Threading.Timer(PeriodicCheckForUpdatesCallback, null, timerInterval, timerInterval);

            // It is possible that during a periodic check there it may have changed status between
            // when the periodic check runs and the last startup check. In this situation, the time for checks would
            // take some time to sync up (due to daily/weekly/monthly wait). Since a start-up check is only run on a boot,
            // It should be fine to run one. The timer, starting as of now, kicks of a check in 7 days.
            StartupCheckForApplicationUpdates();
            StartupCheckForDeviceUpdates();
        }

        // Software updates check timer related functions:

        private static void StartupCheckForApplicationUpdates()
        {
            // Unlike the manual and periodic paths, this one does not check for an existing
            // process before starting a launcher.
            lock (s_updateCheckProcessLock)
            {
                ProcessStartInfo processInfo = UpdateProcessInfo(false);
                s_updateCheckProcess = new Process();
                try
                {
                    s_updateCheckProcess.Exited += new EventHandler(process_Exited);
                    s_updateCheckProcess.StartInfo = processInfo;
                    s_updateCheckProcess.EnableRaisingEvents = true;
                    s_updateCheckProcess.Start();
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR,
                                 string.Format(CultureInfo.InvariantCulture,
                                               "Software Update: Unexpected error in {0}: {1}",
                                                MethodBase.GetCurrentMethod().Name, e));
                }
                finally
                {
                    s_updateCheckProcess = null;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so devices are first checked at the first timer tick.
        /// </summary>
        private static void StartupCheckForDeviceUpdates()
        {
        }


        // this function is passed in by the timer, and should match the TimerCallback delegate signature

        private static void PeriodicCheckForUpdatesCallback(Object state)
        {
            // Returns early while the application is terminating. The timer itself is not stopped
            // here.
            if (G.bAppTerminating == true)
                return;

            // The thread pool thread does not carry the UI thread's culture, so the thread culture
            // is set before logging and starting the check.
            SyriRenCultureManager.SetThreadCulture();
            G.WerksEventLog.Write(LogLevel.DETAIL,
                                    string.Format(CultureInfo.InvariantCulture, "PeriodicCheckForUpdatesCallback executing ({0} have passed).", _daysToCheck));
            
            PeriodicCheckForApplicationUpdates();
            PeriodicCheckForDeviceUpdates();
        }

        /// <summary>
        /// Same launch as the manual check, but in install mode. It skips the launch while the
        /// shared reference is set.
        /// </summary>
        private static void PeriodicCheckForApplicationUpdates()
        {
            lock (s_updateCheckProcessLock)
            {
                // already doing an update, exit the function.
                if (s_updateCheckProcess != null)
                {
                    return;
                }
                ProcessStartInfo processInfo = UpdateProcessInfo(false);

                // Create and trigger the update.
                s_updateCheckProcess = new Process();
                try
                {
                    s_updateCheckProcess.Exited += new EventHandler(process_Exited);
                    s_updateCheckProcess.StartInfo = processInfo;
                    s_updateCheckProcess.EnableRaisingEvents = true;
                    s_updateCheckProcess.Start();
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR,
                        string.Format(CultureInfo.InvariantCulture,
                                      "Software Update: Unexpected error in {0}: {1}",
                                       MethodBase.GetCurrentMethod().Name, e));
                }
                finally
                {
                    s_updateCheckProcess = null;
                }
            }

        }

        /// <summary>
        /// Tries camera numbers 1 through 16 and asks each detected camera to check for new
        /// firmware. An exception ends the loop for the remaining cameras and is logged once.
        /// </summary>
        private static void PeriodicCheckForDeviceUpdates()
        {
            try
            {
                //Iterate Camera's
                for (sbyte cameraNumber = 1; cameraNumber <= 16; cameraNumber++ )
                {
                    CCamera cam = G.CameraMgr.CameraNumber2Camera((sbyte)cameraNumber);
                    // Skips numbers with no camera and cameras that are not detected.
                    if ((cam != null) && (cam.IsDetected))
                    {
                        cam.CheckForNewFirmware();
                    }
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(LogLevel.ERROR,
                                string.Format(CultureInfo.InvariantCulture,
                                              "Device Update: Unexpected error in {0}: {1}",
                                               MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        
    }
}
