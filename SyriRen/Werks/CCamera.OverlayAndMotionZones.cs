using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks
{
  // Camera object - uses UPnP to control the hardware
  public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
  {
    #region Internal methods for the auto firmware update functionality

    public bool RestoreUserSettings()
    {
      bool fResult = true;

      if ( null != m_SavedData )
      {
        FirmwareDeviceType eDeviceType = DeviceType;

        // The control-structure restore is used only for non-Wasatch cameras with firmware 1.19 or
        // later; older firmware keeps whatever the update left.
        if ( !IsWasatchCamera && this.GetFwVersion() >= new Version( 1, 19 ) )
        {
          m_strCamCtrl.bAutoBrightness = m_SavedData.CamCtrlStruct.bAutoBrightness;
          m_strCamCtrl.bEnableMotionLED = m_SavedData.CamCtrlStruct.bEnableMotionLED;
          m_strCamCtrl.bImageFlip = m_SavedData.CamCtrlStruct.bImageFlip;
          m_strCamCtrl.bImageMirror = m_SavedData.CamCtrlStruct.bImageMirror;
          m_strCamCtrl.bMotDetEnabled = m_SavedData.CamCtrlStruct.bMotDetEnabled;
          m_strCamCtrl.u16BitRate = m_SavedData.CamCtrlStruct.u16BitRate;
          m_strCamCtrl.u16FrameRateX10 = m_SavedData.CamCtrlStruct.u16FrameRateX10;
          m_strCamCtrl.u16ImageResH = m_SavedData.CamCtrlStruct.u16ImageResH;
          m_strCamCtrl.u16ImageResV = m_SavedData.CamCtrlStruct.u16ImageResV;

          // A failure here does not stop the restore; the later steps still run, and the overall
          // result is only marked as false.
          if ( !this.SetCamCtrlStructure( m_strCamCtrl ) )
          {
            fResult = false;
            G.MsgToEventLog( string.Format(
              CultureInfo.InvariantCulture,
              "Cam {0}, SetCamCtrlStructure failed in RestoreCamState, /H{1}",
              m_s8CameraNumber,
              m_s8CamIndex ),
              true );
          }

          // IP settings are not stored in the control structure, yet
          WiUPnPInterface.WiUPnPCPSetImageFlip( DeviceUDN, m_SavedData.CamCtrlStruct.bImageFlip );
          WiUPnPInterface.WiUPnPCPSetImageMirror( DeviceUDN, m_SavedData.CamCtrlStruct.bImageMirror );
        }

        if ( ( eDeviceType == FirmwareDeviceType.SyriRenStandardCamera ) || ( eDeviceType == FirmwareDeviceType.SyriRenStandardPoECamera ) )
        {
          // Status LED control is sent only to standard and PoE cameras with firmware 1.54 or
          // later.
          if ( this.GetFwVersion() >= new Version( 1, 54 ) )
          {
            bEnableStatusLEDs = m_SavedData.bStatusLedsEnabled;
            int iLedsEnableInt = m_SavedData.bStatusLedsEnabled ? 1 : 0;
            if ( !WiUPnPInterface.WiUPnPCPSetLedsEnable( DeviceUDN, iLedsEnableInt ) )
            {
              fResult = false;
              G.MsgToEventLog( string.Format(
                CultureInfo.InvariantCulture,
                "Cam {0}, WiUPnPCPSetLedsEnable failed in RestoreCamState, /H{1}",
                m_s8CameraNumber,
                m_s8CamIndex ),
                true );
            }
          }
        }

        if ( null == m_SavedData.strMDRectsHexData )
        {
          fResult = false;
          G.MsgToEventLog( string.Format(
            CultureInfo.InvariantCulture,
            "Cam {0}, strMDRectsHexData null in RestoreCamState, /H{1}",
            m_s8CameraNumber,
            m_s8CamIndex ),
            true );
        }
        else if ( !IsWasatchCamera )
        {
          // Only SyriRen cameras need MD rects restored. Wasatch handles its own detection

          if ( !WiUPnPInterface.WiUPnPCPSendMotDetRectsHexData( DeviceUDN, m_SavedData.strMDRectsHexData ) )
          {
            fResult = false;
            G.MsgToEventLog( string.Format(
              CultureInfo.InvariantCulture,
              "Cam {0}, WiUPnPCPSendMotDetRectsHexData failed in RestoreCamState, /H{1}",
              m_s8CameraNumber,
              m_s8CamIndex ),
              true );
          }
          else
          {
            //============================================================================
            // Added for SYRIREN-2190.  Clear out any old motion zones before restoring.
            Overlay_ClearAllMotionZones();
            //============================================================================
            HexData2MDRects( m_SavedData.strMDRectsHexData );
          }
        }
      }
      else
      {
        fResult = false;
        G.MsgToEventLog( string.Format(
          CultureInfo.InvariantCulture,
          "Cam {0}, null m_SavedData object in RestoreCamState, /H{1}",
          m_s8CameraNumber,
          m_s8CamIndex ),
          true );
      }
      // This is logged even when earlier steps failed; the return value is the only thing that
      // shows whether the restore worked.
      G.MsgToEventLog( string.Format(
        CultureInfo.InvariantCulture,
        "Cam {0}, RestoreCamState completed after F/W update, /H{1}",
        m_s8CameraNumber,
        m_s8CamIndex ),
        false );
      return fResult;
    }

    public bool IsCandidateForFirmwareUpdate()
    {
      bool fResult = false;
      FirmwareDeviceType deviceType = FirmwareDeviceTypeUtil.LookupFirmwareDeviceType( m_strCamCtrl.u16ProductID );
      // Assumes the device type is a key in LatestFirmwareUpdateFiles; a null entry means there is
      // no update available for that type.
      FirmwareUpdateFile f = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[ deviceType ];

      if ( null != f )
      {
        Version camVersion = this.GetFwVersion();
        // True only when the available version is strictly newer; an equal version is not treated
        // as a candidate.
        fResult = f.FirmwareVersion > camVersion ? true : false;
      }
      return fResult;
    }
    #endregion


    public void RefreshOverlay( DvssModes mode )
    {
      if ( IntPtr.Zero != GetTargetWindow() )
        CMeldeToDxCam.VMR_RefreshOverlay( strMacAddress_Camera );
    }
    // SYRIREN-1557: Border managed by overlay now
    public void Overlay_UpdateBorder( Color borderColor , bool enabled )
    {
      if ( IntPtr.Zero != GetTargetWindow() )         // SYRIREN-1781 - need display region to draw border and text
      {
        CMeldeToDxCam.Overlay_UpdateBorder( strMacAddress_Camera, G.ConvertColorToBgr( borderColor ), enabled );
      }
    }

    public void Overlay_SetText( string overlayText )
    {
      if ( IntPtr.Zero != GetTargetWindow() ) 
        CMeldeToDxCam.Overlay_SetText( strMacAddress_Camera , overlayText , this.OverlayTextAlign , this.OverlayTextColor_0BGR );
    }

    public void Overlay_ForceDrawAllMotionZones( bool forceDrawAll )
    {
      if ( IntPtr.Zero != GetTargetWindow() ) 
        CMeldeToDxCam.Overlay_ForceDrawAllMotionZones( strMacAddress_Camera , forceDrawAll );
    }

    public void Overlay_HideMotionZones( bool hide )
    {
      if ( IntPtr.Zero != GetTargetWindow() ) 
        CMeldeToDxCam.Overlay_HideMotionZones( strMacAddress_Camera , hide );
    }


    #region Code to save the current camera image
    public void PromptToSaveCurrentImage( Control dialogOwner )
    {
      string fullFilePath = null;
      Bitmap image = null;
      try
      {
        // Build the initial filename and directory for the save image save, which also sanitized the camera name    UT 1790
        DateTime timestamp = GetCurrentImageTimestamp();
        string initialFilename = string.Format( CultureInfo.CurrentCulture , Resources.Camera_FileName_ImageFromVideo , FileSystemHelpers.SanitizeStringForUseInFileName( strCamNameNotNullOrEmpty ) , timestamp );

        // Get the current VMR image
        image = CMeldeToDxCam.GetCurrentVMRImage( strMacAddress_Camera );

        if ( null != image )
        {
          fullFilePath = SaveImage.PromptToSaveImage( dialogOwner , initialFilename , image );
        }
      }
      catch ( Exception ex )
      {
        G.MsgToEventLog( string.Format(
          CultureInfo.InvariantCulture,
          "Cam {0}, exception in PromptToSaveCurrentImage, {1}, {2} /H{3}",
          m_s8CameraNumber,
          fullFilePath,
          ex,
          m_s8CamIndex ),
          false );

        G.MainForm.ShowModalMessageBox(
          Resources.Camera_SaveImage_SaveCurrentFrameOperationFailed + ex.Message ,
          null ,
          MessageBoxButtons.OK ,
          MessageBoxIcon.None ,
          MessageBoxDefaultButton.Button1 );
      }
      finally
      {
        if ( null != image ) image.Dispose();
      }
    }

    private static DateTime GetCurrentImageTimestamp()
    {
      // In Search mode the timestamp comes from the playback reference time, a Windows file time,
      // not from the clock, so saved frames are named after the moment shown.
      if ( G.MainForm.DvssMode != DvssModes.Search )
        return DateTime.Now;

      return DateTime.FromFileTime( G.CameraMgr.PBTimeManager.CurrentReferenceTime );
    }

    public void PromptToSaveCurrentSegment( Control dialogOwner )
    {
        string srcPath = string.Empty;
        // The field is copied to a local once, so a change made elsewhere during this method
        // cannot cause a null reference or a switch to a different segment.
        VideoSegment localPbSegment = m_PbSegment;
        if (localPbSegment == null)
        {
            return;
        }
        srcPath = G.VideoFileManager.GetFullFilePathForVideoSegment(this, localPbSegment);
      
        // An empty path is handled like a pending download, with the same message shown to the
        // user.
        if ( string.IsNullOrEmpty( srcPath ) )
        {
          G.WerksEventLog.Write( string.Format(
            CultureInfo.InvariantCulture,
            "{0}, segment at {1} has empty full file path",
            MethodBase.GetCurrentMethod().Name,
            localPbSegment.StartTime ) );

          G.MainForm.ShowModalMessageBox(
            Resources.Camera_SaveSegment_PendingDownload,
            Resources.ApplicationName,
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button1 );
          return;
            
        }
        
        if (localPbSegment.PendingDownload)
        {

            G.WerksEventLog.Write(string.Format(
              CultureInfo.InvariantCulture,
              "{0}, segment at {1} is pending download",
              MethodBase.GetCurrentMethod().Name,
              localPbSegment.StartTime));

            G.MainForm.ShowModalMessageBox(
              Resources.Camera_SaveSegment_PendingDownload,
              Resources.ApplicationName,
              MessageBoxButtons.OK,
              MessageBoxIcon.Warning,
              MessageBoxDefaultButton.Button1);
            return;

        }

        using ( SaveFileDialog saveDialog = new SaveFileDialog() )
        {
          if ( null != saveDialog )
          {
            saveDialog.InitialDirectory = SaveImage.LastSaveImageDirectory;

            string initialFilename = string.Format(CultureInfo.CurrentCulture, "{0} {1:yyyy-MM-dd HHmmss}", FileSystemHelpers.SanitizeStringForUseInFileName(strCamNameNotNullOrEmpty), localPbSegment.StartTime);
            saveDialog.FileName = initialFilename;

            saveDialog.AddExtension = true;
            saveDialog.DefaultExt = "." + localPbSegment.FileExtension;

            saveDialog.CheckFileExists = false;
            saveDialog.OverwritePrompt = true;
            saveDialog.Filter = Resources.Camera_SaveSegment_FilterTitle + "|*." + localPbSegment.FileExtension;

            DialogResult result = saveDialog.ShowDialog( dialogOwner );
            if ( result == DialogResult.OK )
            {
              string fullDstPath = saveDialog.FileName;

              // Save it, preserving the original file.          
              SaveImage.LastSaveImageDirectory = Path.GetDirectoryName( fullDstPath );
              // Clear the destination if it exists
              G.DeleteFile( fullDstPath );

              // Copy the file.
              File.Copy( srcPath , fullDstPath );
            }
          }
        }
    }

    public string CreateJpegFromCurrentImage( uint quality )
    {
      // Returns null on an exception or when there is no video directory; when there is no image,
      // the path is returned even though no file is written.
      string fullDstPath = null;
      Bitmap image = null;
      try
      {
        // Build the initial filename and directory for the save image save, which also sanitized the camera name    UT 1790
        DateTime timestamp = GetCurrentImageTimestamp();
        string initialFilename = string.Format( CultureInfo.CurrentCulture , Resources.Camera_FileName_ImageFromVideo , FileSystemHelpers.SanitizeStringForUseInFileName( strCamNameNotNullOrEmpty ) , timestamp );

        string directory = G.VideoFileManager.EnsureCameraVideoDirectory( this );
        if ( !string.IsNullOrEmpty( directory ) )
        {
          fullDstPath = Path.Combine( directory , initialFilename + ".jpg" );

          // Get the current VMR image
          image = CMeldeToDxCam.GetCurrentVMRImage( strMacAddress_Camera );

          if ( null != image )
          {
            // Always force JPG save.
            SaveImage.SaveImageAsJpeg( fullDstPath , image , PixelFormat.Undefined , quality );
          }
        }
      }
      catch ( Exception ex )
      {
        G.MsgToEventLog( string.Format(
          CultureInfo.InvariantCulture,
          "Cam {0}, exception in CreateJpegFromCurrentImage, {1}, {2} /H{3}",
          m_s8CameraNumber,
          fullDstPath,
          ex,
          m_s8CamIndex ),
          false );
      }
      finally
      {
        if ( null != image ) image.Dispose();
      }
      return fullDstPath;
    }
    #endregion
 
    #region Motion Detection methods

    // Sequence of Steps to call MD rects init...
    //  WiUPnPCPGetMotionDetectionRectInfo    - tell us how many rects camera currently configured with
    //  WiUPnPCPGetMotDetRectsHexData         - get the rects currently configured in camera
    // ... and the sequence to send new MD rects to the camera...
    //  WiUPnPCPClearAllMotionDetectionRects  - clear out all rects
    //  WiUPnPCPSendMotDetRectsHexData        - send the rects
    //  WiUPnPCPSetMotionDetectionEnabled     - enable motion detection

    // Rect modifications should happen thru the CCamera::MD_...(); functions, so we keep track of the number
    // of rects configured in the camera, and need only call the array init function once per app startup

    /// <summary>
    /// Called once per camera to initialize this object and the camera
    /// </summary>
    private void MD_Init()
    {
      m_s8MotDetArray_GrowBy = 4;                     // number of new rect slots to allocate when array full and we need more

      // Set to 0 so that the comparison in MD_ArrayInit always differs from the requested size,
      // which forces the first allocation.
      m_s8MotDetRects_ArraySize = 0;                  // current size of array; 0 ensures 2nd line will always force alloc
      m_s8MotDetRects_ArraySize_Default = 4;          // default size of array to allocate when array size 0
      MD_ArrayInit( m_s8MotDetRects_ArraySize_Default );

      m_s8NumMotDetRects = 0;

      m_AlertAction_Manual = AlertActions.DoNothing;     // stored in G.AppCfg, but policy is to manually attempt email and say "unable to send" when something not configured correctly
      m_bEmailNotificationsEnabled = false;
      m_u16MinMotionForEmail_Manual = 1;               // stored in G.AppCfg, but policy is to manually attempt email and say "unable to send" when something not configured correctly
      m_u16MaxFrequencyForEmail_Manual = 300;          // stored in G.AppCfg, but policy is to manually attempt email and say "unable to send" when something not configured correctly

      m_bMotDet_DisplayRectsUponMotion = true;
    }

    #region Overlay Interface
    // Calls through to the overlay, which manages all motion zone-related overlay graphics
    private void Overlay_ClearMotionForAllMotionZones()
    {
      CMeldeToDxCam.Overlay_ClearMotionForAllMotionZones( strMacAddress_Camera );
    }
    #endregion

    /// <summary>
    /// Called to initialize array that holds MD rects for zones, and also clears any rects that are put into a
    /// possibly newly allocated array, else might get garbage values when logging hex data to disk and camera uploads;
    /// if passed size greater than m_s8MotDetRects_ArraySize_Default, resizes array to new size
    /// </summary>
    /// <param name="s8ArraySize"></param>
    /// <returns></returns>
    private bool MD_ArrayInit( sbyte s8ArraySize )
    {
      sbyte s8ArraySize_New = s8ArraySize;
      // Sizes below the default are raised to the default, so the array never holds fewer than
      // m_s8MotDetRects_ArraySize_Default slots.
      if ( s8ArraySize_New < m_s8MotDetRects_ArraySize_Default )
      {
        s8ArraySize_New = m_s8MotDetRects_ArraySize_Default;
      }

      // The array is reallocated only when its size changes; in every case the used slots are
      // reset and the count goes back to 0, so this also clears all zones.
      if ( s8ArraySize_New != m_s8MotDetRects_ArraySize )
      {
        m_s8MotDetRects_ArraySize = s8ArraySize_New;
        m_MotDetRects = new MDRect[ s8ArraySize_New ];
      }

      m_s8NumMotDetRects = 0;
      m_s8SelectedMotDetID = -1;

      for ( sbyte s8i = 0; s8i < s8ArraySize_New; ++s8i )
      {
        m_MotDetRects[ s8i ].s16RectId = -1;
        m_MotDetRects[ s8i ].bHasMotion = 0;
        m_MotDetRects[ s8i ].bIsSelected = 0;
      }
      return true;
    }

    /// <summary>
    /// Returns number of configured zones
    /// </summary>
    public sbyte s8NumMotDetRects
    {
      get 
      {
        return m_s8NumMotDetRects;
      }
    }

    /// <summary>
    /// Turn on visual stuff when motion is reported.  UI mouse-over brightens rect color.
    /// </summary>
    public bool bMotDet_DisplayRectsUponMotion
    {
      get
      {
        return m_bMotDet_DisplayRectsUponMotion;
      }

      set
      {
        // The overlay is updated and the event is fired only when the value actually changes.
        if ( m_bMotDet_DisplayRectsUponMotion != value )
        {
          m_bMotDet_DisplayRectsUponMotion = value;

          Overlay_HideMotionZones( !m_bMotDet_DisplayRectsUponMotion );

          // Update the settings window, WiDgetSettings

          OnCameraMDRectsChanged.FireEventAsync<CameraMDRectsChangedEvent, CameraEventArgs>( this, null , G.WerksEventLog );
        }
      }
    }
    
    /// <summary>
    ///   Gets or sets the default behavior to perform for motion detection events.
    /// </summary>
    public AlertActions AlertAction_Manual
    {
      get
      {
        return m_AlertAction_Manual;
      }
      set
      {
        // When email setup is invalid, the action is reset to DoNothing and the event fires; any
        // email action then throws, so the caller must catch it. A DoNothing request falls through
        // and is stored.
        if ( m_AlertAction_Manual != value )
        {
          // Did the user really mean to push these setups to the gui, without checking
          CMail.EmailSetupResult emailResult
            = G.Mail.ValidateEmailValues(
              CMail.RecipientsType.AlertsRecipients,
              true );

          if ( emailResult != CMail.EmailSetupResult.NoErrors )
          {
            m_AlertAction_Manual = AlertActions.DoNothing;
            if ( value != AlertActions.DoNothing )
            {
              // the user assigned an email action with invalid email setups

              // SYRIREN-1193
              OnAlertActionChanged.FireEventAsync( this , System.EventArgs.Empty , G.WerksEventLog );

              throw new Exception( Resources.Camera_Email_EmailSetupException );
            }
          }

          m_AlertAction_Manual = value;
          // SYRIREN-1193
          OnAlertActionChanged.FireEventAsync( this , System.EventArgs.Empty , G.WerksEventLog );
        }
      }
    }

    //*****************************  From Zone Editor CMotionWidget
    /// <summary>
    /// Return copy of zone rectangles
    /// </summary>
    /// <param name="MDRects"></param>
    /// <returns></returns>
    public sbyte MD_GetRectsCopy( out MDRect[] MDRects )
    {
      if ( m_MotDetRects != null )
      {
        // Clone copies every slot, including unused ones; only the first N entries are valid,
        // where N is the count this method returns.
        MDRects = (MDRect[]) m_MotDetRects.Clone();
      }
      else
      {
        MDRects = new MDRect[ 0 ];
      }
      return m_s8NumMotDetRects;
    }

    /// <summary>
    /// Clear all configured zones
    /// </summary>
    public void MD_ClearAllRects()
    {
      if ( null == DeviceUDN )
      {
        G.MsgToEventLog( string.Format(
          CultureInfo.InvariantCulture,
          "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in MD_ClearAllRects, /H{1}",
          m_s8CameraNumber,
          m_s8CamIndex ),
          true );
      }
      else
      {
        if ( !IsWasatchCamera )
        {
          // Resetting the local array is done only for non-Wasatch cameras, but the overlay is
          // cleared for every camera type.
          MD_ArrayInit( m_s8MotDetRects_ArraySize_Default );

          WiUPnPInterface.WiUPnPCPClearAllMotionDetectionRects( DeviceUDN , 1 );
        } // ends if !IsWasatchCamera()

        //============================================================================
        // Added for SYRIREN-2190 (fix for motion zone ghosting) 
        Overlay_ClearAllMotionZones();

        // FireEventAsync() to update the gui
        OnCameraMDRectsChanged.FireEventAsync<CameraMDRectsChangedEvent, CameraEventArgs>( this, null, G.WerksEventLog );
      }
    }

    /// <summary>
    /// Clean out all rect and motion displays
    /// </summary>
    private void Overlay_ClearAllMotionZones()
    {
      CMeldeToDxCam.Overlay_ClearAllMotionZones( strMacAddress_Camera );
    }

    /// <summary>
    /// Returns next free array index, or -1 if the array is full
    /// </summary>
    /// <returns></returns>
    private sbyte MD_GetNextAvailableArrayIndex()
    {
      sbyte s8NextAvailableRectArrayIndex = -1;

      // Because the used slots are contiguous, the next free slot is always at index
      // m_s8NumMotDetRects.
      if ( m_s8MotDetRects_ArraySize > m_s8NumMotDetRects )
      {
        s8NextAvailableRectArrayIndex = (sbyte)( m_s8NumMotDetRects );
      }
      return s8NextAvailableRectArrayIndex;
    }

    /// <summary>
    /// Return lowest available rect ID (1-based) based upon IDs of configured rects
    /// </summary>
    /// <returns></returns>
    private short MD_GetNextAvailableRectID()
    {
      // put the existing rect id's in a sorted list
      List<short> idList = new List<short>( m_s8NumMotDetRects );

      for ( sbyte i = 0; i < m_s8NumMotDetRects; i++ )
      {
        idList.Add( m_MotDetRects[ i ].s16RectId );
      }
      idList.Sort();

      // find the first unused id
      short expectID = 1;
      foreach ( short id in idList )
      {
        if ( id != expectID )
        {
          return expectID;
        }
        expectID++;
      }

      // not found? just return the next id
      return expectID;
    }

    /// <summary>
    /// Increase size of array holding rects if resize-grow criteria met;
    /// returns -1 of attempting to resize beyond max
    /// </summary>
    private sbyte MD_GrowArray()
    {
      if ( m_s8MotDetRects_ArraySize >= C.s8MaxMotDetZones )
      {
        G.MsgToEventLog( string.Format(
          CultureInfo.InvariantCulture,
          "Cam {0}, MD array already at max size, /H{1}",
          m_s8CameraNumber,
          m_s8CamIndex ),
          true );
        return -1;    // already at max size
      }

      // Grows by m_s8MotDetArray_GrowBy and clamps to C.s8MaxMotDetZones, so from 4 with a grow
      // step of 4 the new size is 8, unless the cap is lower.
      sbyte s8NewRectArraySize = (sbyte)( m_s8MotDetRects_ArraySize + m_s8MotDetArray_GrowBy );
      if ( s8NewRectArraySize > C.s8MaxMotDetZones )
      {
        s8NewRectArraySize = C.s8MaxMotDetZones;
      }

      G.MsgToEventLog( string.Format(
        CultureInfo.InvariantCulture,
        "Cam {0}, growing MD array from {1} to {2}, /H{3}",
        m_s8CameraNumber,
        m_MotDetRects.GetLength( 0 ),
        s8NewRectArraySize,
        m_s8CamIndex ),
        false );

      MDRect[] NewMDRectArray = new MDRect[ s8NewRectArraySize ];

      // Stays -1 if the new size does not exceed the old one; in that case MD_AddRect sees -1 and
      // reports failure.
      sbyte s8NextRectArrayIndex = -1;
      for ( sbyte s8i = 0; s8i < s8NewRectArraySize; ++s8i )
      {
        if ( s8i < m_s8MotDetRects_ArraySize )
        {
          NewMDRectArray[ s8i ] = m_MotDetRects[ s8i ];
        }
        else
        {
          // copy over all old rects, and make sure if rect slot not used that we always clear it, else may get
          // garbage ID value which could lead to a "double assignment" of ID, or a crash when doing hex out/in

          if ( s8NextRectArrayIndex == -1 )
          {
            s8NextRectArrayIndex = s8i;
          }

          // New slots must carry id -1, otherwise MD_GetNextAvailableRectID or
          // MD_RectId2ArrayIndex could match a leftover id.
          NewMDRectArray[ s8i ].s16RectId = -1;
          // do not initialize *X*, Y*. Leftover data there not an issue
        }
      }
      m_MotDetRects = NewMDRectArray;
      m_s8MotDetRects_ArraySize = s8NewRectArraySize;
      return s8NextRectArrayIndex;
    }

    /// <summary>
    /// Add new MD rect to array, grows array if needed and array max not reached;
    /// (note: array max reached means someone screwed up or camera's got a new # of max MD rects);
    /// returns T/F depending upon success
    /// </summary>
    /// <param name="NewRect"></param>
    /// <param name="s8RectId"></param>
    /// <returns></returns>
    public bool MD_AddRect(
      Rectangle NewRect ,
      sbyte s8RectId ,
      bool bSendToCamera ,
      bool bUpdateGui )
    {
      bool fResultOK = true;

      sbyte s8NextAvailableIndex = MD_GetNextAvailableArrayIndex();
      if ( s8NextAvailableIndex == -1 )
      {
        s8NextAvailableIndex = MD_GrowArray();
      }

      // The index can be -1 when the array is already at its maximum size, or when growing
      // produced no new slot.
      if ( s8NextAvailableIndex != -1 && s8NextAvailableIndex < m_MotDetRects.GetLength( 0 ) )
      {
        // array index, in array, where available, else grew array, storing data in that array position

        m_MotDetRects[ s8NextAvailableIndex ].s16X1 = (short)( NewRect.X );
        // The camera stores inclusive end coordinates, so a rectangle at X 0 with Width 640 is
        // stored as X1 0 and X2 639.
        m_MotDetRects[ s8NextAvailableIndex ].s16X2 = (short)( NewRect.X + NewRect.Width - 1 );
        m_MotDetRects[ s8NextAvailableIndex ].s16Y1 = (short)( NewRect.Y );
        m_MotDetRects[ s8NextAvailableIndex ].s16Y2 = (short)( NewRect.Y + NewRect.Height - 1 );

        m_MotDetRects[ s8NextAvailableIndex ].bHasMotion = 0;
        m_MotDetRects[ s8NextAvailableIndex ].bIsSelected = 0;

        if ( s8RectId < 0 )
        {
          m_MotDetRects[ s8NextAvailableIndex ].s16RectId = MD_GetNextAvailableRectID();
        }
        else
        {
          // If the requested id is already in use, it is still stored, which creates a duplicate
          // id, and false is returned; the zone is still counted and drawn.
          if ( MD_RectId2ArrayIndex( s8RectId ) < 0 )
          {
            m_MotDetRects[ s8NextAvailableIndex ].s16RectId = s8RectId;
          }
          else
          {
            // somehow caller passed us a rect id already used
            m_MotDetRects[ s8NextAvailableIndex ].s16RectId = s8RectId;
            fResultOK = false;
          }
        }

        Overlay_AddNewMotionZoneRect( s8NextAvailableIndex );

        m_s8NumMotDetRects++;
      }
      else
      {
        fResultOK = false;
      }

      // Only the newly added zone is sent, and only on success; if the index stayed -1 nothing is
      // indexed or sent.
      if ( bSendToCamera )
      {
        if ( fResultOK )
        {
          MDRect[] MDOneRectArray = new MDRect[ 1 ];
          MDOneRectArray[ 0 ] = m_MotDetRects[ s8NextAvailableIndex ];
          SendMotionDetectionRects( 1 , MDOneRectArray );
        }
      }

      if ( bUpdateGui )
      {
        // FireEventAsync() to update the gui
        OnCameraMDRectsChanged.FireEventAsync<CameraMDRectsChangedEvent, CameraEventArgs>( this, null, G.WerksEventLog );
      }

      return fResultOK;
    }

    void Overlay_AddNewMotionZoneRect( sbyte s8AvailableIndex )
    {
      CMeldeToDxCam.Overlay_AddNewMotionZoneRect(
        this.strMacAddress_Camera ,
        this.m_MotDetRects[ s8AvailableIndex ].s16RectId ,
        this.m_MotDetRects[ s8AvailableIndex ].s16X1 ,
        this.m_MotDetRects[ s8AvailableIndex ].s16Y1 ,
        this.m_MotDetRects[ s8AvailableIndex ].s16X2 ,
        this.m_MotDetRects[ s8AvailableIndex ].s16Y2 ,
        false ,
        false );
    }

    /// <summary>
    /// Returns array index in m_MotDetRects corresponding to requested zone ID. If zone ID is not found, returns -1
    /// </summary>
    /// <param name="s8RectID"></param>
    /// <returns></returns>
    private sbyte MD_RectId2ArrayIndex( sbyte s8RectID )
    {
      sbyte rectIndex = -1;
      for ( sbyte i = 0; i < m_s8NumMotDetRects; ++i )
      {
        if ( m_MotDetRects[ i ].s16RectId == s8RectID )
        {
          rectIndex = i;
          break;
        }
      }

      return rectIndex;
    }

    /// <summary>
    /// Delete specified rect ID, do nothing if ID not found
    /// </summary>
    /// <param name="s8RectID"></param>
    /// <returns></returns>
    public bool MD_DeleteRect( sbyte s8RectID )
    {
      // Clears the selection before the lookup, so it is reset even when the id is not found and
      // false is returned.
      if ( m_s8SelectedMotDetID == s8RectID )
      {
        m_s8SelectedMotDetID = -1;
      }

      sbyte s8Index = MD_RectId2ArrayIndex( s8RectID );

      if ( s8Index < 0 )
      {
        return false;
      }

      bool fDeleted = false;

      // Deleting the last used slot only clears it; deleting an earlier slot shifts the later ones
      // down one place so the used slots stay contiguous from index 0.
      if ( s8Index == ( m_s8NumMotDetRects - 1 ) )
      {
        // deleting last rect, could be only rect, so just decr rectcount else overwrite last one w/ -1 id as well

        if ( m_s8NumMotDetRects <= m_s8MotDetRects_ArraySize )
        {
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].s16RectId = -1;
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].bHasMotion = 0;
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].bIsSelected = 0;
        }

        m_s8NumMotDetRects--;
        fDeleted = true;
      }
      else if ( s8Index < ( m_s8NumMotDetRects - 1 ) )
      {
        // middle rect, compact array by copying higher indices (if any) down one array position

        for ( sbyte s8i = (sbyte)( s8Index + 1 ); s8i < m_s8NumMotDetRects; ++s8i )
        {
          m_MotDetRects[ s8i - 1 ] = m_MotDetRects[ s8i ];
        }

        if ( m_s8NumMotDetRects <= m_s8MotDetRects_ArraySize )
        {
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].s16RectId = -1;
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].bHasMotion = 0;
          m_MotDetRects[ m_s8NumMotDetRects - 1 ].bIsSelected = 0;
        }

        m_s8NumMotDetRects--;
        fDeleted = true;
      }

      Overlay_DeleteMotionZone( s8RectID );

      // FireEventAsync() of the MD rects changed event to update the gui
      OnCameraMDRectsChanged.FireEventAsync<CameraMDRectsChangedEvent, CameraEventArgs>( this, null, G.WerksEventLog );

      if ( !IsWasatchCamera )
      {
        // For SyriRen cams, we have to upload ALL motion zones, as we clear everything beforehand
        if ( null == DeviceUDN )
        {
          G.MsgToEventLog( string.Format(
            CultureInfo.InvariantCulture,
            "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in MD_ClearAllRects, /H{1}",
            m_s8CameraNumber,
            m_s8CamIndex ),
            true );
          return false;
        }

        // The camera's zones are cleared first and then every remaining zone is sent again, so the
        // camera ends up holding exactly the zones left in the array.
        WiUPnPInterface.WiUPnPCPClearAllMotionDetectionRects( DeviceUDN, 1 );
      }
      
      // This also runs for Wasatch cameras, which skip only the clear step above.
      SendMotionDetectionRects( m_s8NumMotDetRects, m_MotDetRects ); // send all remaining rects

      return fDeleted;
    }

    void Overlay_DeleteMotionZone( sbyte s8RectID )
    {
      CMeldeToDxCam.Overlay_DeleteMotionZone( strMacAddress_Camera , s8RectID );
    }

    /// <summary>
    /// Get/Set the ID of currently selected zone; if set to value not currently used, sets to no zone selected, marks all zones as not
    /// selected, but does successfully set; set to -1 to not have any zone selected
    /// </summary>
    public sbyte MD_s8SelectedRectID
    {
      get 
      {
        return m_s8SelectedMotDetID;
      }

      set 
      {
        if ( m_s8SelectedMotDetID != value )
        {
          m_s8SelectedMotDetID = value;
          // Every zone is updated so that only the matching id is marked as selected; an unknown
          // id leaves no zone selected.
          for ( sbyte s8i = 0; s8i < m_s8NumMotDetRects; ++s8i )
          {
            bool selected = ( m_MotDetRects[ s8i ].s16RectId == m_s8SelectedMotDetID );

            m_MotDetRects[ s8i ].bIsSelected = selected ? (byte)1 : (byte)0;

            // Update the selection border
            Overlay_SetMotionZoneSelected( s8i, selected );
          }
          // FireEventAsync() of the selected MD rect changed event to update the gui
          OnCameraSelectedMDRectChanged.FireEventAsync<CameraSelectedMDRectChangedEvent, CameraEventArgs>( this, null, G.WerksEventLog );

        }
      }
    }

    void Overlay_SetMotionZoneSelected( sbyte s8RectIndex, bool currentIsSelected )
    {
      CMeldeToDxCam.Overlay_SetMotionZoneSelected(
        this.strMacAddress_Camera , 
        this.m_MotDetRects[ s8RectIndex ].s16RectId , 
        currentIsSelected );
    }

    void Overlay_SetMotionZoneHasMotion( sbyte s8RectID )
    {
      CMeldeToDxCam.Overlay_SetMotionZoneHasMotion( strMacAddress_Camera , s8RectID , true );
    }

    /// <summary>
    /// Get/Set MD enabled in camera (MD could be enabled w/ VideoEngine and not enabled in camera).
    /// </summary>
    public bool MD_bEnabledInCamera
    {
      get 
      {
        // Wasatch cameras' motion enabled flags are read-only
        if ( m_strCamCtrl.bMotDetEnabled != 0 )
          return true;

        return false;
      }

      set 
      {
        // Ignore setting requests for invalid cams
        if ( !IsDetected )
          return;

        // Do nothing if the enable state is already what's requested
        if ( value == MD_bEnabledInCamera )
          return;

        if ( value == true )
        {
          m_strCamCtrl.bMotDetEnabled = 1;
        }
        else
        {
          // The local flag is changed even when DeviceUDN is null, so it can differ from what the
          // camera holds.
          m_strCamCtrl.bMotDetEnabled = 0;
        }
        if ( !IsWasatchCamera )
        {
          // Set UPnP control structure in the camera
          if ( null == DeviceUDN )
          {
            G.MsgToEventLog( string.Format(
              CultureInfo.InvariantCulture,
              "Cam {0}, null UPnP DeviceUDN reference for SyriRen camera in MD_bEnabledInCamera:Set, /H{1}",
              m_s8CameraNumber,
              m_s8CamIndex ),
              true );
          }
          else
          {
            WiUPnPInterface.WiUPnPCPSetMotionDetectionEnabled( this.DeviceUDN, m_strCamCtrl.bMotDetEnabled );
          }
        }
      }
    }

    /// <summary>
    /// Motion detection sensitivity threshold
    /// </summary>
    public ushort u16MotionDetSens
    {
      get
      {
        if ( !IsDetected )
          return 0;

        return m_strCamCtrl.u16MotDetThresh;
      }
    }

    /// <summary>
    /// Clear out all rects then add a rect encompassing full screen; full screen rect is
    /// 1st available zone, which handles case where user clicks on zone to "delete" it,
    /// which currently just disables the zone and makes it the next available zone;
    /// returns T/F depending upon success
    /// </summary>
    /// <returns></returns>
    public bool MD_SetFullScreenRect()
    {
      // This runs before the sleep and the add, so the full-screen zone becomes the only zone and
      // gets the lowest free id, 1.
      MD_ClearAllRects();

      // The full-screen zone always uses VGA coordinates, 640 by 480, no matter what resolution is
      // selected.
      Rectangle rect = new Rectangle(
        0 ,
        0 ,
        C.Res_VGA_640_480.Width ,
        C.Res_VGA_640_480.Height );

      // SYRIREN-1576: Delays seem to be necessary to get the camera to detect this new zone right away
      // without requiring an app restart to enable Motion Detection. Something to do with the firmware's
      // double-buffered motion detection zone settings (between the UI process and the Video Engine process)
      System.Threading.Thread.Sleep( 100 );

      return MD_AddRect( 
        rect ,
        -1 ,
        true ,
        true );
    }

    /// <summary>
    /// Returns the ID of the full-screen zone. Or -1 if none found
    /// </summary>
    /// <returns></returns>
    public sbyte MD_GetFullScreenRectId()
    {
      for ( sbyte i = 0; i < m_s8NumMotDetRects; ++i )
      {
        try
        {
          // SYRIREN-1595 fix - overflow exception thrown if camera has not initialized yet
          MDRect z = m_MotDetRects[ i ];

          // The span is inclusive on both ends, so a zone from X1 0 to X2 639 is 640 wide and
          // counts as full screen, matching how MD_AddRect stores X2 as X + Width - 1.
          if ( ( z.s16X2 - z.s16X1 + 1 >= C.Res_VGA_640_480.Width )
            && ( z.s16Y2 - z.s16Y1 + 1 >= C.Res_VGA_640_480.Height ) )
          {
            return (sbyte)m_MotDetRects[ i ].s16RectId;
          }
        }
        catch ( Exception ex ) // SYRIREN-1967 fix - some users reporting null ptr exception in this function
        {
          G.MsgToEventLog( string.Format( CultureInfo.InvariantCulture,
                                          "Error in {0}, {1}",
                                          MethodBase.GetCurrentMethod().Name,
                                          ex ) ,
                                          true );
          return -1;
        }
      }
      return -1;
    }

    #endregion

    #region Motion-related getters and setters
    public TimeSpan MinMotionForMotionDetectedEvent
    {
      get
      {
        return m_minMotionForMotionDetectedEvent;
      }
      set
      {
        m_minMotionForMotionDetectedEvent = value;
      }
    }
    #endregion
  }
}
