/*
 * Uploads one recorded video segment to a remote viewing server on a background thread, along with
 * its embedded thumbnail when it has one, and reports progress and completion through events.
 * UploadVideoAsync stores the camera, segment, file path and a new multipart boundary in instance
 * fields. UploadVideoCallback then reads the file's metadata, builds the form fields and file
 * parts, optionally logs in with a forms POST whose cookies are reused, and posts the upload.
 * WriteUploadFormData writes the multipart body twice: first to Stream.Null to count its bytes for
 * ContentLength, then to the real request stream, so both passes must produce the same bytes.
 * Progress runs in fixed percentage bands from 2 for metadata up to 95 after the response, and the
 * m_uploading flag allows one upload per instance at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.WindowsMedia.Common;
using SyriRen.WindowsMedia.MetaData;
using SyriRen.WindowsMedia.Readers;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Site;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RemoteViewing
{
    #region SyriRen.Werks.RemoteViewing.UploadVideoFile
    /// <summary>
    /// Keeps all per-upload state in fields, so an instance runs one upload at a time and can be
    /// reused only once UploadCompleted has fired.
    /// </summary>
    public class UploadVideoFile
    {
        /// <summary>
        /// Stage percentages for progress events; byte progress during the body write is scaled
        /// linearly between _progressFileUploadStart and _progressFileUploadEnd.
        /// </summary>
        private const int _progressMetaDataExtract         =  2;
        private const int _progressLogin                   =  4;
        private const int _progressFileUploadStart         =  8;
        private const int _progressFileUploadEnd           = 80;
        private const int _progressFileDownloadStart       = 80;
        private const int _progressFileDownloadEnd         = 95;

        private string           m_uploadUrl;
        private string           m_loginUrl;
        private ICamera          m_camera;
        private VideoSegment     m_segment;
        private string           m_videoId;
        private string           m_fullFilePath;
        private string           m_userAgent;
        private bool             m_uploading;
        /// <summary>
        /// Multipart separator, set once per upload; both write passes must use the same value or
        /// the counted length would not match the sent body.
        /// </summary>
        private string           m_boundary;
        /// <summary>
        /// CRLF shared by the body prolog and by the terminator written after each file part.
        /// </summary>
        private byte[]           m_crlfBytes = Encoding.ASCII.GetBytes("\r\n");
        /// <summary>
        /// Zero during the measuring pass and the body size during the real pass; the writer
        /// methods check it to decide whether to read file data and report progress.
        /// </summary>
        private long             m_uploadContentLength;
        /// <summary>
        /// Running count of body bytes, reset by each WriteUploadFormData call; after the measuring
        /// pass it holds the exact body size.
        /// </summary>
        private int              m_bytesUploaded;
        private DateTime         m_uploadStartTime         = DateTime.MinValue;
        /// <summary>
        /// Time of the last progress event, used to throttle ReportUploadProgress; MinValue makes
        /// the first report fire at once.
        /// </summary>
        private DateTime         m_lastUploadProgressReportTime = DateTime.MinValue;
        /// <summary>
        /// Filled while the metadata is read in PrepareUploadNameValueData and consumed by
        /// PrepareUploadFileData, so the field data must be prepared first.
        /// </summary>
        private byte[]           m_thumbnailImageData;
        private readonly IVideoFileManager m_videoFileManager;

        // Events
        public event EventHandler<UploadVideoFileProgressChangedArgs> UploadProgressChanged;
        public event EventHandler<UploadVideoFileCompletedEventArgs>  UploadCompleted;
        
        /// <summary>
        /// A null videoFileManager falls back to G.VideoFileManager; an empty loginUrl makes the
        /// upload skip the login step.
        /// </summary>
        public UploadVideoFile(string uploadUrl, string loginUrl, IVideoFileManager videoFileManager = null)
        {
            m_videoFileManager = videoFileManager ?? G.VideoFileManager;
            m_uploadUrl = uploadUrl;
            m_loginUrl  = loginUrl;
            m_userAgent = string.Format(CultureInfo.InvariantCulture, "Calbelia Alert Commander {0:3}", G.GetWerksVersion());
        }

        /// <summary>
        /// Returns immediately after starting the worker thread; the result arrives only through
        /// UploadCompleted, and a second call before then throws InvalidOperationException.
        /// </summary>
        public void UploadVideoAsync(ICamera camera, VideoSegment segment)
        {
            if (m_uploading)
            {
                throw new InvalidOperationException("This class only currently supports uploading one video file at a time");
            }

            m_uploading          = true;
            m_uploadStartTime    = DateTime.Now;
            m_uploadContentLength = 0;
            m_camera             = camera;
            m_segment            = segment;
            // The hex tick count makes the boundary differ between uploads; per MIME rules it must
            // not occur inside any field value or file bytes.
            m_boundary           = "=====================" + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
            m_fullFilePath       = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);
            m_videoId            = m_camera.VideoSegments.VideoIdFromVideoSegment(m_segment);
            m_thumbnailImageData = null;
            m_lastUploadProgressReportTime = DateTime.MinValue;

            G.WerksEventLog.Write(LogLevel.Status, string.Format(CultureInfo.InvariantCulture, "Started uploading video '{0}'.", m_videoId));
            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(Resources.UploadVideoFile_PreparingToUpload, 0), G.WerksEventLog);
            Thread uploadThread = new Thread(UploadVideoCallback);
            // A background thread does not keep the process alive if the application exits
            // mid-upload.
            uploadThread.IsBackground = true;
            uploadThread.Name = "UploadVideo";
            // Thread start is serialized on the shared G.Lock_ThreadCreation object.
            lock(G.Lock_ThreadCreation)
                uploadThread.Start();
        }

        /// <summary>
        /// Worker thread body: replaces the certificate check, prepares fields (which also loads
        /// the thumbnail), prepares file parts, logs in, then uploads. Any exception from these
        /// steps is logged and reported as an errored UploadCompleted; on success the server's
        /// response bytes are passed on.
        /// </summary>
        public void UploadVideoCallback()
        {
            SyriRenCultureManager.SetThreadCulture();
            RemoteCertificateValidationCallback restoreServerCertificateValidationCallback = null;

            try
            {
                // The previous callback is saved so the finally block can restore it even after a
                // failure; because the property is static, the replacement applies to every
                // request in the process while the upload runs.
                restoreServerCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationDelegate);

                NameValueCollection uploadNameValueData    = PrepareUploadNameValueData();
                List<FileToUpload>  uploadFileData         = PrepareUploadFileData();
                CookieContainer     authCookieContainer    = new CookieContainer();
                // Login gets five minutes. The 24 hour upload timeout is also sent to the login
                // form as 1440 minutes.
                TimeSpan            loginRequestHttpTimeout = new TimeSpan(0, 5, 0);
                TimeSpan            uploadRequestTimeout   = new TimeSpan(24, 0, 0);
                LoginWithFormsAuthentication(authCookieContainer, G.RemoteViewing.UserName, G.RemoteViewing.Password, loginRequestHttpTimeout, uploadRequestTimeout);
                byte[] returnedBytes = Upload(authCookieContainer, uploadNameValueData, uploadFileData, uploadRequestTimeout);

                // The flag is cleared before UploadCompleted fires, so a handler can start the
                // next upload from within the event.
                m_uploading = false;
                G.WerksEventLog.Write(LogLevel.Status, string.Format(CultureInfo.InvariantCulture, "Finished uploading video '{0}' ({1} from start of upload).", m_videoId, DateTime.Now - m_uploadStartTime));
                EventHelper.FireEventAsync(UploadCompleted, this, new UploadVideoFileCompletedEventArgs(returnedBytes), G.WerksEventLog);
            }
            catch (Exception e)
            {
                G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} ({2} from start of upload): {3}", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, DateTime.Now - m_uploadStartTime, e));
                m_uploading = false;
                EventHelper.FireEventAsync(UploadCompleted, this, new UploadVideoFileCompletedEventArgs(e, true, null), G.WerksEventLog);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = restoreServerCertificateValidationCallback;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when there are no policy errors; a name mismatch or
        /// chain error fails the TLS handshake, and the request throws.
        /// </summary>
        private bool CertificateValidationDelegate(object callbackSender, X509Certificate callbackCertificate, X509Chain callbackChain, SslPolicyErrors callbackSslPolicyErrors)
        {
            return callbackSslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Builds the text form fields sent ahead of the files; as a side effect it sets
        /// m_thumbnailImageData from the file's metadata.
        /// </summary>
        private NameValueCollection PrepareUploadNameValueData()
        {
            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(Resources.UploadVideoFile_ExtractingMetadata, _progressMetaDataExtract), G.WerksEventLog);
            string videoWidth;
            string videoHeight;
            string videoFrameRate;
            string videoDataRate;
            string videoTitle;
            string videoDescription;
            ReadVideoSegmentMetaData(out videoWidth, out videoHeight, out videoFrameRate, out videoDataRate, out videoTitle, out videoDescription, out m_thumbnailImageData);
            DateTime videoStartTimeLocal     = m_segment.StartTime;
            // Unspecified mode writes the local time with no offset; the TzOffset field carries
            // the offset in minutes instead.
            string   videoStartTimeLocalText = XmlConvert.ToString(videoStartTimeLocal, XmlDateTimeSerializationMode.Unspecified);

            NameValueCollection uploadNameValueData = new NameValueCollection(16);
            ISite site = G.RemoteViewing.SiteManager.ActiveSite;
            uploadNameValueData.Add("Username",         G.RemoteViewing.UserName);
            uploadNameValueData.Add("InstanceId",       G.GetInstanceIdString());
            // With no active site the field is still sent, as an empty value.
            uploadNameValueData.Add("SiteGUID",         site != null ? site.SiteIdString : String.Empty);
            uploadNameValueData.Add("CameraMAC",        m_camera.strMacAddress_Camera);
            uploadNameValueData.Add("CameraName",       m_camera.strCamNameNotNullOrEmpty);
            uploadNameValueData.Add("VideoId",          m_videoId);
            uploadNameValueData.Add("StartTime",        videoStartTimeLocalText);
            // The offset is taken for the segment's start time rather than the current time, so
            // daylight saving at recording time applies; UTC+1 gives "60", UTC-5 gives "-300".
            uploadNameValueData.Add("TzOffset",         TimeZone.CurrentTimeZone.GetUtcOffset(videoStartTimeLocal).TotalMinutes.ToString(CultureInfo.InvariantCulture));
            // Integer division truncates any partial millisecond.
            uploadNameValueData.Add("DurationMs",       (m_segment.Duration100ns / C.s64_100NS_Per_Millisecond).ToString(CultureInfo.InvariantCulture));
            uploadNameValueData.Add("AmountOfMotionMs", (m_segment.AmountOfMotion100ns / C.s64_100NS_Per_Millisecond).ToString(CultureInfo.InvariantCulture));
            uploadNameValueData.Add("FileSize",         m_segment.FileSizeBytes.ToString(CultureInfo.InvariantCulture));
            uploadNameValueData.Add("Width",            videoWidth);
            uploadNameValueData.Add("Height",           videoHeight);
            uploadNameValueData.Add("FrameRate",        videoFrameRate);
            uploadNameValueData.Add("DataRate",         videoDataRate);
            uploadNameValueData.Add("FileMIME",         "video/x-ms-wmv");
            uploadNameValueData.Add("ThumbnailMIME",    "image/jpeg");
            uploadNameValueData.Add("Title",            videoTitle);
            uploadNameValueData.Add("Description",      videoDescription);
            // Sent as "1" or "0" rather than as a Boolean string.
            uploadNameValueData.Add("TriggeredAlert",   m_segment.TriggeredEmailAlert ? "1" : "0");
            uploadNameValueData.Add("OverQuotaAction",  "Fail");

            return uploadNameValueData;
        }

        /// <summary>
        /// Builds the file parts: always the video read from disk, plus the thumbnail from memory
        /// only when it is non-empty.
        /// </summary>
        private List<FileToUpload> PrepareUploadFileData()
        {
            // Backslashes in the video id become underscores before sanitizing, so "cam\seg"
            // becomes "cam_seg". Path.ChangeExtension below replaces any text after the last dot,
            // so an id such as "clip.5" is named "clip.wmv".
            string fileName = FileSystemHelpers.SanitizeStringForUseInFileName(this.m_videoId.Replace('\\', '_'));
            List<FileToUpload> uploadFileData = new List<FileToUpload>();
            uploadFileData.Add(new FileToUploadFromFileSystem("VideoFile"    , Path.ChangeExtension(fileName, ".wmv"), "video/x-ms-wmv", this.m_fullFilePath));
            if (m_thumbnailImageData != null && m_thumbnailImageData.Length > 0) {
                uploadFileData.Add(new FileToUploadFromMemory  ("ThumbnailFile", Path.ChangeExtension(fileName, ".jpg"), "image/jpeg"     , this.m_thumbnailImageData));
            }
            return uploadFileData;
        }

        /// <summary>
        /// Every output starts as null and stays null when the file cannot be opened for metadata
        /// or an attribute is missing; null values are later sent as empty fields. Width and height
        /// come from a separate reader pass.
        /// </summary>
        private void ReadVideoSegmentMetaData(
            out string width,
            out string height,
            out string frameRate,
            out string dataRate,
            out string title,
            out string description,
            out byte[] thumbnailImageData
        )
        {
            width                  = null;
            height                 = null;
            frameRate              = null;
            dataRate               = null;
            title                  = null;
            description            = null;
            thumbnailImageData     = null;

            using (WMFSDKMetadataEditor metaData = new WMFSDKMetadataEditor(G.WerksEventLog))
            {
                if (metaData.OpenFileForRead(m_fullFilePath))
                {
                    metaData.GetAttribute("Title",        0, out title);
                    metaData.GetAttribute("Description",  0, out description);
                    metaData.GetAttribute("LukFramerate", 0, out frameRate);
                    metaData.GetAttribute("LukBitrate",   0, out dataRate);
                    // A bitrate that parses as a whole number is multiplied by C.s64OneKB; a value
                    // that does not parse is sent unchanged.
                    if (dataRate != null)
                    {
                        Int64 bitrateInKbs = 0;
                        if (Int64.TryParse(dataRate, out bitrateInKbs))
                        {
                            dataRate = (bitrateInKbs * C.s64OneKB).ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    WM_PICTURE picture;
                    // Only the picture attribute at index 0 is used as the thumbnail.
                    if (metaData.GetAttribute(0, out picture))
                    {
                        thumbnailImageData = picture.data;
                    }
                    // The editor was used only for reading, so nothing is written back to the
                    // video file.
                    metaData.CloseFileWithoutSavingChanges();
                }
            }

            using(WMFSDKSyncReader reader = new WMFSDKSyncReader())
            {
                reader.Open(m_fullFilePath);
                // Each video-format output overwrites width and height, so the last one wins; a
                // file with no video output leaves both null.
                foreach(WindowsMediaType wmt in reader.GetOutputMediaTypes())
                {
                    if (wmt.MediaType.formattype == SyriRen.WindowsMedia.MediaTypes.MediaTypes.WMFORMAT_VideoInfo)
                    {
                        width  = wmt.WindowsMediaVideoInfoHeader.bmiHeader.biWidth. ToString(CultureInfo.InvariantCulture);
                        height = wmt.WindowsMediaVideoInfoHeader.bmiHeader.biHeight.ToString(CultureInfo.InvariantCulture);
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Returns without doing anything when no login URL is set, and the upload then goes out
        /// without auth cookies. Success requires a 200 status and at least one cookie in the
        /// response; those cookies land in authCookieContainer for the upload request. Every
        /// failure surfaces as UnauthorizedAccessException.
        /// </summary>
        protected void LoginWithFormsAuthentication(CookieContainer authCookieContainer, string username, string password, TimeSpan loginTimeout, TimeSpan uploadTimeout)
        {
            if (string.IsNullOrEmpty(m_loginUrl))
                return;
            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(Resources.UploadVideoFile_LoggingInToServer, _progressLogin), G.WerksEventLog);
            bool loggedIn = false;
            HttpStatusCode statusCode = HttpStatusCode.BadRequest;
            string statusDescription = "(Unknown error)";
            try
            {
                Uri loginUrl = new Uri(this.m_loginUrl);
                // Credentials are URL-encoded for the form body; Timeout carries the upload
                // timeout in whole minutes, for example 1440 for 24 hours.
                string loginPayload = string.Format(CultureInfo.InvariantCulture, "UserName={0}&Password={1}&Timeout={2}", HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password), (int)uploadTimeout.TotalMinutes);
                byte[] loginPayloadBytes = Encoding.UTF8.GetBytes(loginPayload);
                HttpWebRequest loginRequest = HttpWebRequest.Create(loginUrl) as HttpWebRequest;
                loginRequest.Method = "POST";
                loginRequest.Accept = "*/*";
                loginRequest.CookieContainer = authCookieContainer;
                loginRequest.AllowAutoRedirect = true;
                // One redirect is followed, so a login page that redirects once after setting its
                // cookie still completes.
                loginRequest.MaximumAutomaticRedirections = 1;
                // With buffering off, ContentLength must be set before GetRequestStream is called.
                loginRequest.AllowWriteStreamBuffering = false;
                loginRequest.KeepAlive = true;
                loginRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                loginRequest.ContentType = "application/x-www-form-urlencoded";
                loginRequest.ContentLength = loginPayloadBytes.Length;
                loginRequest.UserAgent = m_userAgent;
                loginRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
                loginRequest.Timeout = (int)loginTimeout.TotalMilliseconds;
                loginRequest.ReadWriteTimeout = (int)loginTimeout.TotalMilliseconds;
                using (Stream requestStream = loginRequest.GetRequestStream())
                {
                    requestStream.Write(loginPayloadBytes, 0, loginPayloadBytes.Length);
                    requestStream.Flush();
                }
                using (HttpWebResponse response = loginRequest.GetResponse() as HttpWebResponse)
                {
                    statusCode = response.StatusCode;
                    statusDescription = response.StatusDescription;
                    // A 200 response without cookies counts as a failed login.
                    if ((statusCode == HttpStatusCode.OK) && (response.Cookies.Count > 0))
                        loggedIn = true;
                }
            }
            catch (Exception e)
            {
                // GetResponse throws WebException for error statuses, so those failures arrive
                // here with the original exception kept as the inner one.
                string exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.UploadVideoFile_LoginFailed2, e.Message);
                throw new UnauthorizedAccessException(exceptionMessage, e);
            }
            if (!loggedIn)
            {
                string exceptionMessage;
                // This point is reached only with a status that did not throw, so either a 200
                // without cookies or a non-error status such as a redirect.
                switch (statusCode)
                {
                case HttpStatusCode.OK:
                    exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.UploadVideoFile_LoginFailed, statusDescription);
                    break;
                case HttpStatusCode.Found:
                    exceptionMessage = Resources.UploadVideoFile_302Redirect;
                    break;
                default:
                    exceptionMessage = Resources.UploadVideoFile_302Redirect;
                    break;
                }
                throw new UnauthorizedAccessException(exceptionMessage);
            }
        }

        /// <summary>
        /// Sends the multipart POST and returns the raw response body. The body is measured first,
        /// so ContentLength can be set while write buffering is off, and then written for real with
        /// progress events.
        /// </summary>
        protected byte[] Upload(CookieContainer authCookieContainer, NameValueCollection nameValues, List<FileToUpload> filesToUpload, TimeSpan uploadTimeout)
        {
            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(Resources.UploadVideoFile_UploadingVideoAndThumb, _progressFileUploadStart), G.WerksEventLog);
            m_uploadContentLength = 0;
            // Measuring pass: m_uploadContentLength is zero, so file contents are not read and no
            // progress is reported; only the byte count builds up.
            WriteUploadFormData(Stream.Null, nameValues, filesToUpload);
            // For example, 2,000 bytes of field parts, a 10,000,000-byte video and a 5,000-byte
            // thumbnail, plus their headers and boundaries, add up to the declared ContentLength.
            m_uploadContentLength = m_bytesUploaded;
            HttpWebRequest uploadRequest = WebRequest.Create(m_uploadUrl) as HttpWebRequest;
            uploadRequest.Method = "POST";
            uploadRequest.Accept = "*/*";
            uploadRequest.CookieContainer = authCookieContainer;
            // Redirects are not followed here, so the large POST body is never sent a second time.
            uploadRequest.AllowAutoRedirect = false;
            uploadRequest.AllowWriteStreamBuffering = false;
            uploadRequest.KeepAlive = false;
            uploadRequest.PreAuthenticate = true;
            uploadRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            uploadRequest.ContentType = "multipart/form-data; boundary=" + this.m_boundary;
            uploadRequest.ContentLength = m_uploadContentLength;
            uploadRequest.UserAgent = m_userAgent;
            uploadRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, SyriRenCultureManager.UICulture.Name);
            uploadRequest.Timeout = (int)uploadTimeout.TotalMilliseconds;
            uploadRequest.ReadWriteTimeout = (int)uploadTimeout.TotalMilliseconds;
            using(Stream postDataStream = uploadRequest.GetRequestStream())
            {
                try
                {
                    WriteUploadFormData(postDataStream, nameValues, filesToUpload);
                }
                catch(Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, e));
                    // Aborting stops a request whose body is only partly written; the rethrow
                    // reaches UploadVideoCallback, which reports the failure.
                    uploadRequest.Abort();
                    throw;
                }
                // Disposing the stream ends the body, and by then exactly ContentLength bytes must
                // have been written, which holds when the second pass matches the first.
                postDataStream.Flush();
            } // Close req stream (and flush stuff)

            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(string.Format(CultureInfo.CurrentCulture, Resources.UploadVideoFile_WaitingForResponse, Shlwapi.StrFormatByteSize(m_uploadContentLength)), _progressFileUploadEnd), G.WerksEventLog);
            byte[] returnedBytes = null;
            using(HttpWebResponse uploadResponse = (HttpWebResponse)uploadRequest.GetResponse())
            {
                // ContentLength is -1 when the server sends no length header; the response is then
                // copied until the stream ends.
                int contentLength = (int)(uploadResponse.ContentLength);
                using(Stream responseStream = uploadResponse.GetResponseStream())
                {
                    if (contentLength < 0)
                    {
                        using (MemoryStream responseBuffer = new MemoryStream())
                        {
                            responseStream.CopyTo(responseBuffer);
                            returnedBytes = responseBuffer.ToArray();
                        }
                    }
                    else
                    {
                        returnedBytes = new byte[contentLength];
                        int totalToRead = contentLength;
                        int totalRead   = 0;
                        // Read may return fewer bytes than asked for, so the loop continues until
                        // the declared length is filled; if the stream ends early, the remaining
                        // bytes stay zero.
                        while(totalToRead > 0)
                        {
                            int read = responseStream.Read(returnedBytes, totalRead, totalToRead);
                            if (read == 0)
                                break;
                            totalRead += read;
                            totalToRead -= read;
                        }
                    }
                }
            } // end using req response
            EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(Resources.UploadVideoFile_ReceivedResponseFromServer, _progressFileDownloadEnd), G.WerksEventLog);
            return returnedBytes;
        }

        /// <summary>
        /// Resets the byte counter and writes the whole body in order: a leading CRLF, one part per
        /// field value, each file part, then the closing boundary. Any change here affects both
        /// passes equally, which keeps ContentLength correct.
        /// </summary>
        protected void WriteUploadFormData(Stream postDataStream, NameValueCollection nameValues, List<FileToUpload> filesToUpload)
        {
            m_bytesUploaded = 0;
            WritePrologPostData(postDataStream);
            WriteNameValueCollectionPostData(postDataStream, nameValues);
            WriteFilesToUploadPostData(postDataStream, filesToUpload);
            WriteFinalBoundaryPostData(postDataStream);
        }

        /// <summary>
        /// Writes the CRLF placed before the first boundary and counts it like every other body
        /// byte.
        /// </summary>
        protected void WritePrologPostData(Stream postDataStream)
        {
            postDataStream.Write(m_crlfBytes, 0, m_crlfBytes.Length);
            m_bytesUploaded += m_crlfBytes.Length;
        }

        /// <summary>
        /// Each value under a key becomes its own part; a key added with a null value has no
        /// values, so GetValues returns null, and it is still sent as one empty part.
        /// </summary>
        protected void WriteNameValueCollectionPostData(Stream postDataStream, NameValueCollection nameValues)
        {
            for (int count = nameValues.Count, i = 0; i < count; i++)
            {
                string   name      = nameValues.GetKey(i);
                string[] allValues = nameValues.GetValues(name);
                if (allValues == null)
                {
                    AppendNameValue(postDataStream, name, "");
                }
                else
                {
                    foreach(string value in allValues)
                    {
                        AppendNameValue(postDataStream, name, value);
                    }
                }
            }
            // Progress is reported only in the real pass, when the total length is known.
            if (m_uploadContentLength > 0)
            {
                ReportUploadProgress(m_bytesUploaded, (int)m_uploadContentLength);
            }
        }

        /// <summary>
        /// Each file part is a header, the raw bytes, then a CRLF. In the measuring pass the stream
        /// is Stream.Null and only file.Length is added, so the file is not read.
        /// </summary>
        protected void WriteFilesToUploadPostData(Stream postDataStream, List<FileToUpload> filesToUpload)
        {
            foreach(FileToUpload file in filesToUpload)
            {
                AppendFileFormDataProlog(postDataStream, file.Name, file.FileName, file.ContentType);
                if (m_uploadContentLength > 0)
                {
                    file.WriteToStream(postDataStream, ref m_bytesUploaded, (int)m_uploadContentLength, new ReportUploadProgressDelegate(ReportUploadProgress));
                }
                else
                {
                    postDataStream.Write(null, 0, (int)file.Length);
                    m_bytesUploaded += (int)file.Length;
                }
                AppendFileFormDataEpilog(postDataStream);
            }
        }

        /// <summary>
        /// The closing delimiter is the boundary with two trailing dashes, for example "--B--\r\n"
        /// for boundary B.
        /// </summary>
        protected void WriteFinalBoundaryPostData(Stream postDataStream)
        {
            string finalString = string.Format(CultureInfo.InvariantCulture, "--{0}--\r\n", this.m_boundary);
            byte[] finalBytes = Encoding.UTF8.GetBytes(finalString);
            postDataStream.Write(finalBytes, 0, finalBytes.Length);
            m_bytesUploaded += finalBytes.Length;
        }

        /// <summary>
        /// Produces "--B\r\nContent-Disposition: form-data; name=\"FileSize\"\r\n\r\n1048576\r\n"
        /// for boundary B. The UTF-8 byte count, not the character count, is added to the counter,
        /// so non-ASCII titles are measured correctly.
        /// </summary>
        protected void AppendNameValue(Stream stream, string name, string value)
        {
            string formData = string.Format(CultureInfo.InvariantCulture,
                                            "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                                            m_boundary,
                                            name,
                                            value != null ? value : "");
            byte[] formDataBytes = Encoding.UTF8.GetBytes(formData);
            stream.Write(formDataBytes, 0, formDataBytes.Length);
            m_bytesUploaded += formDataBytes.Length;
        }

        /// <summary>
        /// Writes the part header for a file; the raw bytes follow directly after its blank line,
        /// and AppendFileFormDataEpilog ends the part.
        /// </summary>
        protected void AppendFileFormDataProlog(Stream stream, string name, string fileName, string contentType)
        {
            string fileHeaderData = string.Format(CultureInfo.InvariantCulture,
                                                  "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\nContent-Transfer-Encoding: binary\r\n\r\n",
                                                  m_boundary,
                                                  name,
                                                  fileName,
                                                  contentType);
            byte[] fileHeaderDataBytes = Encoding.UTF8.GetBytes(fileHeaderData);
            stream.Write(fileHeaderDataBytes, 0, fileHeaderDataBytes.Length);
            m_bytesUploaded += fileHeaderDataBytes.Length;
        }

        protected void AppendFileFormDataEpilog(Stream stream)
        {
            stream.Write(m_crlfBytes, 0, m_crlfBytes.Length);
            m_bytesUploaded += m_crlfBytes.Length;
        }

        /// <summary>
        /// Fires at most one progress event per 200 ms. The percentage is 8 + written*72/total: 36
        /// MB of 72 MB gives 8 + 36 = 44, and a complete write gives 80. A final chunk within 200
        /// ms of the previous report is not reported, and the waiting-for-response event at 80
        /// follows instead.
        /// </summary>
        protected void ReportUploadProgress(int bytesWritten, int totalToWrite)
        {
            DateTime now = DateTime.Now;
            if ((now - m_lastUploadProgressReportTime) > new TimeSpan(0, 0, 0, 0, 200)) // 200ms
            {
                m_lastUploadProgressReportTime = now;
                int progressPercentage = _progressFileUploadStart + (int)((bytesWritten * (double)(_progressFileUploadEnd - _progressFileUploadStart)) / totalToWrite);
                string message         = string.Format(CultureInfo.CurrentCulture, Resources.UploadVideoFile_ProgressString, Shlwapi.StrFormatByteSize(bytesWritten), Shlwapi.StrFormatByteSize(totalToWrite));
                EventHelper.FireEventAsync(UploadProgressChanged, this, new UploadVideoFileProgressChangedArgs(message, progressPercentage), G.WerksEventLog);
            }
        }

        #region SyriRen.Werks.RemoteViewing.UploadVideoFile.FileToUpload
        /// <summary>
        /// One file part of the multipart body. Length must equal the number of bytes WriteToStream
        /// writes, because the measuring pass counts Length while the real pass writes the data.
        /// </summary>
        protected abstract class FileToUpload
        {
            /// <summary>
            /// 64 KiB per write and per progress callback.
            /// </summary>
            public const int _chunkSize = 65536;
            private string m_name;
            private string m_fileName;
            private string m_contentType;
            private long   m_length;

            public FileToUpload(string name, string fileName, string contentType)
            {
                m_name        = name;
                m_fileName    = fileName;
                m_contentType = contentType;
            }

            public string Name
            {
                get { return m_name; }
                protected set { m_name = value; }
            }

            public string FileName
            {
                get { return m_fileName; }
                protected set { m_fileName = value; }
            }

            public string ContentType
            {
                get { return m_contentType; }
                protected set { m_contentType = value; }
            }

            public long Length
            {
                get { return m_length; }
                protected set { m_length = value; }
            }

            /// <summary>
            /// Writes all the data, adds each chunk to bytesWritten (the caller's counter, passed
            /// by ref) and calls callback after each chunk when it is not null.
            /// </summary>
            public abstract void WriteToStream(Stream stream, ref int bytesWritten, int totalToWrite, ReportUploadProgressDelegate callback);
        }
        #endregion
        #region SyriRen.Werks.RemoteViewing.UploadVideoFile.FileToUploadFromFileSystem
        protected class FileToUploadFromFileSystem : FileToUpload
        {
            private string m_fullFilePath;

            /// <summary>
            /// Length comes from the file size at construction and stays 0 if the file is missing;
            /// the write pass then fails when FileMode.Open cannot find the file. If the file
            /// changes size before the upload, the body no longer matches the declared
            /// ContentLength.
            /// </summary>
            public FileToUploadFromFileSystem(string name, string fileName, string contentType, string fullFilePath) : base(name, fileName, contentType)
            {
                m_fullFilePath = fullFilePath;
                if (File.Exists(m_fullFilePath))
                {
                    FileInfo fileInfo = new FileInfo(m_fullFilePath);
                    this.Length = fileInfo.Length;
                }
            }

            public override void WriteToStream(Stream stream, ref int bytesWritten, int totalToWrite, ReportUploadProgressDelegate callback)
            {
                // FileShare.Read lets other readers open the file but blocks writers while it is
                // streamed.
                using(FileStream fs = new FileStream(m_fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] readBytes = new byte[_chunkSize];
                    int    read      = 0;
                    // Reads until Read returns 0; the last chunk may be shorter than _chunkSize.
                    while ((read = fs.Read(readBytes, 0, _chunkSize)) > 0)
                    {
                        stream.Write(readBytes, 0, read);
                        bytesWritten += read;
                        if (callback != null)
                            callback(bytesWritten, totalToWrite);
                    }
                }
            }
            public string FullFilePath { get { return m_fullFilePath; } }
        }
        #endregion
        #region SyriRen.Werks.RemoteViewing.UploadVideoFile.FileToUploadFromMemory
        protected class FileToUploadFromMemory : FileToUpload
        {
            private byte[] m_data;

            /// <summary>
            /// Null data leaves Length at 0.
            /// </summary>
            public FileToUploadFromMemory(string name, string fileName, string contentType, byte[] data) : base(name, fileName, contentType)
            {
                m_data = data;
                if (data != null)
                    this.Length = data.Length;
            }

            public override void WriteToStream(Stream stream, ref int bytesWritten, int totalToWrite, ReportUploadProgressDelegate callback)
            {
                // Splits the array into chunks: 150,000 bytes are written as 65,536, then 65,536,
                // then 18,928, and the loop ends when none remain. An empty array writes nothing.
                int numBytesToWrite = m_data.Length;
                int numBytesInPacket = (numBytesToWrite > _chunkSize) ? _chunkSize : numBytesToWrite;
                int posInData = 0;
                while (numBytesInPacket > 0)
                {
                    stream.Write(m_data, posInData, numBytesInPacket);
                    bytesWritten += numBytesInPacket;
                    if (callback != null)
                        callback(bytesWritten, totalToWrite);
                    posInData += numBytesInPacket;
                    numBytesToWrite -= numBytesInPacket;
                    numBytesInPacket = (numBytesToWrite > _chunkSize) ? _chunkSize : numBytesToWrite;
                }
            }
        }
        #endregion
        /// <summary>
        /// Signature matched by ReportUploadProgress, which file parts call after each chunk.
        /// </summary>
        protected delegate void ReportUploadProgressDelegate(int written, int total);
    }
    #endregion

    #region Related event class
    /// <summary>
    /// Progress event data that adds a display message to the percentage and user state held by the
    /// base class.
    /// </summary>
    public class UploadVideoFileProgressChangedArgs : System.ComponentModel.ProgressChangedEventArgs
    {
        string m_message;

        public UploadVideoFileProgressChangedArgs(string message, int progressPercentage, object userState) : base(progressPercentage, userState)
        {
            m_message = message;
        }

        /// <summary>
        /// Overload without user state, used by every progress event raised above.
        /// </summary>
        public UploadVideoFileProgressChangedArgs(string message, int progressPercentage) : base(progressPercentage, null)
        {
            m_message = message;
        }

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }
    }
    #endregion
}
