using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Globalization;
using System.Reflection;
using SyriRen.Logging;
using System.Drawing.Design;
using SyriRen.Werks.Utilities;
using System.Xml.XPath;
using SyriRen.Werks.Wasatch;
using System.Resources;
using System.Drawing.Text;
using SyriRen.Werks.PanTiltZoom;
using SyriRen.Werks.RecordedVideo;


namespace SyriRen.Werks
{
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
    {
        #region Persistence
        /// <summary>
        /// Provides us with the ability to save the state of this object to a file as text
        /// </summary>
        public void SaveState(System.IO.StreamWriter sw)
        {
            String sLine;

            // Lines are written in the order RestoreState reads them for current files, one
            // "object:index:subobject:value" line per field. Adding, removing or reordering a
            // field here needs a matching version-gated read there, or every later field is read
            // from the wrong line.
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.CameraNumber, m_s8CameraNumber);
            sw.WriteLine(sLine);

            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.MacAddress, m_strMacAddress_Camera);
            sw.WriteLine(sLine);

            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.AssignedName, m_strAssignedName);
            sw.WriteLine(sLine);

            // Stored as a signed 32-bit ARGB integer, so opaque white is written as -1.
            // RestoreState parses it back with Convert.ToInt32.
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.OverlayTextColor, m_OverlayTextColor.ToArgb());
            sw.WriteLine(sLine);
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.OverlayTextAlign, m_OverlayTextAlign);
            sw.WriteLine(sLine);

            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.IpAddress, m_strIPAddress);
            sw.WriteLine(sLine);

            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.DeletionTimeStamp, m_s64DeletionTimeStamp);
            sw.WriteLine(sLine);

            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.CameraType, DeviceType);
            sw.WriteLine(sLine);
            // Written with the invariant culture so that Convert.ToDateTime with the invariant
            // culture can parse it on any machine locale.
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.LastDiscoveryStateChangeTime, m_lastDiscoveryStateChangeTime);
            sw.WriteLine(sLine);
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.FixedFactorySettingsIssue, m_fixedFactorySettingsIssue);
            sw.WriteLine(sLine);
            sLine = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", m_PersObj, m_s8CamIndex, PersSubObj.AudioEnabled, m_bAudioEnabled);
            sw.WriteLine(sLine);
            
            // A lone "/" closes this camera's block.
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "/"));
        }

        /// <summary>
        /// Provides us with the ability to restore the state of an object in a previous derived version from a file as text
        /// </summary>
        public void RestoreState(System.IO.StreamReader sr)
        {
            String sLine;
            String sClass;
            String sSubClass;
            String sIndex;
            String sData;
           
            // Falls back to camera number 1 when the number line is missing or won't parse. The
            // final number is only assigned after every line has been read, at the end of this
            // method.
            sbyte s8OldNumber = 1;

            //  Number
            // *******************************
            if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
            {
                // A bad value is ignored and keeps the default of 1 rather than aborting the
                // restore.
                try { s8OldNumber = Convert.ToSByte(sData, CultureInfo.InvariantCulture); }
                catch (Exception) { }
            }

            #region RETREIVE CAMERA NAME (As the MAC address)
            // This parameter was formerly labeled a wifi-mac address though we stopped using them and scripted 
            // them to return the same as the primary mac address.
            if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
            {
                // Camera MAC address (formerly labeled as wifi)
                strMacAddress_Camera = sData.ToUpper(CultureInfo.InvariantCulture);
            }
            #endregion

            if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
            {
                m_strAssignedName = sData;
            }

            // Every version check below decides whether that version wrote the line, so it also
            // decides whether a line is consumed. Skipping a read for a version that wrote the
            // line shifts every later field by one line.
            if (CPers.CompareFileVersionToVersion(1, 0, 5) < 0)
            {
                // Use to be two strings for Assigned name and now they are just one
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))       // Retrieve 
                {
                    // An empty second part is skipped, so the joined name gets no trailing space.
                    // For example, "Front" and "Door" become "Front Door".
                    if (sData.Length > 0)
                    {
                        m_strAssignedName += String.Format(CultureInfo.InvariantCulture, " {0}", sData);
                    }
                }
            }

           // Files older than 3.4.4 still carry a per-camera password line, and it must be read to
           // keep the reader aligned.
           if (CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
           {  // No longer support individual passwords for cameras
              if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
              {
                 m_strDevicePassword = sData;
              }
           }

            // -1 is the fallback when the line is missing or unparsable. Color.FromArgb(-1) is
            // opaque white (0xFFFFFFFF).
            int value = -1;
            if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
            {
                try { value = Convert.ToInt32(sData, CultureInfo.InvariantCulture); }
                catch (Exception) { }
            }
            OverlayTextColor = Color.FromArgb(value);

            if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
            {
                // Enum.Parse here is case-sensitive. Unknown text falls back to TopLeft.
                try { OverlayTextAlign = (TextAlign)Enum.Parse(typeof(TextAlign), sData); }
                catch { OverlayTextAlign = TextAlign.TopLeft; }
            }

            // In these older files only the presence of the two lines matters. The stored text is
            // not parsed, and either line being present sets the flag true.
            if (CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                { bEnabled_Live = true; }
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                { bEnabled_Playback = true; }
            }

            // Older files hold a manual alert action and the email flag. An unparsable action
            // becomes SendTextMsg.
            if (CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_AlertAction_Manual = (CCamera.AlertActions)Enum.Parse(typeof(CCamera.AlertActions), sData); }
                    catch { m_AlertAction_Manual = CCamera.AlertActions.SendTextMsg; }
                }
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_bEmailNotificationsEnabled = Convert.ToBoolean(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
            }
           
            // This line exists only for versions 1.0.6 up to, but not including, 3.4.4. The same
            // half-open range pattern recurs below.
            if (CPers.CompareFileVersionToVersion(1, 0, 6) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try
                    {
                        // Values above 99 are clamped to 99. A parse failure, including a negative
                        // number, gives 1.
                        m_u16MinMotionForEmail_Manual = Convert.ToUInt16(sData, CultureInfo.InvariantCulture);
                        if (m_u16MinMotionForEmail_Manual < 0) { m_u16MinMotionForEmail_Manual = 0; }
                        if (m_u16MinMotionForEmail_Manual > 99) { m_u16MinMotionForEmail_Manual = 99; }
                    }
                    catch (Exception) { m_u16MinMotionForEmail_Manual = 1; }
                }
            }
            
            if (CPers.CompareFileVersionToVersion(2, 0, 10) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try
                    {
                        // The cap of 5940 is 99 minutes expressed in seconds (99 × 60). A parse
                        // failure gives 300.
                        m_u16MaxFrequencyForEmail_Manual = Convert.ToUInt16(sData, CultureInfo.InvariantCulture);
                        if (m_u16MaxFrequencyForEmail_Manual > 5940) { m_u16MaxFrequencyForEmail_Manual = 5940; }  // 99 times 60
                        if (m_u16MaxFrequencyForEmail_Manual < 0) { m_u16MaxFrequencyForEmail_Manual = 0; }
                    }
                    catch (Exception) { m_u16MaxFrequencyForEmail_Manual = 300; }
                }
            }
            // Only files written by exactly 2.0.20 contain these two time-span lines. They are
            // read so the reader stays aligned for the fields that follow.
            if (CPers.CompareFileVersionToVersion(2, 0, 20) == 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    TimeSpan value2;
                    TimeSpan.TryParse(sData, out value2);
                }
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    TimeSpan value2;
                    TimeSpan.TryParse(sData, out value2);
                }
            }
            // Files without the motion-detection lines (before 1.0.7, or 3.4.4 and later) take the
            // else branch, which turns motion detection and rectangle display on.
            if (CPers.CompareFileVersionToVersion(1, 0, 7) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { if (Convert.ToBoolean(sData, CultureInfo.InvariantCulture)) { strCamCtrl.bMotDetEnabled = 1; } else { strCamCtrl.bMotDetEnabled = 0; } }
                    catch (Exception) { strCamCtrl.bMotDetEnabled = 1; }  // MotDet was enabled by default in this version
                    strCamCtrl.bMotDetEnabled = 1;
                }
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_bMotDet_DisplayRectsUponMotion = Convert.ToBoolean(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
            }
            else
            {
                strCamCtrl.bMotDetEnabled = 1;
                m_bMotDet_DisplayRectsUponMotion = true;
            }

            // The IP address has been written since 1.0.8 and is never version-capped, so current
            // files always carry it.
            if (CPers.CompareFileVersionToVersion(1, 0, 8) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    m_strIPAddress = sData;
                }
            }
            // Bit rates exist only in 1.0.9 to before 3.4.4. A bad value keeps the field's current
            // value.
            if (CPers.CompareFileVersionToVersion(1, 0, 9) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_u16MostRecentVGABitRate = Convert.ToUInt16(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_u16MostRecentQVGABitRate = Convert.ToUInt16(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
            }
            // A parse failure leaves the current timestamp. The negative check at the end of this
            // method then decides whether default user info is assigned.
            if (CPers.CompareFileVersionToVersion(1, 0, 10) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_s64DeletionTimeStamp = Convert.ToInt64(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
            }

            // The value is discarded, but the line must still be consumed in this version range.
            if (CPers.CompareFileVersionToVersion(2, 0, 17) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                // No longer used
                CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData);      // Retrieve 
            }
            // Holds the device type name, which becomes the product ID in the camera control
            // structure.
            if (CPers.CompareFileVersionToVersion(2, 0, 15) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try
                    {
                        string buffer = sData;
                        // If the source is from before the identifier was renamed we'll want to transpose it to the current identifier
                        if (CPers.CompareFileVersionToVersion(2, 0, 34) < 0)
                        {
                            // Files before 2.0.34 used the older identifier prefix in the type
                            // name. It is rewritten so the name matches the current
                            // FirmwareDeviceType member names.
                            buffer = buffer.Replace(String.Format(CultureInfo.InvariantCulture, "Luk"), String.Format(CultureInfo.InvariantCulture, "SyriRen"));
                        }                        

                        // ignoreCase is true, so the stored case does not have to match. Any
                        // failure leaves the product ID unchanged.
                        FirmwareDeviceType firmwareDeviceType = (FirmwareDeviceType)Enum.Parse(typeof(FirmwareDeviceType), buffer, true);
                        m_strCamCtrl.u16ProductID = (UInt16)firmwareDeviceType;
                    }
                    catch (Exception) { }
                }
            }
            if (CPers.CompareFileVersionToVersion(2, 0, 26) >= 0 &&
                CPers.CompareFileVersionToVersion(3, 4, 4) < 0)
            {
                // Each preset takes two lines, a name and then a rectangle. If the count fails to
                // parse it stays 0 and no preset lines are read.
                int numPresets = 0;
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { numPresets = Convert.ToInt32(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }
                for (int j = 0; j < numPresets; ++j)
                {
                    // The true argument is passed so a preset exists for index j before its fields
                    // are filled.
                    PanTiltZoom.PtzPreset presetItem = GetPtzPreset(j, true);

                    if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                    { presetItem.Name = sData; }

                    if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                    {
                        RectangleConverter converter = new RectangleConverter();
                        // Expects the invariant rectangle form, for example "10, 20, 30, 40" for
                        // X, Y, width, height. A bad string throws out of RestoreState, because
                        // this read has no try block.
                        presetItem.PtzPosition = (Rectangle)converter.ConvertFromInvariantString(sData);
                    }
                }
            }
            // Discovery time is written from 3.0.2 on. A bad value keeps the current time.
            if (CPers.CompareFileVersionToVersion(3, 0, 2) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_lastDiscoveryStateChangeTime = Convert.ToDateTime(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }

            }

            if (CPers.CompareFileVersionToVersion(3, 0, 8) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    try { m_fixedFactorySettingsIssue = Convert.ToBoolean(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { }
                }

            }

            if (CPers.CompareFileVersionToVersion(3, 3, 2) >= 0)
            {
                if (CPers.GetParamsFromNextLine(sr, out sClass, out sSubClass, out sIndex, out sData))      // Retrieve 
                {
                    // Audio is written from 3.3.2 on. A bad value turns audio off.
                    try { m_bAudioEnabled = Convert.ToBoolean(sData, CultureInfo.InvariantCulture); }
                    catch (Exception) { m_bAudioEnabled = false; }
                }
            }
            // Assigned only after all lines are read, so the duplicate-number check runs once with
            // the final value. If another camera already holds the number, the next free one is
            // taken.
            s8CameraNumber = s8OldNumber;           // Initially assign what we read from the file

            // We've read off the desired camera number - hopefully we're now at the end of 
            // reading the file

            if (G.CameraMgr.CameraNumber2Camera(m_s8CameraNumber) != null)
            {
                // Another camera is already occupying this CameraNumber
                s8CameraNumber = G.CameraMgr.GetNextAvailableCameraNumber();
            }

            // For backwards compatibility with 5300 .84 which didn't have this timestamp in their settins file
            if (s64DeletionTimeStamp < 0) { AssignDefaultUserInfo(); }
        }
        #endregion

        /// <summary>
        /// True iff a file is queued up for playback (we should watch for reaching the end), 
        /// as determined by our needing to reset the playback position to 0 upon reaching 
        /// the end of the file;
        /// 
        /// Range of valid values: true, false
        /// </summary>           
        public bool bEnabled_Playback
        {
            get { return m_bEnabled_Playback; }
            set
            {
                // Work is done only on a real change, so setting the same value twice does
                // nothing.
                if (m_bEnabled_Playback != value)
                {
                    // The value is changing
                    m_bEnabled_Playback = value;

                    if (m_bEnabled_Playback)
                    {
                        // On enable, playback jumps to the shared reference time so this camera
                        // lines up with the others.
                        Playback_SetTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
                    }
                    else
                    {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Cam {0} disabled for playback", m_s8CameraNumber),
                               false);

                        // Kill any queued/active playback if any, clear out the VideoSegment
                        Playback_TerminateSegmentPlayback();
                        // Terminating playback sets the state to State_NoFile, which already stops
                        // the stream and clears the segment. The explicit null then leaves the
                        // segment empty either way.
                        PlaybackSegment = null;
                    }

                    //This only logically happens if the camera isn't in the window manager but we fire the event either way just in case
                    WindowChanged += CCamera_WindowChanged;
                    // Fired asynchronously so listeners don't run inside the property setter.
                    EventHelper.FireEventAsync<CameraEnabledSearchChangedEvent, CameraEventArgs>(OnCameraEnabledSearchChanged, this, null, G.WerksEventLog);
                }
            }
        }


         /// <summary>
         /// Attempt to update the playback status. This is here if we're recording for an odd reason but not playing back.
         /// There's no guarantee that it will be accurate but we need to provide some kind of update. 
         /// </summary>
        private void CCamera_WindowChanged(object sender, EventArgs e)
        {
            //Unsubscribe
            this.WindowChanged -= CCamera_WindowChanged;
            // Rechecked here because playback may have been disabled between subscribing and the
            // window change.
            if (m_bEnabled_Playback)
            {
                Playback_SetTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
            }
        }

        /// <summary>
        /// Playback status for this camera.
        /// 
        /// Range of valid values: types of enum PlaybackState
        /// </summary>
        public PlaybackState PB_State
        {
            get { return m_PB_State; }
            set
            {
                if (m_PB_State != value)
                {
                    // The value is changing
                    m_PB_State = value;
                    // State_NoFile is the one state that tears down the stream and drops the
                    // segment. Every path that ends playback goes through this setter.
                    if (m_PB_State == PlaybackState.State_NoFile)
                    {
                        StopVideoStreamSync();
                        m_PbSegment = null;
                    }

                    // The window is repainted for every state change, not only for NoFile.
                    if (m_MyWindow != null)
                    {
                        m_MyWindow.UpdateWindowState();
                    }
                }
            }
        }

        /// <summary>
        /// Used to track which physical playback file we are currently playing 
        /// back - this shouldn't just be the .m_PbSegment, but we're still working out the direction we want to go here
        /// 
        /// Range of valid values: null, or any value of type VideoSegment
        /// </summary>
        public VideoSegment PlaybackSegment
        {
            get { return m_PbSegment; }
            set
            {
                if (m_PbSegment != value)
                {
                    // The segment to be played back is changing

                    m_PbSegment = value;
                }
            }
        }

        /// <summary>
        /// Requests that this camera stop playback
        /// </summary>
        public void Playback_TerminateSegmentPlayback()
        {
            // Already decided we are okay to stop playback of this
            PB_State = PlaybackState.State_NoFile;
        }

        /// <summary>
        /// Initializes playback environment for the current time specified, and queus a playback file if we can
        /// </summary>
        /// <param name="s64PbTime">the timestamp (UTC) we'd like to play</param>
        public void Playback_SetTime(long s64PbTime)
        {
            // A time inside the current segment only seeks, so no graph rebuild is needed.
            if (m_PbSegment != null && m_PbSegment.ContainsTime(s64PbTime))
            {
                // Same file
                Playback_SetPosition(s64PbTime);
            }
            else
            {
                // Need to find a new file to queue
                DateTime dt = DateTime.FromFileTime(s64PbTime);
                VideoSegment LastQueuedSegment;
                LastQueuedSegment = VideoSegments.FindEarliestOnOrAfter(dt);
                // The earliest segment on or after the time is the current one, so the time falls
                // in a gap before it. Seeking to 0 paints black until the completion event moves
                // the position on.
                if (LastQueuedSegment != null && m_PbSegment == LastQueuedSegment)
                {
                    // Same file, but gap in file - we've taken to setting the playback position to 0 and
                    // letting that repaint the window with black.  The GraphEvCode.ComplettionEvent processing
                    // event will adjust our position once we've hit the end of file (which might be instantly if
                    // this is the end of file right now).
                    // This is believed to be the desired behavior if we're in the middle of a time gap at this
                    // moment.
                    CMeldeToDxCam.SetPlaybackFilePosition(strMacAddress_Camera, 0);
                    PB_State = PlaybackState.State_FileQueued;
                }
                else
                {
                    // set m_PbSegment to the new file name
                    m_PbSegment = LastQueuedSegment;
                    // A null segment means no recording at or after this time, so playback stops.
                    if (m_PbSegment != null)
                    {
                        // Open the new file name in m_pPbSegment, and start playback if we think it's appropriate
                        Playback_BuildGraph();
                        // Checked again because Playback_BuildGraph can end playback, and the
                        // NoFile state clears m_PbSegment.
                        if (m_PbSegment != null)
                        {
                            // A pending segment, or a time that falls before the segment's start,
                            // stays queued without a seek.
                            if (m_PbSegment.ContainsTime(s64PbTime) && !m_PbSegment.PendingDownload) // already queued a file
                            {
                                // Position us within that segment
                                Playback_SetPosition(s64PbTime);
                            }
                        }
                    }
                    else
                    {
                        // We don't have a segment for this.
                        PB_State = PlaybackState.State_NoFile;
                    }
                }
            }
        }

        /// <summary>
        /// Requests that the camera adjust to playback the supplied video segment at a location consistent with the given time.
        /// </summary>
        /// <param name="s64PbTime"></param>
        private void Playback_SetPosition(long s64PbTime)
        {
            // Both values are FILETIME 100-nanosecond ticks. For example, a segment starting at
            // 1,000,000,000 and a request for 1,050,000,000 gives 50,000,000 ticks, which is 5
            // seconds into the file.
            long seekDistance = s64PbTime - m_PbSegment.StartFileTime;

            // Seek there
            CMeldeToDxCam.SetPlaybackFilePosition(strMacAddress_Camera, seekDistance);
            // Set before painting so the window state reflects playback during the repaint.
            PB_State = PlaybackState.State_Playing;

            // Repaint as needed
            if (CMeldeToDxCam.OnPaint(strMacAddress_Camera, true) == false
                && G.MainForm != null)
            {
                // Unsynchronized, so do it again on the MainForm thread as needed
                G.MainForm.BeginInvoke((MethodInvoker)delegate() { CMeldeToDxCam.OnPaint(strMacAddress_Camera, true); });
            }
        }

        /// <summary>
        /// Called to build the DirectShow graph (or to tear it down if no file is available). 
        /// Once this call is complete, either a file is queued up in proper position or the 
        /// playback state of the camera will be set to State_NoFile.
        /// </summary>
        private void Playback_BuildGraph()
        {
            // Left null here so a callback is created only when the file is missing.
            TimerCallback timerCallback = null;

            // A pending download returns without changing state. The window shows its waiting
            // state until the data is retrieved.
            if (m_PbSegment.PendingDownload == true)
            {
                // Playback isn't there - this will be repainted by us eventually when that information is retreived

                if (m_MyWindow != null)
                {
                    m_MyWindow.UpdateWindowState();
                }

                return;
            }

            String strFileName;

            strFileName = G.VideoFileManager.GetFullFilePathForVideoSegment(this, m_PbSegment);

            // A missing file that is not pending download ends playback. The one-shot recheck
            // below only logs whether the file turned up.
            if (File.Exists(strFileName) == false)
            {
                if (!m_PbSegment.PendingDownload)
                {
                    if (timerCallback == null)
                    {
                        // The callback captures strFileName and this camera. It runs on a
                        // thread-pool thread, not the UI thread.
                        timerCallback = delegate(object state)
                        {
                            VideoSegment segmentRecheck = (VideoSegment)state;
                            //we might be waiting for a thumbnail
                            G.VideoFileManager.GetFullFilePathForVideoSegment(this, segmentRecheck);
                            // A segment still pending after the recheck logs nothing.
                            if (!segmentRecheck.PendingDownload)
                            { 
                                 try
                                 {
                                     // The file is opened only to read its length for the log, and
                                     // it is closed right away.
                                     using (FileStream stream = File.OpenRead(strFileName))
                                         G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Playback_BuildGraph (timercallback) - the file for the segment starting at {0} for the camera {1} ({2}) is there after a recheck, and is {3} bytes", segmentRecheck.StartTime, strCamNameNotNullOrEmpty, strMacAddress_Camera, stream.Length));
                                 }
                                 catch (Exception ex)
                                 {
                                 
                                     G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Playback_BuildGraph (timercallback) - the file for the segment starting at {0} for the camera {1} ({2}) is missing, even after waiting. Exception message: {3}", segmentRecheck.StartTime, strCamNameNotNullOrEmpty, strMacAddress_Camera, ex.Message));
                                 }

                                }
                        };
                    }                    
                    
                    // Due in 1000 ms, with a period of -1, so the callback fires once.
                    new System.Threading.Timer(timerCallback, m_PbSegment, 1000, -1);
                }
               
                // If we don't have the file queued up, this is the end of playback
                Playback_TerminateSegmentPlayback();
                // All windows and the timelines are refreshed because ending playback changes what
                // every view shows.
                G.WindowMgr.UpdateWindowState_AllWindows();
                G.TimeLine.InvalidateTimelines();

                return;
            }
            try
            {
                // Prepare to play it
                CMeldeToDxCam.OpenFileForPlayback(strMacAddress_Camera, strFileName, G.MainForm.CurrentVolume); // ok
            }
            catch (Exception)
            {
                // If the open fails, the state goes straight to NoFile, which also stops the
                // stream and clears the segment.
                PB_State = PlaybackState.State_NoFile;
                G.WindowMgr.UpdateWindowState_AllWindows();
                return;
            }
            // Let player know our playback rate
            CMeldeToDxCam.SetPlaybackRate(G.MainForm.FFPlaybackRate);    // no camera needed

            // The file is only queued here. Playback_StartPlaybackIfNecessary starts it once the
            // shared clock reaches the segment.
            PB_State = PlaybackState.State_FileQueued;
        }

        /// <summary>
        /// Confirms any video that should be playing back at the given moment is playing 
        /// back, and playing back at the right speed; Calls with the same parameters 
        /// more than once per time stamp should have no noticeable affect on the state of 
        /// playback (if called with proper parameters).
        /// 
        /// Each call includes information about what time the playback mechanism is progress 
        /// through (ensuring that all cameras are synchronized - it could be either on 
        /// normal speed, FF or REW).
        /// </summary>
        /// <param name="s64CurrentPbTime">The playback time clock for this camera</param>
        public void Playback_StartPlaybackIfNecessary(long s64CurrentPbTime)
        {
            // With no segment, or a clock outside the segment, nothing changes, so repeated calls
            // are harmless.
            if (m_PbSegment == null)
                return;

            if (!m_PbSegment.ContainsTime(s64CurrentPbTime))
                return;

            switch (m_PB_State)
            {
                // A queued file moves to Playing on the first tick inside its segment.
                case PlaybackState.State_FileQueued:
                    CMeldeToDxCam.StartPlayback(strMacAddress_Camera);  // Runs the DirectShow graph associated with the playback file
                    PB_State = PlaybackState.State_Playing;
                    break;
                // Calling StartPlayback again on every tick keeps this player in step after a
                // momentary rate change.
                case PlaybackState.State_Playing:
                    // This is necessary to keep our playback in sync with other players (PM->IH might have a momentary change to video rate)
                    CMeldeToDxCam.StartPlayback(strMacAddress_Camera);
                    break;
                // NoFile and any other state are left alone.
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Prompt a user to print the current contents of this camera to their printer
        /// </summary>
        /// <param name="dialogOwner">The form which will own the print dialogs</param>
        public void PromptToPrintCurrentImage(Control dialogOwner)
        {
            // Initialized to null so the finally block can dispose whatever was obtained, even
            // after an exception.
            Bitmap bmp = null;
            try
            {
                bmp = CMeldeToDxCam.GetCurrentVMRImage(strMacAddress_Camera);

                // A null image means nothing to print, and no dialog or error is shown.
                if (bmp != null)
                {
                    PrintImage.PromptToPrintImage(dialogOwner, bmp);
                }

            }
            catch (Exception ex)
            {
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Cam {0}, exception in PromptToPrintCurrentImage, {1} /H{2}", m_s8CameraNumber, ex, m_s8CamIndex), false);
                // The user message uses the current culture, while the log line above uses the
                // invariant culture.
                G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Camera_PrintCurrentFrameOperationFailed, ex.Message), null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                if (bmp != null)
                {
                    // The bitmap is disposed after printing or failure.
                    bmp.Dispose();
                }
            }
        }

        /// <summary>
        /// Based on the contents of the runtime settings for this camera and the filestore specified, updates
        /// information about the video content this camera has made available to itself.
        /// </summary>
        /// <param name="fileName">Filename on the local file store</param>
        /// <param name="videoType">Either Archive or Recorded at the moment</param>
        /// <param name="startFileTime">File time of the first frame of the video</param>
        /// <param name="fileDuration100NS">Video duration</param> 
        /// <param name="amountOfMotion100NS">If greater than 0, number of 100 nanosecond time periods of motion the video contains</param>
        /// <param name="fileSizeBytes">Video filesize in bytes</param>
        /// <param name="isProtected">If true then the video has been part of a 1-click </param>
        /// <param name="hasTriggeredEmailAlert">if true means the video triggered an email</param>
        /// <param name="hasThumbnail">if the file is expected to be locally available</param>
        /// <param name="pendingDownload">if the file is expected to be locally available</param>
        /// <param name="startTimeTrusted">if the file start time is the true start time or if it was approximated (which currently happens when its created by the camera)</param>
        /// <param name="newFileName">The new name of the file if the underlying video file was modified as a result of moving the amount of motion to an appropriate segment, otherwise null</param>
        /// <returns>The created video segment.</returns>
        /// <remarks> If file is locally available then hasThumbnail and pendingDownload should be passed as false.</remarks>
        public VideoSegment IntegrateNewVideoFile(String fileName, VideoSegment.VideoSegmentType videoType, long startFileTime, long fileDuration100NS, long amountOfMotion100NS, long fileSizeBytes, bool isProtected, bool hasTriggeredEmailAlert, bool hasThumbnail, bool startTimeTrusted, bool pendingDownload, out String newFileName)
        {
            VideoSegment ret = m_videoSegments.IntegrateVideoFile(fileName, videoType, startFileTime, fileDuration100NS, amountOfMotion100NS, fileSizeBytes, isProtected, hasTriggeredEmailAlert, hasThumbnail, startTimeTrusted, pendingDownload, out newFileName);

            // The event fires only when a segment was actually created. A null result is returned
            // to the caller without an event.
            if (ret != null)
            {
                EventHelper.FireEventAsync(OnCameraNewSegmentCreated, this, new CameraEventArgs(ret, this), G.WerksEventLog);
            }

            return ret;
        }

        #region Discovery, etc.
        /// <summary>
        /// provides the current discovery state of this camera
        /// </summary>
        public DiscovState DiscoveryState
        {
            get { return m_discoveryState; }
            set
            {
                // Only real transitions are logged, timestamped, and raise the event.
                if (m_discoveryState != value)
                {
                    G.WerksEventLog.Write(String.Format(CultureInfo.InvariantCulture, "{0} discovery state changing from {1} to {2}", strMacAddress_Camera, m_discoveryState, value));
                    m_discoveryState = value;
                    // Local time. This value is what SaveState persists.
                    m_lastDiscoveryStateChangeTime = DateTime.Now;

                    //Go ahead and update the alerts status while we can be called on another thread (because of discovery)
                    UpdateAlertsArmedStatus();

                    // InitInProgress counts as detected for the camera manager, although
                    // IsDetected returns false for it.
                    switch (m_discoveryState)
                    {
                        case DiscovState.InitInProgress:
                        case DiscovState.DetectedAndReady:
                        case DiscovState.DetectedButDisabled:
                            G.CameraMgr.SetCameraDetected(s8Index);
                            break;
                        default:
                            G.CameraMgr.ClearCameraDetected(s8Index);
                            break;
                    }

                    // Asynchronous so subscribers don't block the discovery thread.
                    EventHelper.FireEventAsync<CameraDiscoveryStatusChangedEvent, CameraEventArgs>(OnCameraDiscoveryStatusChanged, this, null, G.WerksEventLog);
                }
            }

           
        }

        /// <summary>
        /// Provides the date and time at which the discovery state last changed - we don't filter it internally so this is 
        /// when check detection changed state not when DiscoveryState was set to a different value
        /// </summary>
        public DateTime LastDiscoveryStateChangeTime
        {
            get { return m_lastDiscoveryStateChangeTime; }
        }

        /// <summary>
        /// true if we most recently discovered and last heard from this camera.  false if not.
        /// </summary>
        public bool IsDetected
        {
            get
            {
                // InitInProgress is deliberately not treated as detected here.
                if (m_discoveryState == DiscovState.DetectedAndReady
                  || m_discoveryState == DiscovState.DetectedButDisabled)
                { return true; }
                else { return false; }
            }
        }

        /// <summary>
        /// Initializes the camera upon discovery
        /// </summary>
        public void UPnPDetected_Set()
        {
            // No worker is started once the app is shutting down.
            if (G.bAppTerminating) { return; }

            // Sit up a worker thread
            Thread thread = new Thread(new ThreadStart(UPnPDetected_Set_NewThread));
            thread.Name = String.Format(CultureInfo.InvariantCulture, "UPnPDetected_Set_NewThread");
            thread.Priority = ThreadPriority.AboveNormal;

            // Thread start is serialized with other thread creation through the shared lock.
            lock (G.Lock_ThreadCreation) { thread.Start(); }
        }


        /// <summary>
        /// Sets up the camera to respond to UPnP method calls
        /// </summary>
        public void UPnPDetected_Set_NewThread()
        {
            // A new thread doesn't inherit the app's culture, so it is set before any formatting.
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                if (G.bAppTerminating) { return; }

                // Skips cameras already initializing or detected, so duplicate discovery calls do
                // nothing.
                if (m_discoveryState == DiscovState.InitInProgress
                  || IsDetected)
                { return; }

                // Set first so concurrent discovery calls see InitInProgress and return.
                DiscoveryState = DiscovState.InitInProgress;        // Begin camera initialization sequence

                // Must run before the camera control settings below are applied.
                AssignDefaultUserInfo();                            // Must be done prior to initializing

                if (m_strCamCtrl == null) { m_strCamCtrl = new strCamCtrl(); }
                m_strCamCtrl.bMotDetEnabled = 1;                    // Motion detection is on by default

                String strMessage;

                // An invalid IP rejects the camera and clears its detected state before any device
                // work.
                if (G.IsValidIP(m_strIPAddress) == false)
                {
                    strMessage = String.Format(CultureInfo.InvariantCulture, "Cam {0}, IP address of '{1}' not valid, camera rejected, /H{2}", m_s8CameraNumber, m_strIPAddress, m_s8CamIndex);
                    G.MsgToEventLog(strMessage, true);
                    UPnPDetected_Clear();
                    return;
                }

                // Must come before the zero-rectangle check below, which reads the count loaded
                // here.
                GetMotDetRects();  // Load m_s8NumMotDetRects and the motdetrects themselves

                m_s8SelectedMotDetID = -1;            // No rectangle selected by default

                // The full-screen zone is added only on the first discovery of this instance with
                // no zones, so a user who later removes all zones keeps none.
                if (m_s8NumMotDetRects == 0 && m_bFirstTimeDiscovery)
                {
                    // To make camera-settings consistent with our default, we set our default settings here,
                    // since camera-firmware is now in charge of specifying its own default settings.

                    G.WerksEventLog.Write(LogLevel.Warning, String.Format(CultureInfo.InvariantCulture, "Cam {0}, camera had no motion zones upon initial discovery - adding full-screen motion zone, /H{1}", m_s8CameraNumber, m_s8CamIndex));
                    MD_SetFullScreenRect();
                }

                // Set before the window layout step because that step can trigger further
                // discovery, which must see this camera as detected.
                DiscoveryState = DiscovState.DetectedAndReady;

                
                // The first salient point when a new camera is found is when this function is called
                // Look at the video window layout and assignments, and pick the best ones given the new
                // number of cameras
                if (G.MainForm.DvssMode == DvssModes.LiveView)
                {
                    G.WindowMgr.PickBestWindowLayoutForNumberOfCameras();  // This function internally can cause more discovery (when it assigns cameras to windows)
                    G.WindowMgr.ComputeWindowAssignmentsForActiveLayout(true);
                }

                CheckForNewFirmware();

                // The flag is cleared only when the restore succeeds, so a failed restore is
                // retried on the next discovery.
                if (m_bRestoreUserSettingsNextDiscovery && RestoreUserSettings() == true)
                {
                    m_bRestoreUserSettingsNextDiscovery = false;
                }

                // During the first-run wizard the stream starts even for a disabled camera.
                if (bEnabled_Live || G.MainForm.bFirstRunWizardActive)
                {
                    // Camera is enabled, bring it up now if discovery isn't blocked
                    StartVideoStream(0);
                }
                else
                {
                    // Camera is disabled, that's all
                    DiscoveryState = DiscovState.DetectedButDisabled;
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Cam {0}, manually disabled, communication not started, /H{1}", m_s8CameraNumber, m_s8CamIndex), false);
                }


                strMessage = "";
                // With no HomePlug MAC, the log line notes the camera is assumed to be PoE.
                if (bHasPlMac == false) { strMessage = String.Format(CultureInfo.InvariantCulture, "(assuming PoE), "); }

                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Cam {0}, AddSink complete, IP {1}, MAC {2}, PL {3}, FW {4}, \"{5}\", {6}/H{7}",
                  m_s8CameraNumber, m_strIPAddress, m_strMacAddress_Camera, m_strMacAddress_HomePlugAV, strFirmwareVersion, strAssignedName, strMessage, m_s8CamIndex)
                  , false);

                // Cleared only after a fully successful initialization. An exception leaves it set
                // for the next discovery.
                m_bFirstTimeDiscovery = false;                        // Don't do that "new camera, create default motion detect rect" thing again

            }
            catch (Exception ex)
            {
                // Something went wrong - stop the initialization sequence and mark this camera as not being detected
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Cam {0}, exception in {1}, {2}, /H{3}", m_s8CameraNumber, MethodBase.GetCurrentMethod().Name, ex, m_s8CamIndex), true);
                // Any failure undoes detection so a later discovery can retry from the start.
                UPnPDetected_Clear();
            }

        }


        /// <summary>
        /// Stops the video stream, waiting until the device has been released
        /// </summary>
        public void StopVideoStreamSync()
        {
            StopVideoStream(true);
        }

        /// <summary>
        /// Stops the video stream without waiting for the device to be released
        /// </summary>
        public void StopVideoStreamAsync()
        {
            StopVideoStream(false);
        }

        private void StopVideoStream(bool waitForReturn)
        {
            // Cancels any pending delayed stream start (-1 disables both due time and period), so
            // a stopped stream is not restarted by the timer.
            _startVideoStream.Change(-1, -1);

            // This may run on a worker thread, so the culture is set before formatting the log
            // text.
            SyriRenCultureManager.SetThreadCulture();

            try
            {

                // The synchronous release blocks until the device is released. The async form
                // returns at once.
                if (waitForReturn)
                {
                    CMeldeToDxCam.ReleaseAndInit_Device(strMacAddress_Camera);
                }
                else
                {
                    CMeldeToDxCam.ReleaseAndInit_Device_Async(strMacAddress_Camera);
                }
            }
                    catch (Exception ex)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, String.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, ex));
                    }
            finally
            {
                // In the finally block, so the streaming flag is cleared even when the release
                // throws.
                bStreamingActive = false;
            }
        }
        #endregion
    }
}
