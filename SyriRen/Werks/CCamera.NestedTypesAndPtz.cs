using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Drawing;
using System.Xml.Serialization;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Interop;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks
{
  /// <summary>
  /// Camera object.
  /// </summary>
  public partial class CCamera: ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
  {
    #region Miscellaneous public declarations

    /// <summary>
    /// Used for tracking camera discovery state (local machine view).
    /// </summary>
    public enum DiscovState
    {
      NotDetected,
      DetectedButDisabled,
      AddSinkReceived,
      InitInProgress,
      CancelInProgress,
      DetectedAndReady
    };

    /// <summary>
    /// Indicates the reason for sending of an email message with one or more attachments.
    /// </summary>
    public enum EmailReason
    {
      /// <summary>
      /// Email is being delivered in response to a motion event.
      /// </summary>
      MotionEvent = 1,

      /// <summary>
      /// Email is bing ddelivered in response to a user request (e.g. clicking the "Send message" icon on the pop-up bubble).
      /// </summary>
      UserRequest = 2
    };

    public enum _NegativeMotionState
    {
      Inactive,
      Armed_NotSatisfied,
      Satisfied,
      Satisfied_FirstAlertSent
    };

    /// <summary>
    /// The value of the PersObj's BYTE keyed by its key.
    /// </summary>
    private enum PersSubObj
    {
      MacAddress,
      CameraNumber,
      AssignedName,
      Unused_3,
      DevicePassword,
      CustomRecordModeCount,
      OverlayTextColor,
      OverlayTextAlign,
      Enabled_Live,
      Unused_1,
      MotDetEventAction,
      EmailActionsEnabled,
      MinMotionForEmail,
      MaxFrequencyForEmail,
      MotionDetectionEnabled,
      MotionDetectionDisplayRects,
      IpAddress,
      MostRecentVGABitRate,
      MostRecentQVGABitRate,
      DeletionTimeStamp,
      CameraType,
      CameraRegisteredWithBackend,
      PtzPresetCount,
      PtzPreset,
      LastDiscoveryStateChangeTime,
      FixedFactorySettingsIssue,
      AudioEnabled
    }
    #endregion // PublicTypeDeclarations

    #region CAMERA_EVENT_HANDLERS
    /// <summary>
    /// Subclass of EventArgs that is used to pass parameters to the event handler
    /// for a camera object.
    /// </summary>
    public class CameraEventArgs : EventArgs
    {
      protected VideoSegment m_Segment;
      protected CCamera m_camera;

      public CameraEventArgs(VideoSegment NewSegment, CCamera camera)
      {
        m_Segment = NewSegment;
        m_camera = camera;
      }

      public VideoSegment NewSegment
      {
        get { return m_Segment; }
      }

      public CCamera Camera
      {
        get { return m_camera; }
      }
    };

    /// <summary>
    /// The signature of the event handler for CameraDiscoveryStatusChanged events.
    /// Called whenever a camera discovery state changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraDiscoveryStatusChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraEnabledLiveChanged events.
    /// Called whenever a camera's Live enabled state changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraEnabledLiveChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraEnabledSearchChanged events.
    /// Called whenever a camera's Search enabled state changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraEnabledSearchChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraNewSegmentCreated events.
    /// Called whenever a camera has a new segment.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraNewSegmentCreatedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraOverlayTextAlignmentChanged events.
    /// Called whenever a camera's overlay text alignment changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraOverlayTextAlignmentChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraOverlayTextColorChanged events.
    /// Called whenever a camera's overlay text color changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraOverlayTextColorChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// The signature of the event handler for CameraSDCardReadyChanged events.
    /// Called whenever a camera's SdCard Ready state changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraSDCardReadyChangedEvent(object sender, SDCardEventArgs e);

    public class SDCardEventArgs : System.EventArgs
    {
      protected bool m_ready;

      public SDCardEventArgs(bool ready)
      {
        m_ready = ready;
      }

      public bool Ready
      {
        get { return m_ready; }
      }
    };

    public class MotionDetectedEventArgs : EventArgs
    {
      private int m_accumulatedMotionFramesSoFar;
      private TimeSpan m_accumulatedMotionSoFar;
      private DateTime m_timeOfMinimumMotion;
      private Image m_thumbnailImage;

      public MotionDetectedEventArgs(int accumulatedMotionFramesSoFar, TimeSpan accumulatedMotionSoFar, DateTime timeOfMinimumMotion, Image thumbnailImage)
      {
        m_accumulatedMotionFramesSoFar = accumulatedMotionFramesSoFar;
        m_accumulatedMotionSoFar = accumulatedMotionSoFar;
        m_timeOfMinimumMotion = timeOfMinimumMotion;
        m_thumbnailImage = thumbnailImage;
      }

      public int AccumulatedMotionFramesSoFar
      {
        get { return m_accumulatedMotionFramesSoFar; }
      }

      public TimeSpan AccumulatedMotionSoFar
      {
        get { return m_accumulatedMotionSoFar; }
      }

      public DateTime TimeOfMinimumMotion
      {
        get { return m_timeOfMinimumMotion; }
      }

      public Image ThumbnailImage
      {
        get { return m_thumbnailImage; }
      }
    }

    /// <summary>
    /// Type for delegate for MDRectsChanged events.
    /// </summary>
    /// <param name="sender">The camera</param>
    /// <param name="e">ignored</param>
    public delegate void CameraMDRectsChangedEvent(object sender, CameraEventArgs e);

    /// <summary>
    /// Type for delegate for CameraNameChanged events.
    /// </summary>
    /// <param name="sender">The camera</param>
    /// <param name="e">ignored</param>
    public delegate void CameraNameChangedEvent(object sender, CameraEventArgs e);
    #endregion // CAMERA_EVENT_HANDLERS

    #region StreamingStatusChanged
    /// <summary>
    /// The signature of the event handler for CameraStreamingStatusChanged events.
    /// Called whenever a camera is turned on/off for video streaming or goes offline.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraStreamingStatusChangedEvent(object sender, CameraEventArgs e);
    #endregion // StreamingStatusChanged

    #region C_Sharp_Motion_Detected_Zones

    /// <summary>
    /// Builds one hex string of the rectangle count followed by each rectangle, then sends it to
    /// the camera over UPnP. Each rectangle takes five shorts, so with 2-byte shorts the count adds
    /// 4 hex characters and each rectangle adds 20; two rectangles give 44 characters. Only the
    /// first s16NumRects entries of MDRects are read, so the array must hold at least that many or
    /// indexing throws. Cameras where IsWasatchCamera is true are not sent anything and the method
    /// reports success.
    /// </summary>
    public bool SendMotionDetectionRects(short s16NumRects, MDRect[] MDRects)
    {
      int SHORT_VAL_SIZE = Marshal.SizeOf((short)0);
      Int16 RECT_VAL_SIZE = (Int16)(5 * SHORT_VAL_SIZE);

      // The hex text is cut to the value's own byte size times two, so any extra characters from
      // the conversion are dropped and the fields line up at fixed widths.
      String strMDRectsHexData = G.ConvertToBinHex(s16NumRects).Substring(0, SHORT_VAL_SIZE * 2);
      for (short Ndx = 0; Ndx < s16NumRects; Ndx++)
      {
        strMDRectsHexData += G.ConvertToBinHex(MDRects[Ndx]).Substring(0, 2 * RECT_VAL_SIZE);
      }

      if (!IsWasatchCamera)
      {
        // Without a device UDN there is no UPnP target, so the failure is logged and false is
        // returned instead of calling the interop layer.
        if (DeviceUDN == null)
        {
          //	Should never get here.
          G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in SendMotionDetectionRects, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
          return false;
        }

        return WiUPnPInterface.WiUPnPCPSendMotDetRectsHexData(DeviceUDN, strMDRectsHexData);
      }

      return true;
    }
    #endregion // C_Sharp_Motion_Detected_Zones

    #region PanTiltZoom

    public Version MinimumFirmwareForPtzControl
    {
      get { return new Version(2, 8); }
    }

    /// <summary>
    /// For cameras where IsWasatchCamera is true, PTZ control depends only on the stored
    /// factory-settings flag. Other cameras must be detected, have a UDN and run firmware at or
    /// above MinimumFirmwareForPtzControl.
    /// </summary>
    public bool CanControlPtz
    {
      get
      {
        return IsWasatchCamera ? m_fixedFactorySettingsIssue : (IsDetected && (DeviceUDN != null) && (GetFwVersion() >= MinimumFirmwareForPtzControl));
      }
    }

    /// <summary>
    /// The setter passes a transition time of zero and discards the result, so a rejected position
    /// leaves the stored value unchanged without notice.
    /// </summary>
    public Rectangle PtzPosition
    {
      get
      {
        return m_ptzPosition;
      }
      set
      {
        SetPtzPosition(value, 0);
      }
    }

    public Size PtzZoomOutMaxSize
    {
      get
      {
        return m_ptzZoomOutMaxSize;
      }
    }

    public Size PtzZoomInMaxSize
    {
      get
      {
        return m_ptzZoomInMaxSize;
      }
    }

    /// <summary>
    /// Returns true only when the camera accepted the new position, and for cameras where
    /// IsWasatchCamera is true, which are never contacted. False is returned when any precondition
    /// fails, including when the requested rectangle already equals the current one.
    /// </summary>
    public bool SetPtzPosition(Rectangle ptzPosition, int transitionMs)
    {
      if (!IsWasatchCamera)
      {
        if (IsDetected && (DeviceUDN != null) && (GetFwVersion() >= MinimumFirmwareForPtzControl) && (m_ptzPosition != ptzPosition))
        {
          // Size must lie between the zoom-in minimum and zoom-out maximum on both axes. X and Y
          // are not range-checked here.
          if (ptzPosition.Width >= PtzZoomInMaxSize.Width &&
              ptzPosition.Height >= PtzZoomInMaxSize.Height &&
              ptzPosition.Width <= PtzZoomOutMaxSize.Width &&
              ptzPosition.Height <= PtzZoomOutMaxSize.Height)
          {
            if (WiUPnPInterface.WiUPnPCPSetPtzPosition(DeviceUDN, ptzPosition.X, ptzPosition.Y, ptzPosition.Width, ptzPosition.Height, transitionMs))
            {
              // The stored position and the change event are updated only after the camera
              // confirms the move, so the local state never runs ahead of the device.
              var oldValue = m_ptzPosition;
              m_ptzPosition = ptzPosition;

              EventHelper.FireEventAsync(OnCameraPtzPositionChanged, this, new PtzPositionEventArgs(oldValue, ptzPosition), G.WerksEventLog);
              return true;
            }

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, WiUPnPCPSetPtz call failed, /H{1}", m_s8CameraNumber, m_s8CamIndex), true);
            return false;
          }
          else
          {
            string msg = string.Format(CultureInfo.InvariantCulture, "CCamera.SetPtzPosition called with invalid position: {0}", ptzPosition);
		
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, {1}, /H{2}",m_s8CameraNumber,msg,m_s8CamIndex),true);

            return false;
          }
        }
      }
      else
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Takes a position reported from elsewhere without sending it to the camera. The event fires
    /// only when the value actually changes, which keeps repeated reports from raising duplicate
    /// notifications.
    /// </summary>
    public void AcceptNewPtzPosition(Rectangle oldValue, Rectangle newValue)
    {
      if (m_ptzPosition != newValue)
      {
        m_ptzPosition = newValue;

        PtzPositionEventArgs e = new PtzPositionEventArgs(oldValue, newValue);

        EventHelper.FireEventAsync(OnCameraPtzPositionChanged, this, e, G.WerksEventLog);
      }
    }

    /// <summary>
    /// Type for delegate for PtzPositionChanged events.
    /// </summary>
    /// <param name="sender">The camera</param>
    /// <param name="e">The args, containing the value before and after  the change</param>
    public delegate void CameraLiveVideoFramePtzPositionChanged(object sender, PtzPositionEventArgs e);

    public class PtzPositionEventArgs : EventArgs
    {
      private Rectangle m_originalPosition;
      private Rectangle m_newPosition;

      public PtzPositionEventArgs(Rectangle originalPosition, Rectangle newPosition)
      {
        m_originalPosition = originalPosition;
        m_newPosition = newPosition;
      }

      public Rectangle OriginalPosition
      {
        get { return m_originalPosition; }
        set { m_originalPosition = value; }
      }

      public Rectangle NewPosition
      {
        get { return m_newPosition; }
        set { m_newPosition = value; }
      }
    }

    private delegate bool CurrentPtzPositionIncludesMotionZoneDelegate();

    /// <summary>
    /// Returns true if the currently active PTZ position includes any motion zone on the camera.
    /// </summary>
    /// <returns></returns>
    public bool CurrentPtzPositionIncludesMotionZone()
    {
      // When called off the UI thread, this runs the same method on the UI thread through the
      // main form and blocks until it finishes.
      if (G.MainForm.InvokeRequired)
      {
        CurrentPtzPositionIncludesMotionZoneDelegate d =
          new CurrentPtzPositionIncludesMotionZoneDelegate(this.CurrentPtzPositionIncludesMotionZone);
        return (bool)G.MainForm.Invoke(d);
      }

      bool includedMotionZone = false;

      try
      {
        var ptzRect = MeldeToRectangle.FromRectangle(m_ptzPosition);

        var zones = WasatchCamera.VideoMotionDetection.MotionZones;

        var numZones = zones.Count;
        for (var i = 0; i < numZones; i++)
        {
          // Stops at the first zone whose polygon meets the PTZ rectangle, because one overlap is
          // enough for a true result.
          if (zones[i].Polygon.IntersectsRectangle(ptzRect))
          {
            includedMotionZone = true;
            break;
          }
        }
      }
      catch (Exception ex)
      {
        G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, ex));

        // On any failure the method reports an overlap, so callers treat an unknown state as if a
        // motion zone were in view.
        includedMotionZone = true;
      }

      return includedMotionZone;
    }
    #endregion // PanTiltZoom

    #region Ptz Presets

    public int PtzPresetCount
    {
      get
      {
        // All preset access locks the list itself, so count, read and write stay consistent across
        // threads.
        lock (m_ptzPresets)
        {
          return m_ptzPresets.Count;
        }
      }
    }

    public PanTiltZoom.PtzPreset GetPtzPreset(int index, bool createIfDoesNotExist)
    {
      lock (m_ptzPresets)
      {
        // Negative indexes always return null. Indexes past the end return null unless
        // createIfDoesNotExist is set.
        if ((index >= 0) && (index < m_ptzPresets.Count))
        {
          return m_ptzPresets[index];
        }
        else if ((index >= 0) && createIfDoesNotExist)
        {
          // Missing slots up to the index are filled with empty-rectangle presets named by letter
          // from 'A' upward. For example, growing an empty list to index 2 adds A, B and C.
          while (index >= m_ptzPresets.Count)
          {
            m_ptzPresets.Add(new PanTiltZoom.PtzPreset(((char)('A' + m_ptzPresets.Count)).ToString(), Rectangle.Empty));
          }

          return m_ptzPresets[index];
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Setting beyond the end first pads with lettered placeholders, then overwrites the target
    /// slot.
    /// </summary>
    public void SetPtzPreset(int index, PanTiltZoom.PtzPreset ptzPreset)
    {
      lock (m_ptzPresets)
      {
        if ((index >= 0) && (index < m_ptzPresets.Count))
        {
          m_ptzPresets[index] = ptzPreset;
        }
        else if (index >= 0)
        {
          while (index >= m_ptzPresets.Count)
          {
            m_ptzPresets.Add(new PanTiltZoom.PtzPreset(((char)('A' + m_ptzPresets.Count)).ToString(), Rectangle.Empty));
          }

          m_ptzPresets[index] = ptzPreset;
        }
        else
        {
          // A negative index does not store the given preset. It appends one more lettered
          // placeholder instead.
          m_ptzPresets.Add(new PanTiltZoom.PtzPreset(((char)('A' + m_ptzPresets.Count)).ToString(), Rectangle.Empty));
        }
      }
    }
    #endregion // PtzPresets

    /// <summary>
    /// The signature of the event handler for CameraSelectedMDRectChanged events.
    /// Called whenever a camera's MDRect selected state changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraSelectedMDRectChangedEvent(object sender, CameraEventArgs e);

    #region CameraStatsEvents
    /// <summary>
    /// The signature of the event handler for CameraStatsUpdate events.
    /// Called every 5 seconds providing live statistics on the camera.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CameraStatsUpdateEvent(object sender, CamStatsEventArgs e);

    public class CamStatsEventArgs : EventArgs
    {
      #region Fields
      private string m_strStats;
      #endregion // Fields

      #region Constructor
      public CamStatsEventArgs(string strStats)
      {
        m_strStats = strStats;
      }
      #endregion // Constructor

      #region Properties
      public string Stats
      {
        get
        {
          return m_strStats;
        }
      }
      #endregion // Events
    }
    #endregion // CameraStatsEvents

    #region MDRect Status Changes

    private class SavedData
      // Data that will be saved by CameraSelected_BeginHook and will be restored when camera is
      // unselected by CameraSelected_EndHook.
    {
      public strCamCtrl CamCtrlStruct;
      public bool bStatusLedsEnabled;
      public string strMDRectsHexData;

      public SavedData()
      {
        CamCtrlStruct = new strCamCtrl();
        strMDRectsHexData = null;
      }
    }

    private class MotionDetectedZoneStatusChangeInfo
    {
      private UInt32 m_motionZoneMask;
      private long m_timeStamp;

      public MotionDetectedZoneStatusChangeInfo(UInt32 motionZoneMask)
      {
        m_motionZoneMask = motionZoneMask;
        m_timeStamp = Stopwatch.GetTimestamp();
      }

      public UInt32 MotionZoneMask
      {
        get { return m_motionZoneMask; }
        set { m_motionZoneMask = value; }
      }

      public long TimeStamp
      {
        get { return m_timeStamp; }
        set { m_timeStamp = value; }
      }

      /// <summary>
      /// Raw Stopwatch ticks are scaled to TimeSpan ticks when the high-resolution counter is in
      /// use. With a 3,000,000 Hz frequency, 3,000,000 raw ticks become 10,000,000 ticks, which is
      /// one second.
      /// </summary>
      public TimeSpan TimeStampDifferenceFromNow
      {
        get
        {
          long elapsedTicks = Stopwatch.GetTimestamp() - m_timeStamp;
          if (Stopwatch.IsHighResolution)
            elapsedTicks = elapsedTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency;
          return new TimeSpan(elapsedTicks);
        }
      }
    }
    #endregion // MDRect Status Changes

    #region Miscellaneous public attributes
    /// <summary>
    /// Used to sort arrays of cameras by time at which the camera's state changed.
    /// </summary>
    public class CameraLastDiscoveryStateChangeTimeComparer: IComparer<CCamera>
    {
      private bool m_ascending;

      public CameraLastDiscoveryStateChangeTimeComparer(bool ascending)
      {
        m_ascending = ascending;
      }

      public int Compare(CCamera x, CCamera y)
      {
        // Only the sign of the difference is returned, so large tick gaps cannot overflow the int
        // result. Descending order flips the sign.
        long difference = x.LastDiscoveryStateChangeTime.Ticks - y.LastDiscoveryStateChangeTime.Ticks;

        if (difference == 0)
        {
          return 0;
        }
        else
        {
          if (!m_ascending)
          {
            difference *= -1;
          }

          return (difference < 0) ? -1 : 1;
        }
      }
    }

    /// <summary>
    /// Used for any handling of data sent by camera using QPEN_SET_CAMERA_FWUPD_IMG
    /// </summary>
    /// <param name="u16"></param>
    private delegate void FcnU16(UInt16 u16);

    /// <summary>
    /// The type of a method used for camera firmware updating.
    /// </summary>
    /// <param name="strFileName"></param>
    private delegate void FwUpdater(string strFileName);
    #endregion // Miscellaneous public attributes

    SyriRen.Werks.RecordedVideo.IVideoSegments ICamera.VideoSegments
    {
      get
      {
        return this.VideoSegments;
      }
    }

    #region IDisponable implementation

    void IDisposable.Dispose()
    {
      // The compare-exchange lets only the first Dispose call release the timers, even under
      // concurrent calls.
      if (Interlocked.CompareExchange(ref m_disposed, 1, 0) == 0)
      {
        _startVideoStream.TryDispose();
        m_wasatchCameraNameChangeTimer.TryDispose();
        m_wasatchCameraAudioEnabledTimer.TryDispose();
        m_Timer_FwUpdate_DataXferTimeout.TryDispose();
        m_Timer_FwUpdate_FlashWriteTimeout.TryDispose();
      }
    }
    #endregion // IDisposable implementation

    #region Syriren.Werks.ICamera

    /// <summary>
    /// Assigning a window of a type other than CImageWindow stores null.
    /// </summary>
    SyriRen.Werks.IImageWindow ICamera.MyWindow { get { return MyWindow; } set { MyWindow = value as CImageWindow; } }

    #endregion // ICamera interface Implementation

    /// <summary>
    /// Values for enumeration AlertAction
    /// </summary>
    public enum AlertActions
    {
      [Syriren.Core.Attributes.Description("AlertActions_DoNothing_Description", "Nothing")]
      DoNothing,      //  0
      [Syriren.Core.Attributes.Description("AlertActions_SendTextMsg_Description", "Text Message")]
      SendTextMsg,    //  1
      [Syriren.Core.Attributes.Description("AlertActions_SendVideoFrame_Description", "Snapshot")]
      SendVideoFrame, //  2
      [Syriren.Core.Attributes.Description("AlertActions_SendLink_Description", "Link")]
      SendLink,       //  3
      [Syriren.Core.Attributes.Description("AlertActions_SendVideoSegment_Description", "Video Clip")]
      SendVideoSegment//  4
    }

    /// <summary>
    /// Bitset constantss for both ..
    /// </summary>
    public enum AlertsArmed
    {
      NotSet = 0,					    //	Not set (0)
      [Syriren.Core.Attributes.Description("AlertsArmed_CameraNotDetected_Description", "Camera not detected")]
      CameraNotDetected = (1 << 0),
      [Syriren.Core.Attributes.Description("AlertsArmed_CameraDisabled_Description", "Camera disabled")]
      CameraDisabled = (1 << 1),
      [Syriren.Core.Attributes.Description("AlertsArmed_MotDetDisabled_Description", "Motion detection disabled")]
      MotDetDisabled = (1 << 2),
      [Syriren.Core.Attributes.Description("AlertsArmed_AlertsManuallyDisabled_Description", "Alerts manually disabled")]
      AlertsManuallyDisabled = (1 << 3),
      [Syriren.Core.Attributes.Description("AlertsArmed_EmailSetupNotComplete_Description", "Alerts disabled (Email set up incomplete)")]
      EmailSetupNotComplete = (1 << 4),
      [Syriren.Core.Attributes.Description("AlertsArmed_AlertActionIsDoNothing_Description", "Alerts disabled (action is Do Nothing)")]
      AlertActionIsDoNothing = (1 << 5),
      [Syriren.Core.Attributes.Description("AlertsArmed_ArmedManually_Description", "Alerts manually armed")]
      ArmedManually = (1 << 6),					    //	User has selected Armed (like enable) mode.
      [Syriren.Core.Attributes.Description("AlertsArmed_ArmedBySchedulerEvent_Description", "Alerts armed by scheduled event")]
      ArmedBySchedulerEvent = (1 << 7),	  //	We should armed the current camera

      /// <summary>
      /// Patterned after ArmedBySchedulerEvent
      /// </summary>
      [Syriren.Core.Attributes.Description("AlertsArmed_ArmedByNoMotionEvent_Description", "Alerts armed for 'NO Motion' scheduled event")]
      ArmedByNoMotionEvent = (1 << 8),

      [Syriren.Core.Attributes.Description("AlertsArmed_ArmedByNoMotionEvent1st_Description", "Alerts armed for 'NO Motion' (send 1st alert)")]
      ArmedByNoMotionEvent1st = (1 << 9),

      /// <summary>
      /// Patterned after ArmedBySchedulerEvent; indicates schedular is OFF SWITCH
      /// </summary>
      [Syriren.Core.Attributes.Description("AlertsArmed_NotArmed_NoActiveEvent_Description", "Alerts not armed (no active schedule event)")]
      NotArmed_NoActiveEvent = (1 << 10),

      /// <summary>
      /// Bit-set mask of (ArmedManually | ArmedBySchedulerEvent | ArmedByNoMotionEvent | ArmedByNoMotionEvent1st)
      /// </summary>
      [Syriren.Core.Attributes.Description("AlertsArmed_Armed_AnyReason_Description", "Alerts armed")]
      Armed_AnyReason = ArmedManually | ArmedBySchedulerEvent | ArmedByNoMotionEvent | ArmedByNoMotionEvent1st
    }

    /// <summary>
    /// Values for enumeration Illumination
    /// </summary>
    public enum Illumination
    {
      NotDefined = -1,
      [Syriren.Core.Attributes.Description("Illumination_Auto_Description", "Auto")]
      Auto,
      [Syriren.Core.Attributes.Description("Illumination_ForceDayMode_Description", "Force Day Mode")]
      ForceDayMode,
      [Syriren.Core.Attributes.Description("Illumination_ForceNightMode_Description", "Force Night Mode")]
      ForceNightMode
    }

    public enum PlaybackState
    {
      State_NoFile,	       //	No file queued for streaming.
      State_FileQueued,    //	A new file has been queued (using id_Filename).
      State_Playing	       //	U16 node written by PlayVideoFileXX with a string
    }
  }
}
