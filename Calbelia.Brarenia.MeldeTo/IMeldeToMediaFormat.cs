using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface type for media format
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("AC20A3F4-9AAC-45c6-9D2C-2A9E7C5F02F4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormat
    {
        /// <summary>
        /// Id property - unique identifier of this media format. Must be a non-empty string containing no control characters and no comma (,) characters.
        /// </summary>
        String Id { get; }
        /// <summary>
        /// MediaGuid property - Media format type GUID. This value defines which specialization of this interface to use, see mediainfo.h for definitions.
        /// </summary>
        Guid MediaGuid { get; }
        /// <summary>
        /// MimeType property - MIME type of the media data
        /// </summary>
        String MimeType { get; }
        /// <summary>
        /// MediaFormatType property - the media format type of this instance
        /// </summary>
        String MediaFormatType { get; }
        /// <summary>
        /// IsTemporallyCompressed method - Determine if this is media format is a compressed media type (such as h264 video, or mp3 audio), where individual samples contain data dependent on the remainder of the samples in the stream.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        /// <summary>
        /// SampleRate property - the reciprocal of the sample rate for the media format represented by this interface
        /// </summary>
        REFERENCE_TIME SampleRate { get; }
        /// <summary>
        /// Clone method - return a new instance of this interface with its property values copied from this instance
        /// </summary>
        IMeldeToMediaFormat Clone();
    }

    /// <summary>
    /// Interface type for audio media format
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("F9552164-1FC6-4885-8416-674EFF4F61ED"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatAudio
    {
        /// <summary>
        /// COM interop does not let an interface inherit vtable slots from another C# interface.
        /// That is why the base media format members are redeclared here, first and in the same
        /// order as the base interface. The audio-specific members must follow them.
        /// </summary>
        String Id { get; }
        /// <summary>
        /// This must remain the second slot, matching the MediaGuid position in the base interface.
        /// </summary>
        System.Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        /// <summary>
        /// PreserveSig with U1 returns a one-byte boolean, not an HRESULT, as in the base
        /// interface.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        /// <summary>
        /// This still returns the base format type, keeping the signature identical to the base
        /// slot.
        /// </summary>
        IMeldeToMediaFormat Clone();

        /// <summary>
        /// SampleCount property - nominal number of samples per second
        /// </summary>
        Int32 SampleCount { get; }
        /// <summary>
        /// ChannelCount property - nominal number of channels
        /// </summary>
        Int32 ChannelCount { get; }
    }

    /// <summary>
    /// Interface type for image media format
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("AB527C57-8545-4087-AD17-A246D95E76A3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatImage
    {
        /// <summary>
        /// These redeclare the base media format members in base order, so the image-specific
        /// Resolution and Quality land in the slots after them.
        /// </summary>
        String Id { get; }
        System.Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        /// <summary>
        /// This keeps the raw one-byte boolean return of the base declaration.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        /// <summary>
        /// The return type stays as the base interface so that this slot's signature matches.
        /// </summary>
        IMeldeToMediaFormat Clone();

        /// <summary>
        /// Resolution property - get the resolution of the image described by this IMeldeToMediaFormatImage instance or, if the resolution is variable, the maximum resolution of images in the media stream described by this IMeldeToMediaFormatImage instance. The MeldeToSize width and height dimensions are expressed in units of pixels.
        /// </summary>
        MeldeToSize Resolution { get; }
        /// <summary>
        /// Quality property - get the JPG Quality (1-100) of the images described by this IMeldeToMediaFormatImage instance or, if the resolution is variable, the maximum quality of images in the media stream described by this IMeldeToMediaFormatImage instance.
        /// </summary>
        Int32 Quality { get; }
    }


    /// <summary>
    /// Metadata adds no members of its own and only repeats the base layout. It is kept as a
    /// distinct IID so the format can be queried for.
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("3414E2B3-C697-406e-AEC2-5FECC9C0141F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatMetaData
    {
        String Id { get; }
        Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        /// <summary>
        /// The one-byte boolean return must match the base slot exactly.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        IMeldeToMediaFormat Clone();
    }

    /// <summary>
    /// These repeat the base layout first. The two resolution properties then occupy the following
    /// slots.
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("81F0DA23-448C-4775-A414-DD6BE3E0F4CB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatVideo
    {
        String Id { get; }
        Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        IMeldeToMediaFormat Clone();
        /// <summary>
        /// This is the resolution currently in use. AvailableVideoResolutions lists the
        /// alternatives.
        /// </summary>
        MeldeToSize CurrentVideoResolution { get; }
        IMeldeToStructList_MeldeToSize AvailableVideoResolutions { get; }
    }

    /// <summary>
    /// The H.264 interface repeats the video layout slot for slot and then appends the SPS and PPS
    /// accessors. Any change to the video interface order must be mirrored here.
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("81B01D81-3CCB-4827-AFB3-182525C76B7C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatVideoH264
    {
        String Id { get; }
        Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        IMeldeToMediaFormat Clone();
        MeldeToSize CurrentVideoResolution { get; }
        IMeldeToStructList_MeldeToSize AvailableVideoResolutions { get; }
        /// <summary>
        /// Each call returns an int and hands back a raw native pointer through data. The memory
        /// behind that pointer is not managed by the marshaller.
        /// </summary>
        Int32 GetSPSInfo(out IntPtr data);
        /// <summary>
        /// This has the same shape as GetSPSInfo. It must stay after GetSPSInfo to keep the slot
        /// order.
        /// </summary>
        Int32 GetPPSInfo(out IntPtr data);
    }

    /// <summary>
    /// The MJPEG interface repeats the video layout slot for slot and then appends JpegQuality.
    /// Keep it in step with the video interface.
    /// </summary>
    [ComVisible(false)]
    [ComImport, Guid("03C16FB5-96E2-45ef-893E-8BA02C30B1B7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaFormatVideoMJPEG
    {
        String Id { get; }
        Guid MediaGuid { get; }
        String MimeType { get; }
        String MediaFormatType { get; }
        /// <summary>
        /// This is a raw one-byte boolean, as in the base interface.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean IsTemporallyCompressed();
        REFERENCE_TIME SampleRate { get; }
        IMeldeToMediaFormat Clone();
        MeldeToSize CurrentVideoResolution { get; }
        IMeldeToStructList_MeldeToSize AvailableVideoResolutions { get; }
        /// <summary>
        /// This must remain the last slot, after the inherited video members.
        /// </summary>
        Int32 JpegQuality { get; }
    }
}
