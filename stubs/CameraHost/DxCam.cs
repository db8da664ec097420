// Stand-in for DxCam_service_module.dll, the DirectShow video engine CMeldeToDxCam drives: one graph per camera
// id. A live graph (the camera must be on the network, at the address, port and credentials of the stream URL)
// paints the camera's picture, its name and the time, into the camera's window twice a second, and reports a
// stream error when the camera goes away. A playback graph plays the frames of a recorded MJPEG file from the
// position asked, at the rate asked, and reports the end of the file. The overlay text, border and motion zones
// are drawn over the picture. The current picture comes as a packed DIB, a thumbnail as a JPEG sample.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace CameraHost
{
    internal sealed class DxCam
    {
        private const int S_OK = 0, E_FAIL = unchecked((int)0x80004005), E_ACCESSDENIED = unchecked((int)0x80070005);
        private const long EC_COMPLETE = 0x01, EC_STREAM_ERROR_STOPPED = 0x06;
        private static DxCam s_engine;

        private readonly Dictionary<string, Graph> m_graphs = new Dictionary<string, Graph>();
        private readonly object Com;
        private Delegate m_getTargetWindow, m_eventNotify, m_debugMessage;
        private System.Threading.Timer m_clock;

        private DxCam()
        {
            Com = Stand.For(this, "ICMeldeToDxCamDll");
        }

        public static int CreateMeldeToDxCam(out IntPtr dxCam)
        {
            s_engine = s_engine ?? new DxCam();
            dxCam = Stand.Pointer(s_engine.Com);
            return S_OK;
        }

        private sealed class Graph
        {
            public readonly Dictionary<short, Overlay> Zones = new Dictionary<short, Overlay>();
            public string Id, Text;
            public IntPtr Window;
            public bool Live, Playing, Border, HideZones, ForceZones, Muted;
            public List<byte[]> Frames;
            public long Position, Volume;
            public double Rate = 1;
            public int TextColor, TextAlign, BorderColor;
        }

        private sealed class Overlay
        {
            public Rectangle Rectangle;
            public bool Motion, Selected;
        }

        private Graph Find(string deviceId)
        {
            lock (m_graphs)
            {
                Graph graph;
                if (!m_graphs.TryGetValue(deviceId, out graph))
                {
                    m_graphs[deviceId] = graph = new Graph { Id = deviceId };
                }
                return graph;
            }
        }

        private int Change(string deviceId, Action<Graph> change)
        {
            change(Find(deviceId));
            return S_OK;
        }

        private long Length(Graph graph)
        {
            return graph.Frames == null ? 0 : graph.Frames.Count * Frames.FrameLength.Ticks;
        }

        private void Debug(string message)
        {
            Delegate debugMessage = m_debugMessage;
            if (debugMessage != null)
            {
                debugMessage.DynamicInvoke("DxCam: " + message, true);
            }
        }

        private void Notify(Graph graph, long eventCode, long param1)
        {
            Delegate notify = m_eventNotify;
            if (notify != null)
            {
                notify.DynamicInvoke(graph.Id, eventCode, 0L, param1);
            }
        }

        /// <summary>
        /// Moves playback on and keeps the pictures fresh; a live camera that went away stops its stream.
        /// </summary>
        private void Tick()
        {
            Graph[] graphs;
            lock (m_graphs)
            {
                graphs = m_graphs.Values.ToArray();
            }
            foreach (Graph graph in graphs)
            {
                if (graph.Live)
                {
                    Camera camera = Camera.Find(graph.Id);
                    if (camera == null || !camera.Present)
                    {
                        graph.Live = false;
                        Debug("the stream of " + graph.Id + " stopped: the camera does not answer");
                        Notify(graph, EC_STREAM_ERROR_STOPPED, E_FAIL);
                        continue;
                    }
                }
                if (graph.Playing)
                {
                    graph.Position += (long)(500 * TimeSpan.TicksPerMillisecond * graph.Rate);
                    if (graph.Position >= Length(graph) || graph.Position < 0)
                    {
                        graph.Playing = false;
                        graph.Position = Math.Min(Math.Max(graph.Position, 0), Length(graph));
                        Notify(graph, EC_COMPLETE, 0);
                    }
                }
                if (graph.Live || graph.Playing)
                {
                    Paint(graph);
                }
            }
        }

        private Control Window(Graph graph)
        {
            IntPtr window = graph.Window;
            if (window == IntPtr.Zero && m_getTargetWindow != null)
            {
                window = (IntPtr)m_getTargetWindow.DynamicInvoke(graph.Id);
            }
            return window == IntPtr.Zero ? null : Control.FromHandle(window);
        }

        /// <summary>
        /// What the graph shows now: the live camera's picture or the file's frame at the position; none when idle.
        /// </summary>
        private Bitmap Picture(Graph graph)
        {
            if (graph.Live)
            {
                Camera camera = Camera.Find(graph.Id);
                return Frames.Draw(camera != null ? camera.Name : graph.Id, DateTime.Now, Camera.Sensor);
            }
            List<byte[]> frames = graph.Frames;
            if (frames == null || frames.Count == 0)
            {
                return null;
            }
            return Frames.Decode(frames[(int)Math.Min(Math.Max(graph.Position / Frames.FrameLength.Ticks, 0), frames.Count - 1)]);
        }

        /// <summary>
        /// Paints the graph's picture and overlays into its window, on the window's thread.
        /// </summary>
        private void Paint(Graph graph)
        {
            Control window = Window(graph);
            if (window == null || !window.IsHandleCreated || window.ClientSize.Width <= 0 || window.ClientSize.Height <= 0)
            {
                return;
            }
            if (window.InvokeRequired)
            {
                window.BeginInvoke(new MethodInvoker(() => Paint(graph)));
                return;
            }
            using (Bitmap picture = Picture(graph))
            using (Graphics g = window.CreateGraphics())
            {
                if (picture == null)
                {
                    return;
                }
                Rectangle area = window.ClientRectangle;
                g.DrawImage(picture, area);
                float scaleX = (float)area.Width / Camera.Sensor.Width, scaleY = (float)area.Height / Camera.Sensor.Height;
                foreach (Overlay zone in graph.Zones.Values.ToArray().Where(z => !graph.HideZones && (graph.ForceZones || z.Motion || z.Selected)))
                {
                    using (Pen pen = new Pen(zone.Motion ? Color.Red : zone.Selected ? Color.Yellow : Color.LimeGreen, 2))
                    {
                        g.DrawRectangle(pen, zone.Rectangle.X * scaleX, zone.Rectangle.Y * scaleY, zone.Rectangle.Width * scaleX, zone.Rectangle.Height * scaleY);
                    }
                }
                if (graph.Border)
                {
                    using (Pen pen = new Pen(ColorTranslator.FromWin32(graph.BorderColor), 3))
                    {
                        g.DrawRectangle(pen, 1, 1, area.Width - 3, area.Height - 3);
                    }
                }
                if (!string.IsNullOrEmpty(graph.Text))
                {
                    using (Font font = new Font(FontFamily.GenericSansSerif, 9))
                    using (Brush brush = new SolidBrush(ColorTranslator.FromWin32(graph.TextColor)))
                    {
                        SizeF size = g.MeasureString(graph.Text, font);
                        float x = (graph.TextAlign & 1) != 0 ? area.Width - size.Width - 4 : 4, y = (graph.TextAlign & 2) != 0 ? area.Height - size.Height - 4 : 4;
                        g.DrawString(graph.Text, font, brush, x, y);
                    }
                }
            }
        }

        #region Engine
        public void SetCallbackFunctions_Wasatch(Delegate getTargetWindow, Delegate eventNotify, Delegate debugMessage)
        {
            m_getTargetWindow = getTargetWindow;
            m_eventNotify = eventNotify;
            m_debugMessage = debugMessage;
        }

        public void InitDxCam(bool usingDebugDecoder)
        {
            m_clock = m_clock ?? new System.Threading.Timer(state => Host.Guard(Tick), null, 500, 500);
        }

        public void ReleaseDxCam()
        {
            System.Threading.Timer clock = Interlocked.Exchange(ref m_clock, null);
            if (clock != null)
            {
                clock.Dispose();
            }
        }

        public void SetRenderer_Wasatch(string preferredRenderer)
        {
        }

        public int AddDeviceID(string deviceId)
        {
            return Change(deviceId, graph => { });
        }

        public int RemoveDeviceID(string deviceId)
        {
            lock (m_graphs)
            {
                m_graphs.Remove(deviceId);
            }
            return S_OK;
        }

        /// <summary>
        /// Opens the camera's stream: it must be on the network at the URL's address and, for a DormeRa camera, at
        /// its RTSP port with the current credentials.
        /// </summary>
        public int InitGraph_Live_Wasatch(string deviceId, string rtspUrl, long volume)
        {
            Camera camera = Camera.Find(deviceId);
            Uri url;
            if (camera == null || !camera.Present || !Uri.TryCreate(rtspUrl, UriKind.Absolute, out url) || url.Host != camera.Entry.Address
                || (!camera.Entry.IsUPnP && url.Port != camera.Entry.RtspPort))
            {
                Debug("no camera answers at the stream address of " + deviceId);
                return E_FAIL;
            }
            if (!camera.Entry.IsUPnP)
            {
                Security security = Host.SecurityService;
                string user, password;
                string[] given = url.UserInfo.Split(':');
                if (security == null)
                {
                    return E_FAIL;
                }
                security.GetCurrentCredentials(out user, out password);
                if (given.Length != 2 || WebUtility.UrlDecode(given[0]) != user || WebUtility.UrlDecode(given[1]) != password)
                {
                    Debug("the camera " + deviceId + " refuses the stream's credentials");
                    return E_ACCESSDENIED;
                }
            }
            return Change(deviceId, graph =>
            {
                graph.Frames = null;
                graph.Playing = false;
                graph.Live = true;
                graph.Volume = volume;
            });
        }

        public int ReleaseAndInit_Device_Wasatch(string deviceId)
        {
            return Change(deviceId, graph =>
            {
                graph.Live = graph.Playing = false;
                graph.Frames = null;
            });
        }

        public void SetVolume_Wasatch(string deviceId, long volume) { Change(deviceId, graph => graph.Volume = volume); }
        public void SetMute_Wasatch(string deviceId, bool mute) { Change(deviceId, graph => graph.Muted = mute); }
        public int SetTargetWindow_Wasatch(string deviceId, IntPtr hwnd, bool sameWindowCheck) { return Change(deviceId, graph => graph.Window = hwnd); }

        public void OnPaint_Wasatch(string deviceId)
        {
            Paint(Find(deviceId));
        }

        public IntPtr VMR_GetCurrentImage_AsBitmap_Wasatch(string deviceId)
        {
            using (Bitmap picture = Picture(Find(deviceId)))
            {
                return picture == null ? IntPtr.Zero : Frames.Dib(picture);
            }
        }

        public int FindGraphicsAdaptersInformation(out object list)
        {
            list = new ItemList(null, "IGraphicsAdapterInformationList").Com;
            return S_OK;
        }

        public void GetOperatingSystemFullVersionString(out string operatingSystemVersion)
        {
            operatingSystemVersion = Environment.OSVersion.VersionString;
        }

        public void GetOperatingSystemPlatformName(out string platformName)
        {
            platformName = Environment.OSVersion.Platform.ToString();
        }
        #endregion

        #region Overlays
        public int VMR_RefreshOverlay_Wasatch(string deviceId)
        {
            OnPaint_Wasatch(deviceId);
            return S_OK;
        }

        public int Overlay_SetText_Wasatch(string deviceId, string overlayText, object overlayTextAlign, int overlayTextColor)
        {
            return Change(deviceId, graph =>
            {
                graph.Text = overlayText;
                graph.TextAlign = Convert.ToInt32(overlayTextAlign);
                graph.TextColor = overlayTextColor;
            });
        }

        public int Overlay_UpdateBorder_Wasatch(string deviceId, int lineColor, bool enabled)
        {
            return Change(deviceId, graph =>
            {
                graph.BorderColor = lineColor;
                graph.Border = enabled;
            });
        }

        public int Overlay_HideMotionZones_Wasatch(string deviceId, bool hide) { return Change(deviceId, graph => graph.HideZones = hide); }
        public int Overlay_ForceDrawAllMotionZones_Wasatch(string deviceId, bool forceDrawAll) { return Change(deviceId, graph => graph.ForceZones = forceDrawAll); }

        public int Overlay_AddNewMotionZoneRect_Wasatch(string deviceId, short id, short left, short top, short right, short bottom, bool hasMotion, bool isSelected)
        {
            return Change(deviceId, graph => graph.Zones[id] = new Overlay { Rectangle = Rectangle.FromLTRB(left, top, right, bottom), Motion = hasMotion, Selected = isSelected });
        }

        public int Overlay_SetMotionZoneHasMotion_Wasatch(string deviceId, short id, bool hasMotion) { return Zone(deviceId, id, zone => zone.Motion = hasMotion); }
        public int Overlay_SetMotionZoneSelected_Wasatch(string deviceId, short id, bool isSelected) { return Zone(deviceId, id, zone => zone.Selected = isSelected); }
        public int Overlay_DeleteMotionZone_Wasatch(string deviceId, short id) { return Change(deviceId, graph => graph.Zones.Remove(id)); }
        public int Overlay_ClearAllMotionZones_Wasatch(string deviceId) { return Change(deviceId, graph => graph.Zones.Clear()); }
        public int Overlay_ClearMotionForAllMotionZones_Wasatch(string deviceId) { return Change(deviceId, graph => graph.Zones.Values.ToList().ForEach(zone => zone.Motion = false)); }

        private int Zone(string deviceId, short id, Action<Overlay> change)
        {
            Overlay zone;
            if (!Find(deviceId).Zones.TryGetValue(id, out zone))
            {
                return E_FAIL;
            }
            change(zone);
            return S_OK;
        }
        #endregion

        #region Playback
        /// <summary>
        /// Opens a recorded file; one that holds no JPEG frames cannot be played.
        /// </summary>
        public int OpenFileForPlayback_Wasatch(string deviceId, string fileLocation, long volume)
        {
            List<byte[]> frames = File.Exists(fileLocation) ? Frames.Split(File.ReadAllBytes(fileLocation)) : new List<byte[]>();
            if (frames.Count == 0)
            {
                return E_FAIL;
            }
            return Change(deviceId, graph =>
            {
                graph.Live = graph.Playing = false;
                graph.Frames = frames;
                graph.Position = 0;
                graph.Volume = volume;
            });
        }

        public void StartPlayback_Wasatch(string deviceId) { Change(deviceId, graph => graph.Playing = graph.Frames != null); }
        public void PausePlayback_Wasatch(string deviceId) { Change(deviceId, graph => graph.Playing = false); }
        public void SetPlaybackFilePosition_Wasatch(string deviceId, long filePosition) { Change(deviceId, graph => graph.Position = Math.Min(Math.Max(filePosition, 0), Length(graph))); }
        public void SetPlaybackRate_Wasatch(string deviceId, double rate) { Change(deviceId, graph => graph.Rate = rate); }

        public int IncrementOneFrame_Wasatch(string deviceId, out long changeInPos)
        {
            Graph graph = Find(deviceId);
            long before = graph.Position;
            graph.Playing = false;
            graph.Position = Math.Min(before + Frames.FrameLength.Ticks, Length(graph));
            changeInPos = graph.Position - before;
            return S_OK;
        }

        /// <summary>
        /// Every frame of an MJPEG file is a key frame: the last one began this long before the position.
        /// </summary>
        public int GetLastKeyframeTime_Wasatch(string deviceId, out long changeInPos100NS)
        {
            Graph graph = Find(deviceId);
            changeInPos100NS = graph.Frames == null ? 0 : -(graph.Position % Frames.FrameLength.Ticks);
            return S_OK;
        }

        public int ExtractThumbnailFromMp4File(string filePath, int destinationQuality, out object thumbnail)
        {
            List<byte[]> frames = File.Exists(filePath) ? Frames.Split(File.ReadAllBytes(filePath)) : new List<byte[]>();
            thumbnail = null;
            if (frames.Count == 0)
            {
                return E_FAIL;
            }
            using (Bitmap first = Frames.Decode(frames[0]))
            using (Bitmap small = new Bitmap(first, 160, 120))
            {
                thumbnail = new Sample(Frames.Jpeg(small, destinationQuality)).Com;
            }
            return S_OK;
        }
        #endregion
    }
}
