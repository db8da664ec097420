/*
 * Declares enums for camera kinds, tri-state settings, stream functions, security-key results and
 * media recording reasons, formats, deletions and search fields, plus COM-imported interfaces for
 * cameras, media sources and samples. Control flows from
 * IMeldeToWasatchCamera.StartLiveMediaStream, which returns a list of IMediaSource, to each
 * source's WaitForNextSample or WaitForMostRecentSample, which yield ISample objects exposing a
 * native buffer pointer and its sizes. Every interface is IUnknown-based, so the declared member
 * order sets the native vtable layout and must stay as it is.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace Calbelia.Brarenia.MeldeTo
{
    //---------------------
    // enums
    public enum WasatchCameraType : int
    {
        /// <summary>
        /// Known camera kinds sit together from 0x10 to 0x12, with Unknown alone at 0.
        /// </summary>
        Unknown = 0x00000000,
        Indoor = 0x00000010,
        Outdoor = 0x00000011,
        IndoorNightVision = 0x00000012,
    }

    /// <summary>
    /// Several names alias the same three values, so a switch may list only one name per value;
    /// Auto and Other as two case labels would not compile.
    /// </summary>
    public enum TriStateBoolean : int
    {
        False = 0,
        True = 1,
        Other = 2,
        FALSE = False,
        UNDEFINED = Other,
        Disabled = False,
        Enabled = True,
        Auto = Other,
    }

    public enum MediaStreamFunction : int
    {
        Unknown = 0,

        // Single stream
        Single = 1,

        // 4-in-1 stream
        HollywoodSquares = 2,

        // Time/Server-synchronized Cycle stream
        Cycle = 3,

        // SmartCycle stream
        SmartCycle = 4,

        // file-based stream
        File = 10,
    }

    /// <summary>
    /// Match and Mismatch each carry two aliases, while values 3 to 6 are separate codes of their
    /// own.
    /// </summary>
    public enum MeldeToSecurityKeyMatchResult : int
    {
        Unknown = 0,
        Match = 1,
        Mismatch = 2,
        MeldeToSecurityKeyMatch = Match,
        MeldeToSecurityKeyMismatch = Mismatch,
        PasswordMatches = Match,
        PasswordMismatches = Mismatch,
        LibraryNotReady = 3,
        DeviceNotReady = 4,
        DeviceError = 5,
        OperationDisabled = 6
    }

    /// <summary>
    /// Reasons combine as bits: motion plus audio gives 0x10 | 0x1000 = 0x1010, and (0x1010 &amp;
    /// VideoMask) = 0x10 is non-zero, so a mask test shows a video reason is set.
    /// </summary>
    [Flags]
    public enum MediaRecordingReason : uint
    {
        Unknown                             /*=0*/  = 0x00000000,

        /// <summary>
        /// Bit 0x1 lies outside both VideoMask and AudioMask, so neither mask test detects
        /// Continued.
        /// </summary>
        Continued                           /*=1*/  = 0x00000001,
        
        // values 0x2.._.._.. are reserved for reasons the recording is stoppped
 
           
        // values 0x.0b1.._.. are reserved for video-based reasons for recording existing
        VideoMask                                   = 0x00000FF0,

        VideoMotion                                 = 0x00000010,
        VideoFaceDetected                           = 0x00000020,

        // values 0x.1b1 .. .._.. are reserved for audio-based reasons for recording existing
        AudioMask                                   = 0x000FF000,

        AudioTrigger                                = 0x00001000,
   }

    /// <summary>
    /// Values run in sequence without Flags, so they must not be combined: WMV | H264InMP4 yields
    /// 3, which is MPEG4.
    /// </summary>
    public enum MediaRecordingType : uint
    {
        Unknown = 0x00000000,

        // video formats
        WMV = 0x00000001,
        H264InMP4 = 0x00000002,
        MPEG4 = 0x00000003,
        QuickTime = 0x00000004,
        MPEG2 = 0x00000005,

        // different video formats
        MJPEGInAVI = 0x00000006,
        MJPEGInMOV = 0x00000007,
        H264Raw = 0x00000008,
        MJPEGRaw = 0x00000009,

        // used for testing
        TestOutput = 0x0000000A,

        // mpeg transport stream
        TS = 0x0000000B,
    }

    /// <summary>
    /// Many aliases share only five distinct values (0, 1, 0x32, 0x33, 0x64), and ToString on an
    /// aliased value may return any of its names, so compare values rather than strings.
    /// </summary>
    public enum MediaRecordingDeleteReason : uint
    {
        Unknown                          = 0x00000000,

        // Reasons with values up to 0x30 have no need to raise events and are not guaranteed to occur on all
        // platforms, as they are better handled by our own business logic
        User                             = 0x00000001,
   

        // Reasons with values starting from 0x31 should raise events, as they are likely platform specific
        LowFreeSpace                     = 0x00000064,
        /// <summary>
        /// 0x32 (50), 0x33 (51) and LowFreeSpace at 0x64 (100) are all at or above 0x31, while User
        /// at 1 falls below it.
        /// </summary>
        DiskQuota                        = 0x00000032,                              // reached maximum time
        DayQuota                         = 0x00000033,                              // time of day should be deleted

        // Other names for the reasons above
        DeletedByUser                    = User,
        UserAction                       = User,
        UserInitiatedTotal               = User,
        Admin                            = User,
        LowDiskSpace                     = LowFreeSpace,
        FreeSpaceLimitExceeded           = LowFreeSpace,
        DiskQuotaExceeded                = DiskQuota,
        OverQuota                        = DiskQuota,
        InternalVideoSegBufferQuotaBuild = DiskQuota,
        DayQuotaExceeded                 = DayQuota,
        TimedOutWaitingForDownloadRecording = DayQuota,
    }

    /// <summary>
    /// Values 1 to 15 are a plain sequence, not flags; the last three names reuse them, so
    /// GreaterThanSearch is the same value 10 as DateTimeType and the two cannot be told apart once
    /// stored.
    /// </summary>
    public enum MediaRecordingSearchFieldType : uint
    {
        Unknown                 /*0=*/ = 0x00000000,

        FieldNameOnly           /*1=*/ = 0x00000001,

        StringType              /*2=*/ = 0x00000002,

        Int32Type               /*3=*/ = 0x00000003,
        UInt32Type              /*4=*/ = 0x00000004,
        Int64Type               /*5=*/ = 0x00000005,
        UInt64Type              /*6=*/ = 0x00000006,
        FloatType               /*7=*/ = 0x00000007,
        DoubleType              /*8=*/ = 0x00000008,

        BooleanType             /*9=*/ = 0x00000009,
        DateTimeType            /*10=*/ = 0x0000000a,
        DurationType            /*11=*/ = 0x0000000b,

        Base64BinaryType        /*12=*/ = 0x0000000c,
        BinHexBinaryType        /*13=*/ = 0x0000000d,

        ListMultiType           /*14=*/ = 0x0000000e,
        TextType                /*15=*/ = 0x0000000f,

        // A field that is only named, e.g. a field to return.
        DataField                       = FieldNameOnly,
        // A field whose value must be one of its Values.
        EqualSearch                     = StringType,
        // A field whose value must lie in its range, e.g. after MinInclusiveAsString.
        GreaterThanSearch               = DateTimeType,
    }

    /// <summary>
    /// Unknown is 0, the default of an unset field, so a sort direction must be assigned
    /// explicitly.
    /// </summary>
    public enum MediaRecordingSearchSortDirection : uint
    {
        Unknown                 /*0 =*/ = 0x00000000,
        Ascending               /*1 =*/ = 0x00000001,
        Descending              /*2 =*/ = 0x00000002,
    }

    //-----------------------------------------------
    // interfaces

    [ComImport]
    [Guid("C9E0BA79-3D32-40cf-9BFB-9475BA70ACFF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    public interface ISample
    {
        IMeldeToMediaFormat MediaFormat { get; }

        /// <summary>
        /// Access through this pointer reaches native memory with no bounds check by the runtime,
        /// so reads must stay within the sizes the sample reports.
        /// </summary>
        IntPtr BufferPointer { get; }

        /// <summary>
        /// PreserveSig hands back the native return value as the int result instead of treating it
        /// as an HRESULT, so a failure here raises no exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetBufferSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetTotalSampleSize();

        // start/end times are in 100 nanosecond increments since 1.1.1601 (GMT not UTC)
        void RelSampleTime(out REFERENCE_TIME startTime, out REFERENCE_TIME duration);

        /// <summary>
        /// U1 reads a single byte as the Boolean rather than the four-byte default bool
        /// marshalling.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsSyncPoint();

        /// <summary>
        /// The 64-bit native return value comes back directly, with no HRESULT check.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        Int64 GetSequenceNumber();
    }

    [ComImport]
    [Guid("79594A29-6776-430a-8D78-01F3F3A65D8D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    public interface IMediaSource
    {
        IMeldeToMediaFormat MediaFormat { get; }

        Guid MediaGuid { get; }

        /// <summary>
        /// Without PreserveSig, a failing HRESULT from either wait is raised as a COMException, and
        /// the sample arrives as the hidden return value.
        /// </summary>
        ISample WaitForNextSample(int msTimeout);

        ISample WaitForMostRecentSample(int msTimeout);
    }

    [ComImport, ComVisible(false), Guid("2B8714A5-463C-4111-86C3-4DE956D09D64"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToWasatchCamera
    {
        String DeviceUniqueId { get; }
        String DevicePrimaryNetworkAddress { get; }
        String DeviceName { get; set; }
        String DeviceType { get; }
        String DeviceProductId { get; }
        String DeviceProductName(String uiCulture);
        String DeviceSoftwareVersion { get; }
        CALENDAR_TIME DeviceSoftwareVersionReleaseDate { get; }
        String DeviceHardwareVersion { get; }
        CALENDAR_TIME DeviceHardwareVersionReleaseDate { get; }
        String DeviceDescription { get; set; }
        String DeviceLocation { get; set; }
        /// <summary>
        /// Getter and setter both marshal a one-byte bool, so the two attributes must stay U1
        /// together.
        /// </summary>
        Boolean DeviceEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        Boolean DeviceDetected { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Both maps come back through out parameters, each keyed by string.
        /// </summary>
        void GetAvailableLiveMediaStreamsInfo(out IMeldeToStringToInterfaceMap_IMeldeToMediaFormat mediaFormats, out IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod deliveryMethods);

        /// <summary>
        /// Returns the stream's sources as a list and a separate response parameter object through
        /// the out argument.
        /// </summary>
        IMeldeToInterfaceList_IMediaSource StartLiveMediaStream(IMeldeToLiveMediaStreamParameters parametersRequest, out IMeldeToLiveMediaStreamParameters parametersResponse);

        /// <summary>
        /// The stream id is passed as a null-terminated UTF-16 string.
        /// </summary>
        void StopLiveMediaStream([MarshalAs(UnmanagedType.LPWStr)] string streamID);

        /// <summary>
        /// A still image comes back as the same ISample type that media sources produce, so its
        /// buffer is read the same way.
        /// </summary>
        ISample CaptureLiveImage(IMeldeToLiveImageParameters parametersRequest, out IMeldeToLiveImageParameters parametersResponse);

        /// <summary>
        /// Each property read is a COM call that returns an interface pointer to a camera
        /// sub-object.
        /// </summary>
        IMeldeToMediaRecordingIndex MediaRecordingIndex { get; }
        IMeldeToCameraVideoSettings VideoSettings { get; }
        IMeldeToCameraVideoMotionDetection VideoMotionDetection { get; }
        IMeldeToCameraVideoFaceDetection VideoFaceDetection { get; }
        IMeldeToCameraVideoPtz VideoPtz { get; }

        IMeldeToCameraAudioSettings AudioSettings { get; }
        IMeldeToCameraAudioSoundDetection AudioSoundDetection { get; }
        IMeldeToCameraAlertSettings AlertSettings { get; }

        IMeldeToCameraWasatchSettings WasatchSettings { get; }
    }
}
