namespace SyriRen.Werks
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.Remoting;
	using System.Web;
	using System.Threading;
	using System.Windows.Forms;

	using Calbelia.Brarenia.MeldeTo;
	using Calbelia.Brarenia.MeldeTo.Interop;
	using Calbelia.Brarenia.DormeRa;
	using SyriRen.Logging;
	using LogLevel = SyriRen.Logging.LogLevel;
	using SyriRen.Werks.Utilities;
	using System.Collections.Specialized;
	using System.Linq;
	
	public class CCameraMgr : ICameraManager
	{
		public delegate void CameraObjectCreatedEvent(object sender, CameraMgrEventArgs e);

		public delegate void CameraObjectCreatedFirstTimeEvent(object sender, CameraMgrEventArgs e);

		public delegate void CameraObjectDestroyedEvent(object sender, CameraMgrEventArgs e);

		public delegate void CameraRemovedEvent(object sender, CameraRemovedEventArgs e);

		public delegate void AnyCameraDiscoveryStatusChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraStreamingStatusChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraRecordingStatusChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraEnabledLiveChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraEnabledSearchChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraNameChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraSDCardReadyChangedEvent(object sender, CCamera.SDCardEventArgs e);

		public delegate void AnyCameraNumberChangedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraNewSegmentCreatedEvent(object sender, CCamera.CameraEventArgs e);

		public delegate void AnyCameraLiveVideoFramePtzPositionChanged(object sender, CCamera.PtzPositionEventArgs e);

		public delegate void AnySegmentProtectedStatusChangedEvent(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentEventArgs e);

		public delegate void AnySegmentUploadedStatusChangedEvent(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentEventArgs e);

		public delegate void AnySegmentDeletingEvent(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentDeleteCancelEventArgs e);

		public delegate void AnySegmentDeletedEvent(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentDeleteEventArgs e);

		public delegate void FcnS64(Int64 s64);

		public event CameraObjectCreatedEvent OnCameraObjectCreated;

		public event CameraObjectCreatedFirstTimeEvent OnCameraObjectCreated_FirstTime;

		public event CameraObjectDestroyedEvent OnCameraObjectDestroyed;

		public event CameraRemovedEvent OnAnyCameraRemoved;

		public event AnyCameraDiscoveryStatusChangedEvent OnAnyCameraDiscoveryStatusChanged;

		public event AnyCameraStreamingStatusChangedEvent OnAnyCameraStreamingStatusChanged;

		public event AnyCameraRecordingStatusChangedEvent OnAnyCameraRecordingStatusChanged;

		public event AnyCameraEnabledLiveChangedEvent OnAnyCameraEnabledLiveChanged;

		public event AnyCameraEnabledSearchChangedEvent OnAnyCameraEnabledSearchChanged;

		public event AnyCameraNameChangedEvent OnAnyCameraNameChanged;

		public event AnyCameraSDCardReadyChangedEvent OnAnyCameraSDCardReadyChanged;

		public event AnyCameraNumberChangedEvent OnAnyCameraNumberChanged;

		public event AnyCameraNewSegmentCreatedEvent OnAnyCameraNewSegmentCreated;

		public event AnyCameraLiveVideoFramePtzPositionChanged OnAnyCameraLiveVideoFramePtzPositionChanged;

		public event AnySegmentProtectedStatusChangedEvent OnAnySegmentProtectedStatusChanged;

		public event AnySegmentUploadedStatusChangedEvent OnAnySegmentUploadedStatusChanged;

		public event AnySegmentDeletingEvent OnAnySegmentDeleting;

		public event AnySegmentDeletedEvent OnAnySegmentDeleted;

		public event EventHandler<CCamera.PtzPositionEventArgs> OnAnyCameraPtzPositionChanged;

		public event EventHandler OnAnyCameraAlertActionChanged;

		public event EventHandler OnAnyCameraAlertsArmedStatusChanged;

		public event EventHandler<Wasatch.MediaRecordingStartingEventArgs> AnyCameraMediaRecordingStartingEvent;

		public event EventHandler<Wasatch.MediaRecordingStartedEventArgs> AnyCameraMediaRecordingStartedEvent;

		public event EventHandler<Wasatch.MediaRecordingMotionDetectedAlertEventArgs> AnyCameraMediaRecordingMotionDetectedAlertEvent;

		public event EventHandler<Wasatch.MediaRecordingEndedEventArgs> AnyCameraMediaRecordingEndedEvent;

		public event EventHandler<Wasatch.BoolPropertyChangedEventArgs> AnyCameraAudioEnabledChangedEvent;

		public event EventHandler<Wasatch.BoolPropertyChangedEventArgs> AnyCameraVideoFlipChangedEvent;

		public event EventHandler<Wasatch.BoolPropertyChangedEventArgs> AnyCameraVideoMirrorChangedEvent;

		#region Camera Event Relaying

		/// <summary>
		/// Every created camera is hooked to these relays, and to its segment index if it has one.
		/// Most relays fire asynchronously; the streaming, recording, new-segment, enabled and name
		/// relays invoke synchronously on the raising thread.
		/// </summary>
		private void CCameraMgr_OnCameraObjectCreated(object sender, CameraMgrEventArgs e)
		{
			CCamera aCamera = e.Camera;
			if (aCamera != null)
			{
				aCamera.OnCameraEnabledLiveChanged += OnCameraEnabledLiveChanged;
				aCamera.OnCameraDiscoveryStatusChanged += OnCameraDiscoveryStatusChanged;
				aCamera.OnCameraStreamingStatusChanged += OnCameraStreamingStatusChanged;
				aCamera.OnCameraNewSegmentCreated += OnCameraNewSegmentCreated;
				aCamera.OnCameraPtzPositionChanged += OnCameraPtzPositionChanged;
				aCamera.OnCameraEnabledSearchChanged += OnCameraEnabledSearchChanged;
				aCamera.OnCameraNameChanged += OnCameraNameChanged;
				aCamera.OnCameraSDCardReadyChanged += OnCameraSDCardReadyChanged;
				aCamera.OnCameraLiveVideoFramePtzPositionChanged += aCamera_OnCameraLiveVideoFramePtzPositionChanged;
				aCamera.OnAlertActionChanged += aCamera_OnAlertActionChanged;
				aCamera.OnAlertsAreArmedStatusChanged += aCamera_OnAlertsArmedStatusChanged;
				aCamera.MediaRecordingStartingEvent += MediaRecordingStartingEvent;
				aCamera.MediaRecordingStartedEvent += MediaRecordingStartedEvent;
				aCamera.MediaRecordingMotionDetectedAlertEvent += MediaRecordingMotionDetectedAlertEvent;
				aCamera.MediaRecordingEndedEvent += MediaRecordingEndedEvent;
				aCamera.AudioEnabledChangedEvent += AudioEnabledChangedEvent;
				aCamera.VideoFlipChangedEvent += VideoFlipChangedEvent;
				aCamera.VideoMirrorChangedEvent += VideoMirrorChangedEvent;

				RecordedVideo.VideoSegmentsIndex segmentsIndex = aCamera.VideoSegments;
				if (segmentsIndex != null)
				{
					segmentsIndex.VideoSegmentIsProtectedChanged += SegmentsIndex_VideoSegmentIsProtectedChanged;
					segmentsIndex.VideoSegmentIsUploadedOnlineChanged += SegmentsIndex_VideoSegmentIsUploadedOnlineChanged;
					segmentsIndex.VideoSegmentDeleted += SegmentsIndex_VideoSegmentDeleted;
					segmentsIndex.VideoSegmentDeleting += SegmentsIndex_VideoSegmentDeleting;
				}
			}
		}

		private void aCamera_OnCameraLiveVideoFramePtzPositionChanged(object sender, CCamera.PtzPositionEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnyCameraLiveVideoFramePtzPositionChanged, sender, e, G.WerksEventLog);
		}

		private void aCamera_OnAlertsArmedStatusChanged(object sender, EventArgs e)
		{
			EventHelper.FireEventAsync(OnAnyCameraAlertsArmedStatusChanged, sender, EventArgs.Empty, G.WerksEventLog);
		}

		private void aCamera_OnAlertActionChanged(object sender, EventArgs e)
		{
			EventHelper.FireEventAsync(OnAnyCameraAlertActionChanged, sender, EventArgs.Empty, G.WerksEventLog);
		}

		private void SegmentsIndex_VideoSegmentDeleting(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentDeleteCancelEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnySegmentDeleting, sender, e, G.WerksEventLog);
		}

		private void SegmentsIndex_VideoSegmentDeleted(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentDeleteEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnySegmentDeleted, sender, e, G.WerksEventLog);
		}

		private void SegmentsIndex_VideoSegmentIsProtectedChanged(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnySegmentProtectedStatusChanged, sender, e, G.WerksEventLog);
		}

		private void SegmentsIndex_VideoSegmentIsUploadedOnlineChanged(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnySegmentUploadedStatusChanged, sender, e, G.WerksEventLog);
		}

		private void MediaRecordingStartingEvent(object sender, Wasatch.MediaRecordingStartingEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraMediaRecordingStartingEvent, sender, e, G.WerksEventLog);
		}

		private void MediaRecordingStartedEvent(object sender, Wasatch.MediaRecordingStartedEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraMediaRecordingStartedEvent, sender, e, G.WerksEventLog);
		}

		private void MediaRecordingMotionDetectedAlertEvent(object sender, Wasatch.MediaRecordingMotionDetectedAlertEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraMediaRecordingMotionDetectedAlertEvent, sender, e, G.WerksEventLog);
		}

		private void MediaRecordingEndedEvent(object sender, Wasatch.MediaRecordingEndedEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraMediaRecordingEndedEvent, sender, e, G.WerksEventLog);
		}

		private void AudioEnabledChangedEvent(object sender, Wasatch.BoolPropertyChangedEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraAudioEnabledChangedEvent, sender, e, G.WerksEventLog);
		}

		private void VideoFlipChangedEvent(object sender, Wasatch.BoolPropertyChangedEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraVideoFlipChangedEvent, sender, e, G.WerksEventLog);
		}

		private void VideoMirrorChangedEvent(object sender, Wasatch.BoolPropertyChangedEventArgs e)
		{
			EventHelper.FireEventAsync(AnyCameraVideoMirrorChangedEvent, sender, e, G.WerksEventLog);
		}

		private void UnsubscribeFromEvents(CCamera aCamera)
		{
			if (aCamera != null)
			{
				aCamera.OnCameraEnabledLiveChanged -= OnCameraEnabledLiveChanged;
				aCamera.OnCameraDiscoveryStatusChanged -= OnCameraDiscoveryStatusChanged;
				aCamera.OnCameraStreamingStatusChanged -= OnCameraStreamingStatusChanged;
				aCamera.OnCameraNewSegmentCreated -= OnCameraNewSegmentCreated;
				aCamera.OnCameraPtzPositionChanged -= OnCameraPtzPositionChanged;
				aCamera.OnCameraEnabledSearchChanged -= OnCameraEnabledSearchChanged;
				aCamera.OnCameraNameChanged -= OnCameraNameChanged;
				aCamera.OnAlertActionChanged -= aCamera_OnAlertActionChanged;
				aCamera.OnAlertsAreArmedStatusChanged -= aCamera_OnAlertsArmedStatusChanged;
				aCamera.OnCameraLiveVideoFramePtzPositionChanged -= aCamera_OnCameraLiveVideoFramePtzPositionChanged;
				aCamera.MediaRecordingStartingEvent -= MediaRecordingStartingEvent;
				aCamera.MediaRecordingStartedEvent -= MediaRecordingStartedEvent;
				aCamera.MediaRecordingMotionDetectedAlertEvent -= MediaRecordingMotionDetectedAlertEvent;
				aCamera.MediaRecordingEndedEvent -= MediaRecordingEndedEvent;
				aCamera.AudioEnabledChangedEvent -= AudioEnabledChangedEvent;
				aCamera.VideoFlipChangedEvent -= VideoFlipChangedEvent;
				aCamera.VideoMirrorChangedEvent -= VideoMirrorChangedEvent;

				RecordedVideo.VideoSegmentsIndex segmentsIndex = aCamera.VideoSegments;
				if (segmentsIndex != null)
				{
					segmentsIndex.VideoSegmentIsProtectedChanged -= SegmentsIndex_VideoSegmentIsProtectedChanged;
					segmentsIndex.VideoSegmentIsUploadedOnlineChanged -= SegmentsIndex_VideoSegmentIsUploadedOnlineChanged;
					segmentsIndex.VideoSegmentDeleted -= SegmentsIndex_VideoSegmentDeleted;
					segmentsIndex.VideoSegmentDeleting -= SegmentsIndex_VideoSegmentDeleting;
				}
			}
		}

		private void CCameraMgr_OnCameraObjectDestroyed(object sender, CameraMgrEventArgs e)
		{
		}

		private void OnCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
		{
			// Expected is raised to at least the detected count. bAllExpectedCamerasFound can
			// therefore never report found merely because detected overshot a stale, lower
			// expectation.
			if (u8NumCamerasExpected < u8NumCameras_Detected)
			{
				u8NumCamerasExpected = u8NumCameras_Detected;
			}

			CCamera aCamera = sender as CCamera;
			// A camera becoming undetected arms the online check for missing cameras on the normal
			// 75-second delay.
			if (aCamera != null && aCamera.IsDetected == false)
			{
				QueueCheckOnlineForMissingCameras(false);
			}

			EventHelper.FireEventAsync(OnAnyCameraDiscoveryStatusChanged, sender, e, G.WerksEventLog);
		}

		private void OnCameraStreamingStatusChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraStreamingStatusChanged != null)
			{
				OnAnyCameraStreamingStatusChanged(sender, e);
			}
		}

		private void OnCameraRecordingStatusChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraRecordingStatusChanged != null)
			{
				OnAnyCameraRecordingStatusChanged(sender, e);
			}
		}

		private void OnCameraNewSegmentCreated(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraNewSegmentCreated != null)
			{
				OnAnyCameraNewSegmentCreated(sender, e);
			}
		}

		private void OnCameraPtzPositionChanged(object sender, CCamera.PtzPositionEventArgs e)
		{
			EventHelper.FireEventAsync(OnAnyCameraPtzPositionChanged, sender, e, G.WerksEventLog);
		}

		private void OnCameraEnabledLiveChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraEnabledLiveChanged != null)
			{
				OnAnyCameraEnabledLiveChanged(sender, e);
			}
		}

		/// <summary>
		/// Toggling search for a camera can remove the last playing camera, so auto-skip is
		/// re-checked.
		/// </summary>
		private void OnCameraEnabledSearchChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraEnabledSearchChanged != null)
			{
				OnAnyCameraEnabledSearchChanged(sender, e);
			}
			Playback_CheckForAutoSkip();
		}

		private void OnCameraNameChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (OnAnyCameraNameChanged != null)
			{
				OnAnyCameraNameChanged(sender, e);
			}
		}

		/// <summary>
		/// The event reports true only when the incoming state is ready and no camera reports a
		/// card that is not ready. A null sender is allowed.
		/// </summary>
		private void OnCameraSDCardReadyChanged(object sender, CCamera.SDCardEventArgs e)
		{
			// Report ready only if every camera's SD card is ready.
			bool bAllReady = e.Ready;
			if (bAllReady)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null && aCamera.IsSDCardReady == false)
					{
						bAllReady = false;
						break;
					}
				}
			}

			EventHelper.FireEventAsync(OnAnyCameraSDCardReadyChanged, sender, new CCamera.SDCardEventArgs(bAllReady), G.WerksEventLog);
		}

		#endregion
		
		public CCameraMgr()
		{
			if (G.bWantSplashScreen)
			{
				G.WerksSplashScreen.ChangeProgressText(Properties.Resources.SplashScreenMsg_InitCameraMgr);
				G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
			}
			lock (m_CamMgrLock)
			{
				m_PersObj = PersObj.CameraMgr;
				m_InhibitCameraDiscovery_RefCount = 0;

				m_Cameras = new CCamera[C.s8MaxSyriRenCams];
				m_Lock_NewCameraAssignment = new object();
				// Removed cameras are kept in a pool three times the size of the active array so
				// they can be restored by MAC address later.
				m_DeletedCameras = new CCamera[3 * C.s8MaxSyriRenCams];

				m_bDisplayMotDetRects = true;
				m_bNewMotDetRectExcludedAreaTranslucent = false;

				m_u8NumCameras_Detected = 0;
				lock (m_Lock_CamDetected)
				{
					m_bCamDetected = new bool[C.s8MaxSyriRenCams];
					for (sbyte i = 0; i < C.s8MaxSyriRenCams; i++)
					{
						m_bCamDetected[i] = false;
					}
				}

				// Both maps have one slot more than the camera count so that camera numbers 1..max
				// index the number map directly. Slot 0 of that map is never a valid number.
				m_s8CamNum2CamIndex = new sbyte[C.s8MaxSyriRenCams + 1];
				m_s8CamIndex2CamNum = new sbyte[C.s8MaxSyriRenCams + 1];
				// Expecting one camera means that, until state is restored, all cameras count as
				// found only after the first one is detected.
				m_u8NumCamerasExpected = 1;
				m_dRecordTimeAfterMotion_Msec = C.dRecordTimeAfterMotion_MSec;
				InitializeCameraArrays();

				G.SystemEventsHandler.SessionLock += SystemEventsHandler_SessionLock;
				G.SystemEventsHandler.SessionUnlock += SystemEventsHandler_SessionUnlock;
				G.SystemEventsHandler.SessionConsoleConnect += SystemEventsHandler_SessionConsoleConnect;
				G.SystemEventsHandler.SessionConsoleDisconnect += SystemEventsHandler_SessionConsoleDisconnect;
				G.SystemEventsHandler.SessionRemoteConnect += SystemEventsHandler_SessionRemoteConnect;
				G.SystemEventsHandler.SessionRemoteDisconnect += SystemEventsHandler_SessionRemoteDisconnect;
				G.SystemEventsHandler.SessionStartScreenSaver += SystemEventsHandler_SessionStartScreenSaver;
				G.SystemEventsHandler.SessionStopScreenSaver += SystemEventsHandler_SessionStopScreenSaver;
				G.PerformingAdminAction += EventsHandler_PerformingAdminAction;
				G.PerformedAdminAction += EventsHandler_PerformedAdminAction;
				Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

				if (G.MainForm != null)
				{
					G.MainForm.OnDvssModeChanged_Phase2 += OnDvssModeChanged;
				}

				// Register the CCameraMgr_OnCameraObjectCreated() event of this class to the OnCameraObjectCreated event.
				this.OnCameraObjectCreated += new CCameraMgr.CameraObjectCreatedEvent(CCameraMgr_OnCameraObjectCreated);
				this.OnCameraObjectDestroyed += new CCameraMgr.CameraObjectDestroyedEvent(CCameraMgr_OnCameraObjectDestroyed);
				
				m_CameraNotificationInfo = new Dictionary<string, SyriRenCameraUPnPNotificationInfo>();

				this.OnAnySegmentDeleted += CCameraMgr_OnAnySegmentDeleted;

				// The timer is created with no due time, so it never fires until
				// QueueCheckOnlineForMissingCameras arms it.
				m_checkOnlineForMissingCameras = new System.Threading.Timer(CheckOnlineForMissingCamerasCallback);
			}
		}

		/// <summary>
		/// After a segment is deleted in search mode, playback moves to the next segment only if
		/// the deleted segment held the reference time and no camera's current playback segment
		/// still covers it.
		/// </summary>
		void CCameraMgr_OnAnySegmentDeleted(object sender, SyriRen.Werks.RecordedVideo.VideoSegmentEventArgs e)
		{
			if (G.MainForm.DvssMode == DvssModes.Search && 
				G.bAppTerminating == false)
			{
				long refTime = _playbackTimeManager.CurrentReferenceTime;

				// If the segment contains the current reference time, check to see if it's covered by another camera segment.
				if (e.Segment.ContainsTime(refTime))
				{
					bool unCoveredSegment = true;
					foreach (var camera in m_Cameras)
					{
						if (camera != null &&
							camera.PlaybackSegment != null &&
							camera.PlaybackSegment.ContainsTime(refTime))
						{
							unCoveredSegment = false;
							break;
						}
					}

					// If we dont have associated camera contains this segment, advance the timeline to the next clip
					if (unCoveredSegment)
					{
						G.CameraMgr.Playback_AdvanceToNextSegmentStart();
					}
				}
			}
		}

		#region Size of the camera mgr
		private Byte m_u8NumCamerasExpected;
		public Byte u8NumCamerasExpected
		{
			get { return m_u8NumCamerasExpected; }
			// Values below the current detected count are ignored silently. The expected count
			// therefore never drops below the number of cameras actually detected.
			set
			{
				lock (m_Lock_CamDetected)
				{
					if (value >= m_u8NumCameras_Detected)
					{
						m_u8NumCamerasExpected = value;
					}
				}
			}
		}

		public Byte u8NumCameraObjects
		{
			get
			{
				Byte u8Count = 0;
				for (SByte i = 0; i < C.s8MaxSyriRenCams; i++)
				{
					if (m_Cameras[i] != null)
					{
						u8Count++;
					}
				}
				return u8Count;
			}
		}

		/// <summary>
		/// Deleted entries whose MAC is active again are not counted. SaveState writes exactly the
		/// entries this count covers.
		/// </summary>
		public Byte u8NumDeletedCameraObjects
		{
			get
			{
				Byte u8Count = 0;
				for (SByte i = 0; i < (C.s8MaxSyriRenCams * 3); i++)
				{
					// check if there is a camera object in this deleted cameras array item
					CCamera deletedCam = m_DeletedCameras[i];
					if (deletedCam != null)
					{
						// check if the deleted camera is in deleted state.
						if (this.MacAddress2Camera(deletedCam.strMacAddress_Camera) == null)
						{
							u8Count++;
						}
					}
				}
				return u8Count;
			}
		}

		private Byte m_u8NumCameras_Detected;
		public Byte u8NumCameras_Detected
		{
			get
			{
				Byte u8Count;
				lock (m_Lock_CamDetected)
				{
					u8Count = m_u8NumCameras_Detected;
				}
				return u8Count;
			}
		}

		public bool bAllExpectedCamerasFound
		{
			get
			{
				bool res;
				lock (m_Lock_CamDetected)
				{
					// This is true once detected is at least expected. For example, 3 detected
					// against 2 expected is true, and 2 against 3 is false.
					res = (m_u8NumCameras_Detected >= m_u8NumCamerasExpected);
				}
				return res;
			}
		}

		private string m_strStreamingProtocol = "rtspt";

		public string StreamingProtocol
		{
			get { return m_strStreamingProtocol; }
		}

		#endregion

		#region Camera Detection

		/// <summary>
		/// This is idempotent per index: a second call for an index already marked detected changes
		/// nothing. The counter is capped at C.s8MaxSyriRenCams.
		/// </summary>
		public void SetCameraDetected(sbyte s8CamIndex)
		{
			lock (m_Lock_CamDetected)
			{
				// check if there is a detected camera now at this index.
				if (m_bCamDetected[s8CamIndex])
				{
					return;
				}

				// update the detected camera flag
				m_bCamDetected[s8CamIndex] = true;

				if (m_u8NumCameras_Detected < C.s8MaxSyriRenCams)
				{
					m_u8NumCameras_Detected++;
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "SetCameraDetected, m_u8NumCameras_Detected increased by one to {0}", m_u8NumCameras_Detected), false);
				}
			}
		}

		/// <summary>
		/// This is the mirror of SetCameraDetected. Clearing an index that is not marked only logs,
		/// and the counter never goes below 0.
		/// </summary>
		public void ClearCameraDetected(sbyte s8CamIndex)
		{
			lock (m_Lock_CamDetected)
			{
				// check if we have already cleared the detected camera flag
				if (m_bCamDetected[s8CamIndex] == false)
				{
					G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "ClearCameraDetected, m_bCamDetected is false,  s8CamIndex, {0}", s8CamIndex), false);
					return;
				}
				m_bCamDetected[s8CamIndex] = false;
	
				if (m_u8NumCameras_Detected > 0)
				{
					m_u8NumCameras_Detected--;
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "ClearCameraDetected, m_u8NumCameras_Detected decreased by one to {0}", m_u8NumCameras_Detected), false);
				}
			}
		}

		#endregion

		#region Camera Numbers

		/// <summary>
		/// The two maps are kept as exact inverses. Any index already holding the new number loses
		/// it, and any number pointing at this camera's index is freed; then both directions are
		/// written. Numbers below 1 and a null camera are ignored. The number must not exceed
		/// C.s8MaxSyriRenCams, because it is used directly as an array index.
		/// </summary>
		public void SetCameraNumber(ICamera aCamera, sbyte s8NewCamNum)
		{
			// Find the new camera number in m_s8CamIndex2CamNum[], 
			// and if found, set that to indicate "not assigned yet"

			if (s8NewCamNum < 1)
			{
				return;
			}

			if (aCamera != null)
			{
				// The camera's own number is set before the maps are touched, so lookups through
				// the camera and through the maps agree once this method returns.
				aCamera.s8CameraNumber = s8NewCamNum;

				sbyte s8CamIndex;

				for (s8CamIndex = 0; s8CamIndex < C.s8MaxSyriRenCams; s8CamIndex++)
				{
					if (m_s8CamIndex2CamNum[s8CamIndex] == s8NewCamNum)
					{
						m_s8CamIndex2CamNum[s8CamIndex] = -1;
					}
				}

				sbyte s8CamNum;
				// Clear the able entry of the used camera number
				for (s8CamNum = 1; s8CamNum <= C.s8MaxSyriRenCams; s8CamNum++)
				{
					if (m_s8CamNum2CamIndex[s8CamNum] == aCamera.s8Index)
					{
						m_s8CamNum2CamIndex[s8CamNum] = -1;
					}
				}

				m_s8CamIndex2CamNum[aCamera.s8Index] = s8NewCamNum;
				m_s8CamNum2CamIndex[s8NewCamNum] = aCamera.s8Index;
			}
		}

		/// <summary>
		/// A number counts as assigned only if it is in range and its map entry holds an index of 0
		/// or more. -1 means free.
		/// </summary>
		public bool CameraNumberIsAssigned(sbyte s8CameraNumber)
		{
			if (!IsCameraNumberValid(s8CameraNumber))
			{
				return false;
			}

			if (m_s8CamNum2CamIndex[s8CameraNumber] < 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the next available camera number.
		/// </summary>
		/// <returns>-1 if no camera number is available most likely because the numbers are saturated 
		/// </returns>
		public sbyte GetNextAvailableCameraNumber()
		{
			// Find the lowest open entry to use as the new camera number.
			for (sbyte s8Num = 1; s8Num <= C.s8MaxSyriRenCams; s8Num++)
			{
				if (!CameraNumberIsAssigned(s8Num))
				{
					return s8Num;
				}
			}

			return (sbyte)-1;
		}

		/// <summary>
		/// Entering search mode enables playback on every camera and resets each one to no file. It
		/// then jumps to the start of the newest recording, or to now if there are no recordings.
		/// </summary>
		public void OnDvssModeChanged(DvssModes NewMode)
		{
			if (NewMode == DvssModes.Search)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null)
					{
						aCamera.bEnabled_Playback = true;
						aCamera.PB_State = CCamera.PlaybackState.State_NoFile;
					}
				}
				RecordedVideo.VideoSegment latestSegment;
				Playback_GetMostRecentRecording(out latestSegment);

				if (latestSegment == null)
				{
					G.TimeLine.GoToNow();
				}
				else
				{
					Playback_SetToTime(latestSegment.StartTime.ToFileTime());
					G.TimeLine.SetCursorTime(latestSegment.StartTime);
				}
			}
		}

		/// <summary>
		/// Manually changes the camera number for a camera.
		/// This will swap the camera numbers if we find the new camera number in use.
		/// </summary>
		/// <param name="CameraToChange">Camera that wants to change its camera number.</param>
		/// <param name="s8NewCamNum">The new camera number to change to.</param>
		public void ChangeCameraNumber(ICamera CameraToChange, sbyte s8NewCamNum)
		{
			// A number of 0 means "ask the user". If the dialog is cancelled, the number stays
			// equal to the current one, and the no-change check below returns.
			if (s8NewCamNum == 0)
			{
				s8NewCamNum = CameraToChange.s8CameraNumber;
				// Prompt user to select new camera number
    			using (var cameraNumberForm = new CChangeCameraNumberForm())
    			{
					// The spinner is capped at the number of camera objects, so a user can only
					// pick a number that already belongs to some camera, or their own.
					cameraNumberForm.SetSpinMax(this.u8NumCameraObjects);
    				cameraNumberForm.SetCameraToChange(CameraToChange);
    				if (System.Windows.Forms.DialogResult.OK == cameraNumberForm.ShowDialog(G.MainForm.FormInstance))
    				{
    					s8NewCamNum = cameraNumberForm.GetNewCameraNumber();
    				}
				}
			}
			if (CameraToChange.s8CameraNumber == s8NewCamNum)
			{
				// no change
				return;
			}
			sbyte s8OldCamNum = CameraToChange.s8CameraNumber;

			// Find if the new camera number to usee matches a valid camera
			CCamera existingCamera = this.CameraNumber2Camera(s8NewCamNum);

			// Sets the new and old camera number and saves in the preferences
			SetCameraNumber(CameraToChange, s8NewCamNum);

			// If the new camera number was already assigned to another camera, change it to the old camera number
			SetCameraNumber(existingCamera, s8OldCamNum);

			// Notify callers that the camera numbers for 2 cameras changed
			OnAnyCameraNumberChanged?.Invoke(CameraToChange, null);
		}

		#endregion

		#region Camera Name

		public string DefaultCameraName
		{
			get { return ""; }
		}

		#endregion

		public event EventHandler OnClearCameraObjectsComplete;

		/// <summary>
		/// Only cameras that are not undetected are cleared asynchronously and counted. The count
		/// starts at one, held by this loop until every camera is counted, so completions arriving
		/// meanwhile cannot bring it to zero early. Completion runs here if none are still waiting
		/// then; otherwise it runs from the last clear-complete callback.
		/// </summary>
		public void ClearCameraObjects()
		{
			// Find the total number of cameras that we are waiting for to finish clearing before we think we're done.
			m_s8NumCamerasWaitingForClear = 1;
			string camList = "";
			for (SByte i = 0; i < C.s8MaxSyriRenCams; i++)
			{
				CCamera aCamera = m_Cameras[i];
				if (aCamera != null &&
					 aCamera.DiscoveryState != CCamera.DiscovState.NotDetected)
				{
					// The handler is attached before UPnPDetected_Clear is called, so a completion
					// raised synchronously inside that call is still counted.
					aCamera.OnUPnPDetected_ClearComplete += new EventHandler(aCamera_OnUPnPDetected_ClearComplete);
					Interlocked.Increment(ref m_s8NumCamerasWaitingForClear);
					camList += aCamera.s8CameraNumber + ", ";
					aCamera.UPnPDetected_Clear();
				}
			}

			if (Interlocked.Decrement(ref m_s8NumCamerasWaitingForClear) == 0)
			{
				ClearCameraObjects_Complete();
			}
			else
			{
				camList = camList.TrimEnd(", ".ToCharArray());	// strip off last comma
				G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Waiting for UPnP Detected Clear for cameras: {0}", camList), false);
			}
		}

		/// <summary>
		/// Each camera detaches itself when its completion arrives. The decrement is interlocked
		/// because completions arrive on different threads; completion runs when the last awaited
		/// camera reports.
		/// </summary>
		void aCamera_OnUPnPDetected_ClearComplete(object sender, EventArgs e)
		{
			CCamera aCamera = (CCamera)sender;
			aCamera.OnUPnPDetected_ClearComplete -= new EventHandler(aCamera_OnUPnPDetected_ClearComplete);
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, UPnP Detected Clear complete, /H{1}", aCamera.s8CameraNumber, aCamera.s8Index), false);

			if (Interlocked.Decrement(ref m_s8NumCamerasWaitingForClear) == 0)
			{
				G.MsgToEventLog("UPnP Detected Clear received by all cameras", false);
				ClearCameraObjects_Complete();
			}
		}

		/// <summary>
		/// Completion clears every camera object, moving each to the deleted pool. Window layout is
		/// recomputed only if the application is not shutting down.
		/// </summary>
		void ClearCameraObjects_Complete()
		{
			InitializeCameraArrays();
			if (G.bAppTerminating == false)
			{
				G.WindowMgr.PickBestWindowLayoutForNumberOfCameras();
				G.WindowMgr.ComputeWindowAssignmentsForActiveLayout(true);
			}
			if (OnClearCameraObjectsComplete != null)
			{
				OnClearCameraObjectsComplete(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Camera objects are cleared first, because ClearCameraObject looks cameras up through the
		/// index array and the number map before they are reset.
		/// </summary>
		private void InitializeCameraArrays()
		{
			sbyte s8Idx;
			// initialize the camera object
			for (s8Idx = 0; s8Idx < C.s8MaxSyriRenCams; s8Idx++)
			{
				ClearCameraObject(s8Idx);
			}

			// initialize the camera index array
			for (s8Idx = 0; s8Idx < C.s8MaxSyriRenCams; s8Idx++)
			{
				lock (m_CamMgrLock)
				{
					m_Cameras[s8Idx] = null;
					m_s8CamNum2CamIndex[s8Idx] = -1;
					m_s8CamIndex2CamNum[s8Idx] = -1;
					lock (m_Lock_CamDetected)
					{
						m_bCamDetected[s8Idx] = false;
					}
				}
			}
			// After the loop the index equals C.s8MaxSyriRenCams. This clears the extra last slot
			// of the number map, which holds the highest camera number.
			m_s8CamNum2CamIndex[s8Idx] = -1;
		}


		/// <summary>
		/// The order is: wait for shutdown outside the lock; under the lock, deactivate,
		/// unsubscribe and unmap; then park the camera in the deleted pool; finally stop its
		/// stream. A missing object is logged only after main-form initialisation, because startup
		/// clears empty slots routinely.
		/// </summary>
		public void ClearCameraObject(sbyte s8CamIndex)
		{
			CCamera aCamera = this.CameraIndex2Camera(s8CamIndex);

			if (aCamera == null)
			{
				if (G.MainForm != null && G.MainForm.bInitComplete)
				{
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "ClearCameraObject called for index {0}, but the camera object was null", s8CamIndex), true);
				}
				return;
			}

			aCamera.WaitForCameraShutdown();

			lock (m_CamMgrLock)
			{
				aCamera.Deactivate();
				UnsubscribeFromEvents(aCamera);
				m_Cameras[s8CamIndex] = null;
				// Cameras without a number carry -1 and have no entry in the number map to clear.
				if (aCamera.s8CameraNumber > 0)
				{
					m_s8CamNum2CamIndex[aCamera.s8CameraNumber] = -1;
				}
				m_s8CamIndex2CamNum[s8CamIndex] = -1;

				if (OnCameraObjectDestroyed != null)
				{
					EventHelper.FireEventAsync(OnCameraObjectDestroyed, this, new CameraMgrEventArgs(aCamera), G.WerksEventLog);
				}
			}
			// The camera is stamped with the current time and replaces any older deleted copy with
			// the same MAC. If the pool is full, the alert settings of the entry it displaces are
			// deleted.
			MoveCameraToDeletedCameras(aCamera, DateTime.Now.Ticks, true, true, true);

			aCamera.StopVideoStreamAsync();
		}

		/// <summary>
		/// The slot is chosen in this order: an existing entry with the same MAC, then the first
		/// empty slot, then the entry with the oldest deletion time. The camera's number becomes -1
		/// and its timestamp is set even when the method returns early because overwriting was not
		/// allowed.
		/// </summary>
		private void MoveCameraToDeletedCameras(CCamera aCamera, long deletionTimeStamp, bool overwriteIfAlreadyThere, bool deleteAlertSettings, bool log)
		{
			if (deletionTimeStamp < 0)
			{
				// Negative deletion timestamp means that the camera is really the missing camera
				// So grant a new deletion timestamp with a current timestamp
				deletionTimeStamp = DateTime.Now.Ticks;
			}
			aCamera.s64DeletionTimeStamp = deletionTimeStamp;

			sbyte oldCameraNum = aCamera.s8CameraNumber;
			aCamera.s8CameraNumber = -1;

			// First, search the deleted cameras for the camera.  If found, overwrite
			// this deleted camera with the old save's copy of the camera, which matches with MAC.
			sbyte s8NewDelCamIndex = -1;

			CCamera existingDeletedCamera = null;
			for (sbyte s8DeletedIdx = 0; s8DeletedIdx < 3 * C.s8MaxSyriRenCams; s8DeletedIdx++)
			{
				existingDeletedCamera = m_DeletedCameras[s8DeletedIdx];

				if (existingDeletedCamera != null &&
				    existingDeletedCamera.strMacAddress_Camera == aCamera.strMacAddress_Camera)
				{
					if (overwriteIfAlreadyThere == false)
					{
						// A MAC that is already parked keeps its existing entry when overwriting
						// is off. Restoring state relies on this so it does not replace an entry
						// loaded earlier.
						return;
					}
					s8NewDelCamIndex = s8DeletedIdx;
					break;
				}
			}

			// Next, if camera wasn't found in deleted cameras, find first open deleted cameras array index.
			if (s8NewDelCamIndex < 0)
			{
				for (sbyte s8DeletedIdx = 0; s8DeletedIdx < 3 * C.s8MaxSyriRenCams; s8DeletedIdx++)
				{
					existingDeletedCamera = m_DeletedCameras[s8DeletedIdx];

					if (existingDeletedCamera == null)
					{
						s8NewDelCamIndex = s8DeletedIdx;
						break;
					}
				}
			}

			// Third, if there is no open deleted cameras array index, find oldest
			// deleted camera in the array, and overwrite that.
			if (s8NewDelCamIndex < 0)
			{
				s8NewDelCamIndex = this.GetOldestDeletedCameraIndex();
				if (IsDeletedCameraIndexValid(s8NewDelCamIndex))
				{
					existingDeletedCamera = m_DeletedCameras[s8NewDelCamIndex];
					if (existingDeletedCamera != null)
					{
						if (log)
						{
							G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Deleting cam {0}, had to trash cam {1} in deleted cameras array", aCamera.strMacAddress_Camera, existingDeletedCamera.strMacAddress_Camera), false);
						}
						if (deleteAlertSettings)
						{
							SyriRen.Werks.Alerts.AlertsManager.DeleteCameraAlertSettings(existingDeletedCamera.strMacAddress_Camera);
						}
					}
				}
			}

			if (IsDeletedCameraIndexValid(s8NewDelCamIndex))
			{
				if (log)
				{
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Saving camera {0} with name {1} and number {2} as deleted index {3}", aCamera.strMacAddress_Camera, aCamera.strAssignedName, oldCameraNum, s8NewDelCamIndex), false);
				}
				m_DeletedCameras[s8NewDelCamIndex] = aCamera;
			}
			else
			{
				// shouldn't get here
				if (log)
				{
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0} ({1}), didn't find spot in deleted cameras array for camera.", oldCameraNum, aCamera.strMacAddress_Camera), true);
				}
			}
		}

		/// <summary>
		/// An empty slot is returned first. Otherwise the slot with the smallest positive deletion
		/// time is returned. Entries with a time of 0 or less are never picked, so if none
		/// qualifies the result is -1.
		/// </summary>
		private sbyte GetOldestDeletedCameraIndex()
		{
			long leastTimeStamp = DateTime.Now.Ticks;
			sbyte oldestIndex = -1;
			for (sbyte deletedIdx = 0; deletedIdx < 3 * C.s8MaxSyriRenCams; deletedIdx++)
			{
				CCamera existingDeletedCamera = m_DeletedCameras[deletedIdx];
				if (existingDeletedCamera == null)
				{
					return deletedIdx;		// first available space
				}

				long deletionTimeStamp = existingDeletedCamera.s64DeletionTimeStamp;
				if (deletionTimeStamp > 0 &&
				    deletionTimeStamp < leastTimeStamp)
				{
					leastTimeStamp = deletionTimeStamp;
					oldestIndex = deletedIdx;
				}
			}
			
			return oldestIndex;	
		}

		/// <summary>
		/// Removal of a single index goes through the same path as removing a list, including the
		/// privilege check.
		/// </summary>
		public void RemoveCamera(sbyte s8CamIndex)
		{
			var aCamera = CameraIndex2Camera(s8CamIndex);
			RemoveCamerasCore(new List<CCamera> { aCamera });
		}

		public void RemoveCameras(IList<CCamera> camerasToRemove)
		{
			if (camerasToRemove == null || camerasToRemove.Count == 0)
			{
				return;
			}
			RemoveCamerasCore(camerasToRemove);
		}

		private void RemoveCamerasCore(IList<CCamera> camerasToRemove)
		{
			// A failed privilege prompt leaves every camera and its live video untouched, because
			// it returns before anything is stopped.
			if (G.HasPrivileges(Properties.Resources.PasswordAuthenticationReason_RemoveCamera) == false)
			{
				return;
			}

			// Stop the viewing of the live video since we are removing the camera(s)
			StopAllCameraLiveVideo(true);

			// Cameras are removed from the end of the list backwards. Each pass holds a discovery
			// inhibit reference, so discovery cannot re-add a camera while its object is being
			// torn down. The reference is released at the end of the same pass, even when the
			// entry is null.
			for (var i = camerasToRemove.Count - 1; i >= 0; i--)
			{
				G.CameraMgr.InhibitCameraDiscovery_AddRef();
				CCamera aCamera = camerasToRemove[i];
				if (aCamera != null)
				{
					sbyte s8CamIndex = aCamera.s8Index;
					sbyte oldCameraNumber = aCamera.s8CameraNumber;
					// Clearing UPnP detection comes before stopping the stream and clearing the
					// object, so the camera's monitor stops reacting before its resources go away.
					aCamera.UPnPDetected_Clear(); //Shutdown the monitor thread before destroying resources
					aCamera.StopVideoStreamAsync();
					ClearCameraObject(s8CamIndex);

					// Consolidate the camera numbers
					ConsolidateCameraNumbers();
					// The event carries the number the camera had before removal, because
					// ClearCameraObject has already reset the camera's own number to -1.
					EventHelper.FireEventAsync(OnAnyCameraRemoved, this, new CameraRemovedEventArgs(aCamera, oldCameraNumber), G.WerksEventLog);
				}
				G.CameraMgr.InhibitCameraDiscovery_RemoveRef();
			}

			// SD card readiness has been removed, treat the SD Card as always ready.
			this.OnCameraSDCardReadyChanged(null, new CCamera.SDCardEventArgs(true));

			// Window assignments are recomputed once, after all removals. Only cameras that are
			// detected and ready get their stream restarted, because StopAllCameraLiveVideo
			// stopped every one of them.
			G.WindowMgr.ComputeWindowAssignmentsForActiveLayout(true);
			foreach (CCamera c in m_Cameras)
			{
				if(c != null && c.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
				{
					c.StartVideoStream(0);
				}
			}
		}
		#region Discovery Processing

		private object m_Lock_CamDetected = new object();

		public bool bInhibitCameraDiscovery
		{
			get
			{
				return m_InhibitCameraDiscovery_RefCount > 0;
			}
		}

		/// <summary>
		/// This is a counted inhibit. Discovery stays inhibited until every AddRef has been matched
		/// by a RemoveRef.
		/// </summary>
		public void InhibitCameraDiscovery_AddRef()
		{
			Interlocked.Increment(ref m_InhibitCameraDiscovery_RefCount);
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr:  incremented m_InhibitCameraDiscovery_RefCount to {0}", m_InhibitCameraDiscovery_RefCount), false);
		}

		public void InhibitCameraDiscovery_RemoveRef()
		{
			Interlocked.Decrement(ref m_InhibitCameraDiscovery_RefCount);
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr:  decremented m_InhibitCameraDiscovery_RefCount to {0}", m_InhibitCameraDiscovery_RefCount), false);
		}

		private System.Threading.Timer m_checkOnlineForMissingCameras;
		private int m_checkOnlineForMissingCamerasRepeat;

		private readonly int _checkOnlineForMissingCamerasCountDownMs = 75 * C.s32_1MS_Per_Second;
		private readonly int _checkOnlineForMissingCamerasCountDownSoonMs = 5 * C.s32_1MS_Per_Second;
		private readonly int _checkOnlineForMissingCamerasRepeatMax = 3;

		public void QueueCheckOnlineForMissingCameras(bool doFirstCheckSooner)
		{
			// Callback will happen 75 seconds from now.
			if (doFirstCheckSooner)
			{
				m_checkOnlineForMissingCameras.Change(_checkOnlineForMissingCamerasCountDownSoonMs, -1);
			}
			else
			{
				m_checkOnlineForMissingCameras.Change(_checkOnlineForMissingCamerasCountDownMs, -1);
			}
			Interlocked.Exchange(ref m_checkOnlineForMissingCamerasRepeat, _checkOnlineForMissingCamerasRepeatMax);
		}

		private void CheckOnlineForMissingCamerasCallback(object state)
		{
			SyriRenCultureManager.SetThreadCulture();

			try
			{
				// Stop the timer, search for missing cameras if not all expected cameras are found,
				// and re-arm the timer until the repeat counter is exhausted.
				if (G.bAppTerminating == false)
				{
					// The timer is stopped first so that a slow online query cannot overlap the
					// next tick. It is re-armed below only while repeats remain.
					m_checkOnlineForMissingCameras.Change(Timeout.Infinite, Timeout.Infinite);

					if (bAllExpectedCamerasFound == false)
					{
						// The online lookup runs only while fewer cameras are detected than
						// expected. A tick with everything found still uses up a repeat.
						UpdateDeviceSearchUsingOnlineInfo();
					}
					// The repeat counter is reset to 3 on each queue request. Each callback
					// decrements it and re-arms only while the result is above zero: 3→2 re-arm,
					// 2→1 re-arm, 1→0 stop. So one queue request gives at most three online
					// checks: the first after 5 or 75 seconds, the rest 75 seconds apart.
					if (Interlocked.Decrement(ref m_checkOnlineForMissingCamerasRepeat) > 0)
					{
						m_checkOnlineForMissingCameras.Change(_checkOnlineForMissingCamerasCountDownMs, Timeout.Infinite);
					}
				}
			}
			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Unexpected exception: {2}.", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, ex));
			}
		}

		private Calbelia.Brarenia.MeldeTo.IMeldeToStringList m_deviceIdAndIpAddressListToFind;
		private bool m_updatingDeviceSearchUsingOnlineInfo;

		public void UpdateDeviceSearchUsingOnlineInfo()
		{
			// A second call while one is running returns at once. The flag is cleared in the
			// finally block, so an exception does not leave the search blocked.
			if (m_updatingDeviceSearchUsingOnlineInfo)
			{
				// Already doing work in a different thread, nothing to do.
				return;
			}

			try
			{
				m_updatingDeviceSearchUsingOnlineInfo = true;

				// Stop search if there is a current one going on - too much interop knowledge to stop and start again.
				if (m_deviceIdAndIpAddressListToFind != null)
				{
					var client = Wasatch.DormeRaManager.Client;
					client.DeviceManager.StopDeviceSearch(DeviceSearchType.Ids, m_deviceIdAndIpAddressListToFind);
					m_deviceIdAndIpAddressListToFind = null;
				}

				// A fresh list is built on every call. The previous list was either handed to
				// StopDeviceSearch above or set to null.
				WelreRexUtil.CreateMeldeToStringList(false, out m_deviceIdAndIpAddressListToFind);

				var onlineDeviceSites = G.RemoteViewing.GetCamerasBySite();
				foreach (var onlineDeviceKey in onlineDeviceSites.Keys)
				{
					// Get camera from local cache so we can see if it's being discovered (found) locally.
					var camera = G.CameraMgr.MacAddress2Camera(onlineDeviceKey);
					// Only cameras that already have a local object but are not detected locally
					// are searched for. Online entries with no local camera, or with no internal
					// IP address, are ignored.
					if (camera != null &&
						camera.IsDetected == false) // Not already found locally, go check online for more information.
					{
						NameValueCollection cameraInfo;
						onlineDeviceSites.TryGetValue(onlineDeviceKey, out cameraInfo);
						if (cameraInfo != null)
						{
							var ipAddress = cameraInfo.Get("InternalIPAddress");
							if (string.IsNullOrEmpty(ipAddress) == false)
							{
								var isOnlineString = cameraInfo.Get("IsOnline");
								var oldIpAddress = camera.strIPAddress;
								var ipAddressChanged = oldIpAddress != ipAddress;
								// The camera's cached IP address is replaced with the online one
								// before the search starts, whether or not it changed.
								camera.strIPAddress = ipAddress;
								// Each search entry has the form "<camera MAC>|<IP address>".
								m_deviceIdAndIpAddressListToFind.Add(string.Format(CultureInfo.InvariantCulture, "{0}|{1}", camera.strMacAddress_Camera, ipAddress));

								if (ipAddressChanged)
								{
									G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "{0}: Online has different IP Address for camera {1} ({2}). Local cached IP address is {3} and online IP address is {4}. Using {4} now (IsOnline: {5}).",
										MethodBase.GetCurrentMethod().Name, 
										camera.strAssignedName, camera.strMacAddress_Camera, 
										oldIpAddress, 
										ipAddress, 
										isOnlineString));
								}
							}
						}
					}

				}
				// The search starts only when at least one camera was queued. Otherwise the list
				// is dropped, so the next call does not try to stop a search that never started.
				if (m_deviceIdAndIpAddressListToFind.Count > 0)
				{
					var client = Wasatch.DormeRaManager.Client;
					client.DeviceManager.StartDeviceSearch(DeviceSearchType.Ids, m_deviceIdAndIpAddressListToFind);
				}
				else
				{
					m_deviceIdAndIpAddressListToFind = null;
				}
			}
			catch (Exception ex)
			{
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Exception getting online camera info: {2}.", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, ex));
			}
			finally
			{
				m_updatingDeviceSearchUsingOnlineInfo = false;
			}
		}

		#endregion

		#region Camera Number Consolidation

		// Consolidate the camera numbers so that they are always sequentially assigned starting with 1
		public void ConsolidateCameraNumbers()
		{
			sbyte s8CurCamNum = 1;
			bool b8WeAreDone = false;

			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Consolidating camera numbers"), false);

			do
			{
				CCamera aCamera = this.CameraNumber2Camera(s8CurCamNum);

				sbyte s8NextCamNum = (sbyte)(s8CurCamNum + 1);
				CCamera aNextCamera = GetNextCameraNumberStartingAt(s8NextCamNum);

				if ((aCamera == null && aNextCamera == null) ||
				    (aCamera != null && aNextCamera == null))
				{
					b8WeAreDone = true;
				}
				else if (aCamera == null &&
				         aNextCamera != null)
				{
					SetCameraNumber(aNextCamera, s8CurCamNum);
				}
				else if (aCamera != null &&
				         aNextCamera != null &&
				         aNextCamera.s8CameraNumber > s8NextCamNum)
				{
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Changing NextCam to CamNum {0}", s8NextCamNum), false);
					SetCameraNumber(aNextCamera, s8NextCamNum);
				}
				s8CurCamNum++;
				if (s8CurCamNum >= C.s8MaxSyriRenCams)
				{
					b8WeAreDone = true;
				}
			}
			while (b8WeAreDone == false);
		}

		private CCamera GetNextCameraNumberStartingAt(sbyte s8StartCamNumber)
		{
			if ((s8StartCamNumber > C.s8MaxSyriRenCams) || (s8StartCamNumber < 0))
			{
				return null;
			}

			for (sbyte s8CamNum = s8StartCamNumber; s8CamNum <= C.s8MaxSyriRenCams; s8CamNum++)
			{
				CCamera aCamera = this.CameraNumber2Camera(s8CamNum);
				if (aCamera != null)
				{
					return aCamera;
				}
			}
			return null;
		}

		#endregion

		
		#region Camera Management
		/// <summary>
		/// This is a check-lock-check. The first lookup and the capacity test run without the
		/// creation lock. The lookup is repeated under the lock, so two threads adding the same MAC
		/// end up with one object. A deleted copy with the same MAC is restored before a new object
		/// is made.
		/// </summary>
		public CCamera GetOrAddCamera(string macAddress)
		{
			CCamera camera = this.MacAddress2Camera(macAddress);
			if (camera == null)
			{
				if (u8NumCameraObjects >= C.s8MaxSyriRenCams)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, ">>>>> Failed to add camera {0} to the active camera list (Camera number:{1} - already {2} cameras are added to the commnader).", macAddress, u8NumCameraObjects, C.s8MaxSyriRenCams));
					return null;
				}
				lock (m_Lock_NewCameraAssignment)
				{
					camera = this.MacAddress2Camera(macAddress);
					if (camera == null)
					{
						camera = TryToUndeleteCamera(macAddress);
						if (camera == null)
						{
							camera = CreateNewCameraObjectInActiveArray(macAddress);
						}
					}
				}
			}
			if (camera != null)
			{
				// A deletion timestamp of -1 marks the camera as active.
				// MoveCameraToDeletedCameras replaces negative stamps with the current time.
				camera.s64DeletionTimeStamp = -1;
				camera.Activate();
				G.WerksEventLog.Write(string.Format(CultureInfo.InvariantCulture, ">>>>> Succeeded to add camera {0} to the active camera list", macAddress));
			}
			else
			{
				G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, ">>>>> Failed to add camera {0} to the active camera list ({1} active camera objects already in array).", macAddress, u8NumCameraObjects));
			}
			return camera;
		}

		/// <summary>
		/// A deleted camera is restored only if both a free camera number and a free array index
		/// exist. Otherwise its entry stays in the pool, null is returned, and the caller creates a
		/// fresh object instead.
		/// </summary>
		private CCamera TryToUndeleteCamera(string macAddress)
		{
			for (sbyte delIdx = 0; delIdx < C.s8MaxSyriRenCams * 3; delIdx++)
			{
				lock (m_CamMgrLock)
				{
					CCamera aCamera = m_DeletedCameras[delIdx];
					if (aCamera != null &&
					    aCamera.strMacAddress_Camera == macAddress)
					{
						sbyte s8NewCamNum = this.GetNextAvailableCameraNumber();
						if (s8NewCamNum >= 1)
						{
							// camera number to use is available
							// so make sure we have an available object index to use
							sbyte freeCamIdx = 0;
							for (freeCamIdx = 0; freeCamIdx < C.s8MaxSyriRenCams; freeCamIdx++)
							{
								if (m_Cameras[freeCamIdx] == null)
								{
									break;
								}
							}
							if (freeCamIdx < C.s8MaxSyriRenCams)
							{
								aCamera.s8Index = freeCamIdx;
								// A restored camera gets a new index and the lowest free number,
								// not the ones it had before deletion. Live viewing is turned back
								// on.
								aCamera.bEnabled_Live = true;
								m_Cameras[freeCamIdx] = aCamera;
								m_DeletedCameras[delIdx] = null;
								aCamera.s64DeletionTimeStamp = -1;
								this.SetCameraNumber(aCamera, s8NewCamNum);
								G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Restoring deleted cam {0} with name {1} from deleted index {2} to index {3}, with cam num {4}", aCamera.strMacAddress_Camera, aCamera.strAssignedName, delIdx, aCamera.s8Index, aCamera.s8CameraNumber), false);
								EventHelper.FireEventAsync(OnCameraObjectCreated, this, new CameraMgrEventArgs(aCamera), G.WerksEventLog);
								// Don't call aCamera.HasBeenDiscovered(), because aCamera.RestoreState() has been called
								// by DormeRaManager.InitialLoadOfSitesAndCameras()
								if (aCamera.IsDetected)
								{
									EventHelper.FireEventAsync(OnAnyCameraDiscoveryStatusChanged, aCamera, new CCamera.CameraEventArgs(null, null), G.WerksEventLog);
								}
								return aCamera;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A slot is reused if it is empty, in which case a new object is built and counts as first
		/// seen, or if it holds an object without a valid MAC, which does not count as first seen.
		/// Cameras with valid MACs are never overwritten; with no such slot, null is returned.
		/// </summary>
		private CCamera CreateNewCameraObjectInActiveArray(string strMacAddress)
		{
			bool bFirstTimeThisPhysicalCameraHasBeenSeen = false;

			sbyte s8CamIndex;
			CCamera aCamera = null;
			for (s8CamIndex = 0; s8CamIndex < C.s8MaxSyriRenCams; s8CamIndex++)
			{
				lock (m_CamMgrLock)
				{
					aCamera = m_Cameras[s8CamIndex];
					if (aCamera == null)
					{
						aCamera = new CCamera(s8CamIndex);
						if (aCamera != null)
						{
							m_Cameras[s8CamIndex] = aCamera;
							// Because there was no existing camera object for this camera,
							// this is the first time this physical camera has been discovered.
							bFirstTimeThisPhysicalCameraHasBeenSeen = true;
						}
						break;
					}
					if (G.IsValidMA(aCamera.strMacAddress_Camera) == false)
					{
						// Because there is an existing camera object avaiable to hold this camera,
						// this is *NOT* the first time this physical camera has been discovered.
						break;
					}
				}
			}
			if (aCamera != null &&
				s8CamIndex < C.s8MaxSyriRenCams)
			{
				aCamera.strMacAddress_Camera = strMacAddress;
				sbyte s8CamNum = this.GetNextAvailableCameraNumber();
				// With no free number, the camera stays unnumbered (-1) but is still activated and
				// announced.
				if (s8CamNum >= 1)
				{
					this.SetCameraNumber(aCamera, s8CamNum);
				}
				aCamera.Activate();

				if (bFirstTimeThisPhysicalCameraHasBeenSeen)
				{
					EventHelper.FireEventAsync(OnCameraObjectCreated, this, new CameraMgrEventArgs(aCamera), G.WerksEventLog);
				}
				// This event will be fired even if the object isn't new, but the physical camera hasn't been
				// discovered since the last time the system was run.
				EventHelper.FireEventAsync(OnCameraObjectCreated_FirstTime, this, new CameraMgrEventArgs(aCamera), G.WerksEventLog);

				// Let CCamera::HasBeenDiscovered() know that it's a first time discovery.  When
				// UPnPDetected_Found() is called for this newly initialized camera object, it will be detected as first time
				// because any deleted camera object with matching MAC address will have an old save network parameter set.
				aCamera.bFirstTimeDiscovery = true;

				return aCamera;
			}
			return null;
		}

		public string CameraNumber2MacAddress(sbyte s8CamNumber)
		{
			CCamera aCamera = this.CameraNumber2Camera(s8CamNumber);
			if (aCamera == null)
			{
				// An unknown or unassigned number yields the text "None", not null.
				return "None";
			}
			return aCamera.strMacAddress_Camera;
		}

		/// <summary>
		/// Get the camera object from the given deleted cameras array index.
		/// </summary>
		public CCamera GetDeletedCameraObject(sbyte s8CamIndex)
		{
			// The valid range is 0 to 3 × C.s8MaxSyriRenCams − 1. Anything outside it returns null.
			if ((s8CamIndex < 0) || (s8CamIndex >= 3 * C.s8MaxSyriRenCams))
			{
				return null;
			}
			return m_DeletedCameras[s8CamIndex];
		}

		/// <summary>
		/// Get a copy of the deleted camera collection that is in the system now.
		/// will return an empty collect if there's no camera active in the array.
		/// </summary>
		/// <returns>copy of the camera collection</returns>
		public CCameraCollection GetDeletedCameraCollectionCopy()
		{
			var aCopiedCollection = new CCameraCollection();

			foreach (var cam in m_DeletedCameras)
			{
				if (cam != null && 
				    string.IsNullOrEmpty(cam.strMacAddress_Camera) == false)
				{
					aCopiedCollection.Add(cam);
				}
			}

			return aCopiedCollection;
		}

		/// <summary>
		/// Get a copy of the camera collection that is in the system now.
		/// will return an empty collect if there's no camera active in the array.
		/// </summary>
		/// <returns>copy of the camera collection</returns>
		public CCameraCollection GetCameraCollectionCopy()
		{
			var aCopiedCollection = new CCameraCollection();

			foreach (var cam in m_Cameras)
			{
				if (cam != null &&
				    string.IsNullOrEmpty(cam.strMacAddress_Camera) == false)
				{
					aCopiedCollection.Add(cam);
				}
			}

			return aCopiedCollection;
		}

		#endregion

		public CCamera CameraIndex2Camera(sbyte s8CameraIndex)
		{
			if (s8CameraIndex >= C.s8MaxSyriRenCams)
			{
				return null;
			}
			lock (m_CamMgrLock)
			{
				return m_Cameras[s8CameraIndex];
			}
		}

		/// <summary>
		/// Numbers outside 1..max, and numbers mapped to -1, return null.
		/// </summary>
		public CCamera CameraNumber2Camera(sbyte s8CamNumber)
		{
			if (IsCameraNumberValid(s8CamNumber))
			{
				sbyte s8CamIndex = m_s8CamNum2CamIndex[s8CamNumber];
				if (s8CamIndex >= 0)
				{
					lock (m_CamMgrLock)
					{
						return m_Cameras[s8CamIndex];
					}
				}
			}
			return null;
		}

		ICamera ICameraManager.CameraNumber2Camera(sbyte s8CamNumber)
		{
			return this.CameraNumber2Camera(s8CamNumber);
		}

		/// <summary>
		/// Invalid IP strings return null without scanning. The first camera with an equal address
		/// wins.
		/// </summary>
		public CCamera IpAddress2Camera(string strIpAddress)
		{
			if (G.IsValidIP(strIpAddress) == false)
			{
				return null;
			}
			lock (m_CamMgrLock)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null &&
					    aCamera.strIPAddress == strIpAddress)
					{
						return aCamera;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Invalid MAC strings return null without taking the lock.
		/// </summary>
		public CCamera MacAddress2Camera(string strMacAddress)
		{
			if (G.IsValidMA(strMacAddress) == false)
			{
				return null;
			}
			lock (m_CamMgrLock)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null &&
					    aCamera.strMacAddress_Camera == strMacAddress)
					{
						return aCamera;
					}
				}
			}
			return null;
		}

		ICamera ICameraManager.MacAddress2Camera(string strMacAddress)
		{
			return this.MacAddress2Camera(strMacAddress);
		}

		#region Playback Support

		/// <summary>
		/// Gets the next camera segment starting after the play head and ensures that the next segment is not pending download and 
		/// that it is not contained within the current camera segment
		/// </summary>
		public void Playback_GetNextSegmentStartingAfter(long s64Time, out RecordedVideo.VideoSegment NextSeg)
		{
			// The search starts bounded by now, so segments starting in the future are ignored.
			// Only enabled cameras shown in a window take part. For each camera the walk moves
			// forward past segments pending download. It stops at the first usable segment earlier
			// than the best so far, or once it passes a segment later than the best.
			long SmallestFiletime = DateTime.Now.ToFileTime();
			NextSeg = null;

			DateTime PlaybackTime = DateTime.FromFileTime(s64Time);

			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null &&
					aCamera.bEnabled_Playback == true &&
					aCamera.VideoSegments != null &&
					G.WindowMgr.Camera2Window(aCamera) != null)
				{
					DateTime StartQueryTime = PlaybackTime;
					RecordedVideo.VideoSegment ThisCameraNextSeg = null;
					do
					{
						ThisCameraNextSeg = aCamera.VideoSegments.FindEarliestAfter(StartQueryTime);
						if (ThisCameraNextSeg != null)
						{
							// The segment may need to be downloaded, and it should be skipped for now.
							if (!ThisCameraNextSeg.PendingDownload && ThisCameraNextSeg.StartFileTime < SmallestFiletime)
							{
								SmallestFiletime = ThisCameraNextSeg.StartFileTime;
								NextSeg = ThisCameraNextSeg;
								break;
							}
							if (NextSeg != null && NextSeg.StartTime < ThisCameraNextSeg.StartTime)
							{
								break;
							}
							// Continuing from the end of a skipped segment keeps the next query
							// from returning the same segment again.
							StartQueryTime = ThisCameraNextSeg.EndTime;
						}
					} while (ThisCameraNextSeg != null);
				}
			}
		}

		public void Playback_GetMostRecentRecording(out RecordedVideo.VideoSegment mostRecentSegment)
		{
			RecordedVideo.VideoSegment currSegment = null;
			RecordedVideo.VideoSegment latestSegment = null;

			foreach (CCamera aCamera in m_Cameras)
			{
				if (null != aCamera && true == aCamera.bEnabled_Playback)
				{
					currSegment = aCamera.VideoSegments.FindLatest();
					if (null != currSegment)
					{
						if ((null == latestSegment) ||
						    (currSegment.StartFileTime > latestSegment.StartFileTime))
						{
							latestSegment = currSegment;
						}
					}
				}
			}
			mostRecentSegment = latestSegment;
		}

		/// <summary>
		/// This mirrors the forward search. The walk moves backwards from each camera's latest
		/// segment before the time and skips segments pending download. The best is the usable
		/// segment with the largest start time, and null if none.
		/// </summary>
		public void Playback_GetSegmentWithLatestStartTimeBefore(long s64Time, out RecordedVideo.VideoSegment PrevSeg)
		{
			DateTime PlaybackTime = DateTime.FromFileTime(s64Time);
			Int64 LargestFiletime = -1;
			PrevSeg = null;

			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null &&
					aCamera.bEnabled_Playback == true &&
					aCamera.VideoSegments != null)
				{
					DateTime StartQueryTime = PlaybackTime;
					RecordedVideo.VideoSegment ThisCameraPrevSeg = null;
					do
					{
						ThisCameraPrevSeg = aCamera.VideoSegments.FindLatestBefore(StartQueryTime);

						if (ThisCameraPrevSeg != null)
						{
							// The segment may need to be downloaded, and it should be skipped for now.
							if (!ThisCameraPrevSeg.PendingDownload && ThisCameraPrevSeg.StartFileTime > LargestFiletime)
							{
								LargestFiletime = ThisCameraPrevSeg.StartFileTime;
								PrevSeg = ThisCameraPrevSeg;
								break;
							}

							if (PrevSeg != null && PrevSeg.StartTime > ThisCameraPrevSeg.StartTime)
							{
								break;
							}
							// Re-querying before this segment's start moves past a skipped
							// segment.
							StartQueryTime = ThisCameraPrevSeg.StartTime;
						}
					} while (ThisCameraPrevSeg != null);
				}
			}
		}

		private PlaybackManager _playbackTimeManager = new PlaybackManager();

		public PlaybackManager PBTimeManager
		{
			get
			{
				return _playbackTimeManager;
			}
		}

		IPlaybackManager ICameraManager.PBTimeManager
		{
			get
			{
				return _playbackTimeManager;
			}
		}

		private object _PBLock = new object();

		public void Playback_SetToTime(long s64PlaybackTime)
		{
			if (G.TimeLine != null &&
				G.TimeLine.bIsScrolling)
			{
				// playback has been triggered by the timeline.
				// just return.
				return;
			}

			if (!Monitor.TryEnter(_PBLock))
			{
				// Don't wait for this call, because navigation events and playback state changes can lead to a deadlock when
				// digital zoom is running.  This function will be executed again shortly.
				return;
			}
			try
			{
				_playbackTimeManager.ReferenceTime = s64PlaybackTime;

				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null &&
						aCamera.bEnabled_Playback == true)
					{
						aCamera.Playback_SetTime(s64PlaybackTime);
					}
				}
			}
			finally
			{
				Monitor.Exit(_PBLock);
			}
		}

		/// <summary>
		/// One frame-step request per playing camera is sent to the thread pool, and each is
		/// awaited in turn. The reference time then moves by the integer average of the successful
		/// steps, in 100-ns units. For example, steps of 333333 and 400000 average to 366666, about
		/// 36.7 ms.
		/// </summary>
		public void Playback_GoForwardOneFrame()
		{
			lock (_PBLock)
			{
				// Playback is forced into forward pause before stepping, so the stepped frame
				// stays on screen.
				G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;

				Int64 total = 0;
				Int64 count = 0;

				List<System.Threading.ManualResetEvent> arrWaitHandles = new List<System.Threading.ManualResetEvent>();
				List<Wasatch.CMeldeToDxCam.FrameStepOperation> arrFSOs = new List<Wasatch.CMeldeToDxCam.FrameStepOperation>();

				// Send all go-forward-a-frame requests.
				foreach (var camera in m_Cameras)
				{
					if (camera != null &&
						camera.bEnabled_Playback == true &&
						camera.PB_State == CCamera.PlaybackState.State_Playing)
					{
						System.Threading.ManualResetEvent arrWaitHandle = new System.Threading.ManualResetEvent(false);
						Wasatch.CMeldeToDxCam.FrameStepOperation arrFSO = new Wasatch.CMeldeToDxCam.FrameStepOperation(camera.strMacAddress_Camera, arrWaitHandle);

						arrWaitHandles.Add(arrWaitHandle);
						arrFSOs.Add(arrFSO);

						// Send this checking out to the threadpool to parallelize processing for this IO operation.
						System.Threading.ThreadPool.QueueUserWorkItem(arrFSO.ThreadPoolCallback);
					}
				}

				// Handle the results.
				foreach (System.Threading.WaitHandle wh in arrWaitHandles)
				{
					// Wait for the request to complete.
					System.Threading.WaitHandle.WaitAll(new System.Threading.WaitHandle[] { wh });
				}

				foreach (var arrFSO in arrFSOs)
				{
					// If we found this camera has video for the new time, start its playback.
					if (arrFSO.Succeeded)
					{
						count++;
						total += arrFSO.ChangeInPos100NS;
					}
				}

				if (count > 0)
				{
					// Determine the average frame step and apply it immediately.  If we don't, then video will halt for the user.
					long avgFrameStep = total / count;
					// Restarting or starting a stream could take several seconds, so let the cameras decide how to get the frames they
					// advance to.  Don't start a stream here, since they will have special work already to get the next frame to show the
					// user (instead of the next anchor frame).
					G.CameraMgr.PBTimeManager.ReferenceTime = G.CameraMgr.PBTimeManager.CurrentReferenceTime + avgFrameStep;
					foreach (var camera in m_Cameras)
					{
						if (camera != null &&
							camera.bEnabled_Playback == true &&
							camera.PB_State == CCamera.PlaybackState.State_FileQueued)
						{
							// Only cameras left with a queued file are re-seeked. Cameras that
							// stepped successfully keep the frame they reached.
							camera.Playback_SetTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
						}
					}
				}
				else
				{
					// No camera could step a frame; advance to the next segment start.
					Playback_AdvanceToNextSegmentStart();
				}
			}
		}

		/// <summary>
		/// Interval values are kept only when negative, and the most negative one wins, so the jump
		/// goes back by the largest keyframe offset reported. With no offset at all, the jump goes
		/// to just before the end of the previous segment, if that is earlier than the time, and
		/// the method repeats from there until some camera reports an offset or the jump would
		/// not go back.
		/// </summary>
		public void Playback_BackupOneKeyframeInterval()
		{
			if (G.MainForm.PlaybackController.PlaybackState == PlaybackStates.Play_Fwd)
			{
				G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
			}

			Int64 leastInterval = 0;
			foreach (var aCamera in m_Cameras)
			{
				if (aCamera != null &&
					aCamera.bEnabled_Playback == true &&
					aCamera.PB_State == CCamera.PlaybackState.State_Playing)
				{
					Int64 interval = 0;
					Wasatch.CMeldeToDxCam.GetLastKeyframeTime(aCamera.strMacAddress_Camera, out interval);
					if (interval < leastInterval)
					{
						leastInterval = interval;
					}
				}
			}

			// A zero last keyframe time means that either cameras are not playing back video or they have no most recently played
			// keyframe info.  In this case the algorithm here to find the new playback time is to find the time for the latest end
			// time for all video segments before the current reference time.
			if (leastInterval != 0)
			{
				G.CameraMgr.Playback_SetToTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime + leastInterval);
			}
			else
			{
				RecordedVideo.VideoSegment prevSeg;
				G.CameraMgr.Playback_GetSegmentWithLatestStartTimeBefore(G.CameraMgr.PBTimeManager.CurrentReferenceTime, out prevSeg);
				if (prevSeg != null && prevSeg.EndFileTime - 1 < G.CameraMgr.PBTimeManager.CurrentReferenceTime)
				{
					// One 100-ns tick before the end lands the time inside the previous segment
					// rather than on its boundary. The jump is made only if it goes back, and the
					// method repeats only once the time is there; otherwise the next search finds
					// the same segment again.
					G.CameraMgr.Playback_SetToTime(prevSeg.EndFileTime - 1);
					if (G.CameraMgr.PBTimeManager.ReferenceTime == prevSeg.EndFileTime - 1)
					{
						Playback_BackupOneKeyframeInterval();
					}
				}
			}
		}

		/// <summary>
		/// The result is true when some enabled camera has a segment on or after the time that is
		/// not pending download. For pending segments, a Find between the time and one day from
		/// now, with every other filter unbounded, decides instead.
		/// </summary>
		public Boolean Playback_HaveVideoOnOrAfterTime(long filetime)
		{
			RecordedVideo.VideoSegment prevSeg;
			DateTime policyTime = DateTime.FromFileTime(filetime);
			prevSeg = null;

			// Note the search is only done on currently enabled cameras.
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null &&
					aCamera.bEnabled_Playback == true &&
					aCamera.VideoSegments != null)
				{
					prevSeg = aCamera.VideoSegments.FindEarliestOnOrAfter(policyTime);
					if (prevSeg != null)
					{
						if (!prevSeg.PendingDownload)
						{
							break;
						}
						
						var records = aCamera.VideoSegments.Find(filetime, DateTime.Now.AddDays(1).ToFileTime(),
							TimeSpan.MinValue.Ticks, TimeSpan.MaxValue.Ticks,
							TimeSpan.MinValue.Ticks, TimeSpan.MaxValue.Ticks,
							long.MinValue, long.MaxValue,
							null, null, null, null,
							null, null, false);
						if (records != null && records.Count > 0)
						{
							break;
						}
						// Clearing here means a later camera with no segment cannot leave a stale
						// pending segment making the result true.
						prevSeg = null;
					}
				}
			}
			
			if (prevSeg != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Auto-skip applies only while playing forward. If no camera is playing a ready segment
		/// that contains the reference time, playback jumps to the next segment start and cameras
		/// that should start there are started.
		/// </summary>
		public void Playback_CheckForAutoSkip()
		{
			if (G.MainForm.PlaybackController.PlaybackState != PlaybackStates.Play_Fwd)
			{
				// Only auto-skip if we are playing.
				return;
			}

			lock (_PBLock)
			{
				sbyte s8NumPlaying = 0;
				foreach (CCamera aCamera in m_Cameras)
				{
					// skip checking camera segment if pending download
					if (aCamera != null &&
						aCamera.bEnabled_Playback == true &&
						aCamera.PB_State == CCamera.PlaybackState.State_Playing &&
						aCamera.PlaybackSegment.PendingDownload == false &&
					    aCamera.PlaybackSegment.ContainsTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime) == true)
					{
						s8NumPlaying++;
					}
				}

				if (s8NumPlaying == 0)
				{
					// No cameras are playing, so try to restart at the next file start.
					Playback_AdvanceToNextSegmentStart();
					Playback_CheckIfAnyCamerasNeedToStart(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
				}
			}
		}

		/// <summary>
		/// This re-posts itself to the UI thread, because it moves the timeline cursor and changes
		/// the playback controller state. With no later segment, playback pauses.
		/// </summary>
		public void Playback_AdvanceToNextSegmentStart()
		{
			if (G.MainForm.InvokeRequired)
			{
				G.MainForm.BeginInvoke(new MethodInvoker(Playback_AdvanceToNextSegmentStart));
				return;
			}

			lock (_PBLock)
			{
				RecordedVideo.VideoSegment aSeg = null;
				Playback_GetNextSegmentStartingAfter(G.CameraMgr.PBTimeManager.CurrentReferenceTime, out aSeg);
				if (aSeg != null)
				{
					long nextTime = aSeg.StartFileTime;

					Playback_SetToTime(nextTime);
					G.TimeLine.SetCursorTime(nextTime, TimeLine.CursorAlignment.Left);
				}
				else
				{
					G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
				}
			}
		}

		/// <summary>
		/// Unlike the forward version, finding no earlier segment leaves the state unchanged.
		/// </summary>
		public void Playback_BackupToPrevSegmentStart()
		{
			lock (_PBLock)
			{
				RecordedVideo.VideoSegment aSeg = null;
				Playback_GetSegmentWithLatestStartTimeBefore(G.CameraMgr.PBTimeManager.CurrentReferenceTime, out aSeg);
				if (aSeg != null)
				{
					long nextTime = aSeg.StartFileTime;

					Playback_SetToTime(nextTime);
					G.TimeLine.SetCursorTime(nextTime, TimeLine.CursorAlignment.Right);
				}
			}
		}

		#endregion

		/// <summary>
		/// Cameras whose objects are null are skipped. bWaitForComplete is passed through to each
		/// camera.
		/// </summary>
		public void StopAllCameraLiveVideo(bool bWaitForComplete)
		{
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null)
				{
					aCamera.StopLiveVideo(bWaitForComplete);
				}
			}
		}

		public void Live_RestartAllCameraLiveGraphs()
		{
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null)
				{
					aCamera.StartVideoStream(0);
				}
			}
			G.MainForm.Invalidate();
		}

		public void LiveVideoStreamingEnabled(bool bEnable)
		{
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null)
				{
					aCamera.bEnabled_Live = bEnable;
				}
			}
		}

		public bool GetAnyStreamingActive()
		{
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null)
				{
					if (aCamera.bStreamingActive)
					{
						return true;
					}
				}
			}
			return false;
		}


		#region UPnP Notification Received info

		public event EventHandler BootOutAllCamerasComplete;

		/// <summary>
		/// The count is set before any camera is subscribed, so an early completion cannot reach
		/// zero too soon. An empty array fires the completion at once.
		/// </summary>
		public void UPnP_BootOutAllCameras()
		{	
			var cameras = new List<CCamera> ();
			for (sbyte camIndex = 0; camIndex < C.s8MaxSyriRenCams; camIndex++)
			{
				var camera = m_Cameras[camIndex];
				if (camera != null)
				{
					cameras.Add (camera);
				}
			}

			m_NumCamerasToBoot = cameras.Count;
			if (m_NumCamerasToBoot == 0)
			{
				EventHelper.FireEventAsync(BootOutAllCamerasComplete, this, EventArgs.Empty, G.WerksEventLog);
			}
			else
			{
				foreach(var camera in cameras)
				{
					if (camera != null)
					{
						camera.OnUPnPDetected_ClearComplete += Camera_OnUPnPDetectedClearComplete_BootAllCameras;
						camera.UPnPDetected_Clear ();
					}
				}
			}
		}

		private int m_NumCamerasToBoot;
		void Camera_OnUPnPDetectedClearComplete_BootAllCameras(object sender, EventArgs e)
		{
			var camera = (CCamera)sender;
			if (camera != null)
			{
				camera.OnUPnPDetected_ClearComplete -= Camera_OnUPnPDetectedClearComplete_BootAllCameras;
				G.MsgToEventLog (string.Format (CultureInfo.InvariantCulture, "Cam {0}, boot complete, waiting for {1} more", camera.s8CameraNumber, m_NumCamerasToBoot - 1), false);
			}
			// The decrement is interlocked because completions can arrive on different threads.
			// The event fires exactly once, when the count hits 0.
			if (Interlocked.Decrement (ref m_NumCamerasToBoot) == 0)
			{
				EventHelper.FireEventAsync (BootOutAllCamerasComplete, this, EventArgs.Empty, G.WerksEventLog);
			}
		}

		/// <summary>
		/// Only unknown cameras and cameras still undetected are logged, which keeps known cameras'
		/// notifications out of the log. Every notify is recorded by MAC, including MACs that are
		/// never discovered.
		/// </summary>
		public void UPnPNotifyReceived(string strMac, string Location, string UDN)
		{
			if (string.IsNullOrEmpty(Location))
			{
				Location = "N/A";
			}

			// Log info about notification received
			CCamera aCamera = this.MacAddress2Camera(strMac);
			string logMsg;
			if (aCamera != null)
			{
				if (aCamera.DiscoveryState == CCamera.DiscovState.NotDetected)
				{
					// This is the log message we are getting because the camera has not been seen and onboarded and has no camera state that is of value.
					// Considering this as an awareness message.
					logMsg = string.Format(CultureInfo.InvariantCulture, "Cam {0}, UPnP: +++++SSDP Notification from camera {1}, {2}, /H{3}", aCamera.s8CameraNumber, UDN, Location, aCamera.s8Index);
					G.WerksEventLog.Write(LogLevel.Info, logMsg);
				}
			}
			else
			{
				logMsg = string.Format(CultureInfo.InvariantCulture, "UPnP: +++++SSDP Notification from camera {0}, {1}", UDN, Location);
				G.WerksEventLog.Write(LogLevel.Info, logMsg);
			}

			// Save info about notification received
			SyriRenCameraUPnPNotificationInfo aNotification;
			// The entry is created on the first notify for a MAC and is never removed.
			if (m_CameraNotificationInfo.TryGetValue(strMac, out aNotification) == false)
			{
				aNotification = new SyriRenCameraUPnPNotificationInfo(strMac);
				m_CameraNotificationInfo.Add(strMac, aNotification);
			}
			if (aNotification != null)
			{
				aNotification.UPnPNotifyReceived();
			}
		}

		/// <summary>
		/// Checks to see if any camera that is not yet discovered has sent a UPnP Notify
		/// in the last little bit.  If so, the camera MAY actually be onboarded and 
		/// reporting messages, but we can't tell because there's not a camera object for it.
		/// </summary>
		/// <returns></returns>
		public bool SomeUndetectedCameraHasRecentlySentUPnPNotify()
		{
			foreach (SyriRenCameraUPnPNotificationInfo aNotification in m_CameraNotificationInfo.Values)
			{
				if (aNotification != null &&
				    aNotification.bNotDiscoveredButUPnPNotifyRecentlyReceived)
				{
					return true;
				}
			}
			return false;
		}

		private class SyriRenCameraUPnPNotificationInfo
		{
			private string m_MacAddress;
			private DateTime m_MostRecentUPnPNotification;

			public SyriRenCameraUPnPNotificationInfo(string strMac)
			{
				m_MacAddress = strMac;
				m_MostRecentUPnPNotification = DateTime.MinValue;
			}

			public void UPnPNotifyReceived()
			{
				m_MostRecentUPnPNotification = DateTime.Now;
			}

			// Gets whether this camera has NOT been discovered (even detected, (bootstrapping complete)),
			// but a UPnP notify has been received (within the last 90 seconds).
			public bool bNotDiscoveredButUPnPNotifyRecentlyReceived
			{
				get
				{
					CCamera aCamera = G.CameraMgr.MacAddress2Camera(m_MacAddress);
					if (aCamera != null)
					{
						if (aCamera.DiscoveryState != CCamera.DiscovState.NotDetected)
						{
							return false;
						}
					}

					TimeSpan TimeSinceUPnPNotification = DateTime.Now - m_MostRecentUPnPNotification;
					// Must be less than 90 seconds since the last UPnP notify...
					if (TimeSinceUPnPNotification < TimeSpan.FromSeconds(90)		
						// ...but more than 3 seconds (cameras send a little burst of a few UPnP notifies after booting).
						&& TimeSinceUPnPNotification > TimeSpan.FromSeconds(3))
					{
						return true;
					}
					return false;
				}
			}
		}
		
		#endregion // UPnP Notification Received info

		#region Persistence

		/// <summary>
		/// Each line has the form "&lt;object&gt;:1:&lt;sub-object&gt;:&lt;value&gt;", using enum
		/// names as text, for example "CameraMgr:1:NumCameras:4".
		/// </summary>
		private void SavePersLine(StreamWriter sw, PersSubObj subObj, object value)
		{
			sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, 1, subObj, value));
		}

		/// <summary>
		/// The order of these lines must match the read order in RestoreState. The "/" lines
		/// separate settings, active cameras and deleted cameras.
		/// </summary>
		public void SaveState(StreamWriter sw)
		{
			SavePersLine(sw, PersSubObj.NumCameras, u8NumCameraObjects);
			SavePersLine(sw, PersSubObj.DisplayMotDetRects, m_bDisplayMotDetRects);
			SavePersLine(sw, PersSubObj.NewMotDetRectExcludedAreaTranslucent, m_bNewMotDetRectExcludedAreaTranslucent);
			SavePersLine(sw, PersSubObj.RecordTimeAfterMotion_Msec, m_dRecordTimeAfterMotion_Msec);
			SavePersLine(sw, PersSubObj.NumCamerasExpected, m_u8NumCamerasExpected);
			SavePersLine(sw, PersSubObj.StreamingProtocol, m_strStreamingProtocol);
			sw.WriteLine("/");

			// Active cameras, in camera number order
			for (sbyte s8CamNum = 1; s8CamNum <= C.s8MaxSyriRenCams; s8CamNum++)
			{
				CCamera aCamera = CameraNumber2Camera(s8CamNum);
				if (aCamera != null)
				{
					aCamera.SaveState(sw);
				}
			}
			sw.WriteLine("/");

			// Deleted cameras that are not active again
			SavePersLine(sw, PersSubObj.NumDeletedCameras, u8NumDeletedCameraObjects);
			for (sbyte s8DeletedIdx = 0; s8DeletedIdx < 3 * C.s8MaxSyriRenCams; s8DeletedIdx++)
			{
				CCamera deletedCamera = m_DeletedCameras[s8DeletedIdx];
				if (deletedCamera != null &&
				    MacAddress2Camera(deletedCamera.strMacAddress_Camera) == null)
				{
					deletedCamera.SaveState(sw);
				}
			}
		}

		/// <summary>
		/// Reads follow the save order, with version gates for lines older files lack. Conversion
		/// failures keep the default or previous value.
		/// </summary>
		public void RestoreState(StreamReader sr)
		{
			string strObj, strVersion, strSubObj, strValue;

			byte u8NumCameras = 0;
			if (CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
			{
				try
				{
					u8NumCameras = Convert.ToByte(strValue, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}

			// Files of version 1.0.6 or older hold one extra line here, which is skipped.
			if (CPers.CompareFileVersionToVersion(1, 0, 6) <= 0)
			{
				// Older files hold a line that is no longer used.
				CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue);
			}

			m_bDisplayMotDetRects = true;
			if (CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
			{
				try
				{
					m_bDisplayMotDetRects = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}

			m_bNewMotDetRectExcludedAreaTranslucent = false;
			if (CPers.CompareFileVersionToVersion(2, 0, 11) >= 0 &&
			    CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
			{
				try
				{
					m_bNewMotDetRectExcludedAreaTranslucent = Convert.ToBoolean(strValue, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}

			if (CPers.CompareFileVersionToVersion(2, 0, 31) >= 0)
			{
				if (CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
				{
					try
					{
						m_dRecordTimeAfterMotion_Msec = Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						m_dRecordTimeAfterMotion_Msec = C.dRecordTimeAfterMotion_MSec;
					}
				}
				// Files older than 2.0.36 have any value below the default raised to the default.
				// All files are then floored at 1 ms.
				if (CPers.CompareFileVersionToVersion(2, 0, 36) < 0 &&
				    m_dRecordTimeAfterMotion_Msec < C.dRecordTimeAfterMotion_MSec)
				{
					m_dRecordTimeAfterMotion_Msec = C.dRecordTimeAfterMotion_MSec;
				}
			}
			if (m_dRecordTimeAfterMotion_Msec < 1.0)
			{
				m_dRecordTimeAfterMotion_Msec = 1.0;
			}

			if (CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
			{
				try
				{
					m_u8NumCamerasExpected = Convert.ToByte(strValue, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}

			if (CPers.CompareFileVersionToVersion(3, 0, 10) >= 0 &&
			    CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
			{
				try
				{
					string strProtocol = Convert.ToString(strValue, CultureInfo.InvariantCulture).Trim().ToLower(CultureInfo.InvariantCulture);
					// Only rtsp, rtspt and rtspu are accepted. Any other text falls back to rtspt.
					// A missing line keeps the current protocol.
					if (strProtocol == "rtsp" || strProtocol == "rtspt" || strProtocol == "rtspu")
					{
						m_strStreamingProtocol = strProtocol;
					}
					else
					{
						m_strStreamingProtocol = "rtspt";
					}
				}
				catch (Exception)
				{
				}
			}

			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr:  Num Cameras Expected is {0}", m_u8NumCamerasExpected), false);

			// Active cameras
			for (sbyte s8CamIdx = 0; s8CamIdx < u8NumCameras; s8CamIdx++)
			{
				// With no site auto-selected and online-account mode in use, saved active cameras
				// go to the deleted pool, stamped now. They do not overwrite existing entries, and
				// alert settings are kept.
				if (G.RemoteViewing.SiteManager.AutomaticallySelectLastActiveSite == false &&
				    G.RemoteViewing.NoOnlineAccountMode == false)
				{
					// No site is active yet, so keep the saved camera as a deleted camera.
					CCamera savedCamera = new CCamera(-1);
					savedCamera.RestoreState(sr);
					MoveCameraToDeletedCameras(savedCamera, DateTime.Now.Ticks, false, false, false);
				}
				else
				{
					CCamera aCamera = m_Cameras[s8CamIdx];
					if (aCamera == null)
					{
						aCamera = new CCamera(s8CamIdx);
					}
					aCamera.Activate();
					aCamera.RestoreState(sr);
					// This re-registers the number read from the file in both maps.
					SetCameraNumber(aCamera, aCamera.s8CameraNumber);
					m_Cameras[s8CamIdx] = aCamera;
					EventHelper.FireEventAsync(OnCameraObjectCreated, this, new CameraMgrEventArgs(aCamera), G.WerksEventLog);
				}
			}

			// Deleted cameras
			if (CPers.CompareFileVersionToVersion(1, 0, 10) >= 0)
			{
				u8NumCameras = 0;
				if (CPers.GetParamsFromNextLine(sr, out strObj, out strVersion, out strSubObj, out strValue))
				{
					u8NumCameras = Convert.ToByte(strValue, CultureInfo.InvariantCulture);
				}
				for (sbyte s8DeletedIdx = 0; s8DeletedIdx < u8NumCameras; s8DeletedIdx++)
				{
					CCamera deletedCamera = new CCamera(-1);
					deletedCamera.RestoreState(sr);
					// The saved deletion time is kept. A negative time, meaning the camera was
					// active, becomes now.
					MoveCameraToDeletedCameras(deletedCamera, deletedCamera.s64DeletionTimeStamp, false, true, false);
				}
			}
		}

		#endregion
		
		#region System Event Handlers

		private void SystemEventsHandler_SessionLock(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StopCamerasOnSystemEvent("Session is locking");
		}

		private void SystemEventsHandler_SessionUnlock(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StartCamerasIfReadyOnSystemEvent("Session is unlocking", "the screen saver is running", "the session is not attached to the console");
		}

		private void SystemEventsHandler_SessionConsoleDisconnect(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StopCamerasOnSystemEvent("Session is disconnecting from console");
		}

		private void SystemEventsHandler_SessionConsoleConnect(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StartCamerasIfReadyOnSystemEvent("Session is connecting to the console", "is locked", "the screen saver is running");
		}

		private void SystemEventsHandler_SessionRemoteConnect(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr, Session is connecting to a remote session."), false);
			// In terminal services mode (which seems to be brought up by remote desktop connections), camera viewing doesn't work but they are still claimed.
			bool DoNotShowAgain = false;
			CDoNotShowAgainDialog.CreateAndShowDialog(G.MainForm, System.Drawing.SystemIcons.Information, SyriRen.Werks.Properties.Resources.CommandCenterCaption, SyriRen.Werks.Properties.Resources.NoRemoteDesktopSupport, false, ref DoNotShowAgain, true, 20, true, null);
		}

		private void SystemEventsHandler_SessionRemoteDisconnect(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr, Session is disconnecting from a remote session."), false);
		}

		private void SystemEventsHandler_SessionStartScreenSaver(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StopCamerasOnSystemEvent("Screen saver is starting");
		}

		private void SystemEventsHandler_SessionStopScreenSaver(object sender, CSystemEventsHandler.SessionEventArgs eventArgs)
		{
			StartCamerasIfReadyOnSystemEvent("Screen saver is stopping", "session is locked", "not attached to the console");
		}

		private void EventsHandler_PerformingAdminAction(object sender, EventArgs e)
		{
			StopCamerasOnSystemEvent("Performing Admin Action");
		}

		private void EventsHandler_PerformedAdminAction(object sender, EventArgs e)
		{
			StartCamerasIfReadyOnSystemEvent("Performed Admin Action", "", "");
		}

		// Handle power management events.
		private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			switch (e.Mode)
			{
				case Microsoft.Win32.PowerModes.Suspend:
					StopCamerasOnSystemEvent("Power mode suspending");
					break;
				case Microsoft.Win32.PowerModes.Resume:
					StartCamerasIfReadyOnSystemEvent("Power mode resuming", "session is locked, not attached to the console", "the screen saver is running");
					// After resume, device search is restarted as well as live viewing.
					Wasatch.DormeRaManager.StartDeviceSearchRestartAsync();
					break;
			}
		}

		/// <summary>
		/// This only clears the live-enable flag on each camera. Playback and discovery state are
		/// left alone.
		/// </summary>
		private void StopCamerasOnSystemEvent(string action)
		{
			G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr, {0} while in {1} mode.  Stop viewing of all cameras.",
								action, G.MainForm.DvssMode == DvssModes.Search ? "playback" : "live"), false);
			foreach (CCamera aCamera in m_Cameras)
			{
				if (aCamera != null)
				{
					aCamera.bEnabled_Live = false;
				}
			}
		}

		/// <summary>
		/// Cameras restart only when the session is unlocked, attached to the console or a remote
		/// session, and the screen saver is off. The two extra strings only fill the log line when
		/// the conditions fail.
		/// </summary>
		private void StartCamerasIfReadyOnSystemEvent(string action, string otherAction1, string otherAction2)
		{
			G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "StartCamerasIfReadyOnSystemEvent: IsSessionLocked: {0}, IsSessionConsole: {1}, IsSessionRemote: {2}, IsScreenSaverRunning: {3}",
				G.SystemEventsHandler.IsSessionLocked, G.SystemEventsHandler.IsSessionConsole, G.SystemEventsHandler.IsSessionRemote, G.SystemEventsHandler.IsScreenSaverRunning), false);

			if (G.SystemEventsHandler.IsSessionLocked == false &&
				(G.SystemEventsHandler.IsSessionConsole || G.SystemEventsHandler.IsSessionRemote) &&
				G.SystemEventsHandler.IsScreenSaverRunning == false)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null)
					{
						aCamera.bEnabled_Live = true;
					}
				}
				G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr, {0} while in {1} mode.  Stop viewing of all cameras.", action, G.MainForm.DvssMode == DvssModes.Search ? "playback" : "live"), false);
				if (G.MainForm.DvssMode == DvssModes.Search)
				{
					long currRefTime = G.CameraMgr.PBTimeManager.CurrentReferenceTime;
					// In search mode the current reference time is re-applied, so the cameras
					// resume playback where they were.
					Playback_SetToTime(currRefTime);
				}
			}
			else
			{
				G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "CameraMgr, {0}, but {1} or {2}.", action, otherAction1, otherAction2), false);
			}
		}

		public void Playback_CheckIfAnyCamerasNeedToStart(long currPlaybackTime)
		{
			if (G.MainForm.PlaybackController.PlaybackState != PlaybackStates.Play_Fwd)
			{
				// Only auto-skip if we are playing.
				return;
			}
			lock (_PBLock)
			{
				foreach (CCamera aCamera in m_Cameras)
				{
					if (aCamera != null)
					{
						aCamera.Playback_StartPlaybackIfNecessary(currPlaybackTime);
					}
				}
			}
		}

		/// <summary>
		/// Called when one camera has finished it's current video.  One camera having a video end affects timeline, however (i.e. the timeline must be
		/// synchronized at every frame).  Here we choose all relevent cameras should restart if the timeline moves off of the current segment.
		/// </summary>
		/// <param name="aCamera"></param>
		internal void Playback_EOFReceived(CCamera aCamera)
		{
			lock (_PBLock)
			{
				RecordedVideo.VideoSegment currSeg = aCamera.PlaybackSegment;
				if (currSeg == null)
				{
					aCamera.PB_State = CCamera.PlaybackState.State_NoFile;
					G.CameraMgr.Playback_CheckForAutoSkip();
					return;
				}

				// Check if any other camera is still playing.  If so, we are in sync.  If not, move to the next segment start and restart cameras there.
				sbyte num = 0;
				foreach (CCamera aOtherCamera in m_Cameras)
				{
					if (aOtherCamera != null &&
						aOtherCamera.bEnabled_Playback == true &&
						aOtherCamera != aCamera &&
					    aOtherCamera.PB_State == CCamera.PlaybackState.State_Playing &&
					    aOtherCamera.PlaybackSegment.PendingDownload == false)
					{
						num++;
					}
				}
				if (num == 0)
				{
					RecordedVideo.VideoSegment nextSeg;
					Playback_GetNextSegmentStartingAfter(currSeg.EndFileTime, out nextSeg);
					if (nextSeg != null && nextSeg.PendingDownload == false)
					{
						// The jump never moves backwards: if the next segment started before the
						// current reference time, the reference time is kept.
						long nextTime = (nextSeg.StartFileTime < PBTimeManager.CurrentReferenceTime) ? PBTimeManager.CurrentReferenceTime : nextSeg.StartFileTime;
						Playback_SetToTime(nextTime);
					}
					else
					{
						// Nothing left to play; pause playback.
						aCamera.PB_State = CCamera.PlaybackState.State_NoFile;
						G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
					}
				}
				else
				{
					aCamera.Playback_SetTime(_playbackTimeManager.CurrentReferenceTime);
				}
			}
		}

		#endregion

		#region Private Fields

		private object m_CamMgrLock = new object();

		private CCamera[] m_Cameras;
		private CCamera[] m_DeletedCameras;

		private PersObj m_PersObj;

		private bool m_bDisplayMotDetRects;
		private bool m_bNewMotDetRectExcludedAreaTranslucent;

		private SByte[] m_s8CamNum2CamIndex; // [<camera number>], assigned from user input via PTS and stored
		private SByte[] m_s8CamIndex2CamNum; // [<camera index>], dynamically assigned at each startup
		private bool[] m_bCamDetected; // [<camera index>], indexied by camera object
		private Int32 m_InhibitCameraDiscovery_RefCount;
		private object m_Lock_NewCameraAssignment;

		private double m_dRecordTimeAfterMotion_Msec;

		private Dictionary<string, SyriRenCameraUPnPNotificationInfo> m_CameraNotificationInfo;
		private int m_s8NumCamerasWaitingForClear;

		private enum PersSubObj
		{
			NumCameras,
			MotDetEnabled,
			DisplayMotDetRects,
			NewMotDetRectExcludedAreaTranslucent,
			NumCamerasExpected,
			StreamingProtocol,
			NumDeletedCameras,
			
			RecordTimeAfterMotion_Msec
		}
		#endregion

		/// <summary>
		/// Returns true if the param is within range of 1-n, where n = C.s8MaxSyriRenCams
		/// </summary>
		/// <param name="cameraNumber">Camera number that needs validation.</param>
		/// <returns></returns>
		public static bool IsCameraNumberValid(sbyte cameraNumber)
		{
			// The valid range is 1 to C.s8MaxSyriRenCams, so 0 and negative numbers are never
			// valid.
			return (cameraNumber > 0) && (cameraNumber <= C.s8MaxSyriRenCams);
		}

		/// <summary>
		/// Returns true if the param is within range of 0-(n-1), where n = C.s8MaxSyriRenCams
		/// </summary>
		/// <param name="cameraIndex">Camera index that needs validation.</param>
		public static bool IsCameraIndexValid(sbyte cameraIndex)
		{
			return (cameraIndex >= 0) && (cameraIndex < C.s8MaxSyriRenCams);
		}

		/// <summary>
		/// Returns true if the param is within range of 0-(n-1), where n = 3 * C.s8MaxSyriRenCams
		/// </summary>
		public static bool IsDeletedCameraIndexValid(sbyte cameraIndex)
		{
			return (cameraIndex >= 0) && (cameraIndex < 3 * C.s8MaxSyriRenCams);
		}

		public class CameraMgrEventArgs : EventArgs
		{
			protected CCamera m_Camera;
			protected RecordedVideo.VideoSegment m_Segment;

			public CameraMgrEventArgs(CCamera aCamera)
			{
				m_Camera = aCamera;
			}

			public RecordedVideo.VideoSegment Segment
			{
				get { return m_Segment; }
			}

			public CCamera Camera
			{
				get { return m_Camera; }
			}

			public RecordedVideo.VideoSegment NewSegment
			{
				get { return m_Segment; }
			}
		}
		
		public class CameraRemovedEventArgs : EventArgs
		{
			protected CCamera m_Camera;
			protected SByte m_oldCameraNumber;

			public CameraRemovedEventArgs(CCamera aCamera, SByte oldCameraNumber)
			{
				m_Camera = aCamera;
				m_oldCameraNumber = oldCameraNumber;
			}

			public CCamera aCamera
			{
				get { return m_Camera; }
			}

			public SByte OldCameraNumber
			{
				get { return m_oldCameraNumber; }
			}
		}
	}
}
