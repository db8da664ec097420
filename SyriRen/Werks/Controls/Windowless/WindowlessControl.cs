/*
 * Implements a lightweight control with no window of its own that lives inside an IWindowlessHost,
 * which supplies its font, cursor, tooltip, repainting and the WindowlessControls list. Mouse, key
 * and paint handling sits in public virtual methods for a caller to invoke. The base versions
 * track hover and press state in one bit-flag field and repaint through the owner's Invalidate
 * over the control's bounds. Geometry setters go through SetBounds, which clamps to MinimumSize
 * and MaximumSize. DrawText and DrawImage place content inside Bounds by alignment and margins.
 * Dispose runs its clean-up once, detaching the owner and Click handlers before raising Disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Threading;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls.Windowless
{
  public class WindowlessControl :  IComponent
  {

    /// <summary>
    /// The owner is kept as given. Text antialiasing starts on; Visible and Enabled start on
    /// through the initial value of m_state.
    /// </summary>
    public WindowlessControl(IWindowlessHost owner)
    {
      m_owner = owner;
      TextAntialias = true;
    }

    public bool IsDisposed
    {
      // Reads the counter atomically. It becomes 1 only through the first Dispose call.
      get { return Interlocked.Read(ref m_disposeRequests) == 1L; }
    }

    #region IDisposable Members

    public void Dispose()
    {
      // CompareExchange lets exactly one caller move the counter from 0 to 1, so the body runs
      // once even when Dispose is called again or from two threads.
      if (Interlocked.CompareExchange(ref m_disposeRequests, 1L, 0L) == 0L)
      {
        // The owner is cleared before Dispose(true) and the Disposed event run, so overrides and
        // Disposed handlers see Owner as null. Click handlers are dropped so the control no longer
        // references them.
        m_owner = null;
        Click = null;

        // Execute external clean-up.
        Dispose(true);

        // Raise the external Disposed event.
        if (Disposed != null)
          Disposed(this, EventArgs.Empty);


        GC.SuppressFinalize(this);
      }
    }

    /// <summary>
    /// Releases all resources used by this <see cref="WindowlessControl"/>.
    /// </summary>
    /// <param name="disposing"><b>true</b> to release both managed and native resources; <b>false</b> to release only native resources.</param>
    protected virtual void Dispose(bool disposing)
    {
    }

    #endregion

    public event EventHandler Disposed;

    #region IComponent Members

    public ISite Site
    {
      get { return m_site; }
      set { m_site = value; }
    }

    public IWindowlessHost Owner
    {
      get { return m_owner;  }
    }

    public Cursor Cursor
    {
      get { return m_cursor; }

      set
      {
        // The assignment is ignored after disposal, since the owner is null by then.
        if (m_cursor != value && !IsDisposed)
        {
          m_cursor = value;
          // If the pointer is already over the control, the new cursor is shown at once. The
          // host's cursor is saved only if nothing is saved yet. Assigning null puts the saved
          // cursor back.
          if (IsMouseOver)
          {
            if (m_oldCursor == null)
              m_oldCursor = m_owner.Cursor;
            m_owner.Cursor = value ?? m_oldCursor;
          }
        }
      }
    }

    #endregion

    public virtual string Text
    {
      get { return m_text; }

      set
      {
        // A changed text repaints the control. The Tag, Font and margin setters do not repaint.
        if (m_text != value)
        {
          m_text = value;
          Invalidate();
        }
      }
    }

    public virtual object Tag
    {
      get { return m_tag; }

      set
      {
        if (m_tag != value)
        {
          m_tag = value;
        }
      }
    }

    public ContentAlignment TextAlign
    {
      get { return m_textAlign; }

      set
      {
        if (m_textAlign != value)
        {
          m_textAlign = value;
          Invalidate();
        }
      }
    }

    public StringTrimming TextTrimming { get; set; }

    public bool TextWrap { get; set; }
    
    public bool TextAntialias { get; set; }

    public int LeftMargin { get; set; }
    
    public int TopMargin { get; set; }

    public int RightMargin { get; set; }
    
    public int BottomMargin { get; set; }

    public Font Font
    {
      get { return m_font; }
      set { m_font = value; }
    }

    /// <summary>
    /// Uses the control's own font when one is set, otherwise the owner's font.
    /// </summary>
    protected virtual Font GetFont()
    {
      if (m_font != null)
        return m_font;
      return m_owner.Font; 
    }

    public ContentAlignment ImageAlign
    {
      get { return m_imageAlign; }

      set
      {
        if (m_imageAlign != value)
        {
          m_imageAlign = value;
          Invalidate();
        }
      }
    }

    public string ToolTipText
    {
      get { return m_toolTipText; }
      set { m_toolTipText = value; }
    }

    public Rectangle Bounds
    {
      get { return m_bounds; }
      set { SetBounds(value); }
    }

    public Size MinimumSize
    {
      get { return m_minimumSize; }

      set
      {
        // Storing a new limit doesn't resize the current bounds. It applies on the next call to
        // SetBounds.
        if (value != m_minimumSize)
        {
          m_minimumSize = value;
        }
      }
    }

    public Size MaximumSize
    {
      get { return m_maximumSize; }

      set
      {

        if (value != m_maximumSize)
        {
          m_maximumSize = value;
        }
      }
    }

    public Point Location
    {
      get { return m_bounds.Location; }
      set { SetBounds(new Rectangle(value, m_bounds.Size)); }
    }

    public Size Size
    {
      get { return m_bounds.Size; }
      set { SetBounds(new Rectangle(m_bounds.Location, value)); }
    }

    public int Left
    {
      get { return m_bounds.Left; }
      // Moves the control directly, without going through SetBounds and without repainting. Top
      // behaves the same way.
      set { m_bounds.X = value; }
    }

    public int Top
    {
      get { return m_bounds.Top; }
      set { m_bounds.Y = value; }
    }

    public int Right
    {
      get { return m_bounds.Right; }
    }

    public int Bottom
    {
      get { return m_bounds.Bottom; }
    }

    public int Width
    {
      get { return m_bounds.Width; }
    }

    public int Height
    {
      get { return m_bounds.Height; }
    }

    public bool Visible
    {
      get { return AreStateBitsSet(StateFlags.Visible); }

      set
      {
        // OnVisibleChanged runs before the repaint. The area is invalidated in both directions, so
        // a hidden control's pixels are redrawn by whatever lies beneath.
        if (value != Visible)
        {
          if (value)
            SetStateBits(StateFlags.Visible);
          else
            ClearStateBits(StateFlags.Visible);

          OnVisibleChanged(value);
          Invalidate();
        }
      }
    }

    public bool Enabled
    {
      get { return AreStateBitsSet(StateFlags.Enabled); }

      set
      {
        if (value != Enabled)
        {
          if (value)
            SetStateBits(StateFlags.Enabled);
          else
            ClearStateBits(StateFlags.Enabled);

          OnEnabledChanged(value);
          Invalidate();
        }
      }
    }

    protected bool IsMouseDown
    {
      get { return AreStateBitsSet(StateFlags.MouseDown); }

      set
      {
        // Pressing and releasing repaint the control so a pressed look can be drawn. IsMouseOver
        // below works the same way.
        if (value != IsMouseDown)
        {
          if (value)
            SetStateBits(StateFlags.MouseDown);
          else
            ClearStateBits(StateFlags.MouseDown);

          Invalidate();
        }
      }
    }

    protected bool IsMouseOver
    {
      get { return AreStateBitsSet(StateFlags.MouseOver); }

      set
      {
        if (value != IsMouseOver)
        {
          if (value)
            SetStateBits(StateFlags.MouseOver);
          else
            ClearStateBits(StateFlags.MouseOver);

          Invalidate();
        }
      }
    }

    #region Invalidation Methods

    public virtual void Invalidate()
    {
      // Does nothing before the owner's handle exists or after disposal. The extra pixel of width
      // and height covers the right and bottom edge that an outline drawn on Bounds, as in
      // DrawDebug, paints just outside the rectangle.
      if (m_owner != null && m_owner.IsHandleCreated)
        m_owner.Invalidate(new Rectangle(m_bounds.Left, m_bounds.Top,
                                         m_bounds.Width + 1, m_bounds.Height + 1));
    }

    public void Invalidate(Rectangle rect)
    {
      m_owner.Invalidate(rect);
    }

    #endregion

    #region Mouse Event Handling Methods

    public virtual bool HitTest(Point pt)
    {
      return m_bounds.Contains(pt);
    }

    /// <summary>
    /// The base version ignores g. Overrides can use it to test against drawn shapes.
    /// </summary>
    public virtual bool HitTest(Point pt, Graphics g)
    {
      return m_bounds.Contains(pt);
    }

    #endregion

    #region Drawing Methods

    public virtual void PaintBackground(Graphics graphics)
    {
    }

    public virtual void Paint(Graphics graphics)
    {
    }

    #endregion

    #region Mouse Event Methods

    public virtual void OnMouseEnter(EventArgs e)
    {
      IsMouseOver = true;
      // Only swaps the cursor when this control has its own. The host's current cursor is kept in
      // m_oldCursor so OnMouseLeave can restore it.
      if (Cursor != null)
      {
        m_oldCursor = m_owner.Cursor;
        m_owner.Cursor = Cursor;
      }
    }

    public virtual void OnMouseLeave(EventArgs e)
    {
      IsMouseOver = false;

      // Passing null to UpdateToolTip pairs with OnMouseHover, which passes this control.
      if (m_owner != null)
        m_owner.UpdateToolTip(null);

      if (m_oldCursor != null)
      {
        m_owner.Cursor = m_oldCursor;
        m_oldCursor = null;
      }
    }

    public virtual void OnMouseDown(MouseEventArgs e)
    {
      IsMouseDown = true;
    }

    public virtual void OnMouseUp(MouseEventArgs e)
    {
      IsMouseDown = false;
    }

    public virtual void OnMouseMove(MouseEventArgs e)
    {
    }

    public virtual void OnMouseHover(EventArgs e)
    {
      if (m_owner != null)
        m_owner.UpdateToolTip(this);
    }

    public virtual void OnMouseCaptureChanged(EventArgs e)
    {
    }

    public virtual void OnMouseWheel(MouseEventArgs e)
    {
    }

    public virtual void OnClick(EventArgs e)
    {
      // The handler is copied to a local so a handler removed between the null check and the call
      // cannot cause a null invocation.
      var clicked = Click;
      if (clicked != null)
        clicked(this, e);
    }

    public virtual void OnKeyDown(KeyEventArgs e)
    {
    }

    #endregion

    #region Events

    public event EventHandler Click;

    #endregion

    #region State Method

    protected bool AreStateBitsSet(StateFlags stateFlags)
    {
      // True only when every bit in the mask is set. For example, Visible | Enabled is false if
      // only Visible is on.
      return (m_state & stateFlags) == stateFlags;
    }

    protected void SetStateBits(StateFlags stateFlags)
    {
      m_state |= stateFlags;
    }

    protected void ClearStateBits(StateFlags stateFlags)
    {
      m_state = m_state & ~stateFlags;
    }

    #endregion

    /// <summary>
    /// A nonzero MinimumSize grows the rectangle through a union at the same location, and a
    /// nonzero MaximumSize then trims it through an intersection. For example, value (10,10,5,5)
    /// with minimum 20x20 becomes (10,10,20,20); with maximum 15x15 it then becomes (10,10,15,15).
    /// Size.Empty means no limit.
    /// </summary>
    protected virtual void SetBounds(Rectangle value)
    {
      m_bounds = value;
      if (m_minimumSize != Size.Empty)
      {
        m_bounds = Rectangle.Union(m_bounds,
                                   new Rectangle(m_bounds.Location, m_minimumSize));
      }
      if (m_maximumSize != Size.Empty)
      {
        m_bounds = Rectangle.Intersect(m_bounds,
                                       new Rectangle(m_bounds.Location, m_maximumSize));
      }
    }

    public virtual void BringToFront()
    {
      // Removing and re-adding moves this control to the end of the owner's list; SendToBack moves
      // it to index 0. Invalidating the bounds repaints the area in the new order.
      m_owner.WindowlessControls.Remove(this);
      m_owner.WindowlessControls.Add(this);
      m_owner.Invalidate(Bounds);
    }

    public virtual void SendToBack()
    {
      m_owner.WindowlessControls.Remove(this);
      m_owner.WindowlessControls.Insert(0, this);
      m_owner.Invalidate(Bounds);
    }
  
    protected virtual void OnVisibleChanged(bool newValue)
    {
    }

    protected virtual void OnEnabledChanged(bool newValue)
    {
    }

    #region Drawing Methods

    protected virtual void DrawDebug(Graphics graphics)
    {
      graphics.DrawRectangle(Pens.Blue, Bounds);
    }

    protected virtual void DrawText(Graphics graphics, string text, Brush textBrush)
    {
      DrawText(graphics, GetFont(), text, textBrush);
    }

    protected virtual void DrawText(Graphics graphics, Font font, string text, Brush textBrush)
    {
      // The caller's smoothing and text-rendering settings are saved here and restored after
      // drawing, so the Graphics comes back unchanged.
      SmoothingMode smoothingMode = graphics.SmoothingMode;
      TextRenderingHint textRenderingHint = graphics.TextRenderingHint;

      if (TextAntialias)
      {
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
      }
      else
      {
        graphics.SmoothingMode = SmoothingMode.None;
        graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
      }

      var format = new StringFormat();
      RectangleF rect = new RectangleF();
      Rectangle r = Bounds;
      // The first switch sets horizontal alignment from the column of m_textAlign; unknown values
      // fall to Near. The second switch sets vertical alignment from the row and has no default,
      // so LineAlignment then stays at StringFormat's own value. Both switches use the control's
      // TextAlign, not a parameter.
      switch (m_textAlign)
      {
        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
          rect = new RectangleF(r.Left, r.Top, r.Width, r.Height);
          format.Alignment = StringAlignment.Far;
          break;

        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          rect = new RectangleF(r.Left, r.Top, r.Width, r.Height);
          format.Alignment = StringAlignment.Center;
          break;

        case ContentAlignment.TopLeft:
        case ContentAlignment.MiddleLeft:
        case ContentAlignment.BottomLeft:
        default:
          rect = new RectangleF(r.Left, r.Top, r.Width, r.Height);
          format.Alignment = StringAlignment.Near;
          break;
      }

      switch (m_textAlign)
      {
        case ContentAlignment.TopRight:
        case ContentAlignment.TopCenter:
        case ContentAlignment.TopLeft:
          format.LineAlignment = StringAlignment.Near;
          break;

        case ContentAlignment.MiddleRight:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleLeft:
          format.LineAlignment = StringAlignment.Center;
          break;

        case ContentAlignment.BottomRight:
        case ContentAlignment.BottomCenter:
        case ContentAlignment.BottomLeft:
          format.LineAlignment = StringAlignment.Far;
          break;
      }

      format.Trimming = TextTrimming;
      // Without TextWrap, the text stays on one line and TextTrimming decides how overflow is cut.
      if (!TextWrap)
        format.FormatFlags |= StringFormatFlags.NoWrap;

      // Left and top margins move the origin, while right and bottom margins shrink the size. For
      // example, bounds (0,0,100,20) with all margins 2 give (2,2,98,18).
      rect = new RectangleF(rect.Left + LeftMargin,
                            rect.Top + TopMargin,
                            rect.Width - RightMargin,
                            rect.Height - BottomMargin);

      graphics.DrawString(text, font, textBrush, rect, format);
      format.Dispose();
      format = null;

      graphics.SmoothingMode = smoothingMode;
      graphics.TextRenderingHint = textRenderingHint;
    }

    protected virtual void DrawImage(Graphics graphics, Image image)
    {
      // A null graphics or image draws nothing.
      if (graphics != null && image != null)
        graphics.DrawImageUnscaled(image, GetDrawImageLocation(image));
    }

    protected virtual Point GetDrawImageLocation(Image image)
    {
      return GetDrawImageLocation(image, m_imageAlign);
    }

    protected virtual Point GetDrawImageLocation(Image image, ContentAlignment imageAlign, float dpi)
    {
      // Image pixel sizes are scaled by dpi/96 before the free space is computed. For example,
      // with Width 100 and a 20-pixel image: at 96 dpi the free width is 80 and MiddleCenter gives
      // Left+40; at 144 dpi the scale is 1.5, the free width is 70 and the offset is 35. An image
      // larger than the control gives negative offsets. The int casts truncate toward zero.
      float scale = dpi / 96F;

      float width = (Width - image.Width * scale);
      float height = (Height - image.Height * scale);
      switch (imageAlign)
      {
        case ContentAlignment.BottomCenter:
          return new Point(Left + (int)(width / 2), Top + (int) height);

        case ContentAlignment.BottomLeft:
          return new Point(Left, Top + (int)height);

        case ContentAlignment.BottomRight:
          return new Point(Left + (int)width, Top + (int)height);

        case ContentAlignment.MiddleCenter:
          return new Point(Left + (int)(width / 2), Top + (int)(height / 2));

        case ContentAlignment.MiddleLeft:
          return new Point(Left, Top + (int)(height / 2));

        case ContentAlignment.MiddleRight:
          return new Point(Left + (int)width,
                             Top + (int)(height / 2));

        case ContentAlignment.TopCenter:
          return new Point(Left + (int)(width / 2), Top);

        case ContentAlignment.TopLeft:
          return Location;

        case ContentAlignment.TopRight:
          return new Point(Left + (int)width, Top);
      }
      // Values outside the nine alignments place the image at the control's top-left corner.
      return Location;
    }

    protected virtual Point GetDrawImageLocation(Image image, ContentAlignment imageAlign)
    {
      // 96 dpi gives a scale of 1, so image sizes are used as they are.
      return GetDrawImageLocation(image, imageAlign, 96F);
    }
    #endregion

    public override string ToString()
    {
      // Lists the runtime type name with text, tooltip and the Visible and Enabled flags, for
      // diagnostics.
      return string.Format("{0} Text:{1} TTip:{2} Visible:{3} Enabled:{4}",
                           GetType().Name, m_text, m_toolTipText, Visible, Enabled);
    }

    #region Nested struct StateFlags

    /// <summary>
    /// Each named state shares its value with one of the numbered b0–b15 aliases. For example,
    /// Visible and b0 are both 1, so either name tests the same bit.
    /// </summary>
    [Flags]
    protected enum StateFlags : uint
    {
      /// <summary>
      /// No state bits should be set.
      /// </summary>
      Empty = 0,

      /// <summary>
      /// First bit field, setting to true
      /// </summary>
      b0 = 1,

      /// <summary>
      /// The control is visible.
      /// </summary>
      Visible = 1,

      /// <summary>
      /// Second bit field, setting to true
      /// </summary>
      b1 = 2,

      /// <summary>
      /// The control is enabled.
      /// </summary>
      Enabled = 2,

      /// <summary>
      /// Third bit field, setting to true
      /// </summary>
      b2 = 4,

      /// <summary>
      /// The mouse is pressed over the control.
      /// </summary>
      MouseDown = 4,

      /// <summary>
      /// Fourth bit field, setting to true
      /// </summary>
      b3 = 8,

      /// <summary>
      /// The mouse is over the control.
      /// </summary>
      MouseOver = 8,

      /// <summary>
      /// Fifth bit field, setting to true
      /// </summary>
      b4 = 0x10,

      /// <summary>
      /// The control is checked.
      /// </summary>
      Checked = 0x10,

      /// <summary>
      /// Sixth bit field, setting to true
      /// </summary>
      b5 = 0x20,

      /// <summary>
      /// The control is in the error state.
      /// </summary>
      Error = 0x20,

      /// <summary>
      /// Seventh bit field, setting to true
      /// </summary>
      b6 = 0x40,

      /// <summary>
      /// Eighth bit field, setting to true
      /// </summary>
      b7 = 0x80,

      /// <summary>
      /// Ninth bit field, setting to true
      /// </summary>
      b8 = 0x100,

      /// <summary>
      /// Tenth bit field, setting to true
      /// </summary>
      b9 = 0x200,
      /// <summary>
      /// Eleventh bit field, setting to true
      /// </summary>
      b10 = 0x400,

      /// <summary>
      /// Twelfth bit field, setting to true
      /// </summary>
      b11 = 0x800,

      /// <summary>
      /// Thirteenth bit field, setting to true
      /// </summary>
      b12 = 0x1000,

      /// <summary>
      /// Fourteenth bit field, setting to true
      /// </summary>
      b13 = 0x2000,

      /// <summary>
      /// Fifteenth bit field, setting to true
      /// </summary>
      b14 = 0x4000,

      /// <summary>
      /// Sixteenth bit field, setting to true
      /// </summary>
      b15 = 0x8000,
    }

    #endregion

    #region Member fields

    private ISite      m_site;
    private IWindowlessHost    m_owner;

    private string     m_text;
    private object     m_tag;
    private ContentAlignment m_textAlign            = ContentAlignment.TopLeft;
    private Font       m_font;

    private ContentAlignment m_imageAlign           = ContentAlignment.TopLeft;

    private string     m_toolTipText;

    private Rectangle  m_bounds                     = new Rectangle(0, 0, 0, 0);

    /// <summary>
    /// Controls start visible and enabled, with no mouse state.
    /// </summary>
    private StateFlags m_state                      = StateFlags.Visible | StateFlags.Enabled;

    /// <summary>
    /// Size.Empty in either limit turns that clamp off in SetBounds.
    /// </summary>
    private Size         m_minimumSize              = Size.Empty;
    private Size         m_maximumSize              = Size.Empty;
    private Cursor       m_cursor;
    /// <summary>
    /// Holds the host's cursor while this control's cursor is shown, and is cleared again on mouse
    /// leave.
    /// </summary>
    private Cursor       m_oldCursor;

    /// <summary>
    /// A long so the Interlocked calls can work on it. The value is 0 while alive and 1 once
    /// disposed.
    /// </summary>
    private long m_disposeRequests = 0;
    #endregion

  }
}
