/*
 * Shows one recorded video segment in a dialog and saves a few user edits back to it. The Load
 * handler centers the dialog over the main window and subscribes to the camera's segment events.
 * It then fills the controls in two passes: cached segment data first, then format-specific
 * metadata chosen by the segment type. Save dispatches on the same type: WMV files get their Title
 * and Description written into the file, and every handled type updates the protection flag
 * through the camera. The m_original* fields hold the last loaded or saved values, so a save only
 * touches what changed. Camera and Segment must be set before the dialog is shown, because Load
 * and FormClosing use m_camera directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using Calbelia.Brarenia.DormeRa;
using SyriRen.Logging;
using SyriRen.WindowsMedia.MetaData;
using SyriRen.WindowsMedia.Readers;

namespace SyriRen.Werks.RecordedVideo
{
    public partial class VideoSegmentPropertiesForm : Form
    {
        /// <summary>
        /// Set through the Camera property before showing; the Load and FormClosing handlers use it
        /// without a null check to attach and detach event handlers.
        /// </summary>
        private ICamera m_camera;
        /// <summary>
        /// Can be replaced by VideoSegments_VideoSegmentAdded when a pending-download segment is
        /// matched by start time, so later reads and saves act on the new object.
        /// </summary>
        private VideoSegment m_segment;
        /// <summary>
        /// Chosen once in the constructor; used for every file path lookup in this form.
        /// </summary>
        private readonly IVideoFileManager m_videoFileManager;
        /// <summary>
        /// Title as last read from or written to the WMV file; SaveVideoSegmentData_WMV writes the
        /// Title attribute only when the text box differs from this. It stays empty when the file
        /// had no title, even though a default title is shown.
        /// </summary>
        private string m_originalTitle;
        /// <summary>
        /// Description as last read from or written to the WMV file, compared the same way as
        /// m_originalTitle.
        /// </summary>
        private string m_originalDescription;
        /// <summary>
        /// Protection state captured by ReadVideoSegmentCachedData and updated only after
        /// SetVideoSegmentIsProtected succeeds, so a failed change is retried on the next save.
        /// </summary>
        private bool m_originalProtectedLocally;
        /// <summary>
        /// Captured alongside m_originalProtectedLocally from the segment's IsUploadedOnline value.
        /// </summary>
        private bool m_originalUploadedOnline;


        /// <summary>
        /// This form allows the user to view and edit the properties of an individual 
        /// video segment, including a number of interesting properties that might not 
        /// always be evident from looking at the video alone.
        /// </summary>
        /// <param name="videoFileManager">Istance of VideoFileManager. This maintains info about changed files that are
        /// in the upload queue. If one person views a video, it shows the upload screen, then they click back and the other
        /// person views the diaglo, it would alwasy show the start video, even though it may be upoading. Our version
        /// maintains an internal list of things in the queue. This is pass in because some tests expect this to be faked.</param>
        public VideoSegmentPropertiesForm(IVideoFileManager videoFileManager = null)
        {
            // A null argument falls back to the shared G.VideoFileManager instance; this must
            // happen before InitializeComponent so the manager is ready when Load runs.
            m_videoFileManager = videoFileManager ?? G.VideoFileManager;
            InitializeComponent();
        }

        /// <summary>
        /// Must be assigned before Show, since Load subscribes to this camera's VideoSegments
        /// events.
        /// </summary>
        public ICamera Camera
        {
            get { return m_camera; }
            set { m_camera = value; }
        }

        /// <summary>
        /// Must be assigned before Show; it identifies which segment events this dialog reacts to.
        /// </summary>
        public VideoSegment Segment
        {
            get { return m_segment; }
            set { m_segment = value; }
        }

        /// <summary>
        /// Order matters: placement, then event subscription, then thumbnail check, then the two
        /// read passes, and finally disabling Apply.
        /// </summary>
        private void VideoSegmentPropertiesForm_Load(object sender, EventArgs e)
        {
            // Control location
            // ================

            Point parentFormLocation = G.MainForm.Location;
            // Centers the dialog on the main window. Example: main at (100, 50) sized 1000x800 and
            // this form 400x300 gives X = 100 + 500 - 200 = 400 and Y = 50 + 400 - 150 = 300.
            int parentFormWidth = G.MainForm.Width;
            int parentFormHeight = G.MainForm.Height;

            this.Location = new Point(
                parentFormLocation.X + parentFormWidth / 2 - this.Width / 2,
                parentFormLocation.Y + parentFormHeight / 2 - this.Height / 2);


            // The window handle (and hence the taskbar icon) is not made until after the 
            // Load event.
            this.Icon = MyBitmaps.CommandCenterIcon;


            // Attach handlers for events raised by the underlying camera objects
            // ==================================================================

            {
                // These four subscriptions are removed one for one in
                // VideoSegmentPropertiesForm_FormClosing; adding a new one here needs the matching
                // removal there.
                ICamera camera = m_camera;
                camera.VideoSegments.VideoSegmentIsProtectedChanged += VideoSegments_VideoSegmentIsProtectedChanged;

                camera.VideoSegments.VideoSegmentIsUploadedOnlineChanged += VideoSegments_VideoSegmentIsUploadedOnlineChanged;

                camera.VideoSegments.VideoSegmentPendingDownloadChanged += VideoSegments_VideoSegmentPendingDownloadChanged;

                camera.VideoSegments.VideoSegmentAdded += VideoSegments_VideoSegmentAdded;
            }

            // Runs before the read passes so that the thumbnail check happens before any metadata
            // is read from the file.
            EnsureVideoFileHasThumbnail();
            ReadVideoSegmentCachedData();
            ReadVideoSegmentMetaData();

            // Filling the text boxes and the protected check box raises their change handlers,
            // which enable Apply; it is turned off again here so it only reflects user edits.
            ApplyButton.Enabled = false;
        }

        private void VideoSegmentPropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches the same handlers attached in Load, so the camera's event lists stop
            // referencing this closed dialog.
            ICamera camera = m_camera;
            camera.VideoSegments.VideoSegmentIsProtectedChanged -= VideoSegments_VideoSegmentIsProtectedChanged;

            camera.VideoSegments.VideoSegmentIsUploadedOnlineChanged -= VideoSegments_VideoSegmentIsUploadedOnlineChanged;

            camera.VideoSegments.VideoSegmentPendingDownloadChanged -= VideoSegments_VideoSegmentPendingDownloadChanged;

            camera.VideoSegments.VideoSegmentAdded -= VideoSegments_VideoSegmentAdded;
        }

        private void VideoSegments_VideoSegmentIsProtectedChanged(object sender, VideoSegmentEventArgs e)
        {
            // Events fire for every segment of the camera, so only the one shown here triggers a
            // refresh.
            if (e.Segment == m_segment)
            {
                ReadVideoSegmentCachedData();
            }
        }

        private void VideoSegments_VideoSegmentIsUploadedOnlineChanged(object sender, VideoSegmentEventArgs e)
        {
            if (e.Segment == m_segment)
            {
                // Refreshes the cached data pass, which reloads m_originalUploadedOnline and the
                // check box states from the segment.
                ReadVideoSegmentCachedData();
            }
        }

        private void VideoSegments_VideoSegmentPendingDownloadChanged(object sender, VideoSegmentEventArgs e)
        {
            if (e.Segment == m_segment)
            {
                // A change in download state can change both the file-based fields and the format
                // metadata, so both read passes run.
                ReadVideoSegmentCachedData();
                ReadVideoSegmentMetaData();
            }
        }

        private void VideoSegments_VideoSegmentAdded(object sender, VideoSegmentEventArgs e)
        {
            // If the segment we're looking at used to be pending download, then this might 
            // be it, popping up into the same spot on the timeline.
            if (m_segment.PendingDownload && e.Segment.StartFileTime == m_segment.StartFileTime)
            {
                // Switches the dialog to the newly added segment object, then rereads everything
                // so the file path, size and check boxes replace the pending-download
                // placeholders.
                m_segment = e.Segment;
                ReadVideoSegmentCachedData();
                ReadVideoSegmentMetaData();
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // The dialog stays open when saving reports failure, so the user can see the error and
            // retry or cancel.
            if (SaveVideoSegmentData())
            {
                Close();
            }
        }

        private void FormCancelButton_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is Cancel, set in the designer; nothing is saved here.
            Close();
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Unlike OK, the dialog stays open whatever the save result.
            SaveVideoSegmentData();
        }

        private void UploadButton_Click(object sender, EventArgs e)
        {
            // Acts only while the button is visible; ReadVideoSegmentCachedData controls that
            // visibility.
            if (UploadButton.Visible)
            {
                // Pending edits are saved before the upload form is created so it sees the current
                // segment state.
                SaveVideoSegmentData();

                // The upload will be aborted automatically when the parent window (this dialog) is
                // closed.
                new RemoteVideoUploadProgressForm(null)
                    {
                        // Owned by this dialog through Show(this); the upload is not set to
                        // protect the segment afterwards.
                        Camera = m_camera,
                        Segment = m_segment,
                        ProtectVideoOnSuccessfulUpload = false,
                    }
                    .Show(this);
            }
        }

        private void TitleTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit enables Apply; SaveVideoSegmentData_WMV disables it again only after a
            // fully successful save.
            ApplyButton.Enabled = true;
        }

        private void DescriptionTextBox_TextChanged(object sender, EventArgs e)
        {
            ApplyButton.Enabled = true;
        }

        private void ProtectedLocallyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ApplyButton.Enabled = true;
        }

        private void EnsureVideoFileHasThumbnail()
        {
            // We don't actually use the returned path; We just want to make sure that the 
            // thumbnail is in place.
            using (new AllowVideoFileWrite(m_camera, m_segment))
            {
                // The call runs inside an AllowVideoFileWrite scope that is disposed right after
                // it returns.
                m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);
            }
        }

        private void ReadVideoSegmentCachedData()
        {
            // Reads values straight from the segment object, so calling this again after an event
            // refreshes the display with the segment's current state.
            DateTime startTime = m_segment.StartTime;
            TimeSpan duration = m_segment.Duration;
            TimeSpan amountOfMotion = m_segment.AmountOfMotion;

            // Set here for every type; ReadVideoSegmentMetaData_WMV may later overwrite it with a
            // camera name stored in the file.
            this.CameraNameTextBox.Text = m_camera.strCamNameNotNullOrEmpty;
            this.StartTimeTextBox.Text =
                string.Format(CultureInfo.CurrentCulture,
                              "{0:f}", startTime);

            // Takes the sub-second remainder of the ticks and rounds it to milliseconds. Example:
            // 65.4567 seconds leaves 4,567,000 ticks, which is 456.7 ms and rounds to 457.
            int milliseconds = (int)Math.Round((double)(duration.Ticks - (duration.Ticks / (long)(TimeSpan.TicksPerSecond)) * (long)(TimeSpan.TicksPerSecond)) / (double)TimeSpan.TicksPerMillisecond);
            // Builds hours, minutes, seconds and milliseconds with the current culture's time and
            // decimal separators; 1 h 5 min 7.25 s shows as 01:05:07.250 under en-US. Only the
            // Hours component is used, not TotalHours.
            this.DurationTextBox.Text =
                string.Format(CultureInfo.CurrentCulture,
                              "{2:D2}{0}{3:D2}{0}{4:D2}{1}{5:D3}",
                              CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator,
                              CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator,
                              duration.Hours,
                              duration.Minutes,
                              duration.Seconds,
                              milliseconds);

            // A zero amount of motion is shown as the not-set text instead of 00:00:00.000.
            if (amountOfMotion.Ticks == 0)
            {
                this.AmountOfMotionTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
            }
            else
            {
                // Same remainder-and-round method as for duration, reusing the milliseconds
                // variable.
                milliseconds = (int)Math.Round((double)(amountOfMotion.Ticks - (amountOfMotion.Ticks / (long)(TimeSpan.TicksPerSecond)) * (long)(TimeSpan.TicksPerSecond)) / (double)TimeSpan.TicksPerMillisecond);
                this.AmountOfMotionTextBox.Text =
                    string.Format(CultureInfo.CurrentCulture,
                                  "{2:D2}{0}{3:D2}{0}{4:D2}{1}{5:D3}",
                                  CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator,
                                  CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator,
                                  amountOfMotion.Hours,
                                  amountOfMotion.Minutes,
                                  amountOfMotion.Seconds,
                                  milliseconds);
            }

            // While the segment is still pending download there is no file, so file size and path
            // get placeholder text and all check boxes and the upload button are hidden.
            if (m_segment.PendingDownload)
            {
                this.FileSizeTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
                this.VideoFileTextBox.Text = Properties.Resources.VideoSegment_PendingDownload_DotDotDot;

                this.TriggeredEmailAlertLabel.Visible = false;
                this.TriggeredEmailAlertCheckBox.Visible = false;

                this.ProtectedLocallyLabel.Visible = false;
                this.ProtectedLocallyCheckBox.Visible = false;

                this.UploadedOnlineLabel.Visible = false;
                this.UploadedOnlineCheckBox.Visible = false;

                this.UploadButton.Visible = false;
            }
            else
            {
                // Formats the byte count with the Windows shell's human-readable size formatting
                // through the Shlwapi interop wrapper.
                this.FileSizeTextBox.Text = SyriRen.Interop.Shlwapi.StrFormatByteSize(m_segment.FileSizeBytes);

                // Shows the path returned by the video file manager rather than one stored on the
                // segment.
                this.VideoFileTextBox.Text = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);
                
                // Snapshots taken here are what the save methods compare against, so rereading
                // after an event resets the baseline.
                m_originalProtectedLocally = m_segment.IsProtected;
                m_originalUploadedOnline = m_segment.IsUploadedOnline;

                this.TriggeredEmailAlertLabel.Visible = true;
                this.TriggeredEmailAlertCheckBox.Visible = true;
                // Only displayed; no save method reads this check box back.
                this.TriggeredEmailAlertCheckBox.Checked = m_segment.TriggeredEmailAlert;

                this.ProtectedLocallyLabel.Visible = true;
                this.ProtectedLocallyCheckBox.Visible = true;
                // Setting Checked raises ProtectedLocallyCheckBox_CheckedChanged and enables
                // Apply; Load disables it afterwards, but a reread triggered by an event leaves
                // Apply enabled.
                this.ProtectedLocallyCheckBox.Checked = m_originalProtectedLocally;

                // Deprecated property
                this.UploadedOnlineLabel.Visible = false;
                this.UploadedOnlineCheckBox.Visible = false;
                // Kept in sync with the segment even though the controls stay hidden.
                this.UploadedOnlineCheckBox.Checked = m_originalUploadedOnline;

                this.UploadButton.Visible = false;
            }
        }

        private void ReadVideoSegmentMetaData()
        {
            // Segment types not listed here leave the title, description, resolution, frame rate
            // and bit rate controls as they were.
            switch (m_segment.SegmentType)
            {
                case VideoSegment.VideoSegmentType.H264InMP4:
                    ReadVideoSegmentMetaData_H264InMP4();
                    break;
                case VideoSegment.VideoSegmentType.TS:
                    ReadVideoSegmentMetaData_TS();
                    break;
                case VideoSegment.VideoSegmentType.WMV:
                    ReadVideoSegmentMetaData_WMV();
                    break;
                case VideoSegment.VideoSegmentType.Unknown:
                    ReadVideoSegmentMetaData_Unknown();
                    break;
            }
        }

        private void ReadVideoSegmentMetaData_H264InMP4()
        {
            // A pending segment has no file yet, so it falls back to the same placeholder display
            // as an unknown format.
            if (m_segment.PendingDownload)
            {
                ReadVideoSegmentMetaData_Unknown();
                return;
            }

            // The MP4 container format doesn't support arbitrary title and description strings.
            // The meta-data within the container isn't intended to be human-readable.
            this.TitleLabel.Visible = false;
            this.TitleTextBox.Visible = false;
            this.DescriptionLabel.Visible = false;
            this.DescriptionTextBox.Visible = false;

            // The DVR cameras, for now, will always be using H264 encoding
            const int width = 960;
            const int height = 720;
            const int frameRate = 15;
            // Stays 0 when the duration is zero or negative, avoiding a division by zero.
            int bitRate = 0;

            TimeSpan duration = m_segment.Duration;
            if (duration.TotalSeconds > 0)
            {
                // Calculate the length of the video in bytes / length of the video in seconds.
                // Convert the bit rate we calculated above, from bits to kilobits.
                bitRate = (int)((double)m_segment.FileSizeBytes / duration.TotalSeconds) * 8 / 1024;
            }

            this.ResolutionTextBox.Text = 
                string.Format(CultureInfo.CurrentCulture,
                              Properties.Resources.VideoSegment_Resolution,
                              width, height);
            this.FrameRateTextBox.Text =
                string.Format(CultureInfo.CurrentCulture,
                              Properties.Resources.VideoSegment_FrameRate_0_FramesPerSecond,
                              frameRate);
            this.BitRateTextBox.Text =
                string.Format(CultureInfo.CurrentCulture,
                              Properties.Resources.BitRate_0_KilobitsPerSecond,
                              bitRate);
        }

        private void ReadVideoSegmentMetaData_TS()
        {
            // As with H264, a pending segment falls back to the unknown-format display.
            if (m_segment.PendingDownload)
            {
                ReadVideoSegmentMetaData_Unknown();
                return;
            }

            // The TS video format doesn't support arbitrary title and description strings.
            // The meta-data within the container isn't intended to be human-readable.
            this.TitleLabel.Visible = false;
            this.TitleTextBox.Visible = false;
            this.DescriptionLabel.Visible = false;
            this.DescriptionTextBox.Visible = false;

            // No stream properties are read for TS segments, so all three show the not-set text.
            this.ResolutionTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
            this.FrameRateTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
            this.BitRateTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
        }

        private void ReadVideoSegmentMetaData_Unknown()
        {
            // The TS, H264 and Unknown video formats all share a lot of the same logic. 
            // Remember to copy changes made here, to those other methods.

            this.TitleLabel.Visible = false;
            // Title and description are hidden because only the WMV path can read or write them.
            this.TitleTextBox.Visible = false;
            this.DescriptionLabel.Visible = false;
            this.DescriptionTextBox.Visible = false;

            this.ResolutionTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
            this.FrameRateTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
            this.BitRateTextBox.Text = Properties.Resources.VideoSegmentPropertiesForm_PropertyNotSet;
        }

        private void ReadVideoSegmentMetaData_WMV()
        {
            // Default for the title if the file doesn't already include one
            string title = string.Empty;
            string description = string.Empty;

            // Properties we always want displayed even if not set in the meta-data
            string frameRate = string.Empty;
            string bitRate = string.Empty;
            string cameraName = string.Empty;
            byte[] pictureBytes = null;

            // Reset before reading, so a file without these attributes leaves empty originals.
            m_originalTitle = string.Empty;
            m_originalDescription = string.Empty;

            // The same path is used by both the metadata editor and the sync reader below.
            string fileName = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);

            using (WMFSDKMetadataEditor wmFsdkMetadataEditor = new WMFSDKMetadataEditor(G.WerksEventLog))
            {
                // When the open fails, none of the attributes or the picture are read and the
                // dialog falls back to the defaults above.
                if (wmFsdkMetadataEditor.OpenFileForRead(fileName))
                {
                    if (wmFsdkMetadataEditor.GetAttribute("Title", 0, out title))
                    {
                        m_originalTitle = title;
                    }
                    else
                    {
                        // With no stored Title, a default from camera name and start time is shown
                        // while m_originalTitle stays empty, so the next WMV save writes this
                        // default into the file.
                        title = string.Format(CultureInfo.CurrentCulture,
                                              Properties.Resources.VideoSegment_CameraNameAndStartTime,
                                              m_camera.strCamNameNotNullOrEmpty,
                                              m_segment.StartTime);
                    }

                    if (wmFsdkMetadataEditor.GetAttribute("Description", 0, out description))
                    {
                        m_originalDescription = description;
                    }

                    // The return values of these three reads are not checked; the empty-string
                    // checks further down decide whether they are displayed.
                    wmFsdkMetadataEditor.GetAttribute("LukFramerate", 0, out frameRate);

                    wmFsdkMetadataEditor.GetAttribute("LukBitrate", 0, out bitRate);

                    wmFsdkMetadataEditor.GetAttribute("LukCamName", 0, out cameraName);

                    SyriRen.WindowsMedia.Common.WM_PICTURE wmPicture;
                    // Reads the embedded picture attribute at index 0; its bytes later become the
                    // thumbnail.
                    if (wmFsdkMetadataEditor.GetAttribute(0, out wmPicture))
                    {
                        pictureBytes = wmPicture.data;
                    }

                    // Closes without saving, since this pass only reads attributes.
                    wmFsdkMetadataEditor.CloseFileWithoutSavingChanges();
                }
            }

            int frameWidth = 0;
            int frameHeight = 0;

            // Retrieve inherent media properties for the media file
            using (WMFSDKSyncReader wmFsdkSyncReader = new WMFSDKSyncReader())
            {
                // A COMException from opening or querying the file is swallowed, leaving the
                // resolution at 0 x 0.
                try
                {
                    wmFsdkSyncReader.Open(fileName);
                    IEnumerable<SyriRen.WindowsMedia.Common.WindowsMediaType> mediaTypes = wmFsdkSyncReader.GetOutputMediaTypes();
                    foreach (SyriRen.WindowsMedia.Common.WindowsMediaType mediaType in mediaTypes)
                    {
                        // Only video-info formats carry a frame size; if several streams match,
                        // the last one found wins.
                        if (mediaType.MediaType.formattype == SyriRen.WindowsMedia.MediaTypes.MediaTypes.WMFORMAT_VideoInfo)
                        {
                            frameWidth = mediaType.WindowsMediaVideoInfoHeader.bmiHeader.biWidth;
                            frameHeight = mediaType.WindowsMediaVideoInfoHeader.bmiHeader.biHeight;
                        }
                    }
                }
                catch (COMException)
                {
                }
            }

            // Populate the UI controls
            this.TitleTextBox.Text = title;
            this.DescriptionTextBox.Text = description;

            this.ResolutionTextBox.Text =
                string.Format(CultureInfo.CurrentCulture,
                              Properties.Resources.VideoSegment_Resolution,
                              frameWidth, frameHeight);

            // Frame rate, bit rate and camera name replace the current text only when the file
            // provided a non-empty value.
            if (!string.IsNullOrEmpty(frameRate))
            {
                this.FrameRateTextBox.Text =
                    string.Format(CultureInfo.CurrentCulture,
                                  Properties.Resources.VideoSegment_FrameRate_0_FramesPerSecond,
                                  frameRate);
            }
            if (!string.IsNullOrEmpty(bitRate))
            {
                this.BitRateTextBox.Text =
                    string.Format(CultureInfo.CurrentCulture,
                                  Properties.Resources.BitRate_0_KilobitsPerSecond,
                                  bitRate);
            }
            if (!string.IsNullOrEmpty(cameraName))
            {
                this.CameraNameTextBox.Text = cameraName;
            }

            // A missing or empty picture leaves the thumbnail box unchanged.
            if (pictureBytes != null && pictureBytes.Length > 0)
            {
                MemoryStream stream = new MemoryStream(pictureBytes);
                Image image = new Bitmap(stream);
                // If the saved image is the same width/height as the desired thumbnail, we can just use it directly. 
                if (image.Width == ThumbnailPictureBox.Width && image.Height == ThumbnailPictureBox.Height)
                {
                    ThumbnailPictureBox.BackgroundImage = image;
                }
                else
                {
                    // GetThumbnailImage requires an abort callback; this one always returns false
                    // so scaling is never cancelled.
                    ThumbnailPictureBox.BackgroundImage = image.GetThumbnailImage(ThumbnailPictureBox.Width, ThumbnailPictureBox.Height, () => false ,
                                                                      IntPtr.Zero);
                }
            }
        }

        private bool SaveVideoSegmentData()
        {
            // Unknown and any unlisted types save nothing and report success, so OK still closes
            // the dialog.
            switch (m_segment.SegmentType)
            {
                case VideoSegment.VideoSegmentType.H264InMP4:
                    return SaveVideoSegmentData_H264InMP4();
                case VideoSegment.VideoSegmentType.TS:
                    return SaveVideoSegmentData_TS();
                case VideoSegment.VideoSegmentType.WMV:
                    return SaveVideoSegmentData_WMV();
            }
            return true;
        }

        /// <summary>
        /// Shared by every save path; it only contacts the camera when the check box differs from
        /// the stored original.
        /// </summary>
        private void SaveVideoSegmentData_SetIsProtected()
        {
            bool newIsProtected = ProtectedLocallyCheckBox.Checked;
            if (m_originalProtectedLocally != newIsProtected)
            {
                bool success = m_camera.VideoSegments.SetVideoSegmentIsProtected(m_segment, newIsProtected);
                if (success)
                {
                    // Updating the baseline means a second Apply with no further change does not
                    // call the camera again.
                    m_originalProtectedLocally = newIsProtected;
                }
                else
                {
                    // On failure the baseline is kept so the next save retries; the message
                    // includes the segment start time, camera name and the camera's
                    // strMacAddress_Camera value.
                    G.MainForm.ShowModalMessageBox(
                        string.Format(CultureInfo.CurrentCulture,
                            (newIsProtected ? Properties.Resources.VideoFileManager_ErrorProtect : Properties.Resources.VideoFileManager_ErrorUnprotect),
                            m_segment.StartTime,
                            m_camera.strCamNameNotNullOrEmpty,
                            m_camera.strMacAddress_Camera),
                        Properties.Resources.Error,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }

        private bool SaveVideoSegmentData_H264InMP4()
        {
            SaveVideoSegmentData_SetIsProtected();
            // Always reports success, so OK closes even if changing protection failed and an error
            // was shown.
            return true;
        }

        private bool SaveVideoSegmentData_TS()
        {
            SaveVideoSegmentData_SetIsProtected();
            return true;
        }

        private bool SaveVideoSegmentData_WMV()
        {
            bool success = true;
            // Replaced by a more specific message only when the file cannot be opened for writing;
            // every other failure shows this default.
            string errorMessage = Properties.Resources.VideoSegmentPropertiesForm_SaveError_Unexpected;

            // The file write happens inside an AllowVideoFileWrite scope; the protection change
            // further down runs after that scope ends.
            using (new AllowVideoFileWrite(m_camera, m_segment))
            {
                try
                {
                    string title = TitleTextBox.Text;
                    string description = DescriptionTextBox.Text;

                    // The file is opened only when the title or description differs from the last
                    // loaded or saved value.
                    if (title != m_originalTitle || description != m_originalDescription)
                    {
                        string fullFilePath = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);

                        using (WMFSDKMetadataEditor wmfSdkMetadataEditor = new WMFSDKMetadataEditor(G.WerksEventLog))
                        {
                            success = wmfSdkMetadataEditor.OpenFileForReadWrite(fullFilePath);
                            if (!success)
                            {
                                errorMessage = Properties.Resources.VideoSegmentPropertiesForm_SaveError_WriteToFile;
                            }
                            else
                            {
                                try
                                {
                                    // Each attribute is written only if the previous step
                                    // succeeded, and its baseline is updated only on success, so
                                    // after a partial failure the next save retries just the
                                    // remaining field.
                                    if (success && title != m_originalTitle)
                                    {
                                        success = wmfSdkMetadataEditor.SetAttribute("Title", title);
                                        if (success)
                                        {
                                            m_originalTitle = title;
                                        }
                                    }

                                    if (success && description != m_originalDescription)
                                    {
                                        success = wmfSdkMetadataEditor.SetAttribute("Description", description);
                                        if (success)
                                        {
                                            m_originalDescription = description;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    success = false;
                                    // Logged with the method name and full exception text using
                                    // the invariant culture; the user later sees the generic error
                                    // message.
                                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
                                }
                                // Closes with CloseFile, unlike the read path's
                                // CloseFileWithoutSavingChanges, after the try block whether the
                                // writes succeeded or threw.
                                wmfSdkMetadataEditor.CloseFile();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
            }

            // Runs whatever the file write result was; it shows its own error message and does not
            // change success.
            SaveVideoSegmentData_SetIsProtected();
            
            if (success)
            {
                // Apply is disabled only after a successful save; on failure it stays enabled so
                // the user can retry.
                ApplyButton.Enabled = false;
            }
            else
            {
                MessageBox.Show(this,
                                errorMessage,
                                Properties.Resources.VideoSegmentPropertiesForm_SaveError_Title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }

            // OKButton_Click closes the dialog only when this is true.
            return success;
        }
    }
}
