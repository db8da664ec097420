/*
 * Shows a camera's full sensor view as a thumbnail, outlines the current pan/tilt/zoom window,
 * darkens the area outside it, and lets the user move or resize the window by mouse, wheel, keys
 * or public commands. SetPtz loads a camera's limits and position. Every later change goes through
 * SetPtzPreviewPosition, which clips the rectangle to the sensor limits, maps it to control pixels
 * and restarts a one-shot timer; when that timer expires, PtzPreviewPositionChanged is raised with
 * the rounded position. A second one-shot timer captures a fresh thumbnail from the camera shortly
 * after a camera is set, then hourly. The thumbnail bitmap is shared between timer threads and
 * painting under one lock, and repaints from other threads are posted to the owner's UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.PanTiltZoom
{
	public class PtzWindowlessPtzEditAndPreview : Controls.Windowless.WindowlessControl
	{
		/// <summary>
		/// Delays in milliseconds between the last change and the position-changed event, chosen
		/// per kind of change, so a burst of moves produces one event.
		/// </summary>
		private const int _ptzCommitTransitionStopDrag = 1000;
		private const int _ptzCommitTransitionNudge = 500;
		private const int _ptzCommitTransitionRecenter = 1000;
		private const int _ptzCommitTransitionZoom = 500;
		private const int _ptzUpdateThumbnailReposition = 1000;
		/// <summary>
		/// Besides the first thumbnail delay, this is also the minimum interval both timers accept.
		/// </summary>
		private const int _ptzUpdateThumbnailSelectCamera = 10;
		/// <summary>
		/// One hour in milliseconds; the thumbnail timer uses it to reschedule itself after each
		/// capture.
		/// </summary>
		private const double _ptzUpdateThumbnailRepeat = 3600000;

		/// <summary>
		/// Black at alpha 170 of 255, painted over everything outside the PTZ window so the
		/// selected area stands out.
		/// </summary>
		private static Color _alphaColor = Color.FromArgb(170, 0, 0, 0);

		private Region m_alphaRegion;
		private Brush m_alphaBrush;
		private bool m_draggingPtzPreview;

		private ICamera m_currentCamera;
		private RectangleF m_homePtzPosition;
		private RectangleF m_sessionStartPtzPosition;
		private RectangleF m_currentPtzPosition;
		/// <summary>
		/// The current PTZ rectangle in control pixels, used for painting, hit tests and the
		/// thumbnail rectangle; it must be recomputed whenever the position or the scale factor
		/// changes.
		/// </summary>
		private RectangleF m_currentPtzScaledAndPositioned;
		private RectangleF m_maxZoomOutPtz;
		private SizeF m_maxZoomInPtzSize;
		/// <summary>
		/// PTZ units per control pixel, e.g. 1920 units over a 480-pixel-wide control gives 4.
		/// </summary>
		private float m_ptzScaleFactor;
		private SizeF m_ptzZoomStep;
		private Bitmap m_currentPtzPreviewImage;
		private RectangleF m_currentPtzPreviewImageRect;
		private System.Timers.Timer m_previewChangedTimer;
		private System.Timers.Timer m_updateThumbnailTimer;

		private Bitmap m_backgroundImage;

		private RectangleF m_clientRect = new RectangleF(0, 0, 0, 0);
		/// <summary>
		/// Position and mouse point at drag start; each drag move is measured from these, and
		/// Escape restores the position.
		/// </summary>
		private RectangleF m_dragStartPtz = Rectangle.Empty;
		private Point m_dragStartPtzPoint = new Point(-1, -1);
		private Pen m_currentPtzOutlinePen = new Pen(C.Color_CalbeliaTealAccent);
		/// <summary>
		/// Guards the preview bitmap and its timestamp against timer threads and Paint working on
		/// it at the same time.
		/// </summary>
		private object m_currentPtzPreviewImageLock = new object();
		/// <summary>
		/// MinValue after a clear, so any capture finished later counts as newer.
		/// </summary>
		private DateTime m_currentPtzPreviewImageLastModified = DateTime.MinValue;

		public PtzWindowlessPtzEditAndPreview(PtzControls owner)
			: base(owner)
		{
			m_alphaRegion = new Region();
			m_alphaBrush = new SolidBrush(_alphaColor);
			m_previewChangedTimer = new System.Timers.Timer();
			// With no synchronizing object, Elapsed runs on a thread-pool thread rather than the
			// UI thread.
			m_previewChangedTimer.SynchronizingObject = null;
			m_previewChangedTimer.Interval = 150;
			// One-shot: each Start schedules exactly one Elapsed, so restarting the timer
			// debounces changes.
			m_previewChangedTimer.AutoReset = false;
			m_previewChangedTimer.Elapsed += new System.Timers.ElapsedEventHandler(PreviewChangedTimer_Elapsed);
			m_updateThumbnailTimer = new System.Timers.Timer();
			m_updateThumbnailTimer.SynchronizingObject = null;
			m_updateThumbnailTimer.AutoReset = false;
			m_updateThumbnailTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateThumbnailTimer_Elapsed);
		}

		public event EventHandler<PtzPreviewPositionChangedEventArgs> PtzPreviewPositionChanged;

		#region --  Public properties & methods --

		public Bitmap BackgroundImage
		{
			get { return m_backgroundImage; }
			set { m_backgroundImage = value; }
		}

		public void ClearPreviewImage()
		{
			lock (m_currentPtzPreviewImageLock)
			{
				m_currentPtzPreviewImage.TryDispose();
				m_currentPtzPreviewImage = null;
				m_currentPtzPreviewImageLastModified = DateTime.MinValue;
				// BeginInvoke needs a live window handle, so the repaint is posted only when the
				// owner has one.
				if (Owner != null && !Owner.IsDisposed && Owner.IsHandleCreated)
				{
					Owner.BeginInvoke(new MethodInvoker(Invalidate));
				}
			}
		}

		public void SetPreviewImage(Image image, RectangleF imageRect)
		{
			lock (m_currentPtzPreviewImageLock)
			{
				// A same-size image is copied into a new bitmap, so the caller keeps ownership of
				// image and may dispose it afterwards.
				if (Size == image.Size)
				{
					m_currentPtzPreviewImage.TryDispose();
					m_currentPtzPreviewImage = new Bitmap(image);
				}
				else
				{
					// For other sizes the image is scaled into the existing bitmap rather than
					// replacing it.
					using (Graphics graphics = Graphics.FromImage(m_currentPtzPreviewImage))
					{
						graphics.DrawImage(image, new Rectangle(Point.Empty, this.Size), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
					}
				}
				m_currentPtzPreviewImageLastModified = DateTime.Now;
				m_currentPtzPreviewImageRect = imageRect;
				if (Owner != null && !Owner.IsDisposed && Owner.IsHandleCreated)
				{
					Owner.BeginInvoke(new MethodInvoker(Invalidate));
				}
			}
		}

		/// <summary>
		/// Stopping before Start means repeated calls push the capture back; requests under 10 ms
		/// are raised to 10 ms.
		/// </summary>
		public void QueueUpdateThumbnail(int updateTimeout)
		{
			m_updateThumbnailTimer.Stop();
			m_updateThumbnailTimer.Interval = updateTimeout < _ptzUpdateThumbnailSelectCamera ? _ptzUpdateThumbnailSelectCamera : updateTimeout;
			m_updateThumbnailTimer.Start();
		}

		public void SetPtz(Ptz ptz)
		{
			// Only a camera change resets the undo baseline and drops the old thumbnail; the
			// limits below are reloaded on every call.
			if (m_currentCamera != ptz.Camera)
			{
				m_currentCamera = ptz.Camera;
				m_sessionStartPtzPosition = (RectangleF)ptz.CurrentPosition;
				ClearPreviewImage();
			}
			m_homePtzPosition = (RectangleF)ptz.HomePosition;
			m_maxZoomOutPtz = new RectangleF(0, 0, ptz.MaxZoomOut.Width, ptz.MaxZoomOut.Height);
			m_maxZoomInPtzSize = (SizeF)ptz.MaxZoomIn;
			m_ptzScaleFactor = (float)m_maxZoomOutPtz.Width / (float)Width;
			// One zoom step is an eighth of the full range, in PTZ units. For example, 1920 / 8
			// = 240 units. Zoom in and out each inflate by half a step on every side.
			m_ptzZoomStep = new SizeF((float)m_maxZoomOutPtz.Width / 8.0f, (float)m_maxZoomOutPtz.Height / 8.0f);
			// A delay of 0 is raised to the 10 ms minimum by QueuePtzChanged.
			SetPtzPreviewPosition((RectangleF)ptz.CurrentPosition, 0);
			QueueUpdateThumbnail(_ptzUpdateThumbnailSelectCamera);
			Invalidate();
		}

		public void SetPtzPreviewPosition(RectangleF propsedPtz)
		{
			SetPtzPreviewPosition(propsedPtz, _ptzUpdateThumbnailSelectCamera);
		}

		private void SetPtzPreviewPosition(RectangleF propsedPtz, int eventDelayMs)
		{
			// The first comparison skips clipping for an unchanged request. The second drops
			// requests that clipping maps back onto the current position, such as nudging against
			// an edge, so no event fires for them.
			if (m_currentPtzPosition != propsedPtz)
			{
				RectangleF newPtzPosition = ClipPtzPosition(propsedPtz);
				if (m_currentPtzPosition != newPtzPosition)
				{
					CancelPendingPtzChanged();
					m_currentPtzPosition = newPtzPosition;
					// PTZ units are divided by the scale factor and offset by the client origin,
					// e.g. X 800 at scale 4 with client left 1 gives pixel 201.
					m_currentPtzScaledAndPositioned = new RectangleF(m_clientRect.Left + m_currentPtzPosition.X / m_ptzScaleFactor, m_clientRect.Top + m_currentPtzPosition.Y / m_ptzScaleFactor, m_currentPtzPosition.Width / m_ptzScaleFactor, m_currentPtzPosition.Height / m_ptzScaleFactor);
					Invalidate();
					QueuePtzChanged(eventDelayMs);
				}
			}
		}

		private void QueuePtzChanged(int updateTimeout)
		{
			m_previewChangedTimer.Stop();
			// The interval is clamped to at least 10 ms, and the restart discards any pending
			// expiry.
			m_previewChangedTimer.Interval = updateTimeout < _ptzUpdateThumbnailSelectCamera ? _ptzUpdateThumbnailSelectCamera : updateTimeout;
			m_previewChangedTimer.Start();
		}

		private void CancelPendingPtzChanged()
		{
			m_previewChangedTimer.Stop();
		}

		private void PreviewChangedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The position is rounded to whole PTZ units before the event args are built.
			EventHelper.FireEventSync(PtzPreviewPositionChanged, this, new PtzPreviewPositionChangedEventArgs(Rectangle.Round(m_currentPtzPosition)), G.WerksEventLog);
		}

		private void UpdateThumbnailTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			SyriRenCultureManager.SetThreadCulture();
			if (Enabled && Owner != null && !Owner.IsDisposed && Owner.IsHandleCreated && Owner.Visible && m_currentCamera != null)
			{
				{
					// The camera and the time are taken before the capture, so a result can be
					// dropped if the camera changed or a newer image was set while capturing.
					var currentCamera = m_currentCamera;
					var changedTime = DateTime.Now;
					var image = m_currentCamera.CaptureFullSensorLiveImage(Size, 70);
					if (image != null)
					{
						if (currentCamera == m_currentCamera && changedTime > m_currentPtzPreviewImageLastModified)
						{
							if (image.Size == Size)
							{
								SetPreviewImage(image, m_currentPtzScaledAndPositioned);
							}
							else
							{
								// A capture of another size is shrunk to the control size before
								// it is stored.
								var newImage = image.GetThumbnailImage(this.Width, this.Height, () => false, IntPtr.Zero);
								SetPreviewImage(newImage, m_currentPtzScaledAndPositioned);
							}
						}
						// The captured image can be disposed here because SetPreviewImage copies
						// or redraws it.
						image.Dispose();
					}
				}
			}
			// The hourly reschedule runs even when no capture was made.
			m_updateThumbnailTimer.Stop();
			m_updateThumbnailTimer.Interval = _ptzUpdateThumbnailRepeat;
			m_updateThumbnailTimer.Start();
		}

		/// <summary>
		/// Fits a proposed rectangle inside the sensor range. Oversize rectangles become the full
		/// range at the origin. Undersize ones grow to the max zoom-in size around their centre,
		/// e.g. 400x225 at (100,100) with a 480x270 minimum becomes 480x270 at (60,77.5). The
		/// rectangle is then shifted back inside each edge in turn.
		/// </summary>
		private RectangleF ClipPtzPosition(RectangleF proposedPtzPosition)
		{
			RectangleF actualPtzPosition = proposedPtzPosition;
			bool sizeWontFit = actualPtzPosition.Size.Width > m_maxZoomOutPtz.Width || actualPtzPosition.Size.Height > m_maxZoomOutPtz.Height;
			if (sizeWontFit)
			{
				actualPtzPosition.Location = new Point(0, 0);
				actualPtzPosition.Size = m_maxZoomOutPtz.Size;
			}
			else
			{
				bool sizeIllegal = actualPtzPosition.Size.Width < m_maxZoomInPtzSize.Width || actualPtzPosition.Size.Height < m_maxZoomInPtzSize.Height;
				if (sizeIllegal)
				{
					actualPtzPosition.Offset((actualPtzPosition.Size.Width - m_maxZoomInPtzSize.Width) / 2, (actualPtzPosition.Size.Height - m_maxZoomInPtzSize.Height) / 2);
					actualPtzPosition.Size = m_maxZoomInPtzSize;
				}
			}
			if (actualPtzPosition.Left < m_maxZoomOutPtz.Left)
			{
				actualPtzPosition.Offset(m_maxZoomOutPtz.Left - actualPtzPosition.Left, 0);
			}
			if (actualPtzPosition.Right > m_maxZoomOutPtz.Right)
			{
				actualPtzPosition.Offset(m_maxZoomOutPtz.Right - actualPtzPosition.Right, 0);
			}
			if (actualPtzPosition.Top < m_maxZoomOutPtz.Top)
			{
				actualPtzPosition.Offset(0, m_maxZoomOutPtz.Top - actualPtzPosition.Top);
			}
			if (actualPtzPosition.Bottom > m_maxZoomOutPtz.Bottom)
			{
				actualPtzPosition.Offset(0, m_maxZoomOutPtz.Bottom - actualPtzPosition.Bottom);
			}
			// Intersect trims whatever the shifts could not bring inside the range.
			actualPtzPosition.Intersect(m_maxZoomOutPtz);
			return actualPtzPosition;
		}

		public bool CanNudgeLeft
		{
			get { return Enabled && m_currentPtzPosition.Left > m_maxZoomOutPtz.Left; }
		}

		public bool CanNudgeRight
		{
			get { return Enabled && m_currentPtzPosition.Right < m_maxZoomOutPtz.Right; }
		}

		public bool CanNudgeUp
		{
			get { return Enabled && m_currentPtzPosition.Top > m_maxZoomOutPtz.Top; }
		}

		public bool CanNudgeDown
		{
			get { return Enabled && m_currentPtzPosition.Bottom < m_maxZoomOutPtz.Bottom; }
		}

		public bool CanZoomIn
		{
			// The zoom limits compare widths only.
			get { return Enabled && m_currentPtzPosition.Width > m_maxZoomInPtzSize.Width; }
		}

		public bool CanZoomOut
		{
			get { return Enabled && m_currentPtzPosition.Width < m_maxZoomOutPtz.Width; }
		}

		public bool CanGoToHome
		{
			get { return Enabled && m_homePtzPosition != m_currentPtzPosition; }
		}

		public void GoToHome()
		{
			SetPtzPreviewPosition(m_homePtzPosition, _ptzCommitTransitionRecenter);
		}

		public bool CanUndoSession
		{
			get { return Enabled && m_sessionStartPtzPosition != m_currentPtzPosition; }
		}

		public void UndoSession()
		{
			SetPtzPreviewPosition(m_sessionStartPtzPosition, _ptzCommitTransitionRecenter);
		}

		public void PerformPtzRepositionButtonAction(PtzWindowlessRepositionButton repositionButton)
		{
			if (Enabled && repositionButton != null)
			{
				Size offset = repositionButton.RepositionOffsetUnscaled;
				// The button's pixel offset is converted to PTZ units with the scale factor; the
				// result is rounded to whole units.
				RectangleF proposedPtz = new RectangleF(new PointF(m_currentPtzPosition.Left + offset.Width * m_ptzScaleFactor, m_currentPtzPosition.Top + offset.Height * m_ptzScaleFactor), m_currentPtzPosition.Size);
				SetPtzPreviewPosition(Rectangle.Round(proposedPtz), _ptzCommitTransitionNudge);
			}
		}

		public void PerformPtzRepositionMaxAction(ArrowDirection direction)
		{
			if (Enabled)
			{
				PointF offsetPoint = new PointF(0, 0);
				// Each direction moves the window flush against that sensor edge and keeps the
				// other coordinate; any other value leaves the point at (0,0), the top-left
				// corner.
				switch (direction)
				{
					case ArrowDirection.Left:
						offsetPoint = new PointF(0, m_currentPtzPosition.Top);
						break;
					case ArrowDirection.Right:
						offsetPoint = new PointF(m_maxZoomOutPtz.Right - m_currentPtzPosition.Width, m_currentPtzPosition.Top);
						break;
					case ArrowDirection.Up:
						offsetPoint = new PointF(m_currentPtzPosition.Left, 0);
						break;
					case ArrowDirection.Down:
						offsetPoint = new PointF(m_currentPtzPosition.Left, m_maxZoomOutPtz.Bottom - m_currentPtzPosition.Height);
						break;
					default:
						break;
				}
				RectangleF offsetRect = new RectangleF(offsetPoint, m_currentPtzPosition.Size);
				SetPtzPreviewPosition(offsetRect, _ptzCommitTransitionNudge);
			}
		}

		public void PerformPtzZoomInStep()
		{
			if (Enabled)
			{
				// The window shrinks by half a zoom step on each side around its centre, e.g. 1920
				// wide with a 240 step becomes 1680.
				var zoomInPtz = RectangleF.Inflate(m_currentPtzPosition, -m_ptzZoomStep.Width / 2, -m_ptzZoomStep.Height / 2);
				SetPtzPreviewPosition(zoomInPtz, _ptzCommitTransitionZoom);
			}
		}

		public void PerformPtzZoomOutStep()
		{
			if (Enabled)
			{
				var zoomOutPtz = RectangleF.Inflate(m_currentPtzPosition, m_ptzZoomStep.Width / 2, m_ptzZoomStep.Height / 2);
				SetPtzPreviewPosition(zoomOutPtz, _ptzCommitTransitionZoom);
			}
		}

		public void PerformPtzSetZoomRangePercent(float zoomRangePercent)
		{
			if (Enabled)
			{
				// 0 percent maps to the full width and 1 to the max zoom-in width, e.g. 1920 -
				// (1920 - 480) * 0.5 = 1200.
				int zoomRangePixel = (int)Math.Round((float)(m_maxZoomOutPtz.Width - (m_maxZoomOutPtz.Width - m_maxZoomInPtzSize.Width) * zoomRangePercent));
				// Clearing the lowest bit makes the width even, e.g. 1201 becomes 1200.
				zoomRangePixel = ((zoomRangePixel >> 1) << 1);
				// The height keeps the full-range aspect ratio, e.g. 1080 * 1200 / 1920 = 675, and
				// the inflate below resizes around the current centre.
				float zoomRangePixelVert = (m_maxZoomOutPtz.Height * zoomRangePixel) / m_maxZoomOutPtz.Width;
				var zoomToRangePtz = RectangleF.Inflate(m_currentPtzPosition, (zoomRangePixel - m_currentPtzPosition.Width) / 2, (zoomRangePixelVert - m_currentPtzPosition.Height) / 2);
				SetPtzPreviewPosition(zoomToRangePtz, _ptzCommitTransitionZoom);
			}
		}
		#endregion

		#region -- Paint Functions --

		public override void PaintBackground(Graphics graphics)
		{
			if (Visible)
			{
				if (m_backgroundImage != null)
				{
					// The background image is stretched over the whole bounds.
					graphics.DrawImage(m_backgroundImage, Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
				}
				else
				{
					using (SolidBrush brush = new SolidBrush(C.Color_CalbeliaGray1))
					{
						graphics.FillRectangle(brush, this.Bounds);
					}
					Rectangle rect = Bounds;
					graphics.DrawLine(Pens.Black, rect.Left, rect.Top, rect.Right - 1, rect.Top);
					graphics.DrawLine(Pens.White, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
					graphics.DrawLine(Pens.Black, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
					graphics.DrawLine(Pens.White, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
				}
			}
		}

		public override void Paint(Graphics graphics)
		{
			if (Visible)
			{
				if (Enabled)
				{
					Rectangle previewRect = Rectangle.Empty;
					// Before a position is set the rectangle has no size, and previewRect stays
					// empty, so the whole control is darkened.
					if (m_currentPtzScaledAndPositioned.Width > 0.0f && m_currentPtzScaledAndPositioned.Height > 0.0f)
					{
						// One pixel is taken off the width and height so the outline drawn by
						// DrawRectangle stays inside the window.
						previewRect = new Rectangle((int)Math.Round(m_currentPtzScaledAndPositioned.X), (int)Math.Round(m_currentPtzScaledAndPositioned.Y), (int)Math.Truncate(m_currentPtzScaledAndPositioned.Width) - 1, (int)Math.Truncate(m_currentPtzScaledAndPositioned.Height) - 1);
					}
					bool lockTaken = false;
					try
					{
						// Monitor.Enter with lockTaken makes sure the finally block releases the
						// lock only when it was acquired.
						System.Threading.Monitor.Enter(m_currentPtzPreviewImageLock, ref lockTaken);
						m_alphaRegion.MakeInfinite();
						m_alphaRegion.Intersect(this.Bounds);
						m_alphaRegion.Exclude(previewRect);
						// The thumbnail is drawn only when some part of the bounds lies inside the
						// clip; the darkening is filled over it afterwards.
						if (m_currentPtzPreviewImage != null && graphics.Clip.IsVisible(Bounds))
						{
							graphics.DrawImage(m_currentPtzPreviewImage, this.Bounds);
						}
						graphics.FillRegion(m_alphaBrush, m_alphaRegion);
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(m_currentPtzPreviewImageLock);
						}
					}
					graphics.DrawRectangle(m_currentPtzOutlinePen, previewRect);
				}
				else
				{
					// While disabled, a centred message is drawn instead of the preview.
					StringFormat sf = new StringFormat(StringFormat.GenericDefault);
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.Word;

					RectangleF stringRect = RectangleF.FromLTRB(m_clientRect.Left + 2, m_clientRect.Top + 2, m_clientRect.Right - 2, m_clientRect.Bottom - 2);

					using (SolidBrush brush = new SolidBrush(Color.White))
						graphics.DrawString(PtzControlResources.PtzPreviewNoCameraSelected, Owner.Font, brush, stringRect, sf);
				}
			}
		}
		#endregion

		#region -- Events --

		protected override void OnEnabledChanged(bool newValue)
		{
			base.OnEnabledChanged(newValue);
			m_updateThumbnailTimer.Stop();
			// Enabling starts the hourly thumbnail refresh; disabling only stops it and sets a
			// tooltip explaining the inactive state.
			if (newValue)
			{
				m_updateThumbnailTimer.Interval = _ptzUpdateThumbnailRepeat;
				m_updateThumbnailTimer.Start();
			}
			ToolTipText = newValue ? null : PtzControlResources.PtzToolTip_EditAndPreview_NotActive;
		}

		public override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		public override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving the control ends a drag as if the button were released, and the last
			// position is committed after the stop-drag delay.
			if (m_draggingPtzPreview)
			{
				m_draggingPtzPreview = false;
				Owner.ReleaseCapture(this);
				QueuePtzChanged(_ptzCommitTransitionStopDrag);
			}
			Owner.Cursor = Cursors.Arrow;
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (Enabled)
			{
				// A click outside the window first centres the window on the click, e.g. at scale
				// 4 a click at client (200,100) with a 120x67.5 window gives (140,66.25) pixels,
				// which is (560,265) PTZ units.
				if (!m_currentPtzScaledAndPositioned.Contains(e.Location))
				{
					PointF offsetModified = new PointF(e.Location.X - m_clientRect.Left - m_currentPtzScaledAndPositioned.Width / 2, e.Location.Y - m_clientRect.Top - m_currentPtzScaledAndPositioned.Height / 2);
					SetPtzPreviewPosition(new RectangleF(new PointF(offsetModified.X * m_ptzScaleFactor, offsetModified.Y * m_ptzScaleFactor), m_currentPtzPosition.Size), _ptzCommitTransitionStopDrag);
				}
				// The drag starts from the clipped position just set, and capture keeps mouse
				// events coming while the pointer is outside the control.
				m_draggingPtzPreview = true;
				m_dragStartPtz = m_currentPtzPosition;
				m_dragStartPtzPoint = e.Location;
				Owner.Cursor = Cursors.SizeAll;
				Owner.SetCapture(this);
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_draggingPtzPreview)
			{
				m_draggingPtzPreview = false;
				Owner.ReleaseCapture(this);
				QueuePtzChanged(_ptzCommitTransitionStopDrag);
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!Enabled)
			{
				Owner.Cursor = Cursors.Arrow;
			}
			else if (m_draggingPtzPreview)
			{
				// Each move is measured from the drag start, not the last move, so clipping at an
				// edge does not build up error; each move also restarts the one-second commit
				// delay.
				SetPtzPreviewPosition(new RectangleF(new PointF(m_dragStartPtz.Left + ((e.Location.X - m_dragStartPtzPoint.X) * m_ptzScaleFactor), m_dragStartPtz.Top + ((e.Location.Y - m_dragStartPtzPoint.Y) * m_ptzScaleFactor)), m_dragStartPtz.Size), _ptzCommitTransitionStopDrag);
			}
			else if (Owner.RectangleToScreen(Rectangle.Round(m_currentPtzScaledAndPositioned)).Contains(Cursor.Position))
			{
				// The cursor shows a move cursor over the window and a hand elsewhere, since
				// clicking there recentres.
				Owner.Cursor = Cursors.SizeAll;
			}
			else
			{
				Owner.Cursor = Cursors.Hand;
			}
		}

		public override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			// Capture was lost without a button release, so the drag ends and its position is
			// committed; the cursor is then chosen from the pointer's screen position.
			if (m_draggingPtzPreview)
			{
				m_draggingPtzPreview = false;
				QueuePtzChanged(_ptzCommitTransitionStopDrag);
				Rectangle previewRect = Owner.RectangleToScreen(Rectangle.Round(m_currentPtzScaledAndPositioned));
				if (previewRect.Contains(Cursor.Position))
				{
					Owner.Cursor = Cursors.SizeAll;
				}
				else if (Owner.RectangleToScreen(Rectangle.Round(m_clientRect)).Contains(Cursor.Position))
				{
					Owner.Cursor = Cursors.Hand;
				}
				else
				{
					Owner.Cursor = Cursors.Arrow;
				}
			}
		}

		public override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (Enabled)
			{
				// A positive wheel delta calls the zoom-out step; any other delta calls the
				// zoom-in step.
				if (e.Delta > 0)
				{
					PerformPtzZoomOutStep();
				}
				else
				{
					PerformPtzZoomInStep();
				}
			}
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.KeyCode)
			{
				case Keys.Escape: // Cancel dragging
					// Escape puts the window back where the drag started, and that position is
					// committed after the stop-drag delay.
					if (m_draggingPtzPreview)
					{
						m_draggingPtzPreview = false;
						Owner.ReleaseCapture(this);
						SetPtzPreviewPosition(m_dragStartPtz, _ptzCommitTransitionStopDrag);
						Rectangle previewRect = Owner.RectangleToScreen(Rectangle.Round(m_currentPtzScaledAndPositioned));
						if (previewRect.Contains(Cursor.Position))
						{
							Owner.Cursor = Cursors.SizeAll;
						}
						else if (Owner.RectangleToScreen(Rectangle.Round(m_clientRect)).Contains(Cursor.Position))
						{
							Owner.Cursor = Cursors.Hand;
						}
						else
						{
							Owner.Cursor = Cursors.Arrow;
						}
					}
					break;
				// Plus widens the window by a step and minus narrows it.
				case Keys.Add:
				case Keys.Oemplus:
					{
						PerformPtzZoomOutStep();
					}
					break;
				case Keys.Subtract:
				case Keys.OemMinus:
					{
						PerformPtzZoomInStep();
					}
					break;
				// Multiply jumps to the widest view and Divide to the narrowest.
				case Keys.Multiply:
					{
						PerformPtzSetZoomRangePercent(0.0f);
					}
					break;
				case Keys.Divide:
					{
						PerformPtzSetZoomRangePercent(1.0f);
					}
					break;
				// Home, End, PageUp and PageDown move the window flush against the left, right,
				// top and bottom edges.
				case Keys.Home:
					{
						PerformPtzRepositionMaxAction(ArrowDirection.Left);
					}
					break;
				case Keys.End:
					{
						PerformPtzRepositionMaxAction(ArrowDirection.Right);
					}
					break;
				case Keys.PageUp:
					{
						PerformPtzRepositionMaxAction(ArrowDirection.Up);
					}
					break;
				case Keys.PageDown:
					{
						PerformPtzRepositionMaxAction(ArrowDirection.Down);
					}
					break;
			}
		}

		protected override void SetBounds(Rectangle value)
		{
			base.SetBounds(value);
			// The client area is inset one pixel on each side, inside the border that
			// PaintBackground draws.
			m_clientRect = Rectangle.FromLTRB(value.Left + 1, value.Top + 1, value.Right - 1, value.Bottom - 1);
			// The scale factor and the pixel mapping are recomputed for the new width.
			m_ptzScaleFactor = (float)m_maxZoomOutPtz.Width / (float)value.Width;
			m_currentPtzScaledAndPositioned = new RectangleF(m_clientRect.Left + m_currentPtzPosition.X / m_ptzScaleFactor, m_clientRect.Top + m_currentPtzPosition.Y / m_ptzScaleFactor, m_currentPtzPosition.Width / m_ptzScaleFactor, m_currentPtzPosition.Height / m_ptzScaleFactor);
		}

		/// <summary>
		/// Carries the new PTZ window in whole sensor units.
		/// </summary>
		public class PtzPreviewPositionChangedEventArgs : EventArgs
		{
			private Rectangle m_newPtzPosition;

			public PtzPreviewPositionChangedEventArgs(Rectangle newPtzPosition)
			{
				m_newPtzPosition = newPtzPosition;
			}

			public Rectangle NewPtzPosition { get { return m_newPtzPosition; } }
		}
		#endregion
	}
}
