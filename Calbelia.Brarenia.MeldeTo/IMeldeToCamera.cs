/*
 * Declares the managed view of a native camera COM object: the device identity and configuration
 * members, live stream and still image calls, and getters that return sub-interfaces for
 * recordings, video, audio and alerts. As an IUnknown interface, each member takes the next vtable
 * slot in declaration order. Members must not be moved, inserted between others or removed.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// The device members come first, as in IMeldeToDevice; IMeldeToWasatchCamera adds
    /// WasatchSettings after AlertSettings.
    /// </summary>
    [ComImport, ComVisible(false), Guid("752F7927-3515-4ed5-87AF-AD28E9DE35CF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCamera
    {
        String DeviceUniqueId { get; }
        String DevicePrimaryNetworkAddress { get; }
        String DeviceName { get; set; }
        String DeviceType { get; }
        String DeviceProductId { get; }
        /// <summary>
        /// A method rather than a property, so the caller passes the UI culture it wants the name
        /// in.
        /// </summary>
        String DeviceProductName(String uiCulture);
        String DeviceSoftwareVersion { get; }
        /// <summary>
        /// Native file time; CALENDAR_TIME.ToDateTimeUtc turns it into a UTC DateTime.
        /// </summary>
        CALENDAR_TIME DeviceSoftwareVersionReleaseDate { get; }
        String DeviceHardwareVersion { get; }
        CALENDAR_TIME DeviceHardwareVersionReleaseDate { get; }
        String DeviceDescription { get; set; }
        String DeviceLocation { get; set; }
        /// <summary>
        /// U1 marshals the Boolean as one byte rather than a four-byte Win32 BOOL.
        /// </summary>
        Boolean DeviceEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        Boolean DeviceDetected { [return: MarshalAs(UnmanagedType.U1)] get; }

        void GetAvailableLiveMediaStreamsInfo(out IMeldeToStringToInterfaceMap_IMeldeToMediaFormat mediaFormats, out IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod deliveryMethods);
        /// <summary>
        /// Returns the media sources and hands back a second parameters object through the out
        /// argument.
        /// </summary>
        IMeldeToInterfaceList_IMediaSource StartLiveMediaStream(IMeldeToLiveMediaStreamParameters parametersRequest, out IMeldeToLiveMediaStreamParameters parametersResponse);
        /// <summary>
        /// The stream ID crosses as a zero-terminated UTF-16 string.
        /// </summary>
        void StopLiveMediaStream([MarshalAs(UnmanagedType.LPWStr)] string streamID);
        ISample CaptureLiveImage(IMeldeToLiveImageParameters parametersRequest, out IMeldeToLiveImageParameters parametersResponse);

        IMeldeToMediaRecordingIndex MediaRecordingIndex { get; }
        IMeldeToCameraVideoSettings VideoSettings { get; }
        IMeldeToCameraVideoMotionDetection VideoMotionDetection { get; }
        IMeldeToCameraVideoFaceDetection VideoFaceDetection { get; }
        IMeldeToCameraVideoPtz VideoPtz { get; }

        IMeldeToCameraAudioSettings AudioSettings { get; }
        IMeldeToCameraAudioSoundDetection AudioSoundDetection { get; }
        IMeldeToCameraAlertSettings AlertSettings { get; }
    }
}
