using Calbelia.Brarenia.MeldeTo;
using System;
using System.Text;
using System.Runtime.InteropServices;


#pragma warning disable 0108              // Disable "member hides inherited member; missing new keyword" warnings    

namespace SyriRen.Werks.Wasatch
{
    #region enums

    /// <summary>
    /// Values follow the DirectShow event codes and arrive as the eventCode of
    /// CB_EventNotify_Wasatch; app-defined codes start at EC_USER.
    /// </summary>
    public enum DSEventCodes : long
    {
        /// <summary>Unknown event</summary>
        EC_SYSTEMBASE = 0x00,
        /// <summary>All data has been rendered 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_COMPLETE = 0x01,
        /// <summary>User has aborted 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_USERABORT = 0x02,
        /// <summary>Error has occured 
        /// <b>Param1:</b> HResult<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_ERRORABORT = 0x03,
        /// <summary>Timing reference has occured 
        /// <b>Param1:</b> Low DWORD of reference time<BR/>
        /// <b>Param2:</b> High DWORD of reference time<BR/></summary>
        EC_TIME = 0x04,
        /// <summary>Video should be repainted 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_REPAINT = 0x05,
        /// <summary>Error sending samples 
        /// <b>Param1:</b> HResult<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_STREAM_ERROR_STOPPED = 0x06,
        /// <summary>Error sending samples 
        /// <b>Param1:</b> HResult returned by pin<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_STREAM_ERROR_STILLPLAYING = 0x07,
        /// <summary>Error occured while loading graph 
        /// <b>Param1:</b> HResult<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_ERROR_STILLPLAYING = 0x08,
        /// <summary>Palette in use has changed 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_PALETTE_CHANGED = 0x09,
        /// <summary>Video size has changed 
        /// <b>Param1:</b> New video width<BR/>
        /// <b>Param2:</b> New video height<BR/></summary>
        EC_VIDEO_SIZE_CHANGED = 0x0A,
        /// <summary>Frame skipping has changed 
        /// <b>Param1:</b> Old skip rate (eg 5 means 4 frames out of five)<BR/>
        /// <b>Param2:</b> New skip rate<BR/></summary>
        EC_QUALITY_CHANGE = 0x0B,
        /// <summary>Graph has been shut down 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_SHUTTING_DOWN = 0x0C,
        /// <summary>Graph clock has been set 
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_CLOCK_CHANGED = 0x0D,
        /// <summary>Graph is paused (due to transition from run)
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_PAUSED = 0x0E,
        /// <summary>A file is being opened - causes graph to enter CueCurrentPosition state
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_OPENING_FILE = 0x10,
        /// <summary>A source filter is buffering
        /// <b>Param1:</b> BOOL: TRUE if buffering, FALSE if finished<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_BUFFERING_DATA = 0x11,
        /// <summary>A filter has lost its full screen exlusive mode
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_FULLSCREEN_LOST = 0x12,
        /// <summary>The app may need to restart playback to reconnect overlays, etc
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_ACTIVATE = 0x13,
        /// <summary>An unusual error code has been passed up - but the graph can still be run. (eg broken indeo codec)
        /// <b>Param1:</b> HRESULT<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_NEED_RESTART = 0x14,
        /// <summary>A window passed in by the app has been destroyed
        /// <b>Param1:</b> HWND<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_WINDOW_DESTROYED = 0x15,
        /// <summary>The display mode has been changed while playing.
        /// <b>Previous code required restarting, even if the new mode
        /// was just a superset of the old
        /// <b>Param1:</b> HMONITOR<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_DISPLAY_CHANGED = 0x16,            // re-evaluate video codecs
        /// <summary>Error streaming - file too big for the target file system
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_STARVATION = 0x17,
        /// <summary>Notification for an OLE event
        /// <b>Param1:</b> Unused, should be 0<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_OLE_EVENT = 0x18,
        /// <summary>Notification to switch to a new window (deprecated)
        /// <b>Param1:</b> HWND<BR/>
        /// <b>Param2:</b> Unused, should be 0<BR/></summary>
        EC_NOTIFY_WINDOW = 0x19,
        /// <summary>Notifiation that a Stream control interface method such as IAMStreamControl.StopAt() has caused a stream to stop
        /// <b>Param1:</b> CLSID that specifies interface ID of the stream control interface<BR/>
        /// <b>Param2:</b> pointer to IUnknown interface of the stream control object<BR/>
        /// Because the stream has already stopped, the pointer is guaranteed
        /// to remain valid during the receipt of the event and can therefore
        /// be used in the event handler<BR/></summary>
        EC_STREAM_CONTROL_STOPPED = 0x1A,
        /// <summary>Notifiation that a Stream control interface method such as IAMStreamControl.StartAt() has caused a stream to resume
        /// <b>Param1:</b> CLSID that specifies interface ID of the stream control interface<BR/>
        /// <b>Param2:</b> pointer to IUnknown interface of the stream control object<BR/>
        /// Because the stream has already stopped, the pointer is guaranteed
        /// to remain valid during the receipt of the event and can therefore
        /// be used in the event handler<BR/></summary>
        EC_STREAM_CONTROL_STARTED = 0x1B,
        /// <summary>Notifiation that a segment end has been reached.
        /// <b>Param1:</b> unused<BR/>
        /// <b>Param2:</b> unused<BR/></summary>
        EC_END_OF_SEGMENT = 0x1C,
        /// <summary>Notifiation that a segment start has been reached.
        /// <b>Param1:</b> unused<BR/>
        /// <b>Param2:</b> unused<BR/></summary>
        EC_SEGMENT_STARTED = 0x1D,
        /// <summary>Notifiation that the Length property of an object has changed.
        /// <b>Param1:</b> unused<BR/>
        /// <b>Param2:</b> unused<BR/></summary>
        EC_LENGTH_CHANGED = 0x1E,
        /// <summary>A device was lost by an Error Control object
        /// Param1: unused
        /// Param2: unused</summary>
        EC_DEVICE_LOST = 0x1F,

