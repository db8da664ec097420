/*
 * Hosts a timeline that shows camera rows against a zoomable time axis, with a draggable playback
 * cursor, date and time labels, left and right scrollers and a playback toggle for each camera.
 * The TimeLine model owns times, zoom, viewport, cameras and the cursor, and reports positions
 * relative to the time area's left edge. This control turns those positions into client pixels and
 * rebuilds labels and cursor bounds after the model or the layout changes. Layout runs OnLayout,
 * then UpdateGridSize, then SetGridRect, which caches the rectangles used by painting, hit testing
 * and the cursor clamp. While the control is visible, a 100 ms timer follows the playback time and
 * throttles CursorTimeChanged. Camera manager and video file manager events are attached when the
 * model reports that those properties changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.TimeLine
{
	/// <summary>
	/// Passes itself to the row grid in both constructor positions, so the grid can reach both the
	/// host and the ITimeLineContentProvider members near the end of the class: time points,
	/// visible segments, camera counts and segment rectangles.
	/// </summary>
	public class TimeLineControl : WindowlessHost, ITimeLineContentProvider
	{
		#region Constants
		
		/// <summary>
		/// Timer period in milliseconds. The tick handler publishes cursor changes only on every
		/// fourth tick, so at most once per 400 ms.
		/// </summary>
		private const int _updateTimerInterval = 100;

		/// <summary>
		/// Used only as a plain pixel amount. It is subtracted from the minimum control width and
		/// from the inner gradient box height.
		/// </summary>
		private const int _initialColumnCount = 10;
		/// <summary>
		/// Row bounds for the grid: fewer than 6 cameras still get 6 rows through GetGridRowsCount,
		/// and MaximumSize caps the height at 16 rows.
		/// </summary>
		private const int MinimumGridRowsCount = 6;
		private const int MaximumGridRowsCount = 16;

		#endregion

		#region Family Variables

		/// <summary>
		/// Number of date label, time label and day divider triples that currently exist.
		/// RecalculateColumnCount keeps all three lists at this length.
		/// </summary>
		private int _columnCount;
		private static long _ticksPerSec = C.s64_100NS_Per_Second;
		#endregion

		#region Model

		/// <summary>
		/// Source of time, zoom, viewport, cursor and camera data. Pixel positions it takes and
		/// returns are relative to _timeRect.Left.
		/// </summary>
		private readonly TimeLine m_model;

		#endregion

		#region UI - Timeline Area

		/// <summary>
		/// Grid area in client coordinates, header included. Change it only through SetGridRect, so
		/// the derived fields below stay in step with it.
		/// </summary>
		private Rectangle _gridRect;
		private int _gridMinX;
		private int _gridMaxX;
		/// <summary>
		/// Half the cursor width, set once in the constructor. The clamp limits keep the cursor
		/// center at least this far inside the grid edges.
		/// </summary>
		private int _cursorMid;
		private int _cursorMin;
		private int _cursorMax;

		/// <summary>
		/// Part of the grid below the header, where the camera rows are drawn. Its Left is the
		/// origin for every model position.
		/// </summary>
		private Rectangle _timeRect;
		private Rectangle _gridHeaderRect;
		/// <summary>
		/// True between BeginDrag and EndDrag. While it is set, mouse moves drive the cursor
		/// instead of the thumbnail popup.
		/// </summary>
		private bool m_draggingCursor;
		private Point m_dragStartPoint;
		private System.Windows.Forms.Timer m_updateTimer;
		/// <summary>
		/// Set by the model's CursorTimeChanged event and cleared when the timer forwards it.
		/// Several changes inside one throttle window therefore produce a single public event.
		/// </summary>
		private bool m_cursorTimeChanged;

		#endregion

		#region Windowless UI Elements

		private Font m_dateFont = new Font("Arial", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte) (0)));
		private Font m_timeFont = new Font("Arial", 7, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte) (0)));
		
		private ScaleLabel m_scaleLabel;
		private ScaleSlider m_scaleSlider;
		private TimeLineCursor m_cursor;

		/// <summary>
		/// Clicking either scroller moves the viewport. During a cursor drag, CheckAutoScroll also
		/// drives their repeat.
		/// </summary>
		private Scroller m_leftScroller;
		private Scroller m_rightScroller;

		/// <summary>
		/// Index i in both lists is grid row i, whose camera number is i + 1. RefreshCameraControls
		/// grows and shrinks the two lists together.
		/// </summary>
		private readonly List<CameraLabel> m_camLabels = new List<CameraLabel>(10);
		private readonly List<CameraButton> m_camButtons = new List<CameraButton>(10);
		
		#endregion

		#region Dividers & labels

		/// <summary>
		/// Parallel lists with one entry per column. Entry i is placed on the model's reference
		/// point i.
		/// </summary>
		private readonly List<DayDivider> m_dayDividers = new List<DayDivider>(20);
		private readonly List<TimeLabel> m_timeLabels = new List<TimeLabel>(20);
		private readonly List<DateLabel> m_dateLabels = new List<DateLabel>(20);

		#endregion

		#region Gradient variables

		/// <summary>
		/// Factors give the share of the end color at each position along the inner box's
		/// horizontal gradient. For example, at 60% of the width the fill is entirely the end
		/// color, and at 95% it is only 20% of it.
		/// </summary>
		private readonly Blend m_gradientBlend = new Blend
		{
			Positions = new[] { 0.0f, 0.05f, 0.10f, 0.6f, 0.95f, 1.0f },
			Factors = new[] { 0.6f, 0.4f, 0.7f, 1.0f, 0.2f, 0.6f },
		};

		#endregion

		private Color m_normalGridBackgroundColor;
		private Color m_errorGridBackgroundColor;
		/// <summary>
		/// Switches between the normal and error colors whenever VideoDirectoryError changes.
		/// </summary>
		private Color m_gridBackgroundColor;
		private bool m_videoDirectoryError;

		/// <summary>
		/// Borderless popup that shows the hovered segment's thumbnail. Its Tag holds that segment,
		/// so moving over the same segment leaves the popup open.
		/// </summary>
		private Form m_thumbnailView;
		private TimeLineGridControl m_scrollableArea;
		private TimeLineItemsSizeProvider m_sizer;

		/// <summary>
		/// Counts timer ticks since the control last became visible. Only the value modulo 4 is
		/// used.
		/// </summary>
		private long m_tickCount;
		/// <summary>
		/// Last playback time read from the model, as a file time. A tick moves the cursor only
		/// when this value changes.
		/// </summary>
		private long m_playbackTime;
		/// <summary>
		/// Control size at the previous layout. UpdateGridSize compares against it to decide which
		/// dimension changed.
		/// </summary>
		private Size m_lastStoredControlSize;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Order matters. The sizer must exist before the grid rectangle and the model, the model
		/// before the slider (which takes its step count from it), and the cursor before _cursorMid
		/// is read. The 618-pixel starting width only lasts until the first layout recomputes the
		/// grid from the control size.
		/// </summary>
		public TimeLineControl()
		{
			// Double buffering keeps the many partial Invalidate calls from flickering, and
			// ResizeRedraw repaints the whole control on resize.
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);

			m_sizer = TimeLineItemsSizeProvider.CreateInstance();
			_gridRect = new Rectangle(
				m_sizer.GridMarginLeft, 
				m_sizer.GridMarginTop, 
				618, 
				MinimumGridRowsCount * m_sizer.GridRowHeight);

			// Zoom levels run from 4 hours per column down to 5 seconds per column, all with the
			// same pixel width per column. The slider's index is assigned to the model's
			// ZoomLevelIndex.
			m_model = new TimeLine(_gridRect.Width, DateTime.Today, new [] 
			{
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromHours(4)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromHours(2)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromHours(1)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromMinutes(30)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromMinutes(10)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromMinutes(5)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromMinutes(2)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromMinutes(1)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromSeconds(30)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromSeconds(15)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromSeconds(10)),
				new Zoom(m_sizer.GridColumnWidth, TimeSpan.FromSeconds(5)),
			});
			m_scrollableArea = new TimeLineGridControl(this, this, new Padding(m_sizer.GridMarginLeft, 0, 0, 0), m_sizer.GridRowHeight);

			// Only sets a flag. The timer turns it into the throttled public event, so dragging
			// does not flood subscribers.
			m_model.CursorTimeChanged += (s, e) => this.m_cursorTimeChanged = true;
			
			// Uses the fixed width because the control has no real size yet. Through
			// UpdateViewport this also creates the first set of column labels before the other
			// windowless controls are added.
			UpdateGridWidth(_gridRect.Width);
			
			BackColor = C.Color_CalbeliaGray1;

			m_normalGridBackgroundColor = Color.White;
			m_errorGridBackgroundColor = Color.FromArgb(255, 243, 143, 144);
			m_gridBackgroundColor = m_normalGridBackgroundColor;

			InitializeWindowlessControls();
			// Subscribed after the windowless controls exist, because the handler rebuilds the
			// camera rows.
			m_model.PropertyChanged += OnModelPropertyValueChanged;

			// Computed once from the cursor's first width. SetGridRect reuses it for the clamp
			// limits after every resize.
			_cursorMid = m_cursor.Width / 2;
			_cursorMin = _gridMinX + _cursorMid;
			_cursorMax = _gridMaxX - _cursorMid;

			// Aligns the model with the slider's starting index before the first Rescale.
			m_model.ZoomLevelIndex = m_scaleSlider.ScaleIndex;
			// Starts disabled. OnVisibleChanged turns the timer on and off with visibility.
			m_updateTimer = new System.Windows.Forms.Timer { Interval = _updateTimerInterval, Enabled = false };
			m_updateTimer.Tick += updateTimer_Tick;

			// Leaves room for five columns. For example, margins of 100 and 20 with a 60-pixel
			// column give 100 + 300 + 20 - 10 = 410.
			int controlWidth = m_sizer.GridMarginLeft + (5 * m_sizer.GridColumnWidth) + m_sizer.GridMarginRight - _initialColumnCount;
			// The minimum and maximum heights fit 6 and 16 rows, plus the header and both margins.
			MinimumSize = new Size(
				controlWidth,
				m_sizer.GridMarginTop + m_sizer.GridHeaderHeight + MinimumGridRowsCount * m_sizer.GridRowHeight + m_sizer.GridMarginBottom);
			MaximumSize = new Size(
				10000,
				m_sizer.GridMarginTop + m_sizer.GridHeaderHeight + MaximumGridRowsCount * m_sizer.GridRowHeight + m_sizer.GridMarginBottom);

			// Keeps the row grid behind the cursor, labels and scrollers that are painted over it.
			m_scrollableArea.SendToBack();

			// Applies the zoom, sets the scale label text and runs the first full recalculation.
			this.Rescale();
		}

		/// <summary>
		/// Height that fits one row per camera, or six rows when there are fewer cameras. It is not
		/// capped by MaximumSize here.
		/// </summary>
		public int GetMaxHeightForCurrentCameras()
		{
			return m_sizer.GridMarginTop + m_sizer.GridHeaderHeight + this.GetGridRowsCount() * m_sizer.GridRowHeight + m_sizer.GridMarginBottom;
		}

		public int GetMinHeightForCurrentCameras()
		{
			return m_sizer.GridMarginTop + m_sizer.GridHeaderHeight + MinimumGridRowsCount * m_sizer.GridRowHeight + m_sizer.GridMarginBottom;
		}

		/// <summary>
		/// The slider receives one more step than the model's highest zoom index, so each zoom
		/// level has its own slider position.
		/// </summary>
		private void InitializeWindowlessControls()
		{
			WindowlessControls.AddRange(new WindowlessControl[]
			{
				m_scaleSlider = new ScaleSlider(this, m_model.ZoomLevelMax+1),
				m_scaleLabel = new ScaleLabel(this, m_scaleSlider),
				m_leftScroller = new Scroller(this, Scroller.Direction.Left),
				m_rightScroller = new Scroller(this, Scroller.Direction.Right),
				
				m_scrollableArea,
				m_cursor = new TimeLineCursor(this)
			});
			// Off before the first layout, whose outline would otherwise keep the scrollers' first
			// click areas.
			m_leftScroller.AutoOutline = false;
			m_rightScroller.AutoOutline = false;
			
			// Must follow the AddRange, because camera rows go into m_scrollableArea's own control
			// list and button layout needs that control.
			RefreshCameraControls();
			
			// Slider changes reach the model only through Rescale.
			m_scaleSlider.ScaleChanged += (s, e) => Rescale();
			m_leftScroller.Click += (s, e) => ScrollLeft();
			m_rightScroller.Click += (s, e) => ScrollRight();
			
			// Places the cursor from the current time area, and shows it only once it has bounds.
			LayoutCursor();
			m_cursor.Visible = true;
		}

		/// <summary>
		/// New dividers span the full grid height. LayoutGridPanel later sets their left edge and
		/// scaled width.
		/// </summary>
		private void AddNewDayDivider()
		{
			var dayDivider = new DayDivider(this);
			m_dayDividers.Add(dayDivider);
			WindowlessControls.Add(dayDivider);
			
			dayDivider.Size = new Size(dayDivider.Size.Width, _gridRect.Height);
		}

		private void AddNewTimeLabel()
		{
			var timeLabel = new TimeLabel(this) { Font = m_timeFont };
			m_timeLabels.Add(timeLabel);
			WindowlessControls.Add(timeLabel);
		}

		private void AddNewDateLabel()
		{
			var dateLabel = new DateLabel(this) { Font = m_dateFont };
			m_dateLabels.Add(dateLabel);
			WindowlessControls.Add(dateLabel);
		}

		/// <summary>
		/// The row index is the label's position in the list, read before adding. LayoutCameraLabel
		/// reads m_camButtons[0], so at least one button must already exist.
		/// </summary>
		private void AddNewCameraLabel()
		{
			var camLabel = new CameraLabel(m_scrollableArea);
			var index = m_camLabels.Count;
			m_camLabels.Add(camLabel);
			m_scrollableArea.WindowlessControls.Add(camLabel);
			LayoutCameraLabel(index);
		}

		/// <summary>
		/// Tag holds the 1-based camera number that camButton_Click sends to the model; index 0
		/// gets Tag 1. The starting tooltip is the disable-playback text, which camButton_Click
		/// uses for a checked button.
		/// </summary>
		private void AddNewCameraButton(int index)
		{
			var camButton = new CameraButton(m_scrollableArea)
			{
				Tag = index + 1,
				ToolTipText = Properties.Resources.TimeLine_Tooltip_DisablePlayback,
			};
			camButton.Click += camButton_Click;
			
			m_camButtons.Add(camButton);
			m_scrollableArea.WindowlessControls.Add(camButton);
			LayoutCameraButton(index);
		}

		/// <summary>
		/// Full refresh after a viewport or zoom change. The thumbnail is re-evaluated at the
		/// current pointer position, because the segment under the pointer may have moved.
		/// </summary>
		private void Recalculate()
		{
			RecalculateDateTimeLabels();
			RecalculateCursor();
			Invalidate();
			ShowThumbnailOnMouseMove(PointToClient(Cursor.Position));
		}

		/// <summary>
		/// Invalidates the old and the new cursor rectangle, each grown by one pixel to cover its
		/// right and bottom edges, so only those two strips repaint.
		/// </summary>
		private void RecalculateCursor()
		{
			var oldBounds = m_cursor.Bounds;
			var newBounds = new Rectangle(oldBounds.Left, m_cursor.Bounds.Top, m_cursor.Bounds.Width + 1, m_cursor.Bounds.Height + 1);

			Invalidate(newBounds);

			m_cursor.Position = CursorPosition;

			newBounds = new Rectangle(m_cursor.Bounds.Left, m_cursor.Bounds.Top, m_cursor.Bounds.Width + 1, m_cursor.Bounds.Height + 1);
			Invalidate(newBounds);
		}

		/// <summary>
		/// The index must be below the column count, because the three lists are indexed in
		/// parallel.
		/// </summary>
		private void SetReferencePointLabelsVisible(int index, bool visible)
		{
			m_timeLabels[(int) index].Visible = visible;
			m_dateLabels[(int) index].Visible = visible;
			m_dayDividers[(int) index].Visible = visible;
		}

		/// <summary>
		/// Centers a control on reference point index. For example, a point at 120 with the time
		/// area's left edge at 150 and a width of 40 gives 150 + 120 - 20 = 250.
		/// </summary>
		private int GetLeftPosition(int index, WindowlessControl control)
		{
			return _timeRect.Left + m_model.ReferencePoints[index].Pos - control.Width / 2;
		}

		/// <summary>
		/// Walks the columns in order. Columns beyond the model's reference points, or whose label
		/// would reach past a scroller by more than the threshold, are hidden; the rest show their
		/// time. A date label and divider mark each day change from the previous shown column. The
		/// first shown column gets a date label without a divider, so the first visible day is
		/// named once.
		/// </summary>
		private void RecalculateDateTimeLabels()
		{
			// Labels may overlap a scroller by up to 10 pixels, scaled by ScaleCoeff, before they
			// are hidden.
			int thresholdX = (int) (10 * m_sizer.ScaleCoeff);
			
			// edgeTimeX limits a label's right edge and lastVisibleX its left edge.
			long edgeTimeX = m_rightScroller.Left + thresholdX;
			long lastVisibleX = m_leftScroller.Right - thresholdX;
			
			DateTime previousDate = DateTime.MinValue;
			bool firstTimeLabel = false;

			for (int i = 0; i < m_timeLabels.Count; i++)
			{
				if (m_model.ReferencePoints.Count <= i)
				{
					SetReferencePointLabelsVisible(i, false);
					continue;
				}

				var left = GetLeftPosition(i, m_timeLabels[i]);
				var right = left + m_timeLabels[i].Width;

				if (right > edgeTimeX || left < lastVisibleX)
				{
					SetReferencePointLabelsVisible(i, false);
					continue;
				}

				var date = m_model.ReferencePoints[i].Time;
				m_timeLabels[i].Date = date;
				m_dateLabels[i].Date = date;
				
				m_timeLabels[i].Visible = true;
				m_dateLabels[i].Left = left;
				m_timeLabels[i].Left = left;
				m_dayDividers[i].Left = GetLeftPosition(i, m_dayDividers[i]);
				
				if (IsDayBoundary(previousDate, date))
				{
					m_dateLabels[i].Visible = true;
					m_dayDividers[i].Visible = true;
					// Moves the date label 20 pixels, scaled, to the right of the divider.
					m_dateLabels[i].Left += (int) (20 * m_sizer.ScaleCoeff);
				}
				else if (!firstTimeLabel)
				{
					m_dateLabels[i].Visible = true;
					m_dayDividers[i].Visible = false;
					firstTimeLabel = true;
				}
				else
				{
					m_dateLabels[i].Visible = false;
					m_dayDividers[i].Visible = false;
				}
				// Updated only for shown columns, so a hidden column between two shown ones does
				// not hide a day change.
				previousDate = date;
			}
			
			// Keeps the right scroller drawn above any label that reaches under it.
			m_rightScroller.BringToFront();

			Invalidate(_gridRect);
		}

		/// <summary>
		/// Matches the row count to the model first. Then, for each row, it asks for camera i + 1:
		/// rows whose lookup fails or whose camera is hidden lose their button and label, and the
		/// others take the model's name and playback flag.
		/// </summary>
		private void RecalculateCameraButtons()
		{
			RefreshCameraControls();
			
			// Bounded by both counts in case RefreshCameraControls has not matched the list to the
			// model.
			for (sbyte i = 0; i < m_model.CameraCount && i < m_camButtons.Count; i++)
			{
				bool hidden;
				bool enabledPlayback;
				string name;
				
				if (m_model.GetCameraInfo((sbyte)(i+1), out hidden, out enabledPlayback, out name) && !hidden)
				{
					m_camButtons[i].Checked = enabledPlayback;
					m_camLabels[i].Text = name;
					m_camButtons[i].Visible = true;
					m_camLabels[i].Visible = true;
				}
				else
				{
					m_camButtons[i].Visible = false;
					m_camLabels[i].Visible = false;
				}
			}

			Invalidate();
		}

		/// <summary>
		/// DateTime.MinValue means no previous date, so the first shown column is not a boundary.
		/// Otherwise only the day-of-month fields are compared; for example, 3 March followed by 4
		/// March is a boundary.
		/// </summary>
		private bool IsDayBoundary(DateTime date1, DateTime date2)
		{
			return date1 != DateTime.MinValue
				&& date2 != DateTime.MinValue
				&& date1.Day != date2.Day;
		}

		/// <summary>
		/// The timer runs only while the control is visible. Resetting the count makes the first
		/// tick after showing eligible to publish, since 0 % 4 == 0.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			
			if (Visible)
			{
				m_tickCount = 0;
				m_updateTimer.Enabled = true;
				return;
			}

			m_updateTimer.Enabled = false;
		}

		/// <summary>
		/// Paints in layers: clear, frame gradients, child backgrounds, then the header border and
		/// the white header fill last.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			pe.Graphics.Clear(BackColor);

			PaintGradients(pe.Graphics);

			WindowlessControls.OnPaintBackground(pe);

			PaintGridHeaderBorders(pe.Graphics);
			pe.Graphics.FillRectangle(Brushes.White, _gridHeaderRect);
		}

		/// <summary>
		/// The cursor is painted by hand after the base paint so it lies on top. It is left out
		/// while the video directory is in error.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			var graphics = pe.Graphics;

			if (!VideoDirectoryError)
			{
				m_cursor.Paint(pe.Graphics);
			}
		}
		
		private void DrawDebug(Graphics graphics)
		{
			graphics.DrawRectangle(Pens.Blue, _gridRect);
			graphics.DrawRectangle(Pens.Green, _timeRect);

			int leftPos = _timeRect.Left + m_model.TimeToPos(m_model.ViewportBegin);
			graphics.DrawLine(Pens.Orange, leftPos, 0, leftPos, Height);
			int rightPos = _timeRect.Left + m_model.TimeToPos(m_model.ViewportEnd);
			graphics.DrawLine(Pens.Orange, rightPos, 0, rightPos, Height);
		}

		/// <summary>
		/// For example, 3 cameras still give 6 rows, and 9 cameras give 9.
		/// </summary>
		private int GetGridRowsCount()
		{
			return Math.Max(this.m_model.CameraCount, MinimumGridRowsCount);
		}

		/// <summary>
		/// The dark lines run along the top margin and one pixel above _timeRect.Top, framing the
		/// header band.
		/// </summary>
		private void PaintGridHeaderBorders(Graphics graphics)
		{
			using (var pen = new Pen(C.Color_CalbeliaGray3))
				graphics.DrawRectangle(pen, _gridHeaderRect);

			using (var pen = new Pen(C.Color_CorporateDarkGray))
			{
				graphics.DrawLine(pen, _timeRect.Left, m_sizer.GridMarginTop, _timeRect.Right, m_sizer.GridMarginTop);
				graphics.DrawLine(pen, _timeRect.Left, _timeRect.Top - 1, _timeRect.Right, _timeRect.Top - 1);
			}
		}
		
		/// <summary>
		/// A left press in the grid or on the cursor, but not on the grid's scrollbar or on either
		/// scroller, moves the cursor to the press x (clamped by CursorPosition) and starts a drag.
		/// A right press on a camera row asks the model for a context menu at the pressed time.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			if (!Focused)
			{
				Focus();
			}

			Rectangle clickableRect = Rectangle.Union(_gridRect, m_cursor.Bounds);

			if (e.Button == MouseButtons.Left
				&& clickableRect.Contains(e.Location)
				&& !this.m_scrollableArea.IsScrollbarArea(e.Location)
				&& !m_leftScroller.Bounds.Contains(e.Location)
				&& !m_rightScroller.Bounds.Contains(e.Location))
			{
				if (CursorPosition != e.X)
				{
					CursorPosition = e.X;
				}

				BeginDrag(e.Location);
				return;
			}

			if (e.Button == MouseButtons.Right)
			{
				int topOffset = this.m_scrollableArea.Top;
				int index = this.m_scrollableArea.GetCameraIndexAt(e.Location);
				CRightClickMenu_PB rcm;
				if (index >= 0 && m_model.GetContextMenu((sbyte)(index + 1), XToTime(e.X), out rcm))
				{
					// Places the menu below the pressed row. For example, a first-button bottom of
					// 20, a grid top of 60, a button height of 20 and index 2 give 20 + 60 + 40 =
					// 120.
					int globalY = this.m_camButtons[0].Bottom + topOffset + (this.m_camButtons[0].Height * index);
					rcm.RCMenu.Show(this, new Point(e.X, globalY));
				}
			}
		}

		/// <summary>
		/// When a drag ends inside a scroll zone, the cursor snaps to that zone's inner edge (grid
		/// left 100 and zone 30 give 130), and then both scrollers are released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_draggingCursor)
			{
				EndDrag();
				if (IsInLeftScroll(CursorPosition))
				{
					CursorPosition = _gridMinX + m_sizer.ScrollZoneWidth;
				}
				else if (IsInRightScroll(CursorPosition))
				{
					CursorPosition = _gridMaxX - m_sizer.ScrollZoneWidth;
				}
				CheckAutoScroll(e, true);
			}
		}

		/// <summary>
		/// While dragging, the cursor follows the mouse and entering a scroll zone starts that
		/// scroller's repeat. Otherwise a move only updates the thumbnail popup.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_draggingCursor)
			{
				CursorPosition = e.X;
				CheckAutoScroll(e, false);
				return;
			}
			
			ShowThumbnailOnMouseMove(e.Location);
		}

		/// <summary>
		/// Looks up the segment under the pointer on the hovered row, but only when that camera has
		/// playback enabled. The popup is replaced only when that segment differs from the one in
		/// the popup's Tag. A null or off-screen segment closes the popup and opens nothing.
		/// </summary>
		private void ShowThumbnailOnMouseMove(Point mouseLocation)
		{
			if (_timeRect.Contains(mouseLocation))
			{
				VideoSegment currentlyVisibleSegment = (m_thumbnailView == null) ? null : (VideoSegment) m_thumbnailView.Tag;
				VideoSegment hoverSegment = null;
				
				int camIndex = this.m_scrollableArea.GetCameraIndexAt(mouseLocation);
				var camera = this.m_model.GetCamera((sbyte) (camIndex + 1)	);
				if (camera != null && camera.bEnabled_Playback)
				{
					hoverSegment = m_model.GetVideoSegmentContainsTime(camera, XToTime(mouseLocation.X));
				}

				if (currentlyVisibleSegment != hoverSegment)
				{
					CloseThumbnailView();
					
					if (IsSegmentVisible(hoverSegment))
					{
						var thumbnail = this.m_model.GetThumbnailImage(camera, hoverSegment);
						if (thumbnail != null)
						{
							m_thumbnailView = CreateThumbnailView(thumbnail);
							// Row top in control coordinates. The area is converted to screen
							// coordinates because the popup is a separate top-level form.
							var top = _timeRect.Top + this.m_scrollableArea.GetCameraTopPosition(camIndex);
							var area = this.RectangleToScreen(this.SegmentToRect(hoverSegment, top, this.m_scrollableArea.GetSegmentImageSize().Height));
							this.m_thumbnailView.Location = CalculateThumbnailLocationBySegmentArea(area, this.m_thumbnailView.Size);
							this.m_thumbnailView.Tag = hoverSegment;
							this.m_thumbnailView.Show(G.MainForm);
						}
					}
				}
			}
			else
			{
				CloseThumbnailView();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			CloseThumbnailView();
		}

		/// <summary>
		/// Centers the form horizontally on the segment and puts its bottom one pixel above the
		/// segment's top. For example, a segment at left 200, width 100 and top 400 with a 160x90
		/// form gives x = 200 + 50 - 80 = 170 and y = 400 - 90 - 1 = 309.
		/// </summary>
		public static Point CalculateThumbnailLocationBySegmentArea(Rectangle segmentScreenArea, Size formSize)
		{
			return new Point(
				segmentScreenArea.Left + segmentScreenArea.Width / 2 - formSize.Width / 2,
				segmentScreenArea.Top - formSize.Height - 1);
		}

		/// <summary>
		/// Draws a rounded black border directly onto the given image, so the caller's image is
		/// changed. It then uses the image as the background of a borderless form of the same size,
		/// clipped to a rounded region of radius 8. The border path is inset by one pixel with a
		/// slightly smaller radius.
		/// </summary>
		public static Form CreateThumbnailView(Image image, float borderWidth = 2f)
		{
			if (image == null) throw new ArgumentNullException("image");

			Rectangle r = new Rectangle(Point.Empty, image.Size);
			Form form = new Form();

			form.FormBorderStyle = FormBorderStyle.None;
			form.StartPosition = FormStartPosition.Manual;
			form.Size = r.Size;
			form.ShowInTaskbar = false;

			using (GraphicsPath path = GraphicsHelpers.GetRoundedRectangle(RectangleF.Inflate(r, -1f, -1f), 7.2f))
			{
				using (Graphics g = Graphics.FromImage(image))
				using (Pen pen = new Pen(Color.Black, borderWidth))
					g.DrawPath(pen, path);
			}

			form.BackgroundImage = image;

			using (GraphicsPath path = GraphicsHelpers.GetRoundedRectangle(r, 8))
				form.Region = new Region(path);

			return form;
		}

		/// <summary>
		/// Can be called when no popup exists. The field is cleared either way, which resets the
		/// hover comparison in ShowThumbnailOnMouseMove.
		/// </summary>
		private void CloseThumbnailView()
		{
			if (m_thumbnailView != null && !m_thumbnailView.IsDisposed)
				m_thumbnailView.Close();
			m_thumbnailView = null;
		}

		/// <summary>
		/// Mouse capture keeps move and up events coming to this control after the pointer leaves
		/// it, so the drag still ends in OnMouseUp.
		/// </summary>
		private void BeginDrag(Point point)
		{
			m_draggingCursor = true;
			m_dragStartPoint = point;
			Capture = true;
			this.m_model.OnBeginDragCursor();
		}

		private void EndDrag()
		{
			m_draggingCursor = false;
			Capture = false;
			this.m_model.OnEndDragCursor();
		}

		/// <summary>
		/// Clamps to the grid's horizontal bounds, and the +1 includes the end pixel. For example,
		/// a grid spanning 100 to 700 and a segment mapping to 50 to 300 give left 100 and width
		/// 201.
		/// </summary>
		private Rectangle SegmentToRect(VideoSegment segment, int top, int height)
		{
			var left = TimeToX(segment.StartTime);
			if (left < _gridRect.Left)
			{
				left = _gridRect.Left;
			}
			var right = TimeToX(segment.EndTime);
			if (right > _gridRect.Right)
			{
				right = _gridRect.Right;
			}
			return new Rectangle(left, top, right - left + 1, height);
		}

		/// <summary>
		/// Overlap test with inclusive ends: a segment ending exactly at ViewportBegin counts as
		/// visible. A null segment is not visible.
		/// </summary>
		private bool IsSegmentVisible(VideoSegment segment)
		{	
			return segment != null
				&& segment.StartTime <= this.m_model.ViewportEnd
				&& segment.EndTime >= this.m_model.ViewportBegin;
		}

		/// <summary>
		/// Drives each scroller from the cursor position. A simulated press starts a scroller's
		/// repeat only if it is not already repeating, and a simulated release stops it once the
		/// cursor leaves that zone. On mouse up, both scrollers are released.
		/// </summary>
		private void CheckAutoScroll(MouseEventArgs e, bool isMouseUp)
		{
			if (isMouseUp)
			{
				this.m_leftScroller.OnMouseUp(e);
				this.m_rightScroller.OnMouseUp(e);
				return;
			}

			if (IsInLeftScroll(CursorPosition))
			{
				if (!this.m_leftScroller.IsRepeatEnabled)
					this.m_leftScroller.OnMouseDown(e);
			}
			else
			{
				this.m_leftScroller.OnMouseUp(e);
			}

			if (IsInRightScroll(CursorPosition))
			{
				if (!this.m_rightScroller.IsRepeatEnabled)
					this.m_rightScroller.OnMouseDown(e);
			}
			else
			{
				this.m_rightScroller.OnMouseUp(e);
			}
		}

		/// <summary>
		/// Each zone is ScrollZoneWidth wide, inside its grid edge. For example, a grid spanning
		/// 100 to 700 with a width of 30 gives x &lt; 130 on the left and x &gt; 670 on the right.
		/// </summary>
		private bool IsInLeftScroll(int x)
		{
			return x < _gridMinX + this.m_sizer.ScrollZoneWidth;
		}

		private bool IsInRightScroll(int x)
		{
			return x > _gridMaxX - this.m_sizer.ScrollZoneWidth;
		}

		/// <summary>
		/// Toggles the button itself, switches the tooltip to the opposite action and sends the
		/// 1-based camera number from Tag to the model. It then repaints the grid, since
		/// IsCameraSegmentsVisible reads the Checked state.
		/// </summary>
		private void camButton_Click(object sender, EventArgs e)
		{
			WindowlessCheckButton button = (WindowlessCheckButton) sender;
			button.Checked = !button.Checked;
			button.ToolTipText = button.Checked ? Properties.Resources.TimeLine_Tooltip_DisablePlayback : Properties.Resources.TimeLine_Tooltip_EnablePlayback;
			int camNum = (int)button.Tag;
			this.m_model.EnablePlaybackForCamera(camNum, button.Checked);
			Invalidate(_gridRect);
		}

		/// <summary>
		/// Follows the model's playback time on every tick. When that time has changed and is
		/// positive, the cursor moves to it left-aligned, with a full recalculation only if the
		/// viewport moved. A pending cursor-time change is published only on ticks 0, 4, 8 and so
		/// on.
		/// </summary>
		private void updateTimer_Tick(object sender, EventArgs e)
		{
			bool notifyCursorTimeChanged = (m_tickCount++ % 4) == 0;

			long playbackTime = m_model.GetCurrentPlaybackTime();
			if (m_playbackTime != playbackTime)
			{
				m_playbackTime = playbackTime;
				if (m_playbackTime > 0)
				{
					// FromFileTime converts 100-nanosecond units since 1601 UTC into local time.
					bool viewportChanged = m_model.MoveCursorToTime(DateTime.FromFileTime(m_playbackTime), CursorAlignment.Left);
					if (viewportChanged)
					{
						Recalculate();
					}
					else
					{
						RecalculateCursor();
					}
				}
			}

			// A flag set between notifying ticks stays set and is published at the next multiple
			// of four.
			if (m_cursorTimeChanged && notifyCursorTimeChanged)
			{
				var handler = CursorTimeChanged;
				if (handler != null)
				{
					handler(this, e);
				}
				m_cursorTimeChanged = false;
			}
		}

		private static bool IsSameDay(DateTime dt1, DateTime dt2)
		{
			return dt1.Day == dt2.Day && dt1.Month == dt2.Month && dt1.Year == dt2.Year;
		}

		/// <summary>
		/// The grid is sized first because the panels and cursor are placed from _gridRect and
		/// _timeRect. The stored size is updated afterwards, so the next layout compares against
		/// this pass's size.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			UpdateGridSize();
			this.m_lastStoredControlSize = this.Size;

			LayoutLeftPanel();
			LayoutGridPanel();
			LayoutCursor();
			Recalculate();
		}

		/// <summary>
		/// Spans the scale label across the camera column, centers the slider under it with a
		/// 7-pixel overlap, then lays out every camera row.
		/// </summary>
		private void LayoutLeftPanel()
		{
			var centerCamControlsX = m_sizer.CamControlsLeft + (m_sizer.CamControlsWidth / 2);
			
			m_scaleLabel.Bounds = new Rectangle(m_sizer.CamControlsLeft, m_sizer.GridMarginTop + 1, 
				m_sizer.CamControlsWidth, m_scaleLabel.BackgroundImage.Height);
			m_scaleSlider.Bounds = new Rectangle(centerCamControlsX - m_scaleSlider.BackgroundImage.Width / 2, 
				m_scaleLabel.Bottom - 7, m_scaleSlider.BackgroundImage.Width, m_scaleSlider.BackgroundImage.Height + 3);

			for (int i = 0; i < this.m_camLabels.Count; i++)
			{
				LayoutCameraLabel(i);
				LayoutCameraButton(i);
			}
		}

		/// <summary>
		/// Rows are in m_scrollableArea coordinates, so row i starts at i * GridRowHeight. The
		/// label fills the column except for the button width at its right.
		/// </summary>
		private void LayoutCameraLabel(int index)
		{
			m_camLabels[index].Bounds = new Rectangle(
				m_sizer.CamControlsLeft, 
				index * m_sizer.GridRowHeight,
				m_sizer.CamControlsWidth - m_camButtons[0].ImageNormal.Width, 
				m_sizer.GridRowHeight);
		}
		
		/// <summary>
		/// The button sits at the right end of the camera column; with a row height of 20, row 3
		/// starts at y 60.
		/// </summary>
		private void LayoutCameraButton(int index)
		{
			var button = m_camButtons[index];
			button.Bounds = new Rectangle(
				m_sizer.CamControlsLeft + m_sizer.CamControlsWidth - button.ImageNormal.Width, 
				index * m_sizer.GridRowHeight,
				button.ImageNormal.Width, m_sizer.GridRowHeight);
		}

		/// <summary>
		/// Centers the cursor image, scaled by ScaleCoeff, on CursorPosition. Its height is the
		/// time area plus the scaled image height, starting at the time area's top.
		/// </summary>
		private void LayoutCursor()
		{
			if (m_cursor == null) return;

			var cursorWidth = m_cursor.ImageNormal.Width * m_sizer.ScaleCoeff;
			m_cursor.Bounds = new Rectangle(
				CursorPosition - (int) (cursorWidth / 2), _timeRect.Top, 
				(int) cursorWidth, _timeRect.Height + (int) (m_cursor.ImageNormal.Height*m_sizer.ScaleCoeff));
		}

		/// <summary>
		/// Takes the grid height from the control and keeps the current width. With
		/// forceResizeControl set, the control is then resized to fit the new grid.
		/// </summary>
		private void UpdateGridHeight(bool forceResizeControl = false)
		{
			var gridHeight = Height - m_sizer.GridMarginTop - m_sizer.GridMarginBottom;
			SetGridRect(new Rectangle(m_sizer.GridMarginLeft, m_sizer.GridMarginTop, _gridRect.Width, gridHeight));
			this.ResetDayDividersHeight();
			LayoutCursor();

			if (forceResizeControl)
				this.ResizeTimeLineControl();
		}

		/// <summary>
		/// A positive width is used as given; zero or less derives the width from the control minus
		/// both margins. Either way, the model's viewport width and the column count follow.
		/// </summary>
		private void UpdateGridWidth(int width = 0)
		{
			var gridWidth = (width > 0) ? width : (Width - m_sizer.GridMarginLeft - m_sizer.GridMarginRight);
			SetGridRect(new Rectangle(m_sizer.GridMarginLeft, m_sizer.GridMarginTop, gridWidth, _gridRect.Height));
			UpdateViewport();
		}

		/// <summary>
		/// Chooses the work by what changed since the last layout: both dimensions rebuild
		/// everything, and height alone runs UpdateGridHeight. In every other case, including no
		/// change, the width path runs.
		/// </summary>
		private void UpdateGridSize()
		{
			if (this.m_lastStoredControlSize.Height != this.Height && this.m_lastStoredControlSize.Width != Width)
			{
				SetGridRect(new Rectangle(
					m_sizer.GridMarginLeft, 
					m_sizer.GridMarginTop, 
					Width - m_sizer.GridMarginLeft - m_sizer.GridMarginRight, 
					Height - m_sizer.GridMarginTop - m_sizer.GridMarginBottom));
				UpdateViewport();
				this.ResetDayDividersHeight();
				LayoutCursor();
			}
			else if (this.m_lastStoredControlSize.Height != this.Height)
			{
				UpdateGridHeight(false);
			}
			else
			{
				UpdateGridWidth();
			}

			// Finally snaps the control size to the grid plus its margins.
			this.ResizeTimeLineControl();
		}

		/// <summary>
		/// The only place the grid rectangle changes. It recomputes the clamp limits and the header
		/// and time rectangles. The row grid starts at x 0, so the camera buttons and labels in its
		/// left padding fall inside it, and its content height is one row per camera, at least six.
		/// </summary>
		private void SetGridRect(Rectangle newRect)
		{
			_gridRect = newRect;
			_gridMinX = _gridRect.Left;
			_gridMaxX = _gridRect.Left + _gridRect.Width;

			_gridHeaderRect = new Rectangle(m_sizer.GridMarginLeft, m_sizer.GridMarginTop, _gridRect.Width, m_sizer.GridHeaderHeight - 1);
			// For example, a grid top of 10, grid height of 200 and header of 30 give a time area
			// at y 40 with height 170.
			_timeRect = new Rectangle(_gridRect.Left, _gridRect.Top + m_sizer.GridHeaderHeight, _gridRect.Width, _gridRect.Height - m_sizer.GridHeaderHeight);

			_cursorMin = _gridMinX + _cursorMid;
			_cursorMax = _gridMaxX - _cursorMid;

			this.m_scrollableArea.Bounds = Rectangle.FromLTRB(0, _timeRect.Top, _timeRect.Right, _timeRect.Bottom);
			this.m_scrollableArea.ContentSize = new Size(_timeRect.Left + _timeRect.Width, this.GetGridRowsCount() * m_sizer.GridRowHeight);
		}

		/// <summary>
		/// The column count is the whole number of columns that fit; for example, 618 / 60 gives
		/// 10.
		/// </summary>
		private void UpdateViewport()
		{
			m_model.UpdateViewportWidth(_gridRect.Width);
			RecalculateColumnCount(_gridRect.Width / m_sizer.GridColumnWidth);
		}

		/// <summary>
		/// Requeues itself on the UI thread when called from another thread, and does nothing while
		/// the size is empty. Otherwise it sets the size to the grid plus the right and bottom
		/// margins.
		/// </summary>
		private void ResizeTimeLineControl()
		{
			if (this.InvokeIfRequired(() => ResizeTimeLineControl()))
			{
				return;
			}

			if (Size.IsEmpty)
			{
				return;
			}

			var desirableControlSize = new Size(
				_gridRect.Left + _gridRect.Width + m_sizer.GridMarginRight,
				_gridRect.Top + _gridRect.Height + m_sizer.GridMarginBottom);
			
			if (desirableControlSize.Equals(this.Size) == false)
			{
				this.Size = desirableControlSize;
			}
		}

		/// <summary>
		/// Lays out columns left to right, starting just right of the left scroller and one column
		/// width apart, with each divider centered on its column's left edge.
		/// RecalculateDateTimeLabels later moves labels onto the reference points, so this pass
		/// mainly sets their tops, heights and widths.
		/// </summary>
		private void LayoutGridPanel()
		{
			int x = _gridRect.Left;
			int y = m_sizer.GridMarginTop + 4;

			m_leftScroller.Bounds = new Rectangle(x, y, m_sizer.ScrollZoneWidth, (int) (m_leftScroller.ImageNormal.Height * m_sizer.ScaleCoeff));
			x = m_leftScroller.Right;

			var dateTop = y + (int) (4 * m_sizer.ScaleCoeff);
			var dateHeight = (int) (15 * m_sizer.ScaleCoeff);
			var timeTop = y + (int) (18 * m_sizer.ScaleCoeff);
			var timeHeight = (int) (11 * m_sizer.ScaleCoeff);
			for (var i = 0; i < m_dateLabels.Count; i++)
			{
				m_dateLabels[i].Bounds = new Rectangle(x, dateTop, m_sizer.GridColumnWidth, dateHeight);
				m_timeLabels[i].Bounds = new Rectangle(x, timeTop, m_sizer.GridColumnWidth, timeHeight);
				LayoutDayDivider(m_dayDividers[i], x - (int) (m_dayDividers[i].ImageNormal.Width * m_sizer.ScaleCoeff / 2));

				x += m_sizer.GridColumnWidth;
			}

			// Anchored at the grid's right edge, offset by the unscaled image width.
			m_rightScroller.Bounds = new Rectangle(_gridRect.Right - m_rightScroller.ImageNormal.Width, y, m_sizer.ScrollZoneWidth, (int) (m_rightScroller.ImageNormal.Height * m_sizer.ScaleCoeff));
		}

		/// <summary>
		/// Keeps each divider's left edge and rebuilds its bounds so the height matches the current
		/// grid.
		/// </summary>
		private void ResetDayDividersHeight()
		{
			foreach (var divider in m_dayDividers)
			{
				LayoutDayDivider(divider, divider.Left);
			}
		}

		private void LayoutDayDivider(DayDivider dayDivider, int left)
		{
			dayDivider.Bounds = new Rectangle(left, m_sizer.GridMarginTop, (int) (dayDivider.ImageNormal.Width * m_sizer.ScaleCoeff), _gridRect.Height);
		}
		
		/// <summary>
		/// Adds or removes one label triple per step until there are value columns. Zero or
		/// negative values are ignored, so the existing columns stay. For example, 8 columns and a
		/// value of 10 add two triples.
		/// </summary>
		private void RecalculateColumnCount(int value)
		{
			if (_columnCount != value && value > 0)
			{
				while (_columnCount < value)
				{
					AddNewDayDivider();
					AddNewTimeLabel();
					AddNewDateLabel();
					_columnCount++;
				}
				
				while (_columnCount > value)
				{
					RemoveLastItem(m_dateLabels);
					RemoveLastItem(m_timeLabels);
					RemoveLastItem(m_dayDividers);
					_columnCount--;
				}
			}
		}

		/// <summary>
		/// Removes the last item from the list and from whichever windowless collection holds it:
		/// the host's for column labels, or the row grid's for camera rows. A camera button also
		/// loses its click handler before the item is disposed.
		/// </summary>
		private void RemoveLastItem<T>(IList<T> items) where T : WindowlessControl
		{
			var item = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);

			var removed = WindowlessControls.Remove(item);
			if (!removed)
			{
				removed = m_scrollableArea.WindowlessControls.Remove(item);
			}

			if (item is CameraButton)
			{
				item.Click -= camButton_Click;
			}
			item.TryDispose();
		}

		/// <summary>
		/// Client x of the cursor center. The setter clamps to [_cursorMin, _cursorMax]; with a
		/// grid spanning 100 to 700 and a half-width of 5, a value of 50 becomes 105. On a change,
		/// it moves the model cursor to the position relative to the time area, repaints the cursor
		/// and updates playback.
		/// </summary>
		private int CursorPosition
		{
			get { return _timeRect.Left + m_model.Cursor.Pos; }
			set
			{
				if (value < _cursorMin)
				{
					value = _cursorMin;
				}
				if (value > _cursorMax)
				{
					value = _cursorMax;
				}

				if (m_model.Cursor.Pos - _timeRect.Left != value)
				{
					m_model.MoveCursorToPos(value - _timeRect.Left);
					RecalculateCursor();
					m_model.UpdatePlaybackTime();
				}
			}
		}

		/// <summary>
		/// TimeToX and XToTime are inverses; model positions are offset by _timeRect.Left.
		/// </summary>
		private int TimeToX(DateTime time)
		{
			return m_model.TimeToPos(time) + _timeRect.Left;
		}

		private DateTime XToTime(int x)
		{
			return m_model.PosToTime(x - _timeRect.Left);
		}

		/// <summary>
		/// Shared body of paging and scrolling: pause the model, run the move, re-place the labels,
		/// then update playback.
		/// </summary>
		private void TranslateTemplate(Action operation)
		{
			m_model.Pause();
			operation.Invoke();
			RecalculateDateTimeLabels();
			m_model.UpdatePlaybackTime();
		}

		/// <summary>
		/// Reads the slider, applies its zoom, shows the zoom's text and recalculates everything.
		/// </summary>
		private void Rescale()
		{
			m_model.ZoomLevelIndex = m_scaleSlider.ScaleIndex;
			m_scaleLabel.Text = m_model.CurrentZoom.ToString();
			Recalculate();
		}

		public event EventHandler CursorTimeChanged;

		/// <summary>
		/// Returned as a Windows file time, the same encoding that SetCursorTime(long) and
		/// SetChartStartTime accept.
		/// </summary>
		public long CursorTime
		{
			get { return m_model.Cursor.Time.ToFileTime(); }
		}
		
		/// <summary>
		/// True while either scroller is repeating, for example while a cursor drag sits in a
		/// scroll zone.
		/// </summary>
		public bool bIsScrolling
		{
			get { return m_leftScroller.IsRepeatEnabled || m_rightScroller.IsRepeatEnabled; }
		}

		/// <summary>
		/// When the model reports a CameraManager or VideoFileManager change,
		/// OnModelPropertyValueChanged attaches this control to the new manager's events. The
		/// camera rows are then rebuilt for the current cameras.
		/// </summary>
		public void Initialize(ICameraManager cameraMgr = null, IVideoFileManager videoFileMgr = null, IPlaybackController playbackController = null)
		{
			this.m_model.VideoFileManager = videoFileMgr;
			this.m_model.CameraMgr = cameraMgr;
			this.m_model.PlaybackController = playbackController;

			RecalculateCameraButtons();
		}

		public void SaveState(StreamWriter sw)
		{
		}

		public void RestoreState(StreamReader sr)
		{
		}

		/// <summary>
		/// Only moves the slider. Its ScaleChanged event runs Rescale.
		/// </summary>
		public void ZoomIn()
		{
			m_scaleSlider.ScaleIndex++;
		}

		public void ZoomOut()
		{
			m_scaleSlider.ScaleIndex--;
		}

		public void SetChartStartTime(long s64NewStartTime)
		{
			m_model.ViewportBegin = DateTime.FromFileTime(s64NewStartTime);
			Recalculate();
		}

		/// <summary>
		/// Uses CursorAlignment.Center when no alignment is given.
		/// </summary>
		public void SetCursorTime(DateTime newCursorTime)
		{
			SetCursorTime(newCursorTime, CursorAlignment.Center);
		}

		public void SetCursorTime(DateTime newCursorTime, CursorAlignment cursorAlignment)
		{
			m_model.MoveCursorToTime(newCursorTime, cursorAlignment);
			Recalculate();
		}

		public void SetCursorTime(long s64NewCursorTime)
		{
			SetCursorTime(s64NewCursorTime, CursorAlignment.Center);
		}

		/// <summary>
		/// The long value is a file time, converted to local time.
		/// </summary>
		public void SetCursorTime(long s64ReferenceTime, CursorAlignment cursorAlignment)
		{
			m_model.MoveCursorToTime(DateTime.FromFileTime(s64ReferenceTime), cursorAlignment);
			Recalculate();
		}

		public void CenterCursorPos()
		{
			m_model.CenterViewport();
			Recalculate();
		}

		public void InvalidateTimelines()
		{
			Invalidate(_gridRect);
		}

		public void GoToNow()
		{
			m_model.MoveCursorToTime(DateTime.Now, CursorAlignment.Center);
			Recalculate();
		}

		public void PageLeft()
		{
			TranslateTemplate(m_model.PageLeft);
		}

		public void PageRight()
		{
			TranslateTemplate(m_model.PageRight);
		}

		public void ScrollLeft()
		{
			this.TranslateTemplate(m_model.ScrollLeft);
		}

		public void ScrollRight()
		{
			this.TranslateTemplate(m_model.ScrollRight);
		}

		/// <summary>
		/// Scrolls the rows to the top and keeps the horizontal scroll position.
		/// </summary>
		public void ScrollTop()
		{
			this.m_scrollableArea.TryScroll(new Point(this.m_scrollableArea.ScrollPosition.X, 0));
		}

		/// <summary>
		/// Acts on the segments at the cursor time and passes the prompt flag through to the model.
		/// </summary>
		public void ProtectCurrentSegments(bool prompt, bool isProtected)
		{
			m_model.ProtectSegments(m_model.Cursor.Time, prompt, isProtected);
		}

		public void DeleteCurrentSegments(bool prompt)
		{
			m_model.DeleteSegments(m_model.Cursor.Time, prompt);
		}
		
		/// <summary>
		/// Moves subscriptions from the old manager to the new one, so no handler stays attached to
		/// a replaced manager. The helpers skip a null on either side.
		/// </summary>
		private void OnModelPropertyValueChanged(object sender, PropertyValueChangedEventArgs<object> e)
		{
			if (e.PropertyName == "CameraManager")
			{
				UnregisterForCameraMgrEvents(e.OldValue as ICameraManager);
				RegisterForCameraMgrEvents(e.NewValue as ICameraManager);

				RecalculateCameraButtons();
			}
			else if (e.PropertyName == "VideoFileManager")
			{
				UnregisterForVideoFileManagerEvents(e.OldValue as IVideoFileManager);
				RegisterForVideoFileManagerEvents(e.NewValue as IVideoFileManager);
			}
		}

		private void RegisterForCameraMgrEvents(ICameraManager cameraMgr)
		{
			if (cameraMgr == null) return;

			cameraMgr.OnCameraObjectCreated += OnCameraObjectCreated;
			cameraMgr.OnAnyCameraRemoved += OnAnyCameraRemoved;
			cameraMgr.OnAnyCameraNameChanged += OnAnyCameraNameChanged;
			cameraMgr.OnAnyCameraNumberChanged += OnAnyCameraNumberChanged;
			cameraMgr.OnAnyCameraEnabledSearchChanged += OnAnyCameraEnabledSearchChanged;
			cameraMgr.OnAnyCameraNewSegmentCreated += OnAnyCameraNewSegmentCreated;
			cameraMgr.OnAnySegmentProtectedStatusChanged += OnAnySegmentProtectedStatusChanged;
			cameraMgr.OnAnySegmentDeleting += OnAnySegmentDeleting;
			cameraMgr.OnAnySegmentDeleted += OnAnySegmentDeleted;
		}

		private void UnregisterForCameraMgrEvents(ICameraManager cameraMgr)
		{
			if (cameraMgr == null) return;

			cameraMgr.OnCameraObjectCreated -= OnCameraObjectCreated;
			cameraMgr.OnAnyCameraRemoved -= OnAnyCameraRemoved;
			cameraMgr.OnAnyCameraNameChanged -= OnAnyCameraNameChanged;
			cameraMgr.OnAnyCameraNumberChanged -= OnAnyCameraNumberChanged;
			cameraMgr.OnAnyCameraEnabledSearchChanged -= OnAnyCameraEnabledSearchChanged;
			cameraMgr.OnAnyCameraNewSegmentCreated -= OnAnyCameraNewSegmentCreated;
			cameraMgr.OnAnySegmentProtectedStatusChanged -= OnAnySegmentProtectedStatusChanged;
			cameraMgr.OnAnySegmentDeleting -= OnAnySegmentDeleting;
			cameraMgr.OnAnySegmentDeleted -= OnAnySegmentDeleted;
		}

		/// <summary>
		/// Also re-reads the error state at once, because it may differ for the new manager.
		/// </summary>
		internal void RegisterForVideoFileManagerEvents(IVideoFileManager videoFileManager)
		{
			if (videoFileManager == null) return;

			videoFileManager.RootVideoDirectoryChanged += VideoFileManager_RootVideoDirectoryChanged;
			videoFileManager.EnabledChanged += VideoFileManager_EnabledChanged;
			videoFileManager.IsRootVideoDirectoryValidChanged += VideoFileManager_IsRootVideoDirectoryValidChanged;

			this.VideoDirectoryError = m_model.HasVideoDirectoryError();
		}

		internal void UnregisterForVideoFileManagerEvents(IVideoFileManager videoFileManager)
		{
			if (videoFileManager == null) return;

			videoFileManager.RootVideoDirectoryChanged -= VideoFileManager_RootVideoDirectoryChanged;
			videoFileManager.EnabledChanged -= VideoFileManager_EnabledChanged;
			videoFileManager.IsRootVideoDirectoryValidChanged -= VideoFileManager_IsRootVideoDirectoryValidChanged;

			this.VideoDirectoryError = m_model.HasVideoDirectoryError();
		}

		private void VideoFileManager_RootVideoDirectoryChanged(object sender, DirectoryChangedEventArgs e)
		{
			Invalidate(_gridRect);
		}

		private void VideoFileManager_EnabledChanged(object sender, EventArgs e)
		{
			this.VideoDirectoryError = m_model.HasVideoDirectoryError();
		}

		private void VideoFileManager_IsRootVideoDirectoryValidChanged(object sender, EventArgs e)
		{
			this.VideoDirectoryError = m_model.HasVideoDirectoryError();
		}

		/// <summary>
		/// Only a real change swaps the grid background color and repaints the grid. While the flag
		/// is true, OnPaint leaves the cursor out.
		/// </summary>
		private bool VideoDirectoryError
		{
			get
			{
				return m_videoDirectoryError;
			}
			set
			{
				if (m_videoDirectoryError != value)
				{
					m_videoDirectoryError = value;
					m_gridBackgroundColor = (m_videoDirectoryError) ? m_errorGridBackgroundColor : m_normalGridBackgroundColor;

					Invalidate(_gridRect);
				}
			}
		}

		/// <summary>
		/// Returns true when the call was queued to the UI thread with BeginInvoke, which does not
		/// wait. The caller must then return at once and let the queued call do the work.
		/// </summary>
		private bool InvokeIfRequired(Action call)
		{
			if (InvokeRequired)
			{
				BeginInvoke(call);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Besides rebuilding the rows, it hooks the new camera's segment index so that a rebuilt
		/// segment list repaints the time area.
		/// </summary>
		private void OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
		{
			if (e.Camera != null)
			{
				RecalculateCameraButtons();

				// We need to redraw when any segments are updated (new ones appearing, perhaps):
				e.Camera.VideoSegments.Rebuilt += (s, re) => Invalidate(_timeRect);
				Invalidate(_gridRect);
			}
		}

		private void OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
		{
			RecalculateCameraButtons();
		}

		/// <summary>
		/// Re-enters itself on the UI thread when raised from another thread. s8Index is used
		/// directly as the row index, guarded by the label count.
		/// </summary>
		private void OnAnyCameraNameChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (InvokeIfRequired(() => OnAnyCameraNameChanged(sender, e)))
			{
				return;
			}

			CCamera camera = (CCamera) sender;

			if (camera.s8Index < m_camLabels.Count)
			{
				m_camLabels[camera.s8Index].Text = camera.strCamNameNotNullOrEmpty;
				m_scrollableArea.Invalidate();
			}
		}

		/// <summary>
		/// Rows are rebuilt because camera numbers set the row order. If playback is enabled, the
		/// model is told to play again.
		/// </summary>
		private void OnAnyCameraNumberChanged(object sender, CCamera.CameraEventArgs e)
		{
			if (InvokeIfRequired(() => OnAnyCameraNumberChanged(sender, e)))
			{
				return;
			}

			RecalculateCameraButtons();

			if (m_model.IsPlaybackEnabled())
			{
				this.m_model.Play();
			}
		}

		private void OnAnyCameraEnabledSearchChanged(object sender, CCamera.CameraEventArgs e)
		{
			RecalculateCameraButtons();
		}

		/// <summary>
		/// Each segment handler repaints only that segment's strip across the full time-area
		/// height.
		/// </summary>
		private void OnAnyCameraNewSegmentCreated(object sender, CCamera.CameraEventArgs e)
		{
			InvalidateSegment(e.NewSegment);
		}

		private void OnAnySegmentProtectedStatusChanged(object sender, VideoSegmentEventArgs e)
		{
			InvalidateSegment(e.Segment);
		}

		private void OnAnySegmentDeleted(object sender, VideoSegmentDeleteEventArgs e)
		{
			InvalidateSegment(e.Segment);
		}

		private void OnAnySegmentDeleting(object sender, VideoSegmentDeleteCancelEventArgs e)
		{
			var videoSegmentsIndex = (VideoSegmentsIndex) sender;
			var segment = e.Segment;
			var camera = videoSegmentsIndex.Camera;
			var currentPlaybackSegment = videoSegmentsIndex.Camera.PlaybackSegment;
		}

		/// <summary>
		/// Nothing is repainted while the control is hidden or the segment lies outside the
		/// viewport.
		/// </summary>
		private void InvalidateSegment(VideoSegment segment)
		{
			if (Visible && IsSegmentVisible(segment))
				Invalidate(SegmentToRect(segment, _timeRect.Top, _timeRect.Height));
		}

		/// <summary>
		/// Runs after base.Dispose. It frees the timer, fonts and popup, and clears the lists
		/// without disposing the items in them.
		/// </summary>
		private void DisposeTimeLineExtraResources(bool disposing)
		{
			if (disposing)
			{
				this.m_updateTimer.TryDispose();
				this.m_updateTimer = null;
				this.m_dateFont.TryDispose();
				this.m_dateFont = null;
				this.m_timeFont.TryDispose();
				this.m_timeFont = null;
				this.m_thumbnailView.TryDispose();
				this.m_thumbnailView = null;
				this.m_camLabels.Clear();
				this.m_camButtons.Clear();
				this.m_dayDividers.Clear();
				this.m_timeLabels.Clear();
				this.m_dateLabels.Clear();
			}
		}

		/// <summary>
		/// Adds a button and then a label for each camera beyond the current rows; the button comes
		/// first because label layout reads button 0. Extra rows are removed from the end. Only
		/// when the count changed are the grid height and control size updated. For example, 4 rows
		/// and 6 cameras add rows 4 and 5.
		/// </summary>
		private void RefreshCameraControls()
		{
			bool forceResizeControl = false;

			for (int i = this.m_camButtons.Count; i < this.m_model.CameraCount; i++)
			{
				this.AddNewCameraButton(i);
				this.AddNewCameraLabel();
				forceResizeControl = true;
			}
			for (int i = this.m_camButtons.Count; i > this.m_model.CameraCount; i--)
			{
				this.RemoveLastItem(this.m_camButtons);
				this.RemoveLastItem(this.m_camLabels);
				forceResizeControl = true;
			}

			if (forceResizeControl)
			{
				this.UpdateGridHeight(forceResizeControl);
			}
		}

		/// <summary>
		/// Fills solid strips at the left and right edges. It then paints a path gradient over the
		/// whole client area, from semi-transparent black in a center region scaled to 98% by 80%
		/// out to the surround color. Last comes the inner box with the horizontal blend, inset 5
		/// left, 8 top, 2 right and 2 bottom.
		/// </summary>
		private void PaintGradients(Graphics gx)
		{
			var r = ClientRectangle;
			var lineWidth = 2f;

			// Paint Outline

			using (var solidBrush = new SolidBrush(C.Color_CalbeliaGray1))
			{
				gx.FillRectangle(solidBrush, r.Left, r.Top, lineWidth, r.Bottom); // left
				gx.FillRectangle(solidBrush, r.Right - lineWidth, r.Top, lineWidth, r.Bottom); // right
			}

			using (var path = GetRoundedRectanglePath(r, lineWidth, lineWidth, lineWidth, lineWidth))
			{
				using (var brush = new PathGradientBrush(path))
				{
					brush.CenterPoint = new PointF(r.Width / 2f, r.Height / 2f);
					brush.CenterColor = Color.FromArgb(200, Color.Black);
					brush.SurroundColors = new[] { C.Color_CalbeliaGray2 };
					brush.FocusScales = new PointF(0.98f, 0.8f);

					gx.FillPath(brush, path);
				}
			}


			// Paint inner timeline box
			var rInner = new Rectangle(r.Left + 5, r.Top + 8, r.Width - 7, r.Height - _initialColumnCount);
			if (rInner == Rectangle.Empty)
			{
				return;
			}

			using (var path = GetRoundedRectanglePath(rInner, 8, 4, 4, 8))
			{
				using (var brush = new LinearGradientBrush(rInner, C.Color_CalbeliaGray4, C.Color_CalbeliaGray1, 0f))
				{
					brush.Blend = m_gradientBlend;

					gx.FillPath(brush, path);
				}
			}
		}

		/// <summary>
		/// Falls back to a plain rectangle when the helper throws ArgumentException. The caller
		/// owns and disposes the returned path.
		/// </summary>
		private GraphicsPath GetRoundedRectanglePath(RectangleF r, float tlRadius, float trRadius, float brRadius, float blRadius)
		{
			GraphicsPath path = null;
			try
			{
				path = GraphicsHelpers.GetRoundedRectangle(r, tlRadius, trRadius, brRadius, blRadius);
			}
			catch (ArgumentException)
			{
				path = new GraphicsPath();
				path.AddRectangle(r);
			}

			return path;
		}
		
		private GraphicsPath GetTimeGridRoundRect()
		{
			return GetRoundedRectanglePath(_timeRect, 6f, 0.02f, 0.02f, 0.02f);
		}

		/// <summary>
		/// Returns a copy made under the model's lock, so later changes to the model's list do not
		/// affect the caller's array.
		/// </summary>
		IList<TimeLinePoint> ITimeLineContentProvider.GetTimePoints()
		{
			TimeLinePoint[] timePoints;
			lock (this.m_model.ReferencePointsSyncObject)
			{
				timePoints = new TimeLinePoint[this.m_model.ReferencePoints.Count];
				this.m_model.ReferencePoints.CopyTo(timePoints, 0);
			}
			return timePoints;
		}

		/// <summary>
		/// Row indexes are 0-based, while the model takes 1-based camera numbers.
		/// </summary>
		public IList<VideoSegment> GetVisibleVideoSegmentsForCameraTimeLine(int lineIndex)
		{
			return this.m_model.GetVisibleVideoSegmentsForCameraNumber(lineIndex + 1);
		}

		bool ITimeLineContentProvider.IsSegmentVisible(VideoSegment segment)
		{
			return IsSegmentVisible(segment);
		}

		/// <summary>
		/// Limited by both counts, so the grid never asks about a row that has no button.
		/// </summary>
		public int GetTimeLineCamerasCount()
		{
			return Math.Min(m_model.CameraCount, m_camButtons.Count);
		}

		/// <summary>
		/// Out-of-range indexes give false instead of throwing. A row shows segments only while its
		/// button is checked.
		/// </summary>
		public bool IsCameraSegmentsVisible(int index)
		{
			return 0 <= index && index < m_camButtons.Count && m_camButtons[index].Checked;
		}

		public Rectangle CalculateSegmentArea(VideoSegment segment, int top, int height)
		{
			return SegmentToRect(segment, top, height);
		}

		/// <summary>
		/// Reports the same flag that VideoDirectoryError keeps.
		/// </summary>
		public bool HasErrors()
		{
			return m_videoDirectoryError;
		}

		/// <summary>
		/// Base disposal runs before the timeline's own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			DisposeTimeLineExtraResources(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			BackColor = Color.Transparent;
			Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte) (0)));
			ResumeLayout(false);
		}
	}
}
