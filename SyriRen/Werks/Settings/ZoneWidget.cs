using System;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
	/// <summary>
	/// A windowless zone rectangle that can be moved, or resized from handles at the middle of each
	/// edge. It reports live changes through Resizing and final changes through Resized.
	/// </summary>
	public class ZoneWidget : WindowlessControl
	{
		public ZoneWidget(IWindowlessHost owner) : base(owner)
		{
		}

		#region Public Properties

		public bool Selected
		{
			get { return m_selected; }
			set
			{
				if (m_selected != value)
				{
					m_selected = value;
					Invalidate();
				}
			}
		}

		public int Index { get; set; }

		#endregion

		#region Public Events

		public event EventHandler Resizing;
		public event EventHandler Resized;
		public event EventHandler SelectedChanged;

		#endregion

		#region Public Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Release our references to our events.

				Resizing = null;
				Resized = null;
				SelectedChanged = null;
			}

			base.Dispose(disposing);
		}

		#endregion

		#region WindowlessHost Overrides

		protected override void SetBounds(Rectangle value)
		{
			// Update our base class before we go update our sizer locations.

			base.SetBounds(value);
			
			// Unselected zones have no additional visualization other than their type styling.  Selected zones get resizer
			// bars at the middle of each edge.

			m_resizeN = new Rectangle(Bounds.X + (Width / 2) - 3, Bounds.Y - 1, 7, 7);
			m_resizeS = new Rectangle(Bounds.X + (Width / 2) - 3, Bounds.Y + Height - 6, 7, 7);
			m_resizeE = new Rectangle(Bounds.X + Width - 6, Bounds.Y + (Height / 2) - 3, 7, 7);
			m_resizeW = new Rectangle(Bounds.X - 1, Bounds.Y + (Height / 2) - 3, 7, 7);
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			m_dragStart = e.Location;
			// This is the offset from the widget's corner to the press point, so a move keeps the
			// pointer at the same spot inside the zone.
			m_dragOffset = new Size(m_dragStart.X - Bounds.X, m_dragStart.Y - Bounds.Y);

			// Check each possible drag resizer rectangle, in order.  Although the drag areas overlap, the northern
			// edge bar is drawn on top, so it seems reasonable to prefer it in case of overlaps.
				
			if (m_resizeN.Contains(e.Location))
			{
				// The handles are tested in this fixed order so that on small zones, where handles
				// overlap, north wins over south, then east, then west.
				m_drag = Drag.North;
				Owner.SetCapture(this);
				return;
			}
			if (m_resizeS.Contains(e.Location))
			{
				m_drag = Drag.South;
				Owner.SetCapture(this);
				return;
			}
			if (m_resizeE.Contains(e.Location))
			{
				m_drag = Drag.East;
				Owner.SetCapture(this);
				return;
			}
			if (m_resizeW.Contains(e.Location))
			{
				m_drag = Drag.West;
				Owner.SetCapture(this);
				return;
			}

			// No resize for you.  We must be a drag operation instead.

			m_drag = Drag.Move;
			Owner.SetCapture(this);
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			// If we are performing a drag, we are done.  Otherwise, let our base have the event.

			if (m_drag != Drag.None)
			{
				// We are done resizing / relocating.  

				m_drag = Drag.None;
				// Resized fires after every drag, even one that did not move, so the list entry is
				// written again each time.
				Owner.ReleaseCapture(this);

				// Propagate the resizing complete event...

				if (null != Resized)
					Resized(this, EventArgs.Empty);
			}
			else
			{
				base.OnMouseUp(e);
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			// Allow the default handling to occur first...

			base.OnMouseMove(e);

			// Update our location or size if our dragging status indicates such with calls to an internal method.  Otherwise,
			// set the cursor that we should use based on the mouse location relative to the places where we will respond to
			// mouse down events with a drag operation as done in OnMouseDown.

			if (m_drag == Drag.Move)
			{
				DragMove(e);

				// Repaint the owner to show the moved zone.
				Owner.Invalidate();
			}
			else if (m_drag != Drag.None)
			{
				DragResize(e);			
	
				// Repaint the owner to show the resized zone.

				Owner.Invalidate();
			}
			else if (m_resizeN.Contains(e.Location) || m_resizeS.Contains(e.Location))
			{
				Cursor = Cursors.SizeNS;
			}
			else if (m_resizeE.Contains(e.Location) || m_resizeW.Contains(e.Location))
			{
				Cursor = Cursors.SizeWE;
			}
			else
			{
				// If we are not dragging, not over a resizing area, then we are hovering over our control which means we are
				// in the move state and don't require a drag...

				Cursor = Cursors.SizeAll;
			}
		}

		public override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Restore the crosshair cursor that the host uses for drawing new zones.

			Cursor = Cursors.Cross;
		}

		#endregion	

		#region Private Methods

		private void DragMove(MouseEventArgs e)
		{
			// Figure out where we are moving to, accounting for our initial mouse down.

			int newX = e.X - m_dragOffset.Width;

			// Constrain our new X coordinate to the Owner rect (which will constrain our movement during a drag to the
			// host area)...

			newX = Math.Min(newX, Owner.Bounds.Width - Width);
			// Max runs after Min, so a zone wider than the host is pinned to X=0 rather than going
			// negative.
			newX = Math.Max(newX, 0);

			// Figure out where we are moving to, accounting for our initial mouse down.

			int newY = e.Y - m_dragOffset.Height;

			// Same as the X constraint code.

			newY = Math.Min(newY, Owner.Bounds.Height - Height);
			newY = Math.Max(newY, 0);

			// We automatically maintain our height and width, setting the new bounds based only on our coordinates...

			Bounds = new Rectangle(newX, newY, Width, Height);

			// Propagate the resizing event...

			RaiseResizing();
		}
		
		private void DragResize(MouseEventArgs e)
		{
			int newNorthY;
			int newSouthY;
			int newEastX;
			int newWestX;

			// Depending on the direction we are dragging out, constrain values and make the changes accordingly.
			// We don't handle the case of invalid drag operations (i.e., start dragging a middle sizer boundary to
			// create a square or rectangle bounding box, etc.).  For our purposes that is allowable, but not
			// desirable; users will simply end up with strange rectangles.

			if (m_drag == Drag.North)
			{
				// Northern boundary; first, ensure that our mouse location doesn't transgress our parent's
				// bounds or our minimum height (we constrain the rectangle to a minimum height
				// of 7 pixels, which is the size of our resizing bar).
				
				newNorthY = e.Y;
				// The top edge stops 7 pixels above the bottom, so the height never drops below
				// the handle size. The bottom is read before Bounds changes, so the bottom edge
				// stays fixed.
				newNorthY = Math.Min(newNorthY, Bounds.Bottom - _resizerDimension);
				newNorthY = Math.Max(newNorthY, 0);

				// Now reset our bounds...

				Bounds = new Rectangle(Bounds.X, newNorthY, Width, Bounds.Bottom - newNorthY);
			}
			else if (m_drag == Drag.South)
			{
				// Southern boundary.  Same rules as above.

				newSouthY = e.Y;
				// Unlike the top edge, the bottom may reach Owner height exactly, one pixel past
				// the area CreateRectangle allows.
				newSouthY = Math.Min(newSouthY, Owner.Bounds.Height);
				newSouthY = Math.Max(newSouthY, Bounds.Y + _resizerDimension);

				// Now reset our bounds...

				Bounds = new Rectangle(Bounds.X, Bounds.Y, Width, newSouthY - Bounds.Y);
			}
			else if (m_drag == Drag.East)
			{
				// Value checking is same as above.

				newEastX = e.X;
				newEastX = Math.Min(newEastX, Owner.Bounds.Width);
				// The lower bound is applied last, so it wins and the zone stays at least 7 pixels
				// wide even when the host is narrower.
				newEastX = Math.Max(newEastX, Bounds.X + _resizerDimension);

				// Reset bounds...

				Bounds = new Rectangle(Bounds.X, Bounds.Y, newEastX - Bounds.X, Height);
			}
			else if (m_drag == Drag.West)
			{
				// Value checking same as above...

				newWestX = e.X;
				// The right edge stays fixed while the left edge moves, keeping Width at or above
				// 7 pixels.
				newWestX = Math.Min(newWestX, Bounds.Right - _resizerDimension);
				newWestX = Math.Max(newWestX, 0);

				// Reset...

				Bounds = new Rectangle(newWestX, Bounds.Y, Bounds.Right - newWestX, Height);
			}

			RaiseResizing();
		}

		private void RaiseResizing()
		{
			if (Resizing != null)
				Resizing(this, EventArgs.Empty);
		}

		public override void OnClick(EventArgs e)
		{
			base.OnClick(e);

			// If the control isn't selected already, select ourselves...
			if (Selected == false)
			{
				Selected = true;
				// Bringing the zone to the front makes it draw on top and makes it the first hit
				// when zones overlap.
				BringToFront();

				// Inform our parent that we are being asked to become the new selection in case they need to unselect
				// the other control, etc.

				if (SelectedChanged != null)
					SelectedChanged(this, EventArgs.Empty);
			}

			Owner.Invalidate();
		}

		public override void Paint(Graphics graphics)
		{
			base.Paint(graphics);

			// Change handling based on selection status.

			if (Selected)
				PaintSelected(graphics);
			else
				graphics.DrawRectangle(m_normalPen, Bounds);
		}

		private void PaintSelected(Graphics graphics)
		{
			// Paint our resize boxes for each side; each box is represented by an image, and then we paint the lines
			// around the box along the rest of the edge.  The image and the lines around are the same color.

			graphics.DrawImage(m_resizerN, m_resizeN);
			// Each edge is drawn in two segments that skip the handle image, so the line does not
			// cover the handle.
			graphics.DrawLine(m_selectedPen, Bounds.X, Bounds.Y, m_resizeN.Left, Bounds.Y);
			graphics.DrawLine(m_selectedPen, m_resizeN.Right, Bounds.Y, Bounds.X + Bounds.Width, Bounds.Y);

			graphics.DrawImage(m_resizerS, m_resizeS);
			graphics.DrawLine(m_selectedPen, Bounds.X, Bounds.Y + Height, m_resizeS.Left, Bounds.Y + Height);
			graphics.DrawLine(m_selectedPen, m_resizeS.Right, Bounds.Y + Height, Bounds.X + Bounds.Width, Bounds.Y + Height);

			graphics.DrawImage(m_resizerE, m_resizeE);
			graphics.DrawLine(m_selectedPen, Bounds.X + Width, Bounds.Y, Bounds.X + Width, m_resizeE.Top);
			graphics.DrawLine(m_selectedPen, Bounds.X + Width, m_resizeE.Bottom, Bounds.X + Width, Bounds.Y + Height);

			graphics.DrawImage(m_resizerW, m_resizeW);
			graphics.DrawLine(m_selectedPen, Bounds.X, Bounds.Y, Bounds.X, m_resizeW.Top);
			graphics.DrawLine(m_selectedPen, Bounds.X, m_resizeW.Bottom, Bounds.X, Bounds.Y + Height);
		}

		#endregion

		#region Private Enumerations

		private enum Drag
		{
			None, North, South, East, West, Move
		}

		#endregion

		#region Private Data

		private bool m_selected;

		// Sizer rectangles allow for quick hit testing on the sizer tabs, etc.

		private Rectangle m_resizeN;
		private Rectangle m_resizeS;
		private Rectangle m_resizeE;
		private Rectangle m_resizeW;

		private Drag m_drag;
		private Point m_dragStart;
		private Size m_dragOffset;

		#endregion

		#region Private Bitmaps

		// Loaded statically for performance; we use the local equivalents to draw the larger sizing bar around the outside
		// of the selected zone...

		private const int _resizerDimension = 7;
		/// <summary>
		/// This constant and the offsets below are not referenced in this class; the handle
		/// geometry in SetBounds uses literal values.
		/// </summary>
		private const int _resizerMid = _resizerDimension / 2;
		private const int _offsetNW = 1;
		private const int _offsetSE = _resizerDimension - _offsetNW;

		/// <summary>
		/// The bitmaps are shared across all widgets. A load that returns null would make DrawImage
		/// throw when a zone is painted as selected.
		/// </summary>
		private static readonly Bitmap m_resizerN = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.SizerN.png", false);
		private static readonly Bitmap m_resizerS = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.SizerS.png", false);
		private static readonly Bitmap m_resizerE = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.SizerE.png", false);
		private static readonly Bitmap m_resizerW = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.SizerW.png", false);

		private static Pen m_selectedPen = new Pen(C.Color_CalbeliaTealAccent, 2.0f);
		private static Pen m_normalPen = new Pen(C.Color_CalbeliaDarkTealAccent);

		#endregion
	}
}
