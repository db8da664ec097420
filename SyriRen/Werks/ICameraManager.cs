/*
 * Contract for the object holding all camera objects. It looks cameras up by number or device ID,
 * renumbers and removes them, and sets the playback time. It re-raises per-camera and per-segment
 * changes as aggregate events, covering names, numbers, SD card readiness, discovery, Ptz
 * position, flip, mirror and segment creation, protection and deletion.
 */
namespace SyriRen.Werks
{
    using System;
    using SyriRen.Werks.Wasatch;

    public interface ICameraManager
    {
        event CCameraMgr.AnyCameraSDCardReadyChangedEvent OnAnyCameraSDCardReadyChanged;

        event CCameraMgr.AnyCameraNameChangedEvent OnAnyCameraNameChanged;

        event CCameraMgr.AnyCameraNumberChangedEvent OnAnyCameraNumberChanged;

        event CCameraMgr.AnyCameraEnabledSearchChangedEvent OnAnyCameraEnabledSearchChanged;

        event CCameraMgr.AnyCameraNewSegmentCreatedEvent OnAnyCameraNewSegmentCreated;

        event CCameraMgr.AnySegmentProtectedStatusChangedEvent OnAnySegmentProtectedStatusChanged;

        event CCameraMgr.AnySegmentDeletingEvent OnAnySegmentDeleting;

        event CCameraMgr.AnySegmentDeletedEvent OnAnySegmentDeleted;

        event CCameraMgr.CameraObjectCreatedEvent OnCameraObjectCreated;

        event CCameraMgr.CameraRemovedEvent OnAnyCameraRemoved;

        event CCameraMgr.AnyCameraDiscoveryStatusChangedEvent OnAnyCameraDiscoveryStatusChanged;
        /// <summary>
        /// The last four events use EventHandler&lt;T&gt; rather than the named delegate types
        /// above.
        /// </summary>
        event EventHandler<CCamera.PtzPositionEventArgs> OnAnyCameraPtzPositionChanged;
        event EventHandler<BoolPropertyChangedEventArgs> AnyCameraVideoFlipChangedEvent;
        event EventHandler<BoolPropertyChangedEventArgs> AnyCameraVideoMirrorChangedEvent;

        ICamera CameraNumber2Camera(sbyte s8CamNumber);
        void Playback_SetToTime(long s64PlaybackTime);
        void ChangeCameraNumber(ICamera CameraToChange, sbyte s8NewCamNum);
        ICamera MacAddress2Camera(string deviceID);
        void RemoveCamera(sbyte cameraIndex);

        IPlaybackManager PBTimeManager { get; }

        /// <summary>
        /// u8NumCameraObjects is a byte, so it can report at most 255 camera objects.
        /// </summary>
        byte u8NumCameraObjects { get; }
    }
}
