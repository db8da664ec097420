using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Globalization;

using SyriRen.Logging;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
	/// <summary>
	/// Hosts one ZoneWidget per entry in MotionZones. The list holds zones in PTZ image
	/// coordinates, while the widgets and the alpha region use control pixels, converted through
	/// m_scale.
	/// </summary>
	public class MotionZoneEditor : WindowlessHost
	{
		public MotionZoneEditor()
		{
			m_motionZones = new BindingList<Rectangle>();
			m_motionZones.ListChanged += OnMotionZonesListChanged;

			m_alphaRegion = new Region();
			m_alphaBrush = new SolidBrush(_alphaColor);

			m_dragPen = new Pen(C.Color_CalbeliaTealAccent);
			m_fullPen = new Pen(C.Color_CalbeliaTealAccent);

			m_toolTip = new ToolTip()
			{
				IsBalloon = true,
				AutoPopDelay = 7000,
				InitialDelay = 0,
				ReshowDelay = 100,
				ToolTipTitle = Resources.Settings_MotionSettings_ZonesFullTitle
			};

			Cursor = Cursors.Cross;

			// Default for number of zones.
			MaximumZones = 10;
		}

		#region Public Properties

		// Indicates the maximum number of zones that can be borne by this device.  Defaults to 10.

		public int MaximumZones
		{
			get;
			set;
		}


		public Rectangle Ptz
		{
			get { return m_ptz; }
			set
			{
				if (m_ptz != value)
				{
					m_ptz = value;
					// Scale is control width over PTZ width; a 320 pixel wide control over a 1280
					// wide PTZ gives 0.25. Only width is used, so the control's aspect ratio is
					// assumed to match the PTZ's. A zero-width PTZ gives infinity and no
					// exception.
					m_scale = (float)Width / m_ptz.Width;
				}
			}
		}

		public BindingList<Rectangle> MotionZones
		{
			get { return m_motionZones; }
			set
			{
				// If the value specified is the same as what we already have (i.e., the object instance
				// is the same) this is a complete no-op.  Otherwise, we need to re-wire the list changed
				// event to the new list and call the refresh code to recreate the zones.

				if (!object.ReferenceEquals(m_motionZones, value))
				{
					if (m_motionZones != null)
						m_motionZones.ListChanged -= OnMotionZonesListChanged;

					// Assigning null skips the unhook but then throws on the next line, so callers
					// must pass a list.
					m_motionZones = value;
					m_motionZones.ListChanged += OnMotionZonesListChanged;

					UpdateAllZones();
				}
			}
		}

		public bool HasFullImage
		{
			get { return m_hasFullImage; }
			set
			{
				if (m_hasFullImage != value)
				{
					m_hasFullImage = value;
					Invalidate();
				}
			}
		}

		public bool IsDrawingZone
		{
			// A drag that has not moved yet, or that is clamped to zero size at the origin, still
			// reports false here.
			get { return m_dragRect != Rectangle.Empty; }
		}

		#endregion

		#region Public Methods

		public void CancelDrawingZone()
		{
			if (IsDrawingZone)
				EndDrawZone(false);
		}

		#endregion

		#region Private Methods

		private void UpdateAllZones()
		{
			// Every widget is recreated from the list, so indexes always match list positions
			// after any default list change.
			WindowlessControls.Reset();

			if (m_motionZones != null)
			{
				for (int z = 0; z < m_motionZones.Count; z++)
				{
					// Add a zone widget for each routine.  Specify that only the first zone
					// should be "selected".

					AddZoneWidget(ZoneToControl(m_motionZones[z]), z, z == 0);
				}
			}

			RebuildAlphaRegion();
			Invalidate();
		}

		private void RebuildAlphaRegion()
		{
			if (IsDisposed)
				return;

			// Reset the alpha region, punching any holes required by the zones.

			m_alphaRegion.MakeInfinite();

			foreach (ZoneWidget zone in EnumZones())
			{
				// Each excluded zone leaves a hole in the shading. The region starts infinite, so
				// the whole surface is shaded when there are no zones.
				m_alphaRegion.Exclude(zone.Bounds);
			}
		}

		public void UpdateSelection(ZoneWidget selectedZone)
		{
			// Reset each zone to not-selected, selecting the specified one at the end.

			foreach (ZoneWidget zone in EnumZones())
				zone.Selected = ReferenceEquals(zone, selectedZone);

			Invalidate();
		}

		public void DeleteSelectedZone()
		{
			foreach (ZoneWidget zone in EnumZones())
			{
				if (zone.Selected)
				{
					// This removal raises ListChanged, which rebuilds all widgets before the loop
					// resumes; the break keeps the loop off the reset collection.
					m_motionZones.RemoveAt(zone.Index);
					break;
				}
			}

			// Force selection to the next zone in the list (or none if we're out of zones).

			foreach (ZoneWidget zone in EnumZones())
			{
				// Selects the first widget only, or nothing when no zones remain.
				UpdateSelection(zone);
				break;
			}
		}

		private Rectangle CreateRectangle(Point p1, Point p2)
		{
			// In all cases, constrain the points to the bounds of the control (as we get the occasional
			// lost mouse up event on some VMPLs).

			int x1 = Math.Min(Width - 1, Math.Max(0, p1.X));
			// Clamping to Width - 1 and Height - 1 keeps the rectangle inside the control even
			// when the pointer leaves it.
			int x2 = Math.Min(Width - 1, Math.Max(0, p2.X));
			int y1 = Math.Min(Height - 1, Math.Max(0, p1.Y));
			int y2 = Math.Min(Height - 1, Math.Max(0, p2.Y));

			// To ensure that we respect the top left corner requirements, flip points such that
			// we're always the case that (x1,y1) is top left and (x2,y2) bottom right; and then
			// calculate width and height from these points.

			int left = Math.Min(x1, x2);
			int top = Math.Min(y1, y2);
			// Width is the distance between the clamped points, so a click with no movement gives
			// a zero-size rectangle that IsZoneWorthKeeping rejects.
			int width = Math.Abs(x1 - x2);
			int height = Math.Abs(y1 - y2);

			return new Rectangle(left, top, width, height);
		}

		/// <summary>
		/// Turns a rectangle with negative width or height into the equivalent positive one; X=50
		/// with Width=-20 becomes X=30 with Width=20.
		/// </summary>
		private void FixupRectangle(ref Rectangle rect)
		{
			// When resizing rectangles we sometimes want to be able to flip them to maintain a
			// consistent top left corner.

			if (rect.Width < 0)
			{
				rect.X += rect.Width;
				rect.Width *= -1;
			}

			if (rect.Height < 0)
			{
				rect.Y += rect.Height;
				rect.Height *= -1;
			}
		}

		/// <summary>
		/// With scale 0.25 and PTZ X=100, zone X=500 maps to (500-100)*0.25 = 100 control pixels.
		/// Rounding means a round trip can shift a value by a pixel.
		/// </summary>
		public Rectangle ZoneToControl(Rectangle rect)
		{
			// Make the value relative to the PTZ and then scale it to control dimensions.

			return Rectangle.Round(new RectangleF(
				(rect.X - m_ptz.X) * m_scale,
				(rect.Y - m_ptz.Y) * m_scale,
				rect.Width * m_scale,
				rect.Height * m_scale));
		}

		/// <summary>
		/// This is the inverse of ZoneToControl; control X=100 at scale 0.25 maps back to
		/// 100/0.25+100 = 500.
		/// </summary>
		public Rectangle ControlToZone(Rectangle rect)
		{
			// Scale to image resolution and make relative to the PTZ.

			return Rectangle.Round(new RectangleF(
				(rect.X / m_scale) + m_ptz.X,
				(rect.Y / m_scale) + m_ptz.Y,
				rect.Width / m_scale,
				rect.Height / m_scale));
		}

		#endregion

		#region Control Overrides

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// When our size changes we need to recalculate our scale factor and rebuild our alpha
			// region.  We then re-request a paint.

			m_scale = (float)Width / m_ptz.Width;

			RebuildAlphaRegion();
			Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			base.OnPaintBackground(pe);

			// Shade everything outside the zones, unless the full image is being shown.

			if (!HasFullImage)
				pe.Graphics.FillRegion(m_alphaBrush, m_alphaRegion);	
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			if (!HasFullImage)
			{
				base.OnPaint(pe);

				if (m_dragRect != Rectangle.Empty)
				{
					// If we are currently dragging a new zone rectangle draw it respecting our dragging colors.

					pe.Graphics.DrawRectangle(m_dragPen, m_dragRect);
				}
				else if (WindowlessControls.Count == 0 && Enabled)
				{
					// If we are enabled but have no zones drawn, draw our prompt.  Don't bother with this is we are
					// disabled.

					Rectangle textArea = new Rectangle(0, 0, Width, Height);
					textArea.Inflate(-20, 0);

					using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
					using (SolidBrush brush = new SolidBrush(ForeColor))
					{
						pe.Graphics.DrawString(Text, Font, brush, textArea, sf);
					}
				}
			}
			else
			{
				// Freeze motion zone editing when displaying the full image.  While it may seem sensible to draw
				// some kind of overlay to indicate that the motion zones are disabled, there are multiple instances
				// of this control shown in a window, and many combining displayed images with other controls, so
				// we will say that won't try to indicate that editing is disabled right now...

				var bounds = ClientRectangle;
				// Shrinking by the pen width keeps the right and bottom edges of the border inside
				// the client area.
				bounds.Width -= (int)m_fullPen.Width;
				bounds.Height -= (int)m_fullPen.Width;

				pe.Graphics.DrawRectangle(m_fullPen, bounds);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// A press on an existing widget is handled by that widget, so a new zone can only
			// start on empty space.
			if (WindowlessControls.FindControl(e.Location) == null)
			{
				// If the point where we are clicking isn't over a control, the user is initiating a new zone.

				m_dragOrigin = e.Location;
				// Capture keeps mouse moves and the mouse up coming here when the drag leaves the
				// control.
				Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Zone construction is underway!

			if (m_dragOrigin != Point.Empty)
			{
				// Make sure that we set the correct bounds for the alpha region (we need to trim it often since
				// the user is doing the dragging, and we don't want to recalculate the alpha region here.

				RebuildAlphaRegion();

				m_dragRect = CreateRectangle(m_dragOrigin, e.Location);

				// Punch away the drag region just like any other zone would.

				m_alphaRegion.Exclude(m_dragRect);
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// If we are creating a new zone, this is the point in time when we are finished with
			// that operation.

			EndDrawZone(true);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			// Clear any existing tooltip.  Intentionally leaving the tooltip up would give a user
			// the message that they can't perform the desired action.

			m_toolTip.RemoveAll();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unhooking before Clear stops the Clear from triggering a rebuild on a control
				// being disposed.
				m_motionZones.ListChanged -= OnMotionZonesListChanged;
				m_motionZones.Clear();

				// Dispose of all of our GDI+ objects.

				m_alphaRegion.Dispose();

				m_alphaBrush.Dispose();
				m_dragPen.Dispose();
				m_fullPen.Dispose();

				m_toolTip.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Private Methods

		private void EndDrawZone(bool keepZone)
		{
			// Release our capture status and keep the zone that we are drawing, if it has worthwhile
			// dimensions, and if we aren't asked to discard it.  Otherwise, rebuild our alpha visualization
			// since we'll no longer be removing it.

			Capture = false;
			// A kept zone is added to the list; its ListChanged rebuilds the widgets and the alpha
			// region, so no separate rebuild is needed.
			if (keepZone && IsZoneWorthKeeping(m_dragRect))
				m_motionZones.Add(ControlToZone(m_dragRect));
			else
				RebuildAlphaRegion();

			// Reset our dragging rectangle and invalidate the control.

			m_dragOrigin = Point.Empty;
			m_dragRect = Rectangle.Empty;
			Invalidate();
		}

		private bool IsZoneWorthKeeping(Rectangle rect)
		{
			// Zones must be at least 3 by 3 control pixels. Smaller drags, such as plain clicks,
			// are dropped silently with no tooltip.
			if (rect.Width > 2 && rect.Height > 2)
			{
				// The limit counts zones already in the list, so a list assigned with more than
				// MaximumZones entries is kept, but no new zone can be added.
				if (m_motionZones.Count < this.MaximumZones)
					return true;
			
				// If we are about to create an additional rectangle that breaks the maximum zone rule, show a
				// tooltip indicating why that zone is getting discarded...

				m_toolTip.SetToolTip(this, string.Format(CultureInfo.CurrentCulture, Resources.Settings_MotionSettings_ZonesFullFormat, MaximumZones));
			}

			return false;
		}

		private void AddZoneWidget(Rectangle rect, int index, bool selected)
		{
			// Create the zone widget with the specified dimensions, index, and selected status.

			var widget = new ZoneWidget(this)
			{
				Bounds = rect,
				Index = index,
				Selected = selected
			};

			// If the widget changes, ensure that we rebuild our alpha region.

			widget.Resizing += (s, e) => RebuildAlphaRegion();

			// After a resize is complete, make sure that we update the binding list so that our models know about
			// the change.  We should rebuild the alpha region at this point as the size of the widget has changed.

			widget.Resized += (s, e) =>
			{
				var zone = (ZoneWidget)s;
				// Index ties the widget to its list slot. Setting the item raises ListChanged,
				// which recreates every widget, including this one.
				m_motionZones[zone.Index] = ControlToZone(zone.Bounds);
				RebuildAlphaRegion();
			};

			// If we change selection, update selection appropriately.

			widget.SelectedChanged += (s, e) => UpdateSelection((ZoneWidget)s);

			// Add this widget to our windowless controls and setup its initial range.

			WindowlessControls.Add(widget);
			// Each new widget becomes the selection, clearing the flag on the others.
			UpdateSelection(widget);

			// Rebuild our alpha region.

			RebuildAlphaRegion();
		}

		private IEnumerable<ZoneWidget> EnumZones()
		{
			// Walk each control and return each zone widget that we encounter.  We could cache these widgets
			// in another collection, but given that this routine is called infrequently (we are not in a loop
			// constructing this enumerable), dynamically constructing this list seems the most appropriate.

			for (int i = 0; i < WindowlessControls.Count; i++)
			{
				var widget = WindowlessControls[i] as ZoneWidget;
				if (widget != null)
					yield return widget;
			}
		}

		private void OnMotionZonesListChanged(object sender, ListChangedEventArgs e)
		{
			// The list can outlive the control and still raise events, so handling stops once the
			// control is disposed.
			if (IsDisposed)
				return;

			// If the user changes the underlying collection, call the update code to ensure we reflect the new list.
			// Also, we could more narrowly detect add events, but it seems clearer to just process the update event.

			if (ControlHelpers.IsDefaultListChangedEvent(e))
				UpdateAllZones();
		}

		#endregion

		#region Private Data

		// Constants associated with our alpha visualization of the PTZ.

		private static Color _alphaColor = Color.FromArgb(170, 0, 0, 0);

		// PTZ configuration; the zones are placed relative to this rectangle.

		private Rectangle m_ptz;

		// The motion zones being edited.

		private BindingList<Rectangle> m_motionZones;

		// Scaling factor between the PTZ and the control dimensions.

		private float m_scale;

		// Whether or not we are visualizing a full image (i.e., not allowing zones / zone editing).

		private bool m_hasFullImage;

		// Alpha masking.

		private Region m_alphaRegion;
		private Brush m_alphaBrush;

		// For dragging new zones.

		private Point m_dragOrigin;
		private Rectangle m_dragRect;
		private Pen m_dragPen;

		// Full image pens.

		private Pen m_fullPen;

		// Tooltip display for when the zone limit has been reached.

		private ToolTip m_toolTip;

		#endregion
	}
}
