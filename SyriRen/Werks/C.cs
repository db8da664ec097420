/*
 * Collects the program's shared settings as members of a class that cannot be instantiated. They
 * cover limits for cameras, motion alerts, passwords and window sizes, unit factors for
 * milliseconds and 100-nanosecond ticks, disk and file size limits, colors, index-file XML names
 * and registry paths; a small struct holding a pair of ushorts sits alongside. Most numeric
 * members are static fields rather than const, so they are computed when the type is first
 * initialized. Many of them build on earlier ones, so their textual order matters.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;


namespace SyriRen.Werks
{
    /// <summary>
    /// A plain value pair of two unsigned 16-bit numbers, each from 0 to 65535; a default instance
    /// holds two zeros.
    /// </summary>
    public struct u16Pair
    {
        public ushort u16x;
        public ushort u16y;

        public u16Pair(ushort x, ushort y)
        {
            u16x = x;
            u16y = y;
        }
    }

    public class C
    {
        /// <summary>
        /// The constructor is private and empty, so no instance can be created outside the class,
        /// and every member is reached through the type name.
        /// </summary>
        private C()
        {
        }

        #region constants
        /// <summary>
        /// Members declared const are copied into each assembly that reads them at compile time, so
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const sbyte s8MaxSyriRenCams = 16;    // max cameras we'll search for
        public const sbyte s8MaxDeletedCameras = 48;    // max cameras we'll remember deleted info for
        public const int MotionSensitivityMin = 0;
        public const int MotionSensitivityMax = 100;
        public const int MinAlertMotionMinInSeconds = 0;
        public const int MinAlertMotionMaxInSeconds = 99;
        public const string MinAlertMotionUnits = "seconds";
        public const string MinAlertMotionUnitsShort = "s.";
        public const int MaxAlertFrequencyMinInMinutes = 0;
        public const int MaxAlertFrequencyMinInSeconds = 0;
        public const int MaxAlertFrequencyMaxInMinutes = 99;
        /// <summary>
        /// This is the 99-minute maximum above expressed in seconds, 99 × 60 = 5940, so the two
        /// must be changed together.
        /// </summary>
        public const int MaxAlertFrequencyMaxInSeconds = 5940;
        public const string MaxAlertFrequencyUnits = "minutes";
        public const string MaxAlertFrequencyUnitsShort = "m.";
        //
        /// <summary>
        /// Subnet mask used for simple IP address range checking of cameras.
        /// </summary>
        public const string strSyriRenSubnetMask = "255.255.0.0";
        public const string strSyriRenMacPrefix = "00:12:AB";
        //
        public const string strOldDefaultPassword_Obsolete = "SelneVik";
        // 
        public const int s32MinimumResolutionWidth = 1024;
        public const int s32MinimumResolutionHeight = 576;
        //
        public const int MinimumFormWidth = 935;    // width of our smallest (popup) window
        public const int MinimumFormHeight = 690;

        public const byte s8RecentOverloadEventsToDeclareOverload = 5;

        /// <summary>
        /// Common video frame sizes in pixels, given width first.
        /// </summary>
        public static Size Res_VGA_640_480 = new Size(640,480);	
	    public static Size Res_CIF_352_288 = new Size(352,288);
	    public static Size Res_QVGA_320_240 = new Size(320,240);
	    public static Size Res_QCIF_176_144 = new Size(176,144);
        public static Size Res_QSIF_160_120 = new Size(160,120);
        //
        public static sbyte s8MaxLenCameraName = 24;

        /// <summary>
        /// Thirty seconds, since the TimeSpan constructor takes hours, minutes and seconds.
        /// </summary>
        public static readonly TimeSpan MaxFindCameraDuration = new TimeSpan(0,0,30);

        public static double dRecordTimeAfterMotion_MSec = 5000;    // units  ms
        /// <summary>
        /// The unit here is minutes, unlike the millisecond value just above.
        /// </summary>
        public static sbyte s8IdleDisplayKillTime = 10;  // units = in minutes

        #region tons of constants for how we manage files
        //
        public static long s64_100NS_Per_Millisecond = 10000;
        /// <summary>
        /// Static initializers run in textual order, so each factor must follow the one it
        /// multiplies; moved above it, it would read zero. One second is 10,000,000 ticks of 100
        /// ns.
        /// </summary>
        public static long s64_100NS_Per_Second = s64_100NS_Per_Millisecond * 1000;
        public static long s64_100NS_Per_10Sec = s64_100NS_Per_Second * 10;
        public static long s64_100NS_Per_Minute = s64_100NS_Per_Second * 60;
        public static long s64_100NS_Per_10Min = s64_100NS_Per_Minute  * 10;
        public static long s64_100NS_Per_Hour = s64_100NS_Per_Minute * 60;
        public static long s64_100NS_Per_Day = s64_100NS_Per_Hour * 24;
        /// <summary>
        /// This uses 365-day years, so a year is 315,360,000,000,000 ticks whatever the leap years.
        /// </summary>
        public static long s64_100NS_Per_Year = s64_100NS_Per_Day * 365;
        //
        public static long s64_1MS_Per_Second = 1000;
        public static long s64_1MS_Per_10Sec = s64_1MS_Per_Second * 10;
        public static long s64_1MS_Per_Minute = s64_1MS_Per_Second * 60;
        public static long s64_1MS_Per_10Min = s64_1MS_Per_Minute * 10;
        public static long s64_1MS_Per_Hour = s64_1MS_Per_Minute * 60;
        public static long s64_1MS_Per_Day = s64_1MS_Per_Hour * 24;
        public static long s64_1MS_Per_Year = s64_1MS_Per_Day * 365;
        /// <summary>
        /// The same millisecond factors held as int; an hour is 3,600,000 and a day is 86,400,000.
        /// </summary>
        public static int s32_1MS_Per_Second = 1000;
        public static int s32_1MS_Per_10Sec = s32_1MS_Per_Second * 10;
        public static int s32_1MS_Per_Minute = s32_1MS_Per_Second * 60;
        public static int s32_1MS_Per_10Min = s32_1MS_Per_Minute * 10;
        public static int s32_1MS_Per_Hour = s32_1MS_Per_Minute * 60;
        public static int s32_1MS_Per_Day = s32_1MS_Per_Hour * 24;
        public static int s32_1MS_Per_Year = s32_1MS_Per_Day * 365;
        //
        public static long s64OneKB = 1024L;
        public static long s64OneMB = s64OneKB * 1024L;
        public static long s64OneGB = s64OneMB * 1024L;
        public static long s64OneTB = s64OneGB * 1024L;
        //
        public static long s64MaxDiskQuota_Bytes = (1000L * s64OneGB);    // Hard stop so we don't destoy the user's disk.
        public static long s64InitialDiskQuota_Bytes = (5L * s64OneGB);  // initial configuration limit
        public static long s64MaxFileLength_EventLog = (10L * s64OneMB); // Maximum size of an event log file.
        /// <summary>
        /// The cast narrows 1,048,576 to int before the multiply, giving 10,485,760, which fits in
        /// int.
        /// </summary>
        public static int s32MaxVideoFileSize_Bytes = 10 * (int)s64OneMB; // 10 MB
        public static int s32MinTimeBetweenFiles_Msec = 10*s32_1MS_Per_Second; // 10 sec: minimum elapsed time between motion-initialized recordings
        /// <summary>
        /// 30 × 600,000,000 ticks per minute = 18,000,000,000 ticks.
        /// </summary>
        public static long s64PitchFilesLongerThanThis_100NS = 30*s64_100NS_Per_Minute; // 30 min
        /// <summary>
        /// Three times the video file size, 31,457,280 bytes; it reads s32MaxVideoFileSize_Bytes,
        /// so that field must stay declared above it.
        /// </summary>
        public static long s64PitchFilesBiggerThanThis_Bytes = (long)(3*s32MaxVideoFileSize_Bytes); // 30MB
        public static int s32QuickAccessLookupTableCapacity_Bins = 26352;
        //
        // when free space falls below this amount, attempt to delete oldest 'good' files
         public static long s64FreeSpaceLowerLimit = 200L * s64OneMB; // 200 MB
         /// <summary>
         /// A fraction, not a percent: 0.2 stands for 20 %.
         /// </summary>
         public static float fDiskSpace_Default_PctOfFree = 0.2f; // when free space falls below this amount, attempt to delete oldest 'good' files
        public static long s64DiskSpace_MinRecommended = 500L * s64OneMB; // 500 MB
        /// <summary>
        /// 200 MB is 209,715,200 bytes, the same amount as s64FreeSpaceLowerLimit.
        /// </summary>
        public static long s64DiskQuota_MinAllowed = 200L * s64OneMB;

        //
        public static int s32RepairableChainErrorThreshold = 100;   // if ever more than this many bad entries in a chain, then corrupt
        /// <summary>
        /// ToFileTime converts the local-time DateTime to Windows file time, 100-ns ticks counted
        /// from 1601 UTC, so this compares directly with other ToFileTime values.
        /// </summary>
        public static long s64EarliestLegalFileTime = (new DateTime(2004,1,1)).ToFileTime();
        //
        public static int s32MaxFilesPerCamera = 1000000; // for dir's
        #endregion
        #endregion

        #region layouts

        public static sbyte s8NumLayouts = 4;

        public static sbyte s8MaxMotDetZones = 16;

        public static int s32MinMotDetWidth     = 10;
        public static int s32MinMotDetHeight    = 10;
        //
        // this constant is to determine if a given wmv is corrupt
        public static int s32MinValidWmvFileSize = 2466;
        //
        // watchdog timer: if runs this long, consider SelneVik stalled
        public static int s32WatchdogTimer_Timeout_Sec = 5 * s32_1MS_Per_Minute/1000;
        public static int s32FirmwareUpdateCheckPromptTimer_Timeout_Sec = 10 ;
        public static DateTime dtDefaultAppRestartTime = new DateTime(2005,1,1,3,10,0);   // app start time defaults to 3:10am
        public static int s32WebUpdateInterval_Hours = 4;
        public static int s32SegmentFileAutoSaveInterval_Mins = 4;
        //
        public static short s16PwdLen_Min = 6 ;
        public static short s16PwdLen_Max = 50 ;
        //
        public static long s64MinLegalDate = (new DateTime(2004,1,1)).ToFileTime();
        /// <summary>
        /// This is evaluated once when the class is first initialized, so the limit is 14 months
        /// after that moment and does not move while the program runs.
        /// </summary>
        public static long s64MaxLegalDate = DateTime.Now.AddMonths(14).ToFileTime();
        #endregion
        #region colors
        /// <summary>
        /// The three-argument FromArgb gives fully opaque colors with alpha 255.
        /// </summary>
        public static Color Color_CorporateBlue = Color.FromArgb(131,206,226);
        public static Color Color_CorporateGreen = Color.FromArgb(183,211,11);
        public static Color Color_CorporateLightGreen = Color.FromArgb(202,232,46);
        public static Color Color_CorporateDarkGreen = Color.FromArgb(149,161,4);
        public static Color Color_CorporateGray = Color.FromArgb(195,186,170);
        public static Color Color_CorporateLightGray = Color.FromArgb(214,207,198);
        public static Color Color_CorporateDarkGray = Color.FromArgb(144,135,116);
        public static Color Color_CorporateOrange = Color.FromArgb(255,166,22);

        public static Color Color_CalbeliaTealAccent = Color.FromArgb(0,190,190);
        public static Color Color_CalbeliaDarkTealAccent = Color.FromArgb(20,172,172);
        public static Color Color_CalbeliaGray1 = Color.FromArgb(230,230,230);
        public static Color Color_CalbeliaGray2 = Color.FromArgb(204,204,204);
        public static Color Color_CalbeliaGray3 = Color.FromArgb(179,179,179);
        public static Color Color_CalbeliaGray4 = Color.FromArgb(153,153,153);
        public static Color Color_CalbeliaGray5 = Color.FromArgb(128,128,128);
        public static Color Color_CalbeliaGray6 = Color.FromArgb(102,102,102);
        public static Color Color_CalbeliaGray7 = Color.FromArgb(51,51,51);
        public static Color Color_CalbeliaRed = Color.FromArgb(255, 0, 0);
        #endregion

        #region Email crap
        // for events generated from motion detection, start the sent clip this long before the time it was generated:
        public static long s64_Email_ClipStartTime_100NSec = (0); 
        // don't send clips longer than this
        public static long s64_Email_MaxClipDuration_100NSec = (10 * s64_100NS_Per_Second);
        /// <summary>
        /// 2 MB, which is 2,097,152 bytes.
        /// </summary>
        public static long s64_Email_MaxClipSize_Bytes = (s64OneMB*2); // max file length before spawning send task
        public static int s32_Email_MaxPendingSendCalls = 8; // max # waiting threads
        //
        #endregion

        #region overload crap
        
        public static long s64OverloadAgingInterval = 30 * s64_100NS_Per_Second;

        #endregion
      #region WMV indices new style

//--------------------------------------------------------------------------------------
// string and numeric constants
//--------------------------------------------------------------------------------------
      public const string MediaRecordingIndexFileName = "MediaRecordingIndex.xml";
      /// <summary>
      /// Older index file names, both XML and plain text, each with a Tmp counterpart.
      /// </summary>
      public const string OldXmlIndexFileName = "Segments.xml";
      public const string OldTmpXmlIndexFileName = "TmpSegments.xml";
      public const string OldTxtIndexFileName = "SegmentList.txt";
      public const string OldTmpTxtIndexFileName = "TmpSegmentList.txt";

      //        Root element
      public const string VideoSegmentNamespace = "urn:calbelia-com:calbelia-alert:media:recording:index";
      /// <summary>
      /// The local name of the root element, qualified by the namespace string above.
      /// </summary>
      public const string VideoSegmentsRootLocalName = "MediaRecordingIndex";

      //        Children
      public const string VideoSegmentLocalName = "MediaRecording";

//        Root element attribute
      public const string AttrFlags = "flags";
	  public const string AttrNumber = "number";

//        VideoSegment attributes
      public const string AttrStart = "start";    
      public const string AttrDuration = "duration";    
      public const string AttrSize = "size";    
      public const string AttrAmountOfMotion = "amountOfMotion";    
      public const string AttrLabel = "label";   
      public const string AttrVersion = "version";   
      public const string AttrRevision = "revision";   
      /// <summary>
      /// The member name differs from its value: AttrMacAddress names an attribute called deviceId.
      /// </summary>
      public const string AttrMacAddress = "deviceId";   
      //
      // index-level attributes
      public const string AttrUnprotectedBytes = "unprotectedBytes";   
      public const string AttrProtectedBytes = "protectedBytes";
      public const string AttrNeedsRebuild = "needsRebuild";
      public const string AttrSegmentCount = "count";

//--------------------------------------------------------------------------------------
// file search/control constants
//--------------------------------------------------------------------------------------
      public const string strFileSearchPattern = "F_??????.wmv";
      #endregion

      #region Win32
      /// <summary>
      /// These are verbatim strings, so each backslash is a literal path separator. The paths carry
      /// no hive, so a base key must be supplied when opening them.
      /// </summary>
      public const string strRegistryApplicationLocalMachineKeyPath = @"SOFTWARE\Calbelia\Calbelia Alert Commander";
      public const string strRegistryOldApplicationLocalMachineKeyPath = @"SOFTWARE\SyriRen\SelneVik";
      public const string strRegistryInstanceIdValueName = "InstanceId";
      public const string strRegistryOldSiteGuidValueName = "Site GUID";    
      public const string strRegistryOldInstanceGuidValueName = "InstanceGuid";    

      /// <summary>
      /// This is the standard Windows Run key; a value stored there under the name below starts its
      /// program at logon.
      /// </summary>
      public const string RegistryKeyPathRunAtLogin = @"Software\Microsoft\Windows\CurrentVersion\Run";
      public const string RegistryValueNameRunAtLogin = @"Calbelia Alert Commander";

      #endregion

      /// <summary>
      /// A quarter of 1,048,576, which is 262,144 bytes.
      /// </summary>
      public static long s64MaxFileLength_Logs = s64OneMB / 4; // 256kb
      public static short s16MaxRunLogEntries = 1000;
      public static short s16MaxAccessLogEntries = 10;
      #region VideoSegment_XML_Versions
      public static string strSegmentsFileVersion = "V2.2";
      public static string strSegmentFileTag = "WerksVideoSegmentsDataFile";
      /// <summary>
      /// Version(3,0) sets major 3 and minor 0 and leaves build and revision at -1, so it prints as
      /// 3.0.
      /// </summary>
      public static Version VideoSegmentVersion = new Version(3,0);
      #endregion
  }
}
