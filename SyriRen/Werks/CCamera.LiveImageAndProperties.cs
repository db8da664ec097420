/*
 * Captures still JPEG images from the camera through the SDK's live-image call, rescales or crops
 * them onto the requested size, and falls back to the cached VMR image when that call throws or
 * returns nothing. The same part of the class holds the camera's settable properties. Most of
 * their setters act only when the value really changes, and then raise a change event
 * asynchronously. The name and audio setters start a one-shot timer and turn off the event
 * handler's change tracking; the timer callback later writes the value to the device and turns
 * tracking back on in its finally block. Activate and Deactivate add and remove the mode-change
 * handler, and that handler starts streaming when the main form enters LiveView.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Wasatch;
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;

namespace SyriRen.Werks
{
    // =================================================================
    public partial class CCamera : ICamera, ICameraOverlay, ICameraPlayback, ICameraStatus, ICameraEmailService, IDisposable
    // =================================================================
    {
        #region Properties - Psuedo-read-only

        /// <summary>
        /// Returns a full-sensor view at exactly the requested size, or null if both the SDK
        /// capture and the cached fallback fail. The caller owns the returned Bitmap. Any bitmap
        /// this method replaces along the way is disposed here.
        /// </summary>
        public Bitmap CaptureFullSensorLiveImage(Size resolutionRequest, int qualityRequest)
        {
            Bitmap image = null;

            try
            {
                // Capture the with the current PTZ set to the acknowledged full-sensor extent.
                // If redacted, or for any reason the image cannot be captured,
                // then we fall back to using the VMR images which we capture over and over and cache.

                MeldeToRectangle rect = m_wasatchCamera.VideoPtz.FullExtent;
                // CaptureLiveImage logs its own exceptions and returns null, so the catch below
                // mostly covers reading the PTZ extent and the resize. Only the reported
                // resolution is used here; quality, MIME type and bounds are discarded.
                image = CaptureLiveImage(MeldeToSize.FromSize(resolutionRequest), qualityRequest, "image/jpeg", rect, out var resolutionResponse, out _, out _, out var imageBoundsResponse);

                // If we got here, we got back an image.
                // If the camera responded with a resolution different from the requested one,
                // then use DrawImage to map the captured image onto the requested dimensions.

                if (image != null)
                {
                    // A resize happens when either dimension differs. For example, a request of
                    // 640x480 answered with 1280x720 stretches the whole 1280x720 frame onto
                    // 640x480 without keeping the aspect ratio.
                    if (resolutionResponse.Width != resolutionRequest.Width || resolutionResponse.Height != resolutionRequest.Height)
                    {
                        Bitmap tmpImage = new Bitmap(resolutionRequest.Width, resolutionRequest.Height);
                        Rectangle drawingAreaRect = new Rectangle(0, 0, resolutionRequest.Width, resolutionRequest.Height);
                        // The source rectangle is the resolution the camera reported, not the
                        // decoded bitmap's own size, so the draw relies on the two matching.
                        Rectangle clippingRect = new Rectangle(0, 0, resolutionResponse.Width, resolutionResponse.Height);

                        using (Graphics g = Graphics.FromImage(tmpImage))
                        {
                            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            g.DrawImage(image, drawingAreaRect, clippingRect, GraphicsUnit.Pixel);
                        }
                        // The original bitmap is replaced by the resized copy and is disposed
                        // here.
                        image.Dispose();
                        // From here on the caller receives the resized copy. The original was
                        // already disposed above.
                        image = tmpImage;
                    }
                }
            }
            catch (Exception e)
            {
                G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));
            }

            // If unable to capture via the new MeldeTo SDK methods, then fall-back to to using a
            // cached copy of the camera's most recent VMR image.
            // Care must be taken when performing this task, as using the cached image will prevent
            // our app from detecting when the camera has been redacted.

            if (image == null)
            {
                try
                {
                    MeldeToRectangle rectPtzCurr = m_wasatchCamera.VideoPtz.CurrentPosition;
                    MeldeToRectangle rectPtzFull = m_wasatchCamera.VideoPtz.FullExtent;

                    // Only the heights are compared. An unchanged height is taken to mean the view
                    // is not zoomed, so the cached image is requested directly at the target size.
                    if (rectPtzCurr.Height == rectPtzFull.Height)
                    {
                        // In this branch the cached image is returned as given, with no further
                        // scaling or cropping.
                        image = CMeldeToDxCam.GetCurrentVMRImage(strMacAddress_Camera, resolutionRequest.Width, resolutionRequest.Height);
                    }
                    else
                    {
                        // This overload is called without a size, so the image comes back at
                        // whatever size is cached, and the draw below scales it into place.
                        using (Bitmap vmrImage = CMeldeToDxCam.GetCurrentVMRImage(strMacAddress_Camera))
                        if (vmrImage != null)
                        {
                            // The new bitmap starts blank. Only the rectangle that the current PTZ
                            // window occupies inside the full view gets painted below, so the rest
                            // of the image stays empty.
                            image = new Bitmap(resolutionRequest.Width, resolutionRequest.Height);
                            // Scale that maps PTZ coordinates onto the requested output. It is
                            // the ratio of the requested height to the full-extent height.
                            // Example: full height 1080 and requested height 480 give 0.444, so
                            // current X 200, with the full extent starting at 0, lands at pixel 88.
                            double s = ((double)resolutionRequest.Height) / ((double)rectPtzFull.Height);
                            // The same height-based scale is used for both axes. For example, with
                            // a full extent of 1920x1080 at 0,0, a request height of 480 and a
                            // current window of 960x540 at (200,100), the destination rectangle is
                            // (88,44,426,240). The horizontal placement therefore fits only when
                            // the requested width and the full extent share an aspect ratio.
                            Rectangle imageBoundsResponse = new Rectangle((int)((rectPtzCurr.X - rectPtzFull.X) * s), (int)((rectPtzCurr.Y - rectPtzFull.Y) * s), (int)(rectPtzCurr.Width * s), (int)(rectPtzCurr.Height * s));
                            Rectangle vmrImageSize = new Rectangle(0, 0, vmrImage.Width, vmrImage.Height);

                            using (Graphics g = Graphics.FromImage(image))
                            {
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                // The whole cached image is shrunk into that sub-rectangle, which
                                // shows the zoomed view at the place it covers within the full
                                // sensor.
                                g.DrawImage(vmrImage, imageBoundsResponse, vmrImageSize, GraphicsUnit.Pixel);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));
                }
            }

            // Null here means the SDK capture and the cached-image fallback both failed or
            // produced nothing.
            return image;
        }


        /// <summary>
        /// Returns the current PTZ view at the requested size. The sources are tried in this order:
        /// the cached VMR image (only when the main form is in LiveView), then an SDK capture of
        /// the current PTZ window, then the cached image again. Each step runs only if the previous
        /// one left the image null, and each step logs and swallows its own exceptions.
        /// </summary>
        public Bitmap CaptureCurrentPtzLiveImage(Size resolutionRequest, int qualityRequest)
        {
            Bitmap image = null;

            // Outside LiveView the cached image is skipped at first, so the SDK capture is the
            // first source tried.
            if (G.MainForm.DvssMode == DvssModes.LiveView)
            {
                // Get the most recent VMR image.

                try
                {
                    image = CMeldeToDxCam.GetCurrentVMRImage(strMacAddress_Camera, resolutionRequest.Width, resolutionRequest.Height);
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));
                }
            }

            // Try to capture via the new MeldeTo SDK.  If this doesn't work, we failover
            // again to capture from the most recently VRM cached image.

            if (image == null)
            {
                try
                {
                    MeldeToRectangle rectPtzCurr = m_wasatchCamera.VideoPtz.CurrentPosition;
                    MeldeToRectangle rectPtzFull = m_wasatchCamera.VideoPtz.FullExtent;
                    // The request asks for exactly the current PTZ window. The camera reports
                    // back, through imageBoundsResponse, the bounds it actually used, which may
                    // differ.
                    image = CaptureLiveImage(MeldeToSize.FromSize(resolutionRequest), qualityRequest, "image/jpeg", rectPtzCurr, out var resolutionResponse, out _, out _, out var imageBoundsResponse);

                    // If we got back an image, we're done, just need to make sure that it's the
                    // correct size.  If not we'll call DrawImage to draw the image we got back onto
                    // a larger or smaller image as needed to match our incoming resolutionRequest.

                    if (image != null)
                    {
                        // If the camera returned different bounds, the requested window is cropped
                        // out of the returned image and stretched onto the output. In this branch
                        // the resolution check below is skipped.
                        if (imageBoundsResponse.X != rectPtzCurr.X || imageBoundsResponse.Y != rectPtzCurr.Y || imageBoundsResponse.Width != rectPtzCurr.Width || imageBoundsResponse.Height != rectPtzCurr.Height)
                        {
                            Bitmap tmpImage = new Bitmap(resolutionRequest.Width, resolutionRequest.Height);
                            // The scale is decoded image pixels per PTZ unit, taken vertically.
                            // For example, an image 480 pixels high with returned bounds 1080 high
                            // gives 0.444.
                            double s = ((double)image.Height) / ((double)imageBoundsResponse.Height);
                            Rectangle destinationRect = new Rectangle(0, 0, resolutionRequest.Width, resolutionRequest.Height);
                            // The source rectangle is the current window's offset from the
                            // returned bounds, scaled into image pixels. For example, with
                            // returned bounds at 0,0, s 0.444 and a current window of 960x540 at
                            // (200,100), the crop is (88,44,426,240).
                            Rectangle imageBoundsResponseScaled = new Rectangle((int)((rectPtzCurr.X - imageBoundsResponse.X) * s), (int)((rectPtzCurr.Y - imageBoundsResponse.Y) * s), (int)(rectPtzCurr.Width * s), (int)(rectPtzCurr.Height * s));
                            using (Graphics g = Graphics.FromImage(tmpImage))
                            {
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                g.DrawImage(image, destinationRect, imageBoundsResponseScaled, GraphicsUnit.Pixel);
                            }
                            image.Dispose();
                            image = tmpImage;
                        }
                        else if (resolutionResponse.Width != resolutionRequest.Width || resolutionResponse.Height != resolutionRequest.Height)
                        {
                            Bitmap tmpImage = new Bitmap(resolutionRequest.Width, resolutionRequest.Height);
                            Rectangle drawingAreaRect = new Rectangle(0, 0, resolutionRequest.Width, resolutionRequest.Height);
                            Rectangle clippingRect = new Rectangle(0, 0, resolutionResponse.Width, resolutionResponse.Height);
                            using (Graphics g = Graphics.FromImage(tmpImage))
                            {
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                g.DrawImage(image, drawingAreaRect, clippingRect, GraphicsUnit.Pixel);
                            }
                            image.Dispose();
                            image = tmpImage;
                        }
                    }
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));

                }
            }

            // Failover capture method... use the cached VMR image if we didn't get something from
            // the MeldeToDxCam or WasatchSdkCam methods.

            if (image == null)
            {
                try
                {
                    // This is the same call as the first step, so in LiveView mode the cached
                    // image is tried a second time after the SDK attempt.
                    image = CMeldeToDxCam.GetCurrentVMRImage(strMacAddress_Camera, resolutionRequest.Width, resolutionRequest.Height);
                }
                catch (Exception e)
                {
                    G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));
                }
            }

            // Null when all three attempts fail. Otherwise the caller owns the returned Bitmap.
            return image;
        }

        /// <summary>
        /// Calls the camera's live-image capture once and decodes the returned buffer into a
        /// Bitmap. Returns null when the buffer is empty or anything throws. The out parameters are
        /// set to zeros and an empty string first, so they are defined on every path. They hold the
        /// parameters the camera actually used whenever the capture call itself succeeded, even if
        /// decoding then fails.
        /// </summary>
        public Bitmap CaptureLiveImage(MeldeToSize resolutionRequest, int qualityRequest, string mimeTypeRequest, MeldeToRectangle imageBoundsRequest, out MeldeToSize resolutionResponse, out int qualityResponse, out string mimeTypeResponse, out MeldeToRectangle imageBoundsResponse)
        {
            resolutionResponse = new MeldeToSize(0, 0);
            qualityResponse = 0;
            mimeTypeResponse = "";
            imageBoundsResponse = new MeldeToRectangle(0, 0, 0, 0);

            try
            {
                // The request parameters are built from the four request values and passed to the
                // camera. The camera returns both the sample and the parameter set it actually
                // applied.
                WelreRexMedia.CreateMeldeToLiveImageParameters(resolutionRequest, qualityRequest, mimeTypeRequest, imageBoundsRequest, out var meldeToLiveImageParameters);
                ISample meldeToLiveImageResult = m_wasatchCamera.CaptureLiveImage(meldeToLiveImageParameters, out var meldeToLiveImageParametersUsed);
                resolutionResponse = meldeToLiveImageParametersUsed.Resolution;
                qualityResponse = meldeToLiveImageParametersUsed.Quality;
                mimeTypeResponse = meldeToLiveImageParametersUsed.MimeType;
                imageBoundsResponse = meldeToLiveImageParametersUsed.ImageBounds;
                // A size of zero or less skips decoding and returns null, even though the out
                // parameters already carry the camera's reported values.
                int bufferSize = meldeToLiveImageResult.GetBufferSize();
                if (bufferSize > 0)
                {
                    var buffer = new byte[bufferSize];
                    // The native sample buffer is copied into a managed array, so decoding reads
                    // only managed memory.
                    Marshal.Copy(meldeToLiveImageResult.BufferPointer, buffer, 0, bufferSize);
                    // The stream is not closed here, because a Bitmap built from a stream needs
                    // that stream open for as long as the bitmap is used.
                    var MS = new MemoryStream(buffer, true);
                    Bitmap image = new Bitmap(MS);
                    return image;
                }
            }
            catch (Exception e)
            {
                G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} for {2} ({3}).\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, strCamNameNotNullOrEmpty, strMacAddress_Camera, e));
            }
            // Reached on an empty buffer or after a logged exception.
            return null;
        }

        /// <summary>
        /// Activates this CCamera object causing it to subscribe for events and invoke camera
        /// commands.  Deactivating the camera unsubscribes from events, caching address within
        /// the cached list of CCamera objects, only tracks discovery/detection states.
        /// </summary>
        public void Activate()
        {
            // The flag makes repeated Activate calls harmless: the mode-change handler is added
            // only once per activation.
            if (!m_bCameraActivated)
            {
                m_bCameraActivated = true;
                SubscribeForEvents();
            }
        }

        /// <summary>
        /// Deactivates this CCamera object causing it to unsubscribe from events and not invoke
        /// further camera commands.  However detection and discovery state are still tracked and
        /// their events are handled.  Activating the camera re-subscribes to these events.
        /// </summary>
        public void Deactivate()
        {
            // Only an activated camera removes its handler, so a Deactivate without a prior
            // Activate does nothing.
            if (m_bCameraActivated)
            {
                m_bCameraActivated = false;
                UnsubscribeFromEvents();
            }
        }

        public bool bFirstTimeDiscovery
        {
            get
            {
                return m_bFirstTimeDiscovery;
            }

            set
            {
                m_bFirstTimeDiscovery = value;
            }
        }

        /// <summary>
        /// Occurs as a part of Activate().
        /// </summary>
        public void SubscribeForEvents()
        {
            // When the main form does not exist yet, no handler is added, but Activate still marks
            // the camera activated. Later Activate calls will not retry until the camera is
            // deactivated.
            if (G.MainForm != null)
            {
                G.MainForm.OnDvssModeChanged_Phase2 += new CMainForm.ModeChangeEvent_Phase2(OnDvssModeChanged);
            }
        }

        /// <summary>
        /// Occurs as a part of Deactivate().
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            if (G.MainForm != null)
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method.
                G.MainForm.OnDvssModeChanged_Phase2 -= new CMainForm.ModeChangeEvent_Phase2(OnDvssModeChanged);
            }
        }

        /*
         * d p s s   -   T e x t u a l    M o n i k e r s
        */

        public string strMacAddress_Camera
        {
            get
            {
                return m_strMacAddress_Camera;
            }

            set
            {
                m_strMacAddress_Camera = value;
            }
        }

        public SyriRen.Werks.RecordedVideo.VideoSegmentsIndex VideoSegments
        {
            get
            {
                return m_videoSegments;
            }
        }

        /// <summary>
        /// Clamped to 1 to 16 while the camera is not deleted.
        /// </summary>
        public sbyte s8CameraNumber
        {
            get
            {
                return m_s8CameraNumber;
            }

            // Only a real change is processed. A camera that is not deleted logs the change, then
            // clamps the number into 1 to 16 (0 becomes 1, 20 becomes 16) and calls AddDevice with
            // its MAC. A deleted camera always gets -1, whatever value was passed. The log line
            // shows the value before clamping.
            set
            {
                if (m_s8CameraNumber != value)
                {

                    if (!bIsDeleted)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Changing camera \"{0}\", MAC {1}, IP {2} from Cam #{3} to Cam #{4}, /H{5}",
                          strAssignedName, m_strMacAddress_Camera, m_strIPAddress, m_s8CameraNumber, value, m_s8CamIndex), false);

                        /*
                         * Set it.
                         */
                        m_s8CameraNumber = value;

                        if (m_s8CameraNumber < 1)
                        {
                            m_s8CameraNumber = 1;
                        }

                        if (m_s8CameraNumber > 16)
                        {
                            m_s8CameraNumber = 16;
                        }

                        CMeldeToDxCam.AddDevice(strMacAddress_Camera);
                    }
                    else
                    {
                        m_s8CameraNumber = -1;
                    }
                }
            }
        }

        public bool bIsDeleted
        {
            get
            {
                // A deletion timestamp of -1 means the camera is not deleted; any other value,
                // including 0, counts as deleted.
                return m_s64DeletionTimeStamp != -1L;
            }
        }

        /// <summary>
        /// This is the forms window component that contains the CFakeActiveX component and receives events from it that come in as WM_APP messages, etc...
        /// </summary>
        public CImageWindow MyWindow
        {
            get
            {
                return m_MyWindow;
            }

            set
            {
                // Casting to object forces a reference comparison, so any overloaded equality on
                // the window type is bypassed.
                if ((object)m_MyWindow != (object)value)
                {
                    if (m_MyWindow != null)
                    {
                        // The old window is detached with a zero handle before the new one is
                        // attached. Setting null therefore only detaches.
                        SetTargetWindow(IntPtr.Zero, false);
                    }

                    m_MyWindow = value;

                    if (m_MyWindow != null)
                    {
                        SetTargetWindow(m_MyWindow.Handle_FromAnyThread, false);
                    }

                    // WindowChanged is raised whenever the window reference changes, including a
                    // change to null.
                    EventHelper.FireEventAsync(WindowChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public bool UseLowResolution
        {
            get
            {
                return m_bUseLowResolution;
            }

            set
            {
                // The setter only stores the flag; it starts no stream change itself.
                if (m_bUseLowResolution != value)
                {
                    // NOTE: We are no longer using fhVGA due to issues with RTP and IPv6 so
                    // if the user is requesting low-res, then give it to them.

                    m_bUseLowResolution = value;
                }
            }
        }

        /// <summary>
        /// Forwards to the stream layer under this camera's MAC. The flag is passed through
        /// unchanged.
        /// </summary>
        public void SetTargetWindow(IntPtr hwnd, bool bSameWindowCheck)
        {
            CMeldeToDxCam.SetTargetWindow(strMacAddress_Camera, hwnd, bSameWindowCheck);
        }

        /// <summary>
        /// Reads the handle from the window property, not from the stream layer, so it shows
        /// whatever window is currently assigned.
        /// </summary>
        public IntPtr GetTargetWindow()
        {
            if (m_MyWindow != null)
            {
                return m_MyWindow.Handle_FromAnyThread;
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        public long s64DeletionTimeStamp
        {
            get
            {
                return m_s64DeletionTimeStamp;
            }

            set
            {
                m_s64DeletionTimeStamp = value;
            }
        }

        public bool bHasValidCameraNumber
        {
            get
            {
                return CCameraMgr.IsCameraNumberValid(m_s8CameraNumber);
            }
        }


        public sbyte s8Index
        {
            get
            {
                // Debug.Assert is compiled only into debug builds, so release builds return a
                // negative index without complaint.
                Debug.Assert(m_s8CamIndex >= 0);
                return m_s8CamIndex;
            }
            set
            {
                Debug.Assert(value >= 0);
                m_s8CamIndex = value;
            }
        }

        public bool bEnabled_Live
        {
            get
            {
                return m_bEnabled_Live_User;
            }
            // Disabling moves DetectedAndReady to DetectedButDisabled and stops the stream
            // asynchronously. Enabling moves DetectedButDisabled back to DetectedAndReady and
            // starts the stream only if the camera is then ready. Other discovery states are left
            // unchanged.
            set
            {
                if (m_bEnabled_Live_User != value)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Setting bEnabled_Live = {0}, /H{1}", value, m_s8CamIndex), false);

                    m_bEnabled_Live_User = value;

                    if (!m_bEnabled_Live_User)
                    {
                        if (DiscoveryState == DiscovState.DetectedAndReady)
                        {
                            DiscoveryState = DiscovState.DetectedButDisabled;
                        }

                        StopVideoStreamAsync();
                    }
                    else
                    {
                        if (DiscoveryState == DiscovState.DetectedButDisabled)
                        {
                            DiscoveryState = DiscovState.DetectedAndReady;
                        }

                        // The backing field is read here after the property update above, so a
                        // camera just promoted to ready starts streaming.
                        if (m_discoveryState == DiscovState.DetectedAndReady)
                        {
                            StartVideoStream(0L);
                        }
                    }

                    EventHelper.FireEventAsync<CameraEnabledLiveChangedEvent, CameraEventArgs>(OnCameraEnabledLiveChanged, this, null, G.WerksEventLog);
                }
            }
        }

        public bool bStreamingActive
        {
            get
            {
                return m_bStreamingActive;
            }

            // Only code in the same assembly can set this. The event fires only on a real change.
            internal set
            {
                if (m_bStreamingActive != value)
                {
                    m_bStreamingActive = value;

                    EventHelper.FireEventAsync<CameraStreamingStatusChangedEvent, CameraEventArgs>(OnCameraStreamingStatusChanged, this, null, G.WerksEventLog);
                }
            }
        }

        public TextAlign OverlayTextAlign
        {
            get
            {
                return m_OverlayTextAlign;
            }

            set
            {
                if (m_OverlayTextAlign != value)
                {
                    m_OverlayTextAlign = value;

                    EventHelper.FireEventAsync<CameraOverlayTextAlignmentChangedEvent, CameraEventArgs>(OnCameraOverlayTextAlignmentChanged, this, null, G.WerksEventLog);
                }
            }
        }

        public Color OverlayTextColor
        {
            get
            {
                return m_OverlayTextColor;
            }

            // The Color is always stored. The event then comes from the 0BGR setter, which fires
            // only when the converted integer actually changes.
            set
            {
                m_OverlayTextColor = value;

                OverlayTextColor_0BGR = G.ConvertColorToBgr(m_OverlayTextColor);
            }
        }

        public int OverlayTextColor_0BGR
        {
            get
            {
                return m_s32OverlayTextColor_0BGR;
            }

            set
            {
                if (m_s32OverlayTextColor_0BGR != value)
                {
                    m_s32OverlayTextColor_0BGR = value;

                    EventHelper.FireEventAsync<CameraOverlayTextColorChangedEvent, CameraEventArgs>(OnCameraOverlayTextColorChanged, this, null, G.WerksEventLog);
                }
            }
        }

        /// <summary>
        /// Falls back to the generic number-based name, so log messages and similar text always
        /// have a name to show.
        /// </summary>
        public string strCamNameNotNullOrEmpty
        {
            get
            {
                if (!string.IsNullOrEmpty(strAssignedName))
                {
                    return strAssignedName;
                }
                else
                {
                    return strGenericName;
                }
            }
        }

        public bool IsSDCardReady
        {
            get
            {
                return m_isSdCardReady;
            }

            set
            {
                if (m_isSdCardReady != value)
                {
                    m_isSdCardReady = value;
                    // The event arguments are created only when there are subscribers.
                    if (OnCameraSDCardReadyChanged != null)
                    {
                        SDCardEventArgs e = new SDCardEventArgs(m_isSdCardReady);

                        EventHelper.FireEventAsync(OnCameraSDCardReadyChanged, this, e, G.WerksEventLog);
                    }
                }
            }
        }

        public string strGenericName
        {
            get
            {
                // Any number of 0 or more is formatted into the name; a deleted camera, which has
                // -1, gets the unknown-camera name instead.
                if (s8CameraNumber >= 0)
                {
                    return string.Format(CultureInfo.CurrentCulture, Resources.LongCameraNameFromCameraNumber, s8CameraNumber);
                }
                else
                {
                    return Resources.UnknownCameraName;
                }
            }
        }

        /// <summary>
        /// A one-shot timer callback running on a thread-pool thread. It stops the timer first and
        /// then writes the latest assigned name, so several quick edits lead to a single device
        /// write. Name tracking is turned back on in finally, even when the write throws.
        /// </summary>
        public void WasatchCameraSetNameThread(object state)
        {
            m_wasatchCameraNameChangeTimer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                // Set the device's friendly name in the firmware

                if (m_wasatchCamera != null)
                {
                    m_wasatchCamera.DeviceName = m_strAssignedName;
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(e.ToString(), true);
            }
            finally
            {
                if (m_wasatchCameraEventHandler != null)
                {
                    m_wasatchCameraEventHandler.TrackNameChanges = true;
                }
            }
        }

        /// <summary>
        /// This is the user visible short name for the camera, that is
        /// what we put in the overlay video banner and such, and allow
        /// the user to assign to the camera.   Max string length is s8MaxLenCameraName.
        /// </summary>
        public string strAssignedName
        {
            get
            {
                return m_strAssignedName;
            }

            set
            {
                // An unchanged value does nothing at all: no truncation, timer restart or event.
                if (m_strAssignedName != value)
                {
                    // A name longer than the limit shows a modal message and is then cut to the
                    // limit. The truncated name is what gets stored and later written to the
                    // device.
                    if (value.Length <= C.s8MaxLenCameraName)
                    {
                        m_strAssignedName = value;
                    }
                    else
                    {
                        G.MainForm.ShowModalMessageBox(string.Format(
                           CultureInfo.CurrentCulture,
                           Properties.Resources.Camera_MaximumLengthIs0CharactersPleaseEnterAShorterDescription_Format,
                           C.s8MaxLenCameraName), null,
                           MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);

                        m_strAssignedName = value.Substring(0, C.s8MaxLenCameraName);
                    }

                    // The timer is created on first use and restarted on each later change. Its
                    // period is Timeout.Infinite, so it fires once after the due time counted from
                    // the most recent edit.
                    if (m_wasatchCameraNameChangeTimer == null)
                    {
                        m_wasatchCameraNameChangeTimer = new System.Threading.Timer(WasatchCameraSetNameThread, null, 4 * C.s32_1MS_Per_Second, Timeout.Infinite);
                    }
                    else
                    {
                        m_wasatchCameraNameChangeTimer.Change(4 * C.s32_1MS_Per_Second, Timeout.Infinite);
                    }

                    // Tracking is turned off until the timer callback re-enables it in its finally
                    // block.
                    if (m_wasatchCameraEventHandler != null)
                    {
                        m_wasatchCameraEventHandler.TrackNameChanges = false;
                    }

                    EventHelper.FireEventAsync<CameraNameChangedEvent, CameraEventArgs>(OnCameraNameChanged, this, null, G.WerksEventLog);
                }
            }
        }

        public bool AudioEnabled
        {
            get
            {
                return m_bAudioEnabled;
            }
            set
            {
                // An unchanged value returns early, so the timer is neither started nor restarted
                // and no event is raised.
                if (m_bAudioEnabled == value)
                {
                    return;
                }
                bool oldAudioEnabledValue = m_bAudioEnabled;
                m_bAudioEnabled = value;
                // The due time is three times C.s32_1MS_Per_Second, and the infinite period makes
                // the timer fire only once.
                int dueTime = 3 * C.s32_1MS_Per_Second, period = Timeout.Infinite;

                if (m_wasatchCameraAudioEnabledTimer == null)
                {
                    m_wasatchCameraAudioEnabledTimer = new System.Threading.Timer(WasatchCameraSetAudioEnabledThread, null, dueTime, period);
                }
                else
                {
                    m_wasatchCameraAudioEnabledTimer.Change(dueTime, period);
                }

                if (m_wasatchCameraEventHandler != null)
                {
                    m_wasatchCameraEventHandler.TrackAudioEnabledChanges = false;
                }

                // The event carries both the old and the new value, captured before the field was
                // overwritten.
                EventHelper.FireEventAsync(AudioEnabledChangedEvent, this, new BoolPropertyChangedEventArgs(oldAudioEnabledValue, value), G.WerksEventLog);
            }
        }

        /// <summary>
        /// Follows the same pattern as the name callback: it stops the timer, writes the current
        /// flag to the device's audio settings, and re-enables audio tracking in finally.
        /// </summary>
        private void WasatchCameraSetAudioEnabledThread(object state)
        {
            m_wasatchCameraAudioEnabledTimer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                // Set the device's audio enabled state

                if (m_wasatchCamera != null)
                {
                    m_wasatchCamera.AudioSettings.AudioEnabled = m_bAudioEnabled;
                }
            }
            catch (Exception e)
            {
                G.MsgToEventLog(e.ToString(), true);
            }
            finally
            {
                if (m_wasatchCameraEventHandler != null)
                {
                    m_wasatchCameraEventHandler.TrackAudioEnabledChanges = true;
                }
            }
        }

        public string strIPAddress
        {
            get
            {
                return m_strIPAddress;
            }

            set
            {
                m_strIPAddress = value;
            }
        }

        public string DeviceUDN
        {
            get
            {
                return m_DeviceUDN;
            }

            set
            {
                m_DeviceUDN = value;
            }
        }

        public string DeviceFriendlyName
        {
            get
            {
                // Computed from DeviceType on every read; nothing is cached.
                return FirmwareDeviceTypeUtil.DeviceTypeFriendlyName(DeviceType);
            }
        }


        public ushort u16MostRecentVGABitRate
        {
            get
            {
                return m_u16MostRecentVGABitRate;
            }

            set
            {
                // The change check has no side effect here; both bit-rate setters only store the
                // value.
                if (m_u16MostRecentVGABitRate != value)
                {
                    m_u16MostRecentVGABitRate = value;
                }
            }
        }

        public ushort u16MostRecentQVGABitRate
        {
            get
            {
                return m_u16MostRecentQVGABitRate;
            }

            set
            {
                if (m_u16MostRecentQVGABitRate != value)
                {
                    m_u16MostRecentQVGABitRate = value;
                }
            }
        }
        #endregion  // Properties - Psuedo-read-only

        #region Methods

        // Called when camera comes on, called ONLY AFTER A CAMERA HAS CALLED C_STATUS
        public void AssignDefaultUserInfo()
        {
            // Intended to run after the camera has reported its status. A number is assigned only
            // when the current one is invalid and the manager offers a positive one, so a result
            // of 0 or -1 leaves the number unchanged.
            sbyte newNumber = -1;

            //
            // Camera first connected to DVSS and not configured...
            //

            if (!this.bHasValidCameraNumber)
            {
                newNumber = G.CameraMgr.GetNextAvailableCameraNumber();

                if (newNumber > 0)
                {
                    G.CameraMgr.SetCameraNumber(this, newNumber);
                }
            }

            if (m_strAssignedName.Length == 0)
            {
                // Goes through the property, so the length limit, the device-write timer and the
                // name-changed event all apply.
                strAssignedName = G.CameraMgr.DefaultCameraName;
            }

        }   // end CCamera(AssignDefaultUserInfo)

        /// <summary>
        /// Handler for the main form's mode changes. Deleted cameras ignore them, and only LiveView
        /// triggers anything: a stream start.
        /// </summary>
        public void OnDvssModeChanged(DvssModes NewMode)
        {
            if (bIsDeleted)
            {
                return;
            }

            if (NewMode == DvssModes.LiveView)
            {
                StartVideoStream(0L);
            }
        }

        /// <summary>
        /// Stop and cause the LIVE STREAMING off-thread to be be cleaned up and new CRTP_Object created.   Never use this
        /// call to just change the video, but only when propogating a change into the datastore.
        /// </summary>
        public void StopLiveVideo(bool bWaitForComplete)
        {
            // The cast gives the conditional operator a delegate type. The thread runs the
            // synchronous stop when waiting is requested and the asynchronous stop otherwise.
            Thread t = new Thread(bWaitForComplete ? StopVideoStreamSync : (ThreadStart)StopVideoStreamAsync);
            t.SetApartmentState(ApartmentState.MTA);
            t.Name = string.Format(CultureInfo.InvariantCulture, "Cam {0}, ReleaseAndInit_Live_NewThread", m_s8CameraNumber);

            bool bLockTaken = false;

            try
            {
                // The lock is released only if it was actually taken, even when Start throws.
                Monitor.Enter(G.Lock_ThreadCreation, ref bLockTaken);

                t.Start();
            }
            finally
            {
                if (bLockTaken)
                {
                    Monitor.Exit(G.Lock_ThreadCreation);
                }
            }

            if (bWaitForComplete)
            {
                // The wait gives up after two times C.s32_1MS_Per_Second. The stop may still be
                // running when this method returns, and the Join result is not checked.
                t.Join(2 * C.s32_1MS_Per_Second);
            }
        }

        /// <summary>
        /// Returns true when camera has stopped.
        /// </summary>
        public bool WaitForCameraShutdown()
        {
            // Polls the discovery state every 100 ms until it reaches NotDetected or the deadline
            // passes. The deadline is five times C.s64_100NS_Per_Second in DateTime ticks.
            bool bStopped = true;

            //
            // Wait for camera to be shut-down
            //

            long s64EscapeTime = DateTime.Now.Ticks + C.s64_100NS_Per_Second * 5;

            while (DiscoveryState != CCamera.DiscovState.NotDetected && DateTime.Now.Ticks < s64EscapeTime)
            {
                Thread.Sleep(100);
            }

            // The state is checked again after the loop, so a camera that reaches NotDetected
            // right at the deadline still counts as stopped.
            if (DiscoveryState != CCamera.DiscovState.NotDetected)
            {
                bStopped = false;

                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, timeout waiting for UPnP not-detected state, /H{1}", s8CameraNumber, s8Index), true);
            }

            return bStopped;
        }

        /// <summary>
        /// Cause the background overlay and tracking window to be ideal.
        /// </summary>
        /// <param name="redraw">Force redraw if true.</param>
        public void UpdateOverlayInfo(bool redraw)
        {
            // Does nothing when no window is assigned.
            if (MyWindow != null)
            {
                MyWindow.UpdateOverlayInfo(redraw);
            }
        }
        #endregion // Methods

        #region Value Overrides
        public ushort u16MinMotionForEmail_Manual
        {
            get
            {
                return m_u16MinMotionForEmail_Manual;
            }
            set
            {
                m_u16MinMotionForEmail_Manual = value;
            }
        }
        public TimeSpan MinMotionForEmail_Manual
        {
            get
            {
                // The stored value is a count of whole seconds, so 90 reads back as 1 minute 30
                // seconds.
                return new TimeSpan(0, 0, m_u16MinMotionForEmail_Manual);
            }
            set
            {
                // The fractional seconds are dropped by the cast. For example, 90.7 seconds is
                // stored as 90.
                u16MinMotionForEmail_Manual = (ushort)value.TotalSeconds;
            }
        }


        public ushort u16MaxFrequencyForEmail_Manual
        {
            get
            {
                return m_u16MaxFrequencyForEmail_Manual;
            }
            set
            {
                m_u16MaxFrequencyForEmail_Manual = value;
            }
        }
        public TimeSpan MaxFrequencyForEmail_Manual
        {
            get
            {
                // Uses the same whole-seconds storage as the motion setting above.
                return new TimeSpan(0, 0, m_u16MaxFrequencyForEmail_Manual);
            }
            set
            {
                u16MaxFrequencyForEmail_Manual = (ushort)value.TotalSeconds;
            }
        }
        #endregion

        #region AlertArmedStatusProperty
        /// <summary>
        /// A camera that is not detected is marked synchronously. Otherwise the device's
        /// email-alert setting is read on a thread-pool thread, so the status updates later,
        /// through the property and its event.
        /// </summary>
        private void UpdateAlertsArmedStatus()
        {
            if (!IsDetected)
            {
                AlertsArmedStatus = AlertsArmed.CameraNotDetected;
                return;
            }

            ThreadPool.QueueUserWorkItem(UpdateAlertsArmedStatusAsyncCallback);
        }

        [OneWay]
        private void UpdateAlertsArmedStatusAsyncCallback(object state)
        {
            // Thread-pool threads do not carry the application's culture, so it is set before any
            // text is produced.
            SyriRenCultureManager.SetThreadCulture();

            try
            {
                // Detection is checked again on the pool thread, because the device may have gone
                // away after the request was queued.
                if (m_wasatchCamera == null || m_wasatchCamera.DeviceDetected == false)
                {
                    AlertsArmedStatus = AlertsArmed.CameraNotDetected;
                }
                else
                {
                    bool bAlertsArmed = m_wasatchCamera.AlertSettings.EmailAlertsEnabled;
                    // Only two outcomes come from the device: armed manually or manually disabled.
                    AlertsArmedStatus = (bAlertsArmed ? AlertsArmed.ArmedManually : AlertsArmed.AlertsManuallyDisabled);
                }
            }
            catch (Exception e)
            {
                G.WerksEventLog.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Exception updating AlertsArmedStatus from Wasatch Camera in {0}.{1}.\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, e));
            }
        }


        public AlertsArmed AlertsArmedStatus
        {
            get
            {
                return m_AlertsArmedStatus;
            }
            set
            {
                // The event fires only on a real change, so repeated reads of the same device
                // setting stay silent.
                if (m_AlertsArmedStatus != value)
                {
                    m_AlertsArmedStatus = value;
                    EventHelper.FireEventAsync(OnAlertsAreArmedStatusChanged, this, EventArgs.Empty, G.WerksEventLog);
                }
            }
        }

        public bool bAlertsAreArmed
        {
            get
            {
                // True when the status shares any bit with Armed_AnyReason. For example,
                // ArmedManually counts only if its bit lies inside that mask.
                return ((m_AlertsArmedStatus & AlertsArmed.Armed_AnyReason) != AlertsArmed.NotSet);
            }
        }
        #endregion
    }
}
