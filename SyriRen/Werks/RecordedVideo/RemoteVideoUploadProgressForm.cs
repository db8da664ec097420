/*
 * Shows a dialog that uploads one recorded video segment of a camera and reports the result. On
 * load it centres itself over the main form, reads the segment's title and thumbnail from the
 * video file's metadata, and starts the upload. A thread-pool callback checks the remote storage
 * quota and the configured URLs, then starts an asynchronous UploadVideoFile whose progress and
 * completion events drive the progress bar and status controls. The completion handler parses the
 * server's XML reply into the shared success flag and error message, then either marks the segment
 * as uploaded (and optionally protected) and closes on a timer, or shows an error or warning with
 * a Try Again button.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Syriren.Core;
using Syriren.Core.Types;
using Syriren.Core.Attributes;
using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.RemoteViewing;

namespace SyriRen.Werks.RecordedVideo
{
  public partial class RemoteVideoUploadProgressForm : Form
  {
    /// <summary>
    /// The reply must have a root element with this local name in this namespace URI; child
    /// elements are matched against the same URI.
    /// </summary>
    const string _responseNamespaceUri = "urn:syriren.com:video:upload:response";
    const string _responseRootLocalName = "VideoFileUploadResponse";

    /// <summary>
    /// Defaults to true, so a successful upload also marks the segment as protected unless the
    /// caller turns this off.
    /// </summary>
    bool m_protectVideoOnSuccessfulUpload = true;

    ICamera m_camera;

    VideoSegment m_segment;

    readonly IVideoFileManager m_videoFileManager;

    /// <summary>
    /// Set when a completion arrives and cleared when an upload starts; while set, late progress
    /// events are ignored so they cannot overwrite the final status.
    /// </summary>
    bool m_uploadFileAttempted = false;

    /// <summary>
    /// Written by the completion handler and by ParseUploadResponse and ParseUploadResponseMessage;
    /// read afterwards to choose between the success and failure displays.
    /// </summary>
    bool m_uploadFileSuccessful = false;

    /// <summary>
    /// Text shown in ErrorMessageTextBox after a failed attempt; empty after a success message.
    /// </summary>
    string m_responseErrorMessage = null;

    /// <summary>
    /// Null until a failed attempt picks the error or warning system icon; StatusPictureBox_Paint
    /// draws nothing while it is null.
    /// </summary>
    Icon m_iconStatusPictureBox = null;

    public RemoteVideoUploadProgressForm(IVideoFileManager videoFileManager = null)
    {
      // Falls back to the global file manager when none is passed; it is stored before
      // InitializeComponent runs.
      m_videoFileManager = videoFileManager ?? G.VideoFileManager;
      InitializeComponent();
    }

    /// <summary>
    /// Camera and Segment must be set before the form is shown, because Load reads the file
    /// metadata and starts the upload using both.
    /// </summary>
    public ICamera Camera { get { return m_camera; } set { m_camera = value; } }

    public VideoSegment Segment { get { return m_segment; } set { m_segment = value; } }

    public bool ProtectVideoOnSuccessfulUpload { get { return m_protectVideoOnSuccessfulUpload; } set { m_protectVideoOnSuccessfulUpload = value; } }

    #region Form event handlers

    private void RemoteVideoUploadProgressForm_Load(object sender, EventArgs e)
    {
      // Set the location to be centered on the Calbelia Alert Commander form
      Point mainFormLocation = G.MainForm.Location;
      int mainFormWidth = G.MainForm.Width;
      int mainFormHeight = G.MainForm.Height;

      // Centres the dialog over the main form; for example, a main form at (100, 50) sized 800x600
      // and a 400x200 dialog give X = 100 + 400 - 200 = 300 and Y = 50 + 300 - 100 = 250.
      Location = new Point(mainFormLocation.X + (mainFormWidth / 2) - (this.Width / 2), mainFormLocation.Y + (mainFormHeight / 2) - (this.Height / 2));

      Icon = MyBitmaps.CommandCenterIcon;

      // Metadata is read before the upload starts so the caption and thumbnail are already in
      // place while the transfer runs.
      ReadVideoSegmentMetaData();

      BeginVideoUpload();
    }

    #endregion // Form event handlers

    #region Control event handlers

    private void RemoteVideoUploadProgressForm_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    private void StatusPictureBox_Paint(object sender, PaintEventArgs e)
    {
      // We only draw the status icon in this control because the control is the background object of the TableLayoutPanel and it looked ugly otherwise.
      if (m_iconStatusPictureBox != null)
      {
        // Draws the icon at its natural size at the control's top-left corner, without scaling it
        // to the control's size.
        e.Graphics.DrawIconUnstretched(m_iconStatusPictureBox, new Rectangle(0, 0, m_iconStatusPictureBox.Width, m_iconStatusPictureBox.Height));
      }
    }

    private void TryAgainButton_Click(object sender, EventArgs e)
    {
      // Restarts the upload only while the button is shown, which happens after a failed attempt.
      if (TryAgainButton.Visible)
      {
        BeginVideoUpload();
      }
    }

    private void FormCancelButton_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void SuccessCloseTimer_Tick(object sender, EventArgs e)
    {
      // Stopped before closing so the tick cannot fire a second Close.
      SuccessCloseTimer.Stop();
      Close();
    }

    #endregion // Control event handlers

    #region File Upload support

    /// <summary>
    /// Handles both real completions and the synthetic ones posted through BeginInvoke when the
    /// upload could not start; in the synthetic case the sender is the form, so no unsubscribe
    /// happens.
    /// </summary>
    private void UploadVideoFile_UploadCompleted(object sender, UploadVideoFileCompletedEventArgs e)
    {
      using (WaitCursor wait = new WaitCursor())
      {
        // Unsubscribe events from the UploadVideoFile object if it is the sender.
        m_uploadFileAttempted = true;

        if (sender is UploadVideoFile)
        {
          UploadVideoFile upload = sender as UploadVideoFile;

          // Detaching both handlers ensures that a retry, which creates a new UploadVideoFile,
          // never leaves the old object still calling into this form.
          upload.UploadCompleted -= UploadVideoFile_UploadCompleted;
          upload.UploadProgressChanged -= UploadVideoFile_UploadProgressChanged;
        }

        UploadAnimation.Visible = false;

        // Becomes true only when ParseUploadResponse found a Message element; it picks the
        // definite-failure text and error icon instead of the may-have-failed warning.
        bool responseContentError = false;

        try
        {
          if (e.Error != null)
          {
            m_uploadFileSuccessful = false;
            m_responseErrorMessage = e.Error.Message;

            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
              "Video upload: Exception when uploading video '{0}' in {1}: {2}",
              m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment), MethodBase.GetCurrentMethod().Name, e.Error));
          }
          else if (e.Response == null)
          {
            m_uploadFileSuccessful = false;
            m_responseErrorMessage = Properties.Resources.VideoUpload_EmptyResponseFromServer;

            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
              "Video upload: Uploading '{0}' received no response. {1}.  Considering the upload failed.",
              m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment), MethodBase.GetCurrentMethod().Name));
          }
          else
          {
            // Sets m_uploadFileSuccessful and m_responseErrorMessage itself; an XmlException from
            // malformed content falls through to the catch below.
            responseContentError = ParseUploadResponse(e.Response);
          }
        }
        catch (Exception ex)
        {
          m_uploadFileSuccessful = false;
          m_responseErrorMessage = Properties.Resources.VideoUpload_UnexpectedResponseFromServer;

          G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
            "Video upload: Unexpected exception uploading video '{0}' in {1}: {2}",
            m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment), MethodBase.GetCurrentMethod().Name, ex));

          // The raw reply is logged only when there was one and no transport error, which is the
          // case where parsing itself threw.
          if (e.Error == null && e.Response != null)
          {
            LogUnexpectedResponse(e.Response);
          }
        }

        // Indicate success or failure and give the user a message
        if (m_uploadFileSuccessful)
        {
          UploadProgressBar.Value = UploadProgressBar.Maximum;
          UploadProgressLabel.Text = Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadComplete;

          StatusPictureBox.Visible = false;
          SuccessCloseTimer.Start();

          // The segment is flagged as uploaded only on a parsed success reply; any other outcome
          // leaves its flags unchanged.
          m_camera.VideoSegments.SetVideoSegmentIsUploadedOnline(m_segment, true);

          if (m_protectVideoOnSuccessfulUpload)
          {
            m_camera.VideoSegments.SetVideoSegmentIsProtected(m_segment, true);
          }
        }
        else
        {
          UploadProgressBar.Value = UploadProgressBar.Minimum;

          // For example, a reply with a Message of type "error" gives the failed text and error
          // icon, while a transport exception, an empty reply or unparseable XML gives the warning
          // icon.
          if (responseContentError)
          {
            UploadProgressLabel.Text = Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadFailed;
            m_iconStatusPictureBox = SystemIcons.Error;
          }
          else
          {
            UploadProgressLabel.Text = Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadMayHaveFailed;
            m_iconStatusPictureBox = SystemIcons.Warning;
          }

          StatusPictureBox.Visible = true;
          // Forces a repaint so StatusPictureBox_Paint draws the newly chosen icon.
          StatusPictureBox.Invalidate();

          TryAgainButton.Visible = true;

          ErrorMessageTextBox.Text = m_responseErrorMessage;
          ErrorMessageTextBox.Visible = true;
        }
      }
    }

    private void UploadVideoFile_UploadProgressChanged(object sender, UploadVideoFileProgressChangedArgs e)
    {
      // Update the progress bar
      if (!m_uploadFileAttempted)
      {
        // ProgressPercentage is assigned directly to the bar, which upload start sets to the range
        // 0 to 100.
        UploadProgressBar.Value = e.ProgressPercentage;
        UploadProgressLabel.Text = e.Message;
      }
    }

    /// <summary>
    /// Sets the thumbnail image and the window caption from the video file's metadata; it runs once
    /// during Load.
    /// </summary>
    private void ReadVideoSegmentMetaData()
    {
      EnsureVideoFileHasThumbnail();

      string title;
      byte[] jpgImage;

      GetVideoSegmentMetaData(out title, out jpgImage);

      // Create a new image from the stream
      if (jpgImage != null && jpgImage.Length > 0)
      {
        MemoryStream memoryStream = new MemoryStream(jpgImage);
        Bitmap bitmap = new Bitmap(memoryStream);

        // An image that already matches the box is used as is; otherwise, for example, a 320x240
        // thumbnail in a 160x120 box is replaced by a scaled 160x120 copy.
        if (bitmap.Width == UploadVideoPictureBox.Width && bitmap.Height == UploadVideoPictureBox.Height)
        {
          UploadVideoPictureBox.BackgroundImage = bitmap;
        }
        else
        {
          // GetThumbnailImage requires an abort callback; this one never aborts.
          UploadVideoPictureBox.BackgroundImage = bitmap.GetThumbnailImage(UploadVideoPictureBox.Width, UploadVideoPictureBox.Height, () => { return false; }, IntPtr.Zero);
        }
      }

      if (title != null)
      {
        // The title is empty rather than null when the file could not be opened, so the caption is
        // still formatted in that case.
        Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.RemoteVideoUploadProgressForm_Caption_UploadingFile, title);
      }
    }
    private void EnsureVideoFileHasThumbnail()
    {
      // Wraps the flag update in an AllowVideoFileWrite scope for the camera and segment.
      using (new AllowVideoFileWrite(m_camera, m_segment))
      {
        string videoPath = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);

        // Mark the segment as having a thumbnail
        m_camera.VideoSegments.SetVideoSegmentHasThumbnail(m_segment, true);
      }
    }

    /// <summary>
    /// Opens the video file read-only through the metadata editor, returns its Title attribute or a
    /// camera-name-and-start-time fallback, and hands back the picture attribute's bytes, or null
    /// when there is none.
    /// </summary>
    private string GetVideoSegmentMetaData(out string titleOut, out byte[] thumbnailImageDataOut)
    {
      titleOut = string.Empty;
      thumbnailImageDataOut = null;

      string videoPath = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);

      using (SyriRen.WindowsMedia.MetaData.WMFSDKMetadataEditor metadataEditor = new SyriRen.WindowsMedia.MetaData.WMFSDKMetadataEditor(G.WerksEventLog))
      {
        if (metadataEditor.OpenFileForRead(videoPath))
        {
          if (!metadataEditor.GetAttribute("Title", 0, out titleOut))
          {
            titleOut = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoSegment_CameraNameAndStartTime, m_camera.strCamNameNotNullOrEmpty, m_segment.StartTime);
          }

          SyriRen.WindowsMedia.Common.WM_PICTURE jpgImage;

          if (metadataEditor.GetAttribute(0, out jpgImage))
          {
            thumbnailImageDataOut = jpgImage.data;
          }
          else
          {
            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, 
              "Method {0}: file {1} does not contain a thumbnail!", MethodBase.GetCurrentMethod().Name, videoPath));
          }

          // Closes without saving so reading metadata never modifies the video file.
          metadataEditor.CloseFileWithoutSavingChanges();
        }
      }

      return titleOut;
    }

    private void BeginVideoUpload()
    {
      // Without a remote viewing login, the failure is posted through BeginInvoke so it goes
      // through the normal completion handler and shows the Try Again button.
      if (G.RemoteViewing.LoginStatus != XMPP.LoginStatus.LoggedIn)
      {
        BeginInvoke(new EventHandler<UploadVideoFileCompletedEventArgs>(UploadVideoFile_UploadCompleted), this, new UploadVideoFileCompletedEventArgs(new Exception(Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadFailed_NotLoggedIn), true, null));
        return;
      }

      using (WaitCursor wait = new WaitCursor())
      {
        // Clearing the flag re-enables progress updates for this new attempt.
        m_uploadFileAttempted = false;

        StatusPictureBox.Visible = false;
        ErrorMessageTextBox.Visible = false;
        TryAgainButton.Visible = false;

        UploadProgressBar.Minimum = 0;
        UploadProgressBar.Maximum = 100;
        UploadProgressBar.Value = 0;

        UploadProgressLabel.Text = Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadStart;

        UploadAnimation.Visible = true;

        // The quota query and upload setup run off the UI thread; if queuing fails, the failure is
        // only logged and the dialog keeps showing its start state.
        bool queued = ThreadPool.QueueUserWorkItem(BeginVideoUploadCallback);
        if (!queued)
        {
          G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Failed to queue BeginVideoUploadCallback on a thread pool thread"));
        }
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread, so every failure in it is marshalled back to the UI thread
    /// through BeginInvoke instead of touching controls directly.
    /// </summary>
    private void BeginVideoUploadCallback(object state)
    {
      // The culture is set first so resource strings and byte-size text formatted here follow the
      // application's culture.
      SyriRenCultureManager.SetThreadCulture();

      try
      {
        XMPP.GetStorageSpaceEventArgs storageSpaceArgs = G.RemoteViewing.ClientSession.GetStorageSpace();

        // For example, 100 MB available and a 150 MB segment throws here, and the caught exception
        // is reported as the failure message.
        if (storageSpaceArgs.AvailableStorageSpace.AvailableBytes < m_segment.FileSizeBytes)
        {
          string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadFailed_NoSpace,
            Shlwapi.StrFormatByteSize(storageSpaceArgs.AvailableStorageSpace.AvailableBytes),
            Shlwapi.StrFormatByteSize(storageSpaceArgs.AvailableStorageSpace.TotalBytes),
            Shlwapi.StrFormatByteSize(m_segment.FileSizeBytes));
          throw new Exception(message);
        }

        string videoUploadUrl = System.Configuration.ConfigurationManager.AppSettings["VideoUploadUrl"];
        string serviceLoginUrl = System.Configuration.ConfigurationManager.AppSettings["ServiceLoginUrl"];

        // If either key is absent from the loaded settings, both are re-read from the executable's
        // configuration file; a key missing there too raises an exception that the catch reports
        // as a failed upload.
        if (videoUploadUrl == null || serviceLoginUrl == null)
        {
          System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
          if (configuration != null)
          {
            videoUploadUrl = configuration.AppSettings.Settings["VideoUploadUrl"].Value;
            serviceLoginUrl = configuration.AppSettings.Settings["ServiceLoginUrl"].Value;
          }
        }

        UploadVideoFile upload = new UploadVideoFile(videoUploadUrl, serviceLoginUrl, null);
        upload.UploadCompleted += new EventHandler<UploadVideoFileCompletedEventArgs>(UploadVideoFile_UploadCompleted);
        upload.UploadProgressChanged += new EventHandler<UploadVideoFileProgressChangedArgs>(UploadVideoFile_UploadProgressChanged);
        // The upload continues asynchronously; its result arrives through
        // UploadVideoFile_UploadCompleted.
        upload.UploadVideoAsync(m_camera, m_segment);
      }
      catch (Exception ex)
      {
        // Reports the error through the same completion path a real upload uses.
        BeginInvoke(new EventHandler<UploadVideoFileCompletedEventArgs>(UploadVideoFile_UploadCompleted), this, new UploadVideoFileCompletedEventArgs(ex, true, null));
      }
    }

    /// <summary>
    /// Logs the reply twice, as Base64 and as text decoded by StreamReader's default encoding, and
    /// swallows any exception so logging never disturbs the completion handler.
    /// </summary>
    public void LogUnexpectedResponse(byte[] response)
    {
      if (response != null)
      {
        try
        {
          G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Video upload: Response received that was not understood (Base64): {0}", Convert.ToBase64String(response, Base64FormattingOptions.InsertLineBreaks)));

          string responseString = string.Empty;

          using (MemoryStream ms = new MemoryStream(response))
          using (StreamReader sr = new StreamReader(ms))
          {
            responseString = sr.ReadToEnd();
          }

          G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, 
            "Video upload: Response received that was not understood (interpretted as string): {0}", responseString));
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>Parses the response received from the upload server.</summary>
    /// <returns>True if the response was not understood.</returns>
    public bool ParseUploadResponse(byte[] response)
    {
      // Starts from failure with the bad-response message; only a Message element of type
      // "success" replaces these values.
      m_uploadFileSuccessful = false;
      m_responseErrorMessage = Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadFailed_BadResponse;

      // The reply is parsed from an in-memory copy; CloseInput is false, so the stream is disposed
      // separately after the reader is closed.
      MemoryStream responseStream = new MemoryStream(response);
      
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.CloseInput = false;
      settings.ConformanceLevel = ConformanceLevel.Document;
      settings.IgnoreComments = true;
      settings.IgnoreWhitespace = true;
      // A reply containing a DTD makes the reader throw, and the completion handler then treats
      // the reply as unexpected.
      settings.ProhibitDtd = true;
      settings.ValidationType = ValidationType.None;

      XmlReader responseReader = XmlReader.Create(responseStream, settings);
      // Adding the names to the reader's name table atomizes them, so element names and namespaces
      // can be compared by reference instead of by string value.
      responseReader.NameTable.Add(_responseRootLocalName);
      object responseNsUri = responseReader.NameTable.Add(_responseNamespaceUri);

      object messageLocalName = responseReader.NameTable.Add("Message");
      object quotaLocalName = responseReader.NameTable.Add("Quota");

      bool messageElementParsed = false;
      bool quotaElementParsed = false;
      StorageSpace newQuota = null;

      // Skips any content before the root element; if no matching root exists, nothing is parsed
      // and the raw reply is logged below.
      bool foundRootElement = responseReader.ReadToFollowing(_responseRootLocalName, _responseNamespaceUri);
      if (foundRootElement)
      {
        bool readSuccess = responseReader.Read();

        while (readSuccess)
        {
          XmlNodeType nodeType = responseReader.NodeType;

          if (nodeType == XmlNodeType.Element)
          {
            // Name is the qualified name, so only an unprefixed Message element in the response
            // namespace matches.
            if (!messageElementParsed && object.ReferenceEquals(responseReader.Name, messageLocalName) &&
              object.ReferenceEquals(responseReader.NamespaceURI, responseNsUri))
            {
              messageElementParsed = true;
              ParseUploadResponseMessage(responseReader);
            }
            else if (!quotaElementParsed && object.ReferenceEquals(responseReader.Name, quotaLocalName) &&
              object.ReferenceEquals(responseReader.NamespaceURI, responseNsUri))
            {
              quotaElementParsed = true;
              ParseUploadResponseQuota(responseReader, out newQuota);
            }
          }

          // The loop ends as soon as Message has been parsed, so a Quota element is read only when
          // it precedes Message; for example, Quota then Message reads both, while Message then
          // Quota ignores the quota.
          readSuccess = !messageElementParsed;
          // Once the message element has been parsed, reading stops without advancing to the next node
          if (readSuccess)
          {
            readSuccess = responseReader.Read();
          }
        }
      }
      
      responseReader.Close();
      responseStream.Dispose();

      if (!messageElementParsed)
      {
        LogUnexpectedResponse(response);
      }
      else if (m_uploadFileSuccessful)
      {
        // The new quota replaces the global storage figures only when the server also reported
        // success.
        if (quotaElementParsed)
        {
          G.RemoteViewing.CurrentStorageSpace = newQuota;
        }
      }

      return messageElementParsed;
    }

    /// <summary>
    /// Reads the reader's current Message element: type "success" marks the upload successful; any
    /// other type builds a failure message.
    /// </summary>
    public void ParseUploadResponseMessage(XmlReader responseReader)
    {
      string messageType = responseReader.GetAttribute("type");
      if (messageType == "success")
      {
        m_uploadFileSuccessful = true;
        m_responseErrorMessage = string.Empty;

        G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, 
          "Video upload: Upload of '{0}' succeeded.", m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment)));
      }
      else
      {
        string decodedErrorText = string.Empty;

        m_uploadFileSuccessful = false;

        string errorCode = responseReader.GetAttribute("value");

        VideoUploadResult videoUploadResult = VideoUploadResult.Unknown;
        if (!string.IsNullOrEmpty(errorCode))
        {
          try
          {
            // Enum.Parse takes a member name or a numeric string; a value it rejects throws, is
            // swallowed, and leaves Unknown.
            videoUploadResult = (VideoUploadResult)Enum.Parse(typeof(VideoUploadResult), errorCode);

            if (videoUploadResult != VideoUploadResult.Unknown)
            {
              decodedErrorText = EnumAttributeHelper.GetDescription(videoUploadResult, SyriRen.Werks.Properties.Resources.ResourceManager);
            }
          }
          catch (Exception)
          {
          }
        }
        
        if (string.IsNullOrEmpty(decodedErrorText)) 
        {
          // This reads the element's text and moves the reader past the element, which is fine
          // because ParseUploadResponse stops reading after the Message element.
          decodedErrorText = responseReader.ReadElementContentAsString();

          if (string.IsNullOrEmpty(decodedErrorText))
          {
            decodedErrorText = errorCode;
          }
          // The fallback order is enum description, element text, the value attribute, then the
          // type attribute; for example, type "error" with no value and no text yields "error".
          if (string.IsNullOrEmpty(decodedErrorText))
          {
            decodedErrorText = messageType;
          }
        }

        m_responseErrorMessage = string.Format(CultureInfo.CurrentCulture,
          Properties.Resources.RemoteVideoUploadProgressForm_Progress_UploadFailed_ServerError, decodedErrorText);

        G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, 
          "Video upload: Upload of '{0}' failed. Message: type '{1}', value '{2}', text '{3}'.", m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment),
          messageType, errorCode, decodedErrorText));
      }
    }
    
    /// <summary>
    /// Builds a StorageSpace that starts from the current global figures and overrides each one
    /// given by a non-empty attribute.
    /// </summary>
    public void ParseUploadResponseQuota(XmlReader responseReader, out StorageSpace newQuota)
    {
      newQuota = null;

      StorageSpace newSpace = G.RemoteViewing.CurrentStorageSpace;

      long total = newSpace.TotalBytes;
      long protectedStorage = newSpace.ProtectedBytes;
      long unprotectedStorage = newSpace.UnprotectedBytes;

      string totalQuota = responseReader.GetAttribute("total");
      if (!string.IsNullOrEmpty(totalQuota))
      {
        // A non-empty attribute that fails to parse yields 0 rather than the previous value,
        // because TryParse sets its output to zero on failure.
        long.TryParse(totalQuota, out total);
      }

      string protectedQuota = responseReader.GetAttribute("protected");
      if (!string.IsNullOrEmpty(protectedQuota))
      {
        long.TryParse(protectedQuota, out protectedStorage);
      }

      string unprotectedQuota = responseReader.GetAttribute("unprotected");
      if (!string.IsNullOrEmpty(unprotectedQuota))
      {
        long.TryParse(unprotectedQuota, out unprotectedStorage);
      }

      G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "Video upload: New quota numbers. Total {0}, Protected {1}, Unprotected {2}.", total, protectedStorage, unprotectedStorage));

      newQuota = new StorageSpace(total, protectedStorage, unprotectedStorage);
    }

    #endregion File Upload support

    /// <summary>
    /// Keeps UploadLabel's wrapping width just short of the thumbnail whenever the thumbnail moves,
    /// so the label text wraps before reaching it.
    /// </summary>
    private void UploadVideoPictureBox_LocationChanged(object sender, EventArgs e)
    {
      // Make the text wrap just a bit to the left of the UploadVideoPictureBox control by setting UploadLabel.MaximumSize.Width
      int newUploadLabelMaxWidth;

      Point videoPictureBoxLocation = UploadVideoPictureBox.Location;
      Point uploadLabelLocation = UploadLabel.Location;
      
      // For example, a picture box at X = 300 and a label at X = 12 give a maximum width of 278.
      newUploadLabelMaxWidth = (videoPictureBoxLocation.X - uploadLabelLocation.X) - 10;
      // Assigning the size only when it differs avoids setting MaximumSize again when nothing
      // changed.
      if (newUploadLabelMaxWidth != UploadLabel.MaximumSize.Width)
      {
        UploadLabel.MaximumSize = new Size(newUploadLabelMaxWidth, UploadLabel.MaximumSize.Height);
      }
    }
  }
}
