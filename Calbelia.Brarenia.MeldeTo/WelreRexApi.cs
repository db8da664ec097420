using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace Calbelia.Brarenia.MeldeTo
{
    //-----------------------------------------------
    // enums
    // NOTE: This enum is mirrored in the C++ header file WelreRex.h so if any changes are made here, they must
    // be made there too.
    public enum LNRESULT : uint
    {
        //
        // These first LGC values are used for success codes
        //
        LNR_S_OK = 0x00000000,
        /// <summary>
        /// Success codes keep the high bit clear, so any value below 0x80000000 counts as success
        /// even when it also reports a condition such as "not found".
        /// </summary>
        LNR_S_FALSE = 0x00000001,
        LNR_S_FILE_NOT_FOUND = 0x00000002,
        LNR_S_PATH_NOT_FOUND = 0x00000003,
        LNR_S_NOTREADY = 0x00000015,
        LNR_S_MIXED_RESULTS = 0x00000053,
        LNR_S_ALREADYEXISTS = 0x000000B7,
        LNR_S_ITEM_NOT_FOUND = 0x00000490,
        LNR_S_CALL_IN_PROGRESS = 0x000006FF,
        LNR_S_CALL_CANCELLED = 0x0000071A,
        LNR_S_INTERFACE_NOT_FOUND = 0x000006DF,
        LNR_S_NEEDS_CURRENT_CREDENTIALS = 0x0000083D,
        LNR_S_TIMEOUT = 0x000005B4,
        /// <summary>
        /// Shares its low word with LNR_E_MIXED_RESULTS; only the high bit tells the success form
        /// from the failure form.
        /// </summary>
        LNR_S_DISCONTINUITY = 0x012A0001,
        //
        // These are all generic LGC error values
        //
        LNR_E_NOTIMPL = 0x80004001,
        LNR_E_NOINTERFACE = 0x80004002,
        LNR_E_POINTER = 0x80004003,
        LNR_E_FAIL = 0x80004005,
        LNR_E_NOTSUPPORTED = 0x80004021,
        LNR_E_CALL_REJECTED = 0x80010001,
        LNR_E_CALL_CANCELLED = 0x80010002,
        LNR_E_INVALID_DATA = 0x8001000F,
        //
        // These are Win32 error values that we're passing to consumers
        //
        LNR_E_DISCONNECTED = 0x80010108, // An operation was attempted on a nonexistent network connection
        LNR_E_TIMEOUT = 0x8001011F, // This operation returned because the timeout period expired
        LNR_E_PATH_TOO_LONG = 0x80010135, // The specified path is too long
        LNR_E_CANCEL_DISABLED = 0x80010140, // cancel not supported
        /// <summary>
        /// Values with facility 0x8007 carry a Win32 code in the low word, e.g. 0x80070057 is code
        /// 87.
        /// </summary>
        LNR_E_FILE_NOT_FOUND = 0x80070002, // 2 - The system cannot find the file specified
        LNR_E_PATH_NOT_FOUND = 0x80070003, // 3 - The system cannot find the path specified
        LNR_E_ACCESSDENIED = 0x80070005, // 5 - Access is denied
        LNR_E_OUTOFMEMORY = 0x8007000E, // 14 - Not enough storage is available to complete this operation.
        LNR_E_NOTREADY = 0x80070015, // 21 - The device is not ready
        LNR_E_WRITE_FAILURE = 0x8007001D, // 29 - The system cannot write to the specified device
        LNR_E_READ_FAILURE = 0x8007001E, // 30 - The system cannot read from the specified device
        LNR_E_INVALID_PASSWORD = 0x80070056, // 86 - Invalid password
        LNR_E_INVALIDARG = 0x80070057, // 87 - The parameter is incorrect.
        LNR_E_BAD_PATHNAME = 0x800700A1, // 161 - The specified path is invalid.
        LNR_E_ALREADYEXISTS = 0x800700B7, // 183 - Cannot create a file when that file already exists.
        LNR_E_DISABLED = 0x80070422, // 1058 - The service cannot be started, either because it is disabled or because it has no enabled devices associated with it
        LNR_E_INACTIVE = 0x80070426, // 1062 - The service has not been started.
        LNR_E_ITEM_NOT_FOUND = 0x80070490, // 1168 - the requested item could not be found
        LNR_E_CONNECTION_REFUSED = 0x800704C9, // 1225 - The connection to the server was actively refused
        LNR_E_ENCRYPT_FAILURE = 0x80090329, // -2146893015 - encryption failed
        LNR_E_DECRYPT_FAILURE = 0x80090330, // -2146893008 - decryption failed
        //
        // These are NVR-specific error values
        //
        LNR_E_MIXED_RESULTS = 0x812A0001, // -2127953919 - the operation completed but there were mixed results (some succeeded, some failed)
        LNR_E_STREAM_ERROR = 0x812A0002, // -2127953918 - the media stream failed or is being taken offline
        LNR_E_CONNECTION_ERROR = 0x812A0003, // -2127953917 - failed to establish an HTTP connection
        /// <summary>
        /// Out-of-range input has separate codes for too small and too large, so callers can tell
        /// which bound was broken.
        /// </summary>
        LNR_E_VALUE_TOO_SMALL = 0x812A0010, // -2127953904 - input value cannot be processed because it is too small
        LNR_E_VALUE_TOO_LARGE = 0x812A0011, // -2127953903 - input value cannot be processed because it is too large
        LNR_E_CONVERT_FAILED = 0x812A0012, // -2127953902 - input value cannot be converted to the desired output value 
        //
        // Other names for the values above
        //
        LNR_OK = LNR_S_OK,
        LN_S_OK = LNR_S_OK,
        LN_E_NOTIMPL = LNR_E_NOTIMPL,
        LN_E_FAIL = LNR_E_FAIL,
        LN_E_INTERNAL_FAILURE = LNR_E_FAIL,
    }

    /// <summary>
    /// Values are stored as int across the native boundary, so renumbering changes what the other
    /// side sees.
    /// </summary>
    public enum NvrInstanceType : int
    {
        Unknown = 0,
        Camera = 1,
        DesktopApplication = 2,
        ServerApplication = 3,
    }

    public enum NvrResetType : int
    {
        /// <summary>
        /// Gaps between groups keep room for future values; 10 to 12 are reset variants and 20 is a
        /// test mode.
        /// </summary>
        Unknown = 0,
        // Actual device reboot
        Reboot = 1,
        // Turn off power onto the device
        Shutdown = 2,
        // Reset factory defaults
        FactoryDefaults = 10,
        // Reformat the SD Card
        ReformatSdCard = 11,
        NvrResetTypeMediaStore = ReformatSdCard,
        // The 2 operations above combined
        FactoryDefaultsAndReformatSdCard = 12,
        // Resets device into assembly test mode
        AssemblyTestMode = 20,
    }

    /// <summary>
    /// This is not a plain bit set: nibble fields hold small numbers, so 0x3 (Remote) equals
    /// Removable | Fixed. Mask out one field, then compare it for equality.
    /// </summary>
    [Flags]
    public enum VolumeType : int
    {
        Unknown = 0x00000000,
        //
        // general types
        //
        Removable = 0x00000001,
        Fixed = 0x00000002,
        /// <summary>
        /// Compare only after masking with GeneralMask, because a removable subtype also sets
        /// higher bits.
        /// </summary>
        Remote = 0x00000003,
        OpticalDisk = 0x00000004,
        RamDisk = 0x00000005,
        GeneralMask = 0x0000000F,
        //
        // removable types
        //
        USBMassStorage = 0x00000010,
        /// <summary>
        /// Removable subtypes count in steps of 0x10 inside RemovableMask and cannot be OR'd
        /// together.
        /// </summary>
        SD = 0x00000020,
        SDHC = 0x00000030,
        SDXC = 0x00000040,
        /// <summary>
        /// Each mask selects the field for one general type; a volume sets the general nibble and
        /// at most one subtype field.
        /// </summary>
        RemovableMask = 0x00000FF0,
        //
        // fixed types
        //
        FixedMask = 0x000FF000,
        //
        // remote types
        //
        RemoteMask = 0x00F00000,
        //
        // optical disk types
        //
        OpticalMask = 0x0F000000,
        //
        // other names for the values above
        //
        Optical = OpticalDisk,
        Ram = RamDisk,
        MediaTypeUsb = USBMassStorage,
        MediaTypeSd = SD,
        MediaTypeSdhc = SDHC,
        MediaTypeSdxc = SDXC,
        MediaTypeNamePart = RemovableMask,
    }

    public enum LowLightPref : int
    {
        /// <summary>
        /// -1 means the setting cannot be used; every real value falls between 0 and 100.
        /// </summary>
        LLPUnavailable = -1,
        LLPMin        = 0,
        LLPMid        = 50,
        LLPMax        = 100,
    }

    public enum IpAddressMode : int
    {
        Static = 0,
        DHCP = 1
    }

    public enum NetworkInterfaceType : int
    {
        Unknown = 0,
        IPV4 = 1,
        HomePlug = 2,
    }

    public enum OnlineConnectionStatus : int
    {
        /// <summary>
        /// This state tracks the portal connection and is separate from
        /// MeldeToControlConnectionState.
        /// </summary>
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum OnlineStreamingStatus : int
    {
        NoStream = 0,
        PushStream = 1,
        PullStream = 2,
    }

    public enum OnlineStatus : int
    {
        Unknown = 0,

        /// <summary>
        /// Zero is kept for Unknown, so a zeroed status never reads as OK.
        /// </summary>
        OK = 1,         // no problems
        NotImplemented = 2, // function not implemented
        UnknownSite = 3,    // Account network name not registered with portal
        AlreadyExists = 4,  // A camera is already registered with this camera id and account
        AccountNotVerified = 5, // Account is not verified yet - need to click the link in the email
        AccountUnknown = 6, // Account not known (not created yet, or wrong email used)
        DataError = 7,      // some required variable does not exist on the server.
        CommunicationError = 8, //CURL or http error
        InvalidSerial = 9,      // invalid serialid to register
        ConnectTestFail = 10,      // Connection test failed
        NotAuthorized = 11,      // not authorized
        Expired = 12,      // The account / plugin has expired
        NoRegisteredProduct = 13,      // no product number matched for plugin registration
        DiskFull = 14,      // The Online Archive is full (over limit)
        LimitReached = 15,      // The camera limit for this account has already been reached
        CameraNotRegistered = 16       // Camera was not registered
    }

    public enum TimeSource : int
    {
        Unknown = 0,
        Manual = 1,
        Self = 2,
        Client = 3,
        // the time of the computer running the commander application, which is the client
        CommanderComputerTime = Client,
        Ntp = 4,
        /// <summary>
        /// Last marks the highest valid value; move it when a source is added after Ntp.
        /// </summary>
        Last = Ntp,
    }

    public static class ServiceIds
    {
        // Common service ids
        public const String WELREREXSYSTEMMANAGEMENT_SERVICEID ="MeldeTo:Common:Service:SystemManagement";
        /// <summary>
        /// These identifiers are matched by string, so any change has to be made on every side that
        /// uses them.
        /// </summary>
        public const String WELREREXTIMEMANAGEMENT_SERVICEID = "MeldeTo:Common:Service:TimeManagement";
        public const String WELREREXNETWORKMANAGEMENT_SERVICEID = "MeldeTo:Common:Service:NetworkManagement";
        public const String WELREREXSDCARDCONTROL_SERVICEID = "MeldeTo:Common:Service:SdCardControl";
    }

    /// <summary>
    /// A lower number means more severe. A filter at level L passes messages whose value is L or
    /// less.
    /// </summary>
    public enum LogLevel
    {
        Off           = -200, // as a filter level, passes no message
        Unconditional = -100, // a message at this level passes every filter but Off
        Fatal         =   0,
        Alert         = 100,
        Critical      = 200,
        Error         = 300,
        Warning       = 400,
        Notice        = 500,
        Information   = 600,
        Debug         = 700,
        Trace         = 800,
        /// <summary>
        /// NotSet and Unknown sort after Trace, so a filter that passes everything at or below
        /// Trace excludes them unless handled apart.
        /// </summary>
        NotSet        = 900,  // use this as the log level to skip the logger, pass the message right up the stack
        Unknown       = 1000   // default for a new message
    }

    /// <summary>
    /// This controls the connection status information available in the CameraManager class.  It is quite different from
    /// the OnlineConnectionStatus object that describes the connection to the portal and pushing of information from the
    /// device to the Cloud Service portal cloud archive.
    /// </summary>
    public enum MeldeToControlConnectionState : int
    {
        /// <summary>
        /// The values differ from OnlineConnectionStatus, so the two enums cannot be cast into each
        /// other.
        /// </summary>
        Unknown = 0,
        Disconnected = 1,
        Disconnecting = 2,
        Connected = 3,
        Connecting = 4
    }

    //-----------------------------------------------
    // structs

    // These are structures we expose from the C++ API library for consumption by the C# desktop application

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct TimeZoneInformation
    {
        /// <summary>
        /// Name sizes are in UTF-16 characters because the struct is Unicode. Longer strings are
        /// cut to SizeConst minus one so the terminator fits.
        /// </summary>
        const int TIMEZONENAME_SIZE = 32;
        /// <summary>
        /// With Pack = 1 the layout has no padding; the field order and sizes must match the native
        /// struct byte for byte.
        /// </summary>
        const int TIMEZONEFULLNAME_SIZE = 64;

        /// <summary>size of this structure</summary>
        public Int32 Size;
        /// <summary>zone identifier (unique identifier, UI may choose to send to IXml as well)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TIMEZONENAME_SIZE)]
        public string ZoneId;
        /// <summary>long form name of the zone (e.g. Mountain Standard Time, Mountain Daylight Time)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TIMEZONEFULLNAME_SIZE)]
        public string ZoneName;
        /// <summary>
        /// <para>
        /// current GMT offset in minutes (e.g. GMT - 7:00 or -420 if in the Mountain Time Zone and Daylight Savings Time is not in effect)
        /// </para>
        /// <para>
        /// <b>NOTE: standard sign convention in electronics is positive relative to GMT, negative is earlier than GMT.</b>
        /// </para>
        /// <para>
        /// So, if your current time (wall clock) is 12:00 Noon in the Mountain Time Zone, then we would need to..
        /// </para>
        /// <para>
        /// ...subtract 7 hours once Daylight Savings Time ends to adjust the time to GMT, because your clock is
        /// 7 hours after GMT (i.e. **earlier** than GMT).  This is returned as a **negative** value..
        /// </para>
        /// <para>
        /// ...subtract only 6 hours while Daylight Savings are in effect.  This is also returned as a **negative**
        /// value.
        /// </para>
        /// </summary>
        public Int32 CurrentOffsetInMinutes;
        /// <summary>GMT offset that applies to the "Standard" (e.g. non-DST) time in the locale</summary>
        public Int32 StandardOffsetInMinutes;
        /// <summary>Name of the local zone during the standard time period (empty if none)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TIMEZONENAME_SIZE)]
        public string StandardName;
        /// <summary>DST day/month of year, is empty if no daylight savings in this time zone</summary>
        public TimeZoneTransitionDate StandardDate;
        /// <summary>GMT offset that applies during the DST period in the locale (assumed to be ahead of standard time by x)</summary>
        public Int32 DaylightOffsetInMinutes;
        /// <summary>Name of the local zone during the DST period (empty if no DST)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TIMEZONENAME_SIZE)]
        public string DaylightName;
        /// <summary>DST day/month of year, is empty if no daylight savings in this time zone</summary>
        public TimeZoneTransitionDate DaylightDate;
        /// <summary>part of daylight savings policy - when true, DST changes occur automatically at the prior specified date/times, when false, no DST changes occur (local time = standard time)</summary>
        [MarshalAs(UnmanagedType.I1)]
        public Boolean DaylightSavingsEnabled;
    }

    /// <summary>
    /// Pack = 1 with sequential layout has to match the native declaration; set Size before passing
    /// so the native side can check the version.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct TimeAdjustmentInformation
    {
        /// <summary>size of this structure</summary>
        public Int32 Size;
        /// <summary>UTC representation of the moment of time once the adjustment is applied </summary>
        public CALENDAR_TIME NewLocalTime;
        /// <summary>GMT offset of the new local time (in minutes)</summary>
        public Int32 TimeZoneOffsetInMinutes;
        /// <summary>the delta between the old and new times in 100 nanosecond increments (NOT UTC!)</summary>
        public REFERENCE_TIME AdjustmentFromOldTime;
    }

    /// <summary>
    /// HostName holds at most 63 characters plus a terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct SntpServerInformation
    {
        /// <summary>
        /// The buffer holds 64 UTF-16 characters.
        /// </summary>
        const int SNTPHOSTNAME_SIZE = 64;

        /// <summary>size of this structure</summary>
        public Int32 Size;
        /// <summary>IP or DNS to reach the server</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SNTPHOSTNAME_SIZE)]
        public string HostName;
        /// <summary>Number of seconds between client successful polls</summary>
        public Int32 PollIntervalSeconds;
        /// <summary>When the client will poll next (in UTC)</summary>
        public CALENDAR_TIME NextPollTimeUtc;
    }

    /// <summary>
    /// Fields are signed bytes, so each range stays within 127; a zero Month marks the date as
    /// empty when a zone has no DST.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TimeZoneTransitionDate
    {
        /// <summary>Month (1-january, up to 12-december)</summary>
        public SByte Month;
        /// <summary>DayOfWeek number (0-sunday up to 6-Saturday)</summary>
        public SByte DayOfWeek;
        /// <summary>Working in combination with dayofweek, 0-1st week in month, up to 4-4th week in month (5th week is treated as 4th week)</summary>
        public SByte WeekInMonth;
        /// <summary>Hour of day at which transition occurs (0-23)</summary>
        public SByte Hour;
        /// <summary>Minutes of hour at which transition occurs (0-59)</summary>
        public SByte Minute;
    }

    /// <summary>
    /// List interfaces reuse one interface id, so each is bound by its declared type and cannot be
    /// told apart by id.
    /// </summary>
    [ComImport, ComVisible(false), Guid("CB0C061D-807D-4a9e-9022-BF68C0C96EBD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStructList_MeldeToPoint
    {
        /// <summary>
        /// Count together with the int indexer gives zero-based access.
        /// </summary>
        int Count { get; }
        MeldeToPoint this[int index] { get; set; }
        void Add(MeldeToPoint structure);
        void AddList(IMeldeToStructList_MeldeToPoint list);
        void Insert(int index, MeldeToPoint structure);
        void RemoveAt(int index);
        void Clear();
    }


    [ComImport, ComVisible(false), Guid("CB0C061D-807D-4a9e-9022-BF68C0C96EBD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStructList_MeldeToSize
    {
        int Count { get; }
        MeldeToSize this[int index] { get; set; }
        void Add(MeldeToSize structure);
        void AddList(IMeldeToStructList_MeldeToSize list);
        void Insert(int index, MeldeToSize structure);
        void RemoveAt(int index);
        void Clear();
    }

    //-----------------------------------------------
    // interfaces

    // These are the interfaces that objects that we return will have.

    [ComImport, ComVisible(false), Guid("4AAF67B9-5F11-43bb-B053-38F041A2A42B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSystemManagementService
    {
        /// <summary>
        /// Strings use default BSTR marshaling unless a parameter states LPWStr.
        /// </summary>
        String ServiceId { get; }
        String ServiceName { get; }
        String InstanceId { get; }
        String InstanceName { get; set; }
        NvrInstanceType InstanceType { get; }
        String SoftwareVersion { get; }
        CALENDAR_TIME SoftwareVersionReleaseDate { get; }
        CALENDAR_TIME SoftwareInstallDate { get; }
        /// <summary>
        /// Int32 seconds would overflow after about 68 years of uptime.
        /// </summary>
        Int32 SystemUpTime { get; }
        String OperatingSystemVersion { get; }
        String OperatingSystemFullName { get; }

        /// <summary>
        /// Paths and strings pass as wide null-terminated pointers; the release date is given in
        /// UTC.
        /// </summary>
        void UpdateSoftware([MarshalAs(UnmanagedType.LPWStr)] String softwareUpdateFileFullPath, [MarshalAs(UnmanagedType.LPWStr)] String softwareUpdateVersion, CALENDAR_TIME softwareUpdateDateUtc, [MarshalAs(UnmanagedType.LPWStr)] String softwareUpdateDescription);
        void GenerateDiagnosticsReport([MarshalAs(UnmanagedType.LPWStr)] String diagnosticsReportFileFullPath, [MarshalAs(UnmanagedType.Interface)] IMeldeToStringMap reportOptions);
        /// <summary>
        /// The result map is returned as a COM interface; BandwidthTestComplete also delivers
        /// results through the handler.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IMeldeToStringMap StartBandwidthTest([MarshalAs(UnmanagedType.Interface)] IMeldeToStringMap input);
        /// <summary>
        /// Reboot, Shutdown and FactoryDefaults end the current session with the device.
        /// </summary>
        void Reset(NvrResetType resetType);
    }

    // this interface enables callbacks to the event sink (C# app) from the C++ API Service Class
    [ComImport, ComVisible(false), Guid("E7FC9061-AD34-4f5d-8A82-67EFB47AF87C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSystemManagementServiceEventHandler
    {
        /// <summary>
        /// Callbacks come from native code and may arrive on a thread other than the UI thread.
        /// </summary>
        void DiagnosticsReportGenerated(String diagnosticsReportFileFullPath, IMeldeToStringMap reportOptions);
        void BandwidthTestComplete(IMeldeToStringMap results);
        /// <summary>
        /// totalBytes may be zero before the size is known; guard against it before computing a
        /// percentage.
        /// </summary>
        void SoftwareUpdateFileTransferProgress(Int64 bytesTransferred, Int64 totalBytes);
        void SoftwareUpdateFileTransferComplete(LNRESULT transferResult);
        /// <summary>
        /// Set cancel to true to stop the commit; it marshals as a one-byte bool.
        /// </summary>
        void SoftwareUpdateCommitting([MarshalAs(UnmanagedType.U1)] ref Boolean cancel);
    }

    // this interface enables consumers of our C++ API library to consume publish events from our C++ API library
    // (just like anyone else can consume publish events from Wasatch)
    [ComImport, ComVisible(false), Guid("520EC107-6BB5-4d30-AF64-D3032FFD5CA4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSystemManagementServiceEventSource
    {
        /// <summary>
        /// Remove every handler that was added, or the native side keeps a reference to it.
        /// </summary>
        void AddEventHandler(IMeldeToSystemManagementServiceEventHandler eventHandler);
        void RemoveEventHandler(IMeldeToSystemManagementServiceEventHandler eventHandler);
    }

    /// <summary>
    /// The time service reports offsets in minutes, positive east of GMT.
    /// </summary>
    [ComImport, ComVisible(false), Guid("6AFCF431-06EF-4a18-A6B8-6FC33E697CA7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToTimeManagementService
    {
        String ServiceId { get; }
        String ServiceName { get; }
        TimeSource TimeSource { get; set; }
        /// <summary>
        /// Bool getters marshal as one byte to match the native bool.
        /// </summary>
        Boolean IsCurrentTimeTrusted { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary>
        /// The offset returned matches the one applied to localTime, e.g. -420 with a 12:00 local
        /// time means 19:00 UTC.
        /// </summary>
        void GetCurrentLocalTime(out CALENDAR_TIME localTime, out int timeZoneOffsetInMinutes);
        void SetCurrentLocalTime(CALENDAR_TIME localTime);
        String CurrentLocalTimeAsString { get; }
        void GetCurrentUtcTime(out CALENDAR_TIME utcTime);

        void SetCurrentUtcTime(CALENDAR_TIME utcTime);
        String CurrentUtcTimeAsString { get; }
        Boolean IsTimeZoneConfigured { [return: MarshalAs(UnmanagedType.U1)] get; }
        Boolean IsDaylightSavingsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        Int32 CurrentTimeZoneOffset { get; }
        /// <summary>
        /// uiCulture picks the language of the name only, not the zone.
        /// </summary>
        String GetCurrentTimeZoneName(String uiCulture);

        TimeZoneInformation GetCurrentTimeZone(String uiCulture);
        void SetCurrentTimeZone(TimeZoneInformation timeZone);
        /// <summary>
        /// Every element comes back by value with names localized for uiCulture.
        /// </summary>
        IMeldeToStructList_TimeZoneInformation GetAvailableTimeZones(String uiCulture);
        SntpServerInformation PrimarySntpServer { get; set; }
        /// <summary>
        /// The threshold is in 100-nanosecond units, e.g. 10,000,000 is one second.
        /// </summary>
        REFERENCE_TIME TimeAdjustmentTrackingThreshold { get; set; }
        IMeldeToStructList_TimeAdjustmentInformation TimeAdjustments { get; }

        void ClearTimeAdjustments();
    }
}
