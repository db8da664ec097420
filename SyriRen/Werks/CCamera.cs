/*
 * Declares the events and the private state of the partial CCamera class, which takes on camera,
 * overlay, playback, status, email-service and disposal roles through the interfaces it
 * implements. The events report status changes, PTZ position updates and the Wasatch recording
 * lifecycle to subscribers. The fields hold state that every part of the partial class shares:
 * UPnP status codes, timers, motion-detection rectangles, firmware-update progress, playback and
 * discovery state.
 */
using System;
using System.Threading;
using System.Timers;
using System.IO;


using SyriRen.Logging;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks;
using SyriRen.Werks.Wasatch;
using Calbelia.Brarenia.MeldeTo;
using ICSharpCode.SharpZipLib.Zip;

namespace SyriRen.Werks
{
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
    {
        #region Events

        /// <summary>
        /// Each status event uses its own delegate type; only the PTZ, alert and window events
        /// below use the generic EventHandler forms.
        /// </summary>
        public event CameraDiscoveryStatusChangedEvent OnCameraDiscoveryStatusChanged;
        public event CameraStreamingStatusChangedEvent OnCameraStreamingStatusChanged;
        public event CameraNameChangedEvent OnCameraNameChanged;
        public event CameraSDCardReadyChangedEvent OnCameraSDCardReadyChanged;
        public event CameraMDRectsChangedEvent OnCameraMDRectsChanged;
        public event CameraSelectedMDRectChangedEvent OnCameraSelectedMDRectChanged;
        public event CameraOverlayTextAlignmentChangedEvent OnCameraOverlayTextAlignmentChanged;
        public event CameraOverlayTextColorChangedEvent OnCameraOverlayTextColorChanged;
        public event CameraEnabledLiveChangedEvent OnCameraEnabledLiveChanged;
        public event CameraEnabledSearchChangedEvent OnCameraEnabledSearchChanged;
        public event CameraNewSegmentCreatedEvent OnCameraNewSegmentCreated;
        public event EventHandler<PtzPositionEventArgs> OnCameraPtzPositionChanged;
        
        public event CameraLiveVideoFramePtzPositionChanged OnCameraLiveVideoFramePtzPositionChanged;

        public event EventHandler OnAlertActionChanged;
        public event EventHandler OnAlertsAreArmedStatusChanged;
        
        public event EventHandler WindowChanged;

        // Wasatch-specific events
        public event EventHandler<MediaRecordingStartingEventArgs> MediaRecordingStartingEvent;
        /// <summary>
        /// Together with the starting event, these cover a recording's lifecycle: starting,
        /// started, motion alert, ended.
        /// </summary>
        public event EventHandler<MediaRecordingStartedEventArgs> MediaRecordingStartedEvent;
        public event EventHandler<MediaRecordingMotionDetectedAlertEventArgs> MediaRecordingMotionDetectedAlertEvent;
        public event EventHandler<MediaRecordingEndedEventArgs> MediaRecordingEndedEvent;
        public event EventHandler<BoolPropertyChangedEventArgs> AudioEnabledChangedEvent;
        #endregion


        #region Private member variables
        /// <summary>
        /// Tri-state UPnP result codes held as short: -1 fail, 0 waiting, 1 success.
        /// </summary>
        private const short UPnP_Fail = -1;
        private const short UPnP_Waiting = 0;
        private const short UPnP_Success = 1;

        // Non-property data variables
        private string m_DeviceUDN;
        private System.Drawing.Color m_OverlayTextColor;
        private TextAlign m_OverlayTextAlign;
        private string m_strIPAddress;

        /// <summary>
        /// ushort bit rates, so each value is limited to 0–65535.
        /// </summary>
        private ushort m_u16MostRecentVGABitRate;
        private ushort m_u16MostRecentQVGABitRate;

        // Timers
        // this timer is created because after camera streaming is stopped, 
        // we don't want two different Start Video Stream commands being issued nearly simultaneously
        // this delay gives the camera time recover after a Stop Video Stream command is issued.
        private System.Threading.Timer _startVideoStream;
        /// <summary>
        /// Timer types are fully qualified because both System.Threading and System.Timers are
        /// imported and each defines Timer, so a bare Timer would be ambiguous.
        /// </summary>
        private System.Threading.Timer m_wasatchCameraNameChangeTimer;
        private System.Threading.Timer m_wasatchCameraAudioEnabledTimer;
        /// <summary>
        /// System.Timers timers for the firmware-update data-transfer and flash-write timeout
        /// phases.
        /// </summary>
        private System.Timers.Timer m_Timer_FwUpdate_DataXferTimeout;
        private System.Timers.Timer m_Timer_FwUpdate_FlashWriteTimeout;

        // Data variables
        private sbyte m_s8CamIndex;

        // Video Storage Variables
        private VideoSegmentsIndex m_videoSegments; 

        // Miscellaneous
        private int m_s32OverlayTextColor_0BGR;
        private CImageWindow m_MyWindow;
        private strCamCtrl m_strCamCtrl;
        private bool m_bStreamingActive;

        private AlertsArmed m_AlertsArmedStatus;
        private bool m_bFirstTimeDiscovery;


        // wasatch fields
        private IMeldeToCamera m_wasatchCamera;
        private MeldeToCameraEventHandler m_wasatchCameraEventHandler;
        private string m_wasatchCameraRtspUsername;
        private string m_wasatchCameraRtspPassword;
        /// <summary>
        /// 554 is the standard RTSP port.
        /// </summary>
        private const int _wasatchCameraRtspPortDefault = 554;

        private bool m_fixedFactorySettingsIssue;

        private bool m_bUseLowResolution;
        private bool m_bCameraActivated;

        private bool m_bAudioEnabled;
        private bool m_bEmailNotificationsEnabled;

        /// <summary>
        /// Firmware progress counters start at zero; as int they cap near 2 GiB.
        /// </summary>
        private int m_s32FirmwareBytesTransferred = 0;
        private int m_s32FirmwareBytesFlashed = 0;
        private bool m_bRestoreUserSettingsNextDiscovery;

        private SavedData m_SavedData;
        /// <summary>
        /// Firmware update progress as a float percentage.
        /// </summary>
        private float m_FwUpdateTask_PercentComplete;
        private Version m_newFirmwareVersion;




        /// <summary>
        /// No access modifier, so this field is private by default.
        /// </summary>
        AlertActions m_AlertAction_Manual;


        #region Non-Property Variables: Motion Detection Rectangles
        // MD Rectangle Array
        private sbyte m_s8MotDetRects_ArraySize;
        /// <summary>
        /// Initial and default capacity of m_MotDetRects; m_s8MotDetArray_GrowBy is the amount it
        /// grows by.
        /// </summary>
        private sbyte m_s8MotDetRects_ArraySize_Default;
        private sbyte m_s8NumMotDetRects;       // i.e., the number of valid elements in the m_MotDetRects array
        private sbyte m_s8SelectedMotDetID;
        /// <summary>
        /// Capacity may exceed m_s8NumMotDetRects, and only that many leading elements are valid;
        /// sbyte limits size, count and grow-by to 127.
        /// </summary>
        private MDRect[] m_MotDetRects;
        private sbyte m_s8MotDetArray_GrowBy;
        #endregion

        // This variable indicates whether live video frames should be displayed on the UI whenever motion is detected
        private bool m_bMotDet_DisplayRectsUponMotion;


        /// <summary>
        /// The video segment used for playback, with its state in m_PB_State.
        /// </summary>
        private VideoSegment m_PbSegment;


        private PlaybackState m_PB_State;


        /// <summary>
        /// Current discovery state, read alongside m_bFirstTimeDiscovery.
        /// </summary>
        private DiscovState m_discoveryState;





        #endregion End of private member variables

        /// <summary>
        /// Disposal flag for the IDisposable implementation; as an int field it starts at 0.
        /// </summary>
        private int m_disposed;
    }
}