        /// <summary>
        /// There are gaps between the values, such as between 0x1F and 0x24; do not renumber them.
        /// </summary>
        EC_STEP_COMPLETE = 0x000000024,		// A stepping operation
        // has completed.

        EC_TIMECODE_AVAILABLE = 0x00000030,	// Signals the availablity of
        // timecode information to the app

        EC_EXTDEVICE_MODE_CHANGE = 0x00000031,	// External Device notifications

        /// <summary>
        /// Values above 0x30 are later DirectShow notifications.
        /// </summary>
        EC_STATE_CHANGE = 0x00000032,  // Notify apps that the graph
        // has changed stream states.. such
        // as paused, running, or stopped.

        EC_GRAPH_CHANGED = 0x00000050,  // Notify apps that the graph changed

        /// <summary>
        /// Raised when the graph clock is removed during shutdown.
        /// </summary>
        EC_CLOCK_UNSET = 0x00000051,  // Clock unset and shutdown.

        /// <summary>
        /// The VMR codes below come from the video mixing renderer.
        /// </summary>
        EC_VMR_RENDERDEVICE_SET = 0x00000053, // VMR Renderer selection.

        /// <summary>
        /// Sent each time the renderer back buffer is flipped.
        /// </summary>
        EC_VMR_SURFACE_FLIPPED = 0x00000054, // Renderer back buffer flipped

        /// <summary>
        /// Sent when the renderer cannot reconnect after a flush.
        /// </summary>
        EC_VMR_RECONNECTION_FAILED = 0x00000055, // Fail to reconnect to old
        // renderer when flushing
        EC_PREPROCESS_COMPLETE = 0x00000056,// The previewer has pre-
        // determined the video's
        // properties desired by a compressor

        EC_CODECAPI_EVENT = 0x00000057,	// Used by an Encoder to 
        // notify the application of
        // encoding events

        /// <summary>App-defined events should be defined using a number equal to this constant plus an offset</summary>
        EC_USER = 0x00008000
    }

    #endregion enums
    #region delegates

    // Wasatch callback
    /// <summary>WiCamDLL callback delegate type</summary>
    public delegate void CB_DebugMessage([MarshalAs(UnmanagedType.LPWStr)] string
msg, [MarshalAs(UnmanagedType.U1)] bool bIsAbnormal);

    /// <summary>WiCamDLL callback delegate type</summary>
    public delegate void CB_EventNotify_Wasatch([MarshalAs(UnmanagedType.LPWStr)]
string deviceID, Int64 eventCode, Int64 Param2, Int64 Param1);

    /// <summary>WiCamDLL callback delegate type</summary>
    public delegate IntPtr CB_GetTargetWindow_Wasatch([MarshalAs(UnmanagedType.LPWStr)]
string deviceID);
    // End Wasatch callback

    #endregion delegates

