/*
 * Holds the settings and results of a send-diagnostics wizard: which diagnostics to send, how to
 * send them, the zip archive's path, size and success flag, and the paths of several report files.
 * Each settable property reads and writes its field under one shared lock, then raises its own
 * change event through EventHelper.FireEventAsync after the lock is released. The constructor
 * builds every default path from the folder returned by G.GetSettingsPerApplicationFolder and
 * looks up existing install logs and crash mini-dumps once. The mini-dump list found there decides
 * whether the Selection property will accept MiniDumps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SyriRen.Werks.Diagnostics
{
    /// <summary>
    /// Every read-write property follows the same pattern: take m_lock, read or assign the backing
    /// field, release the lock, and only then (for setters) raise the matching change event, so no
    /// event is raised while this thread still holds m_lock.
    /// </summary>
    public class SendDiagnosticsWizardInfo
    {
        /// <summary>
        /// One lock object shared by every locked property, so all of those reads and writes are
        /// serialized against each other; it is protected, so derived classes can take the same
        /// lock.
        /// </summary>
        protected object m_lock = new object();

        #region SendSelection Changed Event
        /// <summary>
        /// Values are implicit, from None = 0 to MiniDumps = 3; the default stored in
        /// m_sendSelection is Complete.
        /// </summary>
        public enum SendSelection
        {
            None,
            Complete,
            SummaryAndLogs,
            MiniDumps
        }

        /// <summary>
        /// Starts as Complete, so a new instance never holds MiniDumps, whatever the dump lookup
        /// found.
        /// </summary>
        protected SendSelection m_sendSelection = SendSelection.Complete;

        /// <summary>
        /// The setter may refuse the new value: MiniDumps is stored only when at least one
        /// mini-dump file was found by the constructor.
        /// </summary>
        public SendSelection Selection
        {
            get
            {
                // lockWasTaken becomes true only once Monitor.Enter has actually acquired the
                // lock, so the finally block calls Monitor.Exit only for a lock this thread holds.
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    return m_sendSelection;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    // Despite its name, this flag decides whether the value is stored, not whether
                    // the event is raised.
                    bool fireEvent = true;

                    // m_miniDumpFiles is null when the dump folder was missing or the lookup
                    // threw, and empty when no file matched; either case rejects MiniDumps and
                    // keeps the previous selection.
                    if (value == SendSelection.MiniDumps)
                    {
                        // Check minidumps
                        if (m_miniDumpFiles == null || m_miniDumpFiles.Length < 1)
                        {
                            // don't allow this state change
                            fireEvent = false;
                        }
                    }

                    // Every value other than MiniDumps is stored without checks, including None.
                    if (fireEvent)
                        m_sendSelection = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                // The event is raised on every set, even when the value is unchanged or MiniDumps
                // was refused; after a refusal the getter still returns the old selection, e.g.
                // Complete.
                Werks.Utilities.EventHelper.FireEventAsync(SendSelectionChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        /// <summary>
        /// Raised from the Selection setter through EventHelper.FireEventAsync with
        /// EventArgs.Empty, so handlers must read Selection to learn the current value.
        /// </summary>
        public event EventHandler SendSelectionChanged;
        #endregion SendSelection Changed Event

        #region SendMethod Changed Event
        /// <summary>
        /// Values are implicit, from None = 0 to SupportSite = 2; the default stored in
        /// m_sendMethod is Email.
        /// </summary>
        public enum SendMethod
        {
            None,
            Email,
            SupportSite
        }

        /// <summary>
        /// Starts as Email for every new instance.
        /// </summary>
        protected SendMethod m_sendMethod = SendMethod.Email;

        public SendMethod Method
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    return m_sendMethod;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    // Any enum value is stored without checks, and the event below is raised even
                    // if the value did not change.
                    m_sendMethod = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                // Raised after the lock is released, as in every other setter here.
                Werks.Utilities.EventHelper.FireEventAsync(SendMethodChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler SendMethodChanged;
        #endregion SendMethod Changed Event

        #region Install Logs File Enumeration
        /// <summary>
        /// Filled only by the constructor and left null when the install-log folder is missing or
        /// the lookup throws.
        /// </summary>
        protected string[] m_InstallLogFiles;
        /// <summary>
        /// Read-only and not locked; callers get the same array instance held in the field, which
        /// may be null.
        /// </summary>
        public string[] InstallLogFiles
        {
            get
            {
                return m_InstallLogFiles;
            }
        }

        /// <summary>
        /// Filled only by the constructor; a null or empty array is what makes the Selection setter
        /// refuse MiniDumps.
        /// </summary>
        protected string[] m_miniDumpFiles;
        /// <summary>
        /// Not locked; returns the field's array itself, which may be null.
        /// </summary>
        public string[] MiniDumpFiles
        {
            get
            {
                return m_miniDumpFiles;
            }
        }
        /// <summary>
        /// A fixed 2, unrelated to how many dump files were actually found; nothing in this class
        /// uses it.
        /// </summary>
        public int IncludeLatestMiniDumpFilesCount
        {
            get
            {
                return 2;
            }
        }

        #endregion Install Logs File Enumeration

        #region Zip Filename Changed Event
        /// <summary>
        /// Initialized by the constructor to DefaultFileName inside DefaultFileLocation, and
        /// replaceable through ZipFileName.
        /// </summary>
        protected string m_zipFileName;
        /// <summary>
        /// Static and fixed; only the file name, combined with DefaultFileLocation by the
        /// constructor to form the default zip path.
        /// </summary>
        public static string DefaultFileName
        {
            get
            {
                return "CalbeliaAlertSupportInfo.zip";
            }
        }
        /// <summary>
        /// Calls G.GetSettingsPerApplicationFolder on every access rather than caching it, and the
        /// constructor reads it once for each default path it builds.
        /// </summary>
        public static string DefaultFileLocation
        {
            get
            {
                return G.GetSettingsPerApplicationFolder();
            }
        }
        /// <summary>
        /// Full path of the zip archive; the setter accepts any string, including null, and raises
        /// ZipFileNameChanged each time.
        /// </summary>
        public string ZipFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    return m_zipFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    // No validation or normalization, so an empty or relative path is stored as
                    // given.
                    m_zipFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(ZipFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler ZipFileNameChanged;
        #endregion Zip Filename Changed Event

        #region ZipFileSize Changed Event
        /// <summary>
        /// Nothing in this class computes the size; it stays 0 until a caller assigns it.
        /// </summary>
        protected long m_zipFileSize;
        /// <summary>
        /// A long, so archives over 2 GB fit; every set raises ZipFileSizeChanged even if the value
        /// is unchanged.
        /// </summary>
        public long ZipFileSize
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    return m_zipFileSize;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    m_zipFileSize = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(ZipFileSizeChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler ZipFileSizeChanged;
        #endregion ZipFileSize Changed Event

        #region ZipFileGeneratedSuccessfully Changed Event
        /// <summary>
        /// Private, unlike the other backing fields, so derived classes must go through the locked
        /// property.
        /// </summary>
        private bool m_zipFileGeneratedSuccessfully;
        /// <summary>
        /// Starts false and only changes when a caller assigns it.
        /// </summary>
        public bool ZipFileGeneratedSuccessfully
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    return m_zipFileGeneratedSuccessfully;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock,ref lockWasTaken);
                    m_zipFileGeneratedSuccessfully = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                // This event's name differs from the property's name, so subscribers must attach
                // to ZipFileCreatedSuccessfullyChanged.
                Werks.Utilities.EventHelper.FireEventAsync(ZipFileCreatedSuccessfullyChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        /// <summary>
        /// Raised from the ZipFileGeneratedSuccessfully setter.
        /// </summary>
        public event EventHandler ZipFileCreatedSuccessfullyChanged;
        #endregion ZipFileGeneratedSuccessfully Changed Event

        /// <summary>
        /// Start of the report-path properties; the fields from here down to
        /// m_homePlugAVReportFileName each get a fixed file name in DefaultFileLocation from the
        /// constructor, and each one has a setter that raises its own changed event.
        /// </summary>
        protected string m_dxDiagReportFileName;
        /// <summary>
        /// Same locked get/set pattern; the setter raises DxDiagReportFileNameChanged on every
        /// assignment.
        /// </summary>
        public string DxDiagReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_dxDiagReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_dxDiagReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(DxDiagReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler DxDiagReportFileNameChanged;

        /// <summary>
        /// Default is SystemInfo.nfo in DefaultFileLocation.
        /// </summary>
        protected string m_sysInfoReportFileName;
        public string SysInfoReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_sysInfoReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_sysInfoReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(SysInfoReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler SysInfoReportFileNameChanged;

        /// <summary>
        /// Default is netstat.txt in DefaultFileLocation.
        /// </summary>
        protected string m_netStatReportFileName;
        public string NetStatReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_netStatReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_netStatReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(NetStatReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler NetStatReportFileNameChanged;

        /// <summary>
        /// Default is ipconfig.txt in DefaultFileLocation.
        /// </summary>
        protected string m_ipConfigReportFileName;
        public string IpConfigReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_ipConfigReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_ipConfigReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(IpConfigReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler IpConfigReportFileNameChanged;

        /// <summary>
        /// Default is arp.txt in DefaultFileLocation.
        /// </summary>
        protected string m_arpReportFileName;
        public string ArpReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_arpReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_arpReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(ArpReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler ArpReportFileNameChanged;

        /// <summary>
        /// Default is NetworkRegistrySettings.xml in DefaultFileLocation.
        /// </summary>
        protected string m_networkRegistrySettingsFileName;
        public string NetworkRegistrySettingsFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_networkRegistrySettingsFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_networkRegistrySettingsFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(NetworkRegistrySettingsFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler NetworkRegistrySettingsFileNameChanged;

        /// <summary>
        /// Default is InstalledPrograms.xml in DefaultFileLocation.
        /// </summary>
        protected string m_installedProgramsReportFileName;
        public string InstalledProgramsReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_installedProgramsReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_installedProgramsReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(InstalledProgramsReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler InstalledProgramsReportFileNameChanged;

        /// <summary>
        /// Default is AdaptorInfo.txt in DefaultFileLocation.
        /// </summary>
        protected string m_adaptorInfoReportFileName;
        public string AdaptorInfoReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_adaptorInfoReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_adaptorInfoReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(AdaptorInfoReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler AdaptorInfoReportFileNameChanged;

        /// <summary>
        /// Default is HomePlugAV.txt in DefaultFileLocation.
        /// </summary>
        protected string m_homePlugAVReportFileName;
        public string HomePlugAVReportFileName
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    return m_homePlugAVReportFileName;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
            }
            set
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_lock, ref lockWasTaken);
                    m_homePlugAVReportFileName = value;
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(m_lock);
                }
                Werks.Utilities.EventHelper.FireEventAsync(HomePlugAVReportFileNameChanged,
                                                            this,
                                                            EventArgs.Empty,
                                                            G.WerksEventLog);
            }
        }
        public event EventHandler HomePlugAVReportFileNameChanged;


        /// <summary>
        /// Assigns the backing fields directly instead of using the setters, so no change events
        /// are raised during construction; after that it lists existing files once, and the lists
        /// are not refreshed later.
        /// </summary>
        public SendDiagnosticsWizardInfo()
        {
            // Each default is the settings folder joined with a fixed name; if that folder were
            // C:\S, this would give C:\S plus DefaultFileName.
            m_zipFileName = Path.Combine(DefaultFileLocation,
                                            DefaultFileName);
            m_dxDiagReportFileName = Path.Combine(DefaultFileLocation,
                                                    "DxDiagReport.xml");
            m_sysInfoReportFileName = Path.Combine(DefaultFileLocation,
                                                    "SystemInfo.nfo");
            m_netStatReportFileName = Path.Combine(DefaultFileLocation,
                                                    "netstat.txt");
            m_ipConfigReportFileName = Path.Combine(DefaultFileLocation,
                                                    "ipconfig.txt");
            m_arpReportFileName = Path.Combine(DefaultFileLocation,
                                                    "arp.txt");
            m_installedProgramsReportFileName = Path.Combine(DefaultFileLocation,
                                                    "InstalledPrograms.xml");
            m_adaptorInfoReportFileName = Path.Combine(DefaultFileLocation,
                                                    "AdaptorInfo.txt");            
            m_networkRegistrySettingsFileName = Path.Combine(DefaultFileLocation,
                                                    "NetworkRegistrySettings.xml");            
            m_homePlugAVReportFileName = Path.Combine(DefaultFileLocation,
                                                    "HomePlugAV.txt");
            // The install logs are looked for in an "Install Logs" subfolder of the same folder
            // returned by G.GetSettingsPerApplicationFolder.
            string logLocation = Path.Combine(G.GetSettingsPerApplicationFolder(),
                                                "Install Logs");
            // Failures here are only logged, so construction continues and m_InstallLogFiles stays
            // null.
            try
            {
                // When the folder does not exist, no exception is raised and m_InstallLogFiles
                // stays null, not an empty array.
                if (Directory.Exists(logLocation))
                {
                    // Formatting "*" with no arguments yields "*", so every file name matches.
                    string filter = string.Format(CultureInfo.InvariantCulture,
                                                 "*");
                    // Directory.GetFiles with this overload searches only the top folder, so files
                    // in subfolders of Install Logs are not listed.
                    m_InstallLogFiles = Directory.GetFiles(logLocation,
                                                                filter);
                }
            }
            catch (Exception e)
            {
                // The full exception text is logged through G.MsgToEventLog; the mini-dump lookup
                // below still runs.
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Exception in SendDiagnosticsWizardInfo querying install log files {0}", e),
                                true);
            }


            // The folder comes from ReportCrash, so dumps are looked for wherever that class
            // reports they are written.
            string miniDumpLocation = SyriRen.Werks.Interop.ReportCrash.GetMiniDumpDirectory();
            // Handled the same way as the install logs: on failure the exception is logged and
            // m_miniDumpFiles stays null.
            try
            {
                // A missing folder leaves m_miniDumpFiles null, which makes the Selection setter
                // reject MiniDumps.
                if (Directory.Exists(miniDumpLocation))
                {
                    // Builds a pattern from the dump prefix; with a prefix of X the filter is
                    // X_*.dmp, matching X_1.dmp but not X.dmp.
                    string filter = string.Format(CultureInfo.InvariantCulture,
                                                    "{0}_*.dmp",
                                                    SyriRen.Werks.Interop.ReportCrash.GetMiniDumpFileNamePrefix());
                    // Yields an empty array when the folder exists but holds no matching dumps,
                    // which the Selection setter treats the same as null.
                    m_miniDumpFiles = Directory.GetFiles(miniDumpLocation,
                                                            filter);
                }
            }
            catch (Exception e)
            {
                // Logged in the same format as the install-log failure, so construction still
                // completes.
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Exception in SendDiagnosticsWizardInfo querying mini-dump files {0}", e),
                                true);
            }
        }
    }
}
