using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks
{
    // This class manages multiple firmware updates to be applied to one or more cameras.
    // Others can add updates to be performed, then finally call BeginUpdates to start it off.
    // This class will monitor the status and notify those interested of status changes.
    class FirmwareUpdateManager
    {
      /*
      * Data members
      */

      // This info that the GUI form needs so it can display available firmware files
      private BindingList<FirmwareUpdateFile> m_AvailFiles_StandardCam;
      private BindingList<FirmwareUpdateFile> m_AvailFiles_OutdoorCam;
      private BindingList<FirmwareUpdateFile> m_AvailFiles_SpyCam;
      private BindingList<FirmwareUpdateFile> m_AvailFiles_StandardPoECam;
      private BindingList<FirmwareUpdateFile> m_AvailFiles_DayNiteCam;
      private BindingList<FirmwareUpdateFile> m_AvailFiles_DayNitePoECam;
      // firmware for this device type is maintained separate from standard and night and spy cams
      private BindingList<FirmwareUpdateFile> m_AvailFiles_Wasatch;

      // This is a list of updates to be performed over a series of one or more cameras.
      private List<CameraUpdateInfo> m_CamUpdatesToDo;

      // GUI refresh timer
      private System.Timers.Timer m_GuiRefreshTimer;

      // This class remembers which cameras are applying an update.
      private bool[] m_bCamUpdateInProgress;

      // This class keeps track of how long it (the percent firmware bytes flashed) has been 99% to allow for cleanup
      // after boot, resulting in termination of a camera's connection.
      private long[] m_s64TimeAt99Percent;

      // Remembers whether every camera firmware update succeeded
      private bool m_bAllUpdatesSuccessful;

      /*
      * Constructor
      */
      public FirmwareUpdateManager()
      {
        // Instantiate the list contents
        m_CamUpdatesToDo = new List<CameraUpdateInfo>();

        m_bCamUpdateInProgress = new bool[17];

        // Sized 17 so camera numbers 1 to 16 index the array directly; element 0 is never used.
        // The same applies to m_bCamUpdateInProgress.
        m_s64TimeAt99Percent = new long[17];

        // Instantiate an elapsed timer which refreshes the GUI
        m_GuiRefreshTimer = new System.Timers.Timer();
        m_GuiRefreshTimer.Interval = 500;            // Refresh often, however, camera firmware StatusXchg interval limits rate to about 1/sec
        m_GuiRefreshTimer.AutoReset = true;          // We want this to fire repeatedly
        m_GuiRefreshTimer.Enabled = false; // No, wait for an update, later
        
      }

      /*
      * Methods
      */

      // Adds an update for this class to initiate when the caller ready for it.
      public void AddUpdate(CCamera CameraToAdd, FirmwareUpdateFile NewFwFile)
      {
        // The file length is captured here, when the update is queued, not when it starts.
        CameraUpdateInfo CUI = new CameraUpdateInfo(CameraToAdd, NewFwFile);
        m_CamUpdatesToDo.Add(CUI);
      }


      /// <summary>
      /// Empties the queue without stopping the timer. Clearing while updates are running stops
      /// their status reporting, but their flags stay set.
      /// </summary>
      public void ClearUpdates()
      {
        m_CamUpdatesToDo.Clear();
      }

      // Returns the number of updates in queue
      public int NumUpdatesToDo
      {
        get
        {
          // The queue is created in the constructor, so this null check is defensive only.
          if (m_CamUpdatesToDo != null)
            return m_CamUpdatesToDo.Count;
          else
            return 0;
        }
      }

      // Starts the updates in the queue and manages the next update after one completes until
      // all are complete.
      public void BeginUpdates()
      {
        // Runs first so that any culture-sensitive formatting in this method uses the application
        // culture.
        SyriRenCultureManager.SetThreadCulture();

        // With an empty queue, nothing is flagged and the timer is not started, so no completion
        // events are raised.
        if (m_CamUpdatesToDo.Count < 1) return; // We should have something to do to begin update

        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Beginning firmware updates..."), false);

        // Reset for each batch. Any failure state seen on any tick clears it for the rest of the
        // batch.
        m_bAllUpdatesSuccessful = true; // Gets set false by 1st cam fw download failure

        // This flag stays set until the boot-out completes. Discovery is resumed only after that.
        CFirmwareUpdateCheck.bUpdateInProgress = true;
        G.CameraMgr.LiveVideoStreamingEnabled(false);

        // Start at camera 1 and cycle through them all, initializing the firmware fields from the interop code
        for (sbyte i = 1; i <= 16; i++)
        {
          // Clears stale states from earlier updates. Without this, a finished camera's old result
          // could end the new batch on the first tick.
          CCamera cam = G.CameraMgr.CameraNumber2Camera(i);
          if (cam != null)
            cam.FirmwareUpdate_CurrentState = Werks.Interop.FirmwareUpdateResult.RESULT_NONE; // Clears exist state before each fw update
        }

        // Updates are started back to back without waiting, so all queued cameras transfer at the
        // same time.
        foreach (Object o in m_CamUpdatesToDo)
        {
          if (o is FirmwareUpdateManager.CameraUpdateInfo)
          {
            FirmwareUpdateManager.CameraUpdateInfo up = o as FirmwareUpdateManager.CameraUpdateInfo;
            CCamera cam = up.camera;


            // Apply firmware update only if the file fits the camera type
            if (up.file.AppliesToDeviceType(cam.DeviceType))
            {
              // Get the name of the file
              String fileName = up.file.FirmwareFileName;
              // The file may have been removed after it was queued. In that case the camera is not
              // flagged as in progress, so it never holds the timer open.
              if (System.IO.File.Exists(fileName) && cam != null)
              {
                cam.ExecuteFirmwareUpdate(fileName);
                // Set before the timer starts, so the first tick has a true "old" state to compare
                // against and can detect completion.
                m_bCamUpdateInProgress[(int)cam.s8CameraNumber] = true;
              }
            }
            else
            {
              // The log message is flagged true, the same as error messages elsewhere in this
              // file.
              G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, firmware upload skipped, camera type {1}, file type {2}, /H{3}",
                cam.s8CameraNumber, cam.DeviceType, up.file.DeviceType, cam.s8Index), true);
            }
          }
        }

        // Set up to call this timer handler to track firmware update status
        m_GuiRefreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_GuiRefreshTimer_Elapsed);

        // The handler is attached before the timer is enabled, so no tick is missed. Calling
        // BeginUpdates again without the timer first stopping itself would attach a second
        // handler.
        m_GuiRefreshTimer.Enabled = true;
      }


      /// <summary>
      /// Runs on a thread-pool thread, not the UI thread. The events are posted asynchronously and
      /// are not raised inline.
      /// </summary>
      void m_GuiRefreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
        SyriRenCultureManager.SetThreadCulture();

        // There is at least one transfer in progress, it's time to queue the GUI to get updated
        StatusEventArgs s = new StatusEventArgs();

        // Loop through the cams we have
        foreach (CameraUpdateInfo up in m_CamUpdatesToDo)
        {
          // Get the camera in a variable for readability/shorthand
          CCamera cam = up.camera;
          // A null camera in the queue is skipped and reports no status.
          if (cam == null)
            continue;
          
          // Local shorthand variable
          sbyte camNum = cam.s8CameraNumber;

          // Remember the state of fw update in progress from the last firmware update check.
          bool oldIsInProgress = m_bCamUpdateInProgress[camNum]; // remember last update's cam status?

          // Inform anyone who may be interested in what this camera's status is
          switch (cam.FirmwareUpdate_CurrentState)
          {
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_DATA_TRANSFER_OK:
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_TransferComplete);
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_ONCHIP_CHECKSUM_OK:
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_ChecksumOK);
              break;
            // A flash write timeout is reported as a completed update and does not clear
            // m_bAllUpdatesSuccessful.
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL:  
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_FLASH_WRITE_TIMEOUT:
              // The update status changes to _DONE when camera boots the firmware
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_UpdateComplete);
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_FILE_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_BadFirmwareFile);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_DATA_TRANSFER_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_DataXferError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_FLASH_WRITE_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_FlashWriteError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_IP_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_IPAddressError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_ONCHIP_CHECKSUM_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_ChecksumError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_INSUFFICIENT_RAM:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_OutOfCameraRAM);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_ARM_FOR_UPDATE_ERROR:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_UpdateEnableError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_NULL_UPNPSVCS_REF:
              // Camera is no longer being updated
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_UPnPError);
              m_bAllUpdatesSuccessful = false;
              break;

            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS:
              // Camera is being updated
              m_bCamUpdateInProgress[camNum] = true;
              // The multiply happens in long arithmetic because FileLength is long, so a large
              // byte count does not overflow before the divide. Example: 300000 bytes of a 1200000
              // byte file gives 30. If the file was missing when queued, FileLength stays 0 and
              // this divides by zero.
              int dataPctComplete = (int)((100 * cam.s32FirmwareBytesTransferred) / up.FileLength);
              s.AddCameraStatus(cam, String.Format(CultureInfo.CurrentCulture, Properties.Resources.FirmwareUpdateManager_Status_Transferring, dataPctComplete));

              // Shown in the player tile while fw updates are in progress.
              cam.FwUploadTaskPctComplete = dataPctComplete;
              break;

            // Reported with the same message as a transfer error and treated as a failure.
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_DATA_TRANSFER_TIMEOUT:
              m_bCamUpdateInProgress[camNum] = false;
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_DataXferError);
              m_bAllUpdatesSuccessful = false;
              break;
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_FLASH_IN_PROGRESS:
              // Camera is being updated
              m_bCamUpdateInProgress[camNum] = true;
              // Same calculation as the transfer percentage, but it uses the flashed byte count,
              // so the displayed percentage starts again at 0 when programming begins.
              int flashPctComplete = (int)((100 * cam.s32FirmwareBytesFlashed) / up.FileLength);
              s.AddCameraStatus(cam, String.Format(CultureInfo.CurrentCulture, Properties.Resources.FirmwareUpdateManager_Status_Programming, flashPctComplete));

              // Shown in the player tile while fw updates are in progress.
              cam.FwUploadTaskPctComplete = flashPctComplete;
              break;

            /* * * * * * * * *
              * Ignore these * 
              * * * * * * * * */
            case SyriRen.Werks.Interop.FirmwareUpdateResult.RESULT_NONE:
              // No status yet, so nothing is reported for this camera. Its in-progress flag keeps
              // its previous value.
              break;

            // We should never get the next one
            default:
              // An unknown state counts as a failure but does not clear the in-progress flag. The
              // batch therefore keeps polling until the camera reaches a known end state.
              s.AddCameraStatus(cam, Properties.Resources.FirmwareUpdateManager_Status_UnexpectedValue);
              G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Unexpected case value in firmware update, Cam {0}, Value {1}", camNum, cam.FirmwareUpdate_CurrentState), true);
              m_bAllUpdatesSuccessful = false;
              break;
          } // end switch
        

          // This will fire for each camera firmware update that is eventually completed
          if (oldIsInProgress && !m_bCamUpdateInProgress[camNum])
          {
            // Post this to let interested parties know that a camera went through the firmware update cycle
            EventHelper.FireEventAsync(OnOneCameraUpdateComplete, this, new OneCameraUpdateCompleteEventArgs(up), G.WerksEventLog);
          }
        
        } // end foreach


        // Queue the message to advance the GUI status indicators
        EventHelper.FireEventAsync(OnProgressStatusUpdate, this, s, G.WerksEventLog);
        
        // Check to see if ANY camera's update is in progress
        bool bAreUpdatesActive = false;
        // Scans the whole 1 to 16 range rather than the queue, so any camera still flagged keeps
        // the timer running, even one that is not in this queue.
        for (sbyte cam = 1; cam <= 16; cam++)
        {
          if (m_bCamUpdateInProgress[cam] == true)
          {
            bAreUpdatesActive = true;
            break;
          }
        }

        // No updates in progress, so notify interested parties, then clean up & clear the list.
        if (!bAreUpdatesActive)
        {
          // Stop the refresh timer
          m_GuiRefreshTimer.Enabled = false;
          // Remove our handler
          m_GuiRefreshTimer.Elapsed -= new System.Timers.ElapsedEventHandler(m_GuiRefreshTimer_Elapsed);

          // Post this to let interested parties know that all camera firmware updates are successful or not.
          EventHelper.FireEventAsync(OnAllCameraUpdatesComplete, this, new AllCameraUpdatesCompleteEventArgs(m_bAllUpdatesSuccessful), G.WerksEventLog);


          // Restart the UPnP servers after firmware update.  Caller will boot out our cameras, we need to be notified when that's complete.
          G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Booting out all cameras, stopping and restarting UPnP after F/W update"), false);
          // Subscribed before the boot-out is requested, so the completion notification cannot be
          // missed.
          G.CameraMgr.BootOutAllCamerasComplete += new EventHandler(CameraMgr_BootOutAllCamerasComplete);

          // Bump the counter to prevent reallowing discovery.
          G.CameraMgr.InhibitCameraDiscovery_AddRef();
          
          // We don't want to restart UPnP immediately, because the camera will need to respond to the bootout
          // in the event that the firmware doesn't reset.
          G.CameraMgr.UPnP_BootOutAllCameras();
        }
      }

      // Called after we tell the camera firmware to boot out cameras after firmware update.
      // This does not mean the camera firmware actually restarts.
      void CameraMgr_BootOutAllCamerasComplete(object sender, EventArgs e)
      {
        // Unsubscribed first so that a later boot-out does not run this restart sequence again.
        G.CameraMgr.BootOutAllCamerasComplete -= new EventHandler(CameraMgr_BootOutAllCamerasComplete);

        // We can stop the UPnP servers now.
        SyriRen.Werks.Interop.WiUPnPInterface.WiUPnPCPShutdown();

        // Clear the flag so that discovery can start.
        CFirmwareUpdateCheck.bUpdateInProgress = false;
        // The flag is cleared before UPnP starts again, so discovery that is triggered by the
        // restart is not blocked by it.
        SyriRen.Werks.Interop.WiUPnPInterface.WiUPnPCPStartUp();

        // Enables normal discovery since a camera firmware update has completed one way or the other.
        G.CameraMgr.InhibitCameraDiscovery_RemoveRef();

        // Device search is restarted last, after UPnP is back up and the discovery inhibit count
        // has been released.
        SyriRen.Werks.Wasatch.DormeRaManager.StartDeviceSearchRestartAsync();
      }


      // Builds the available firmware file lists from the available files
      public void PopulateAvailableFileLists()
      {
        PopulateAvailableFileList(ref m_AvailFiles_StandardCam, FirmwareDeviceType.SyriRenStandardCamera);
        PopulateAvailableFileList(ref m_AvailFiles_OutdoorCam, FirmwareDeviceType.SyriRenOutdoorCamera);
        PopulateAvailableFileList(ref m_AvailFiles_SpyCam, FirmwareDeviceType.SyriRenSpyCamera);
        PopulateAvailableFileList(ref m_AvailFiles_StandardPoECam, FirmwareDeviceType.SyriRenStandardPoECamera);
        PopulateAvailableFileList(ref m_AvailFiles_DayNiteCam, FirmwareDeviceType.SyriRenDayNightCamera);
        PopulateAvailableFileList(ref m_AvailFiles_DayNitePoECam, FirmwareDeviceType.SyriRenDayNightPoECamera);
        PopulateAvailableFileList(ref m_AvailFiles_Wasatch, FirmwareDeviceType.Wasatch700x);
      }

      // The following method caches the available update files in a binding list tied to the combo
      // box for each camera type.
      private void PopulateAvailableFileList(ref BindingList<FirmwareUpdateFile> list, FirmwareDeviceType deviceType)
      {
        // A new list is created on every call, so a combo box bound to the old list will not see
        // the new contents.
        list = new BindingList<FirmwareUpdateFile>();
        if (list != null)
        {
          
          // Find all the available bin files from this directory
          List<FirmwareUpdateFile> fileList = CFirmwareUpdateCheck.GetAvailableUpdateFiles(Application.StartupPath, deviceType);
          // If the lookup finds nothing, the list is left empty rather than null.
          if (fileList != null)
          {
            foreach (FirmwareUpdateFile file in fileList)
            {
              // ONLY ADD THE FILE IF IT EXISTS
              if(file != null && File.Exists(file.FirmwareFileName))
              {
                list.Add(file);
              }
            }
          }
        }

      }

      // Returns the list of firmware files suitable for firmware update for the given camera type.
      public BindingList<FirmwareUpdateFile> GetAvailFilesList(FirmwareDeviceType deviceType)
      {
        switch (deviceType)
        {
          // These lists are null until PopulateAvailableFileLists has run.
          case FirmwareDeviceType.SyriRenStandardCamera:         return m_AvailFiles_StandardCam;
          case FirmwareDeviceType.SyriRenOutdoorCamera:          return m_AvailFiles_OutdoorCam;
          case FirmwareDeviceType.SyriRenSpyCamera:              return m_AvailFiles_SpyCam;
          case FirmwareDeviceType.SyriRenStandardPoECamera:      return m_AvailFiles_StandardPoECam;
          case FirmwareDeviceType.SyriRenDayNightCamera:         return m_AvailFiles_DayNiteCam;
          case FirmwareDeviceType.SyriRenDayNightPoECamera:         return m_AvailFiles_DayNitePoECam;
          // All of these device types share a single list, which is filled only for Wasatch700x.
          case FirmwareDeviceType.Wasatch700x:
          case FirmwareDeviceType.WasatchIndoorCamera:
          case FirmwareDeviceType.WasatchOutdoorCamera:
          case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
            return m_AvailFiles_Wasatch;
          default:
            // Unknown types get a new empty list that is not cached, so changes made to it are not
            // kept.
            return new BindingList<FirmwareUpdateFile>();
        }
      }

      
    

      // Convenience method which fetches the list of firmware files suitable for firmware update for the given camera type.
      public BindingList<FirmwareUpdateFile> GetAvailFilesList(CCamera camera)
      {
        BindingList<FirmwareUpdateFile> list = new BindingList<FirmwareUpdateFile>();
        // A null camera returns an empty list rather than null.
        if (camera == null) return list;
        list = GetAvailFilesList(camera.DeviceType);
        return list;
      }

      /*
      * Event Arguments
      */
      public class OneCameraUpdateCompleteEventArgs : EventArgs
      {
        private CameraUpdateInfo m_camUpdateInfo;
        public OneCameraUpdateCompleteEventArgs(CameraUpdateInfo cui)
        {
          m_camUpdateInfo = cui;  // Remember this camera update info
        }

        // Public read-only access to one camera update info (camera & file combined)
        public CameraUpdateInfo CamUpdateInfo { get { return m_camUpdateInfo; } }

      }

      public class AllCameraUpdatesCompleteEventArgs : EventArgs
      {
        private bool m_bAllSuccess;
        public AllCameraUpdatesCompleteEventArgs(bool bAllSuccess)
        {
          m_bAllSuccess = bAllSuccess;  // Remember whether all updates succeeded
        }

        // Public read-only access to the overall success of the updates
        public bool bAllSuccess { get { return m_bAllSuccess; } }

      }

      // Event argument to send status of the cameras being updated.
      public class StatusEventArgs : EventArgs
      {
        // Public definition of the contents of the arguments passed to Event subscribers.
        public class OneCameraStatus
        {
          protected CCamera m_camera;
          protected string m_statusMsg;

          public OneCameraStatus(CCamera camera, string msg)
          {
            m_camera = camera;
            // The message is passed as a format string with no arguments, so a single brace in the
            // text would throw.
            m_statusMsg = string.Format(CultureInfo.CurrentCulture, msg);
          }

          public CCamera camera{get{return m_camera;}}
          public string statusMsg { get { return m_statusMsg; } }
        }



        // List of camera update information.
        private List<OneCameraStatus> m_Status;

        // CTor
        public StatusEventArgs()
        {
          // Instantiate the individual camera status list.
          m_Status = new List<OneCameraStatus>();          
        }

        // Adds one camera's state after an update has been run.  This may be called several times for
        // several cameras during one update session, or just once if only one camera is to be updated.
        public void AddCameraStatus(CCamera camera, string msg)
        {
          // Make a one camera status class instance for this camera and message
          OneCameraStatus oneCam = new OneCameraStatus(camera,msg);

          // Tack this one onto the list
          m_Status.Add(oneCam);
        }

          
        // Returns a list of status for the cameras updated.
        public List<OneCameraStatus> GetStatus()
        {
          // Returns the live list, not a copy.
          return m_Status;
        }
      }

      // Class to keep track of a camera's update file, etc.
      public class CameraUpdateInfo
      {
        private CCamera m_camera;
        private FirmwareUpdateFile m_file;
        private long m_fileLength;

        public CameraUpdateInfo(CCamera camera, FirmwareUpdateFile file)
        {
          m_camera = camera;
          m_file = file;
          // If the file is missing, the length stays 0, which the percentage calculations later
          // divide by.
          if (System.IO.File.Exists(file.FirmwareFileName))
            m_fileLength = new FileInfo(file.FirmwareFileName).Length;
        }

        public CCamera camera { get { return m_camera; } }
        public FirmwareUpdateFile file { get { return m_file; } }
        public long FileLength { get { return m_fileLength; } }

      }



      /*
      * Delegates, Events
      */

      // Delegate for event OnProgressStatusUpdate to notify interested parties of firmware
      // update status changes
      public delegate void ProgressStatusEvent(object sender, StatusEventArgs e);
      /// <summary>
      /// Raised asynchronously on every refresh tick with one entry for each camera that reported a
      /// status.
      /// </summary>
      public event ProgressStatusEvent OnProgressStatusUpdate;

      // Delegate for event OnOneCameraUpdateComplete to notify interested parties of firmware
      // update completion
      public delegate void OneCameraUpdateComplete(object sender, OneCameraUpdateCompleteEventArgs e);
      /// <summary>
      /// Raised once for each camera, when it leaves the in-progress state.
      /// </summary>
      public event OneCameraUpdateComplete OnOneCameraUpdateComplete;

      // Delegate for event OnAllCameraUpdatesComplete to notify interested parties of firmware
      // update completion
      public delegate void AllCameraUpdatesComplete(object sender, AllCameraUpdatesCompleteEventArgs e);
      /// <summary>
      /// Raised once when no camera from 1 to 16 is still flagged, just before the discovery
      /// restart begins.
      /// </summary>
      public event AllCameraUpdatesComplete OnAllCameraUpdatesComplete;

    }
}