    [ComImport, Guid("1b0fd6ab-a6ac-47cc-a799-58d6a70b145c"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICMeldeToDxCamDll
    {
        /// <summary>
        /// Register a device ID before any other call that passes it; the return value is an int
        /// status.
        /// </summary>
        int AddDeviceID(string deviceID);
        /// <summary>
        /// Must be set before graphs are built so events and windows can be resolved; the delegates
        /// must stay referenced while registered.
        /// </summary>
        void SetCallbackFunctions_Wasatch(CB_GetTargetWindow_Wasatch m_CB_GetTargetWindow, CB_EventNotify_Wasatch m_CB_EventNotify_ToCSharp, CB_DebugMessage m_CB_DebugMessage);
        /// <summary>
        /// Initialises the module once; ReleaseDxCam undoes it.
        /// </summary>
        void InitDxCam(bool bUsingDebugDecoder);
        /// <summary>
        /// Frees the per-device state created by AddDeviceID.
        /// </summary>
        int RemoveDeviceID(string deviceID);
        /// <summary>
        /// Builds a live graph from the RTSP URL at the given volume.
        /// </summary>
        int InitGraph_Live_Wasatch(string deviceID, string rtspUrl, Int64 volume);
        /// <summary>
        /// Tears down and rebuilds the device's graph, for example to recover after a stream error.
        /// </summary>
        int ReleaseAndInit_Device_Wasatch(string deviceID);
        /// <summary>
        /// Volume is 64-bit to match the native side.
        /// </summary>
        void SetVolume_Wasatch(string devID, Int64 volume);
        void SetMute_Wasatch(string devID, bool p);
        /// <summary>
        /// Redraws the overlay, for example after a repaint or a display change.
        /// </summary>
        int VMR_RefreshOverlay_Wasatch(string deviceID);
        /// <summary>
        /// The flag makes the call check whether the window is already the target.
        /// </summary>
        int SetTargetWindow_Wasatch(string deviceID, IntPtr hwnd, bool bSameWindowCheck);
        /// <summary>
        /// Colors are passed as plain ints.
        /// </summary>
        int Overlay_SetText_Wasatch(string deviceID, string overlayText, TextAlign overlayTextAlign, int overlayTextColor);
        int Overlay_UpdateBorder_Wasatch(string deviceID, int lineColor, bool enabled);
        int Overlay_SetMotionZoneColors_Wasatch(string deviceID, int normalColor, int selectedColor);
        /// <summary>
        /// Zone rectangles are scaled from this reference size to the video.
        /// </summary>
        int Overlay_SetMotionZoneReferenceSize_Wasatch(string deviceID, Int16 width, Int16 height);
        int Overlay_HideMotionZones_Wasatch(string deviceID, bool hide);
        int Overlay_ForceDrawAllMotionZones_Wasatch(string deviceID, bool forceDrawAll);
        /// <summary>
        /// Coordinates and IDs are Int16, so values must fit between -32768 and 32767.
        /// </summary>
        int Overlay_AddNewMotionZoneRect_Wasatch(string deviceID, Int16 id, Int16 left, Int16 top, Int16 right, Int16 bottom, bool hasMotion, bool isSelected);
        int Overlay_SetMotionZoneHasMotion_Wasatch(string deviceID, Int16 id, bool hasMotion);
        int Overlay_SetMotionZoneSelected_Wasatch(string deviceID, Int16 id, bool isSelected);
        int Overlay_DeleteMotionZone_Wasatch(string deviceID, Int16 id);
        int Overlay_ClearAllMotionZones_Wasatch(string deviceID);
        int Overlay_ClearMotionForAllMotionZones_Wasatch(string deviceID);
        /// <summary>
        /// Opens a recorded file on the device's graph; start it with StartPlayback.
        /// </summary>
        int OpenFileForPlayback_Wasatch(string deviceID, string fileLocation, long volume);
        void StartPlayback_Wasatch(string deviceID);
        void PausePlayback_Wasatch(string deviceID);
        /// <summary>
        /// The position is a 64-bit value in the file's timebase.
        /// </summary>
        void SetPlaybackFilePosition_Wasatch(string deviceID, Int64 s64FilePosition);
        /// <summary>
        /// A rate of 1.0 is normal speed.
        /// </summary>
        void SetPlaybackRate_Wasatch(string deviceID, double ffRate);
        /// <summary>
        /// Steps one frame and returns how far the position moved.
        /// </summary>
        int IncrementOneFrame_Wasatch(string deviceID, out Int64 changeInPos);
        /// <summary>
        /// The out value is in 100-nanosecond units.
        /// </summary>
        int GetLastKeyframeTime_Wasatch(string deviceID, out Int64 changeInPos100NS);
        /// <summary>
        /// Returns a native pointer to the current frame; the caller takes charge of it.
        /// </summary>
        IntPtr VMR_GetCurrentImage_AsBitmap_Wasatch(string deviceID);
        /// <summary>
        /// Forward from the window's paint handler so the renderer redraws.
        /// </summary>
        void OnPaint_Wasatch(string deviceID);
        /// <summary>
        /// Set before building graphs so the chosen renderer is used.
        /// </summary>
        void SetRenderer_Wasatch(string preferredRenderer);
        /// <summary>
        /// Fills the list with the graphics adapters that were found; the int is a status.
        /// </summary>
        int FindGraphicsAdaptersInformation(out CMeldeToDxCam.IGraphicsAdapterInformationList list);
        void GetOperatingSystemFullVersionString(out string operatingSystemVersion);
        void GetOperatingSystemPlatformName(out string platformName);
        /// <summary>
        /// Call last, after devices are removed.
        /// </summary>
        void ReleaseDxCam();
        /// <summary>
        /// Reads one frame from an MP4 file into a sample.
        /// </summary>
        int ExtractSnapshotFromMp4File(string filePath,
                                    out ISample snapshot);

        /// <summary>
        /// Like the snapshot call, with a quality setting for the thumbnail.
        /// </summary>
        int ExtractThumbnailFromMp4File(string filePath, int destinationQuality,
                                     out ISample thumbnail);
    }
}
