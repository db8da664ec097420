/*
 * Keeps a process-wide map from log names to ILog instances built from the application
 * configuration. InitializeApplicationLogs reads the LogSettings section, falling back to a second
 * configuration path. For each configured Log it collects file, tamper, debugger and
 * reflection-created custom logs, and stores either the single log or the whole NamedLogSet under
 * the name. OpenNamedLog hands out these logs, opening them on demand, and returns a fresh unnamed
 * DebuggerLog for unknown names. UninitializeApplicationLogs closes open logs and sets the map to
 * null, after which OpenNamedLog throws.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.IO;


namespace SyriRen.Logging
{
    public class Logs
    {
        private Logs()
        {
        }

        static Logs()
        {
            // Creating the map here lets OpenNamedLog run before initialization, returning
            // fallback logs.
            m_logs = new Dictionary<string, ILog>();
        }

        #region Public methods and properties
        public static ILog OpenNamedLog(string logName)
        {
            ILog log;

            // The map is null only after UninitializeApplicationLogs, because the static
            // constructor always creates it.
            if (m_logs == null)    // UninitializeApplicationLogs() was already called
            {
                throw new NullReferenceException("Unexpected OpenNamedLog call after UninitializeApplicationLogs");
            }
            // A null logName makes ContainsKey throw ArgumentNullException.
            if (m_logs.ContainsKey(logName))
            {
                log = m_logs[logName];
                // A stored log that reports itself closed is reopened lazily on every lookup.
                if (!log.IsOpen)
                {
                    log.Open();
                }
                return log;
            }
            else
            {
                Debugger.Log((int)LogLevel.Info, null, 
                    string.Format(CultureInfo.InvariantCulture,
                    "{0}: The named log '{1}' is not configured in the application configuration file.",
                    MethodBase.GetCurrentMethod().Name, logName));
                // The fallback is not stored, so each call for an unknown name gets a new instance
                // with the default Info threshold and no categories.
                return new DebuggerLog();
            }
        }
        
        /// <param name="locationDictionary">Class containing key-value pairs of well-known names
        /// and related paths.  These entries each are available within the settings for the path values </param>
        public static void InitializeApplicationLogs(LogLocationDictionary locationDictionary)
        {
            try
            {
                System.Configuration.Configuration config;

                // Open the app.exe.config file. 
                config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (config == null)
                {
                    Debugger.Log((int)LogLevel.Info, null, 
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}: ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None returned a null Configuration object!",
                        MethodBase.GetCurrentMethod().Name));
                }
                else
                {
                    try
                    {
                        Debugger.Log((int)LogLevel.Info, null,
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}: Local user config path: {1}\n",
                            MethodBase.GetCurrentMethod().Name, config.FilePath));

                        // This block only writes diagnostics; any failure inside it is caught and
                        // logged so that initialization continues.
                        foreach (string s in config.AppSettings.Settings.AllKeys)
                        {
                            Debugger.Log((int)LogLevel.Info, null,
                                string.Format(CultureInfo.InvariantCulture,
                                "{0}, AppSettings Key: {1}\n",
                                MethodBase.GetCurrentMethod().Name, s));
                        }

                        for (int i = 0; i < config.Sections.Count; ++i)
                        {
                            ConfigurationSection section = config.Sections[i];
                            if (section != null)
                            {
                                Debugger.Log((int)LogLevel.Info, null,
                                    string.Format(CultureInfo.InvariantCulture,
                                    "{0}, Section {1}, name: {2}\n",
                                    MethodBase.GetCurrentMethod().Name, i, section.SectionInformation.Name));
                            }
                        }
                    }
                    catch (Exception printEx)
                    {
                        Debugger.Log((int)LogLevel.Info, null, printEx.ToString());
                    }

                    // The section must be registered under exactly this name for the primary
                    // configuration to be used.
                    LogSettings settings = config.Sections[@"SyriRen.Logging.LogSettings"] as LogSettings;
                    if (settings == null)  // try alternate way to open app.exe.config file
                    {
                        // If locationDictionary lacks "ApplicationDirectory", its indexer throws
                        // KeyNotFoundException, which the outer handler logs and rethrows.
                        settings = AlternateAppConfigOpen(locationDictionary["ApplicationDirectory"]);
                    }

                    if (settings == null)
                    {
                        Debugger.Log((int)LogLevel.Info, null, 
                            string.Format(CultureInfo.InvariantCulture,
                            "{0}: config.Sections[\"SyriRen.Logging.LogSettings\"] as LogSettings returned a null LogSettings object!",
                            MethodBase.GetCurrentMethod().Name));
                    }
                    else
                    {
                        // An empty collection is only reported; the loop below then adds nothing.
                        if (settings.Logs.Count == 0)
                        {
                            Debugger.Log((int)LogLevel.Info, null,
                                 string.Format(CultureInfo.InvariantCulture,
                                 "{0}: settings.Logs.Count == 0!",
                                 MethodBase.GetCurrentMethod().Name));
                        }

                        foreach (LogSettingsItem si in settings.Logs)
                        {
                            string logName = si.Name;
                            NamedLogSet namedLog = new NamedLogSet(si);
                            // One category map per log entry, shared by that entry's file and
                            // debugger logs. A category name repeated in the collection makes Add
                            // throw.
                            Dictionary<string, bool> logCategories = new Dictionary<string, bool>();
                            foreach (LogCategory category in si.Categories)
                            {
                                logCategories.Add(category.Name, category.Enabled);
                            }

                            // IsPresent is true only when the element was actually written in the
                            // configuration, not merely defaulted.
                            if (si.FileLog.ElementInformation.IsPresent)
                            {
                                // The path must be resolved before FileLog is constructed from
                                // these settings.
                                si.FileLog.CalculateFullPath(locationDictionary);
                                ILog log = new FileLog(logName, si.FileLog, logCategories);
                                namedLog.AddLog(log);
                            }

                            if (si.TamperLog.ElementInformation.IsPresent)
                            {
                                si.TamperLog.CalculateFullPath(locationDictionary);
                                // TamperLog receives only its settings, not the log name or the
                                // category map.
                                ILog log = new TamperLog(si.TamperLog);
                                namedLog.AddLog(log);
                            }

                            if (si.DebuggerLog.ElementInformation.IsPresent)
                            {
                                ILog log = new DebuggerLog(logName, si.DebuggerLog, logCategories);
                                namedLog.AddLog(log);
                            }

                            if (si.CustomLogs.ElementInformation.IsPresent)
                            {
                                foreach (CustomLogSettingsItem customLogSettingsItem in si.CustomLogs)
                                {
                                    try
                                    {
                                        // Only the text before the first comma is used, so the
                                        // assembly part is dropped. For example, "My.Ns.Log,
                                        // MyAsm" becomes "My.Ns.Log", and Type.GetType then
                                        // searches only the calling assembly and the core library.
                                        string[] strings = customLogSettingsItem.Type.Split(',');
                                        if (strings.Length >= 1)
                                        {
                                            Type typeInfo = Type.GetType(strings[0].Trim());

                                            // The type needs a constructor taking InitializeData
                                            // as its single argument. An unresolved type or a
                                            // missing constructor throws, and the handler below
                                            // logs it so the remaining custom logs still load.
                                            // Created objects that are not ILog are dropped
                                            // silently.
                                            ILog log =
                                                Activator.CreateInstance(typeInfo, customLogSettingsItem.InitializeData) as ILog;
                                            if (log != null)
                                            {
                                                namedLog.AddLog(log);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Debugger.Log((int)LogLevel.Info, null, ex.ToString());
                                    }
                                }
                            }

                            // With zero logs the empty set itself is stored under the name.
                            if (namedLog.LogCount == 1) // if only a single log present in the named log, just set to its single log
                            {
                                // Add throws on a name already in the map, for example on a second
                                // initialization, and the outer handler then logs and rethrows
                                // while entries added so far remain.
                                m_logs.Add(namedLog.Name, namedLog.RemoveLogAt(0));
                            }
                            else
                            {
                                m_logs.Add(namedLog.Name, namedLog);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is written to the debugger and rethrown to the caller.
                Debugger.Log((int)LogLevel.Info, null,
                    string.Format(CultureInfo.InvariantCulture, "{0}.{1}: {2}",
                    MethodBase.GetCurrentMethod().DeclaringType.FullName,
                    MethodBase.GetCurrentMethod().Name, ex));
                throw;
            }
        }
 
        private static LogSettings AlternateAppConfigOpen(string exePath)
        {
            LogSettings settings;
            try
            {
                // Combines the directory with the AppDomain friendly name, normally the
                // executable's file name. OpenExeConfiguration(string) then looks for that path
                // plus ".config".
                string exeConfigPath = System.IO.Path.Combine(exePath, System.AppDomain.CurrentDomain.FriendlyName);
                Debugger.Log((int)LogLevel.Info, null,
                    string.Format(CultureInfo.InvariantCulture,
                    "{0}, attempting to open {1}\n",
                    MethodBase.GetCurrentMethod().Name, exeConfigPath));

                System.Configuration.Configuration appConfig =
                    ConfigurationManager.OpenExeConfiguration(exeConfigPath);
                if (appConfig != null)
                    settings = appConfig.Sections[@"SyriRen.Logging.LogSettings"] as LogSettings;
                else
                    settings = null;
            }
            catch (Exception ex)
            {
                // Failures are swallowed here and reported as null, so the caller falls through to
                // its missing-settings message.
                Debugger.Log((int)LogLevel.Info, null, 
                    string.Format(CultureInfo.InvariantCulture, "{0}: {1}\n", 
                    MethodBase.GetCurrentMethod().Name, ex));
                settings = null;
            }
            return settings;
        }
        public static void UninitializeApplicationLogs()
        {
            if (m_logs != null)
            {
                foreach (KeyValuePair<string, ILog> kvp in m_logs)
                {
                    ILog log = kvp.Value;
                    // Only logs that report themselves open are closed; a NamedLogSet is closed as
                    // a single ILog.
                    if (log.IsOpen)
                    {
                        log.Close();
                    }
                }
                m_logs.Clear();
                // After this the map stays null, so OpenNamedLog throws, a second call here does
                // nothing, and nothing in this class creates the map again.
                m_logs = null;
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Static field initializers run before the static constructor body, so this null is
        /// replaced by the new dictionary before first use.
        /// </summary>
        private static Dictionary<string, ILog> m_logs = null;

        #endregion

    }
}
