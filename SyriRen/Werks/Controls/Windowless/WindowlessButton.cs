/*
 * Clickable button drawn on a windowless host, with up to four state images and four text colours.
 * Disabled wins over pressed, and pressed wins over hover, with fallbacks when an image is
 * missing. With AutoOutline on, every bounds change rebuilds a hit-test path from the fully opaque
 * pixels of ImageNormal, so clicks on transparent areas miss the button. While the mouse is down,
 * Paint shifts Bounds by the pressed offsets, draws the image and text, then shifts Bounds back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SyriRen.Werks.Controls.Windowless
{
   public class WindowlessButton : WindowlessControl
   {
      /// <summary>
      /// The button owns this path: replacing it through Outline or disposing the button disposes
      /// it.
      /// </summary>
      private GraphicsPath m_outline;
      private Bitmap m_imageDisabled;
      private Bitmap m_imageHot;
      private Bitmap m_imageNormal;
      private Bitmap m_imagePressed;
      private Color m_textDisabledColor = Color.FromArgb(121, 123, 121);
      private Color m_textHotColor = Color.Black;
      private Color m_textNormalColor = Color.FromArgb(51, 51, 51);
      private Color m_textPressedColor = Color.FromArgb(207, 1, 1);

      public WindowlessButton(IWindowlessHost owner) : base(owner)
      {
         // The outline is only rebuilt in SetBounds, so ImageNormal must be assigned before the
         // bounds are set for the outline to follow it.
         AutoOutline = true;
      }

      public GraphicsPath Outline
      {
         get { return m_outline; }
         set
         {
            // Assigning the same instance again is a no-op; a different path disposes the previous
            // one, so callers must not keep using a path they assigned earlier.
            if(m_outline!=value)
            {
               if (m_outline != null)
                  m_outline.Dispose();
               m_outline = value;
            }
         }
      }

      public bool AutoOutline { get; set; }

      public Bitmap ImageDisabled
      {
         get { return m_imageDisabled; }
         set { m_imageDisabled = value; }
      }

      public Bitmap ImageHot
      {
         get { return m_imageHot; }
         set { m_imageHot = value; }
      }

      public Bitmap ImageNormal
      {
         get { return m_imageNormal; }
         set { m_imageNormal = value; }
      }

      public Bitmap ImagePressed
      {
         get { return m_imagePressed; }
         set { m_imagePressed = value; }
      }

      public Color TextDisabledColor
      {
         get { return m_textDisabledColor; }
         set
         {
            // Each text colour setter repaints only when the colour actually changes.
            if(m_textDisabledColor != value)
            {
               m_textDisabledColor = value;
               Invalidate();
            }
         }
      }

      public Color TextHotColor
      {
         get { return m_textHotColor; }
         set
         {
            if(m_textHotColor != value)
            {
               m_textHotColor = value;
               Invalidate();
            }
         }
      }

      public Color TextNormalColor
      {
         get { return m_textNormalColor; }
         set
         {
            if(m_textNormalColor != value)
            {
               m_textNormalColor = value;
               Invalidate();
            }
         }
      }

      public Color TextPressedColor
      {
         get { return m_textPressedColor; }
         set
         {
            if(m_textPressedColor != value)
            {
               m_textPressedColor = value;
               Invalidate();
            }
         }
      }

      protected override void SetBounds(Rectangle value)
      {
         base.SetBounds(value);
         // The path is offset by the new bounds' top-left corner; it becomes null when there is no
         // normal image, which restores rectangular hit testing.
         if(AutoOutline)
            Outline = GetImageOutline(ImageNormal, value);
      }

      public override bool HitTest(Point pt)
      {
         // The path is in host coordinates because GetImageOutline adds the bounds offset, so pt
         // is tested directly.
         if (m_outline != null) return m_outline.IsVisible(pt);
         return base.HitTest(pt);
      }

      public override bool HitTest(Point pt, Graphics g)
      {
         if (m_outline != null) return m_outline.IsVisible(pt, g);
         return base.HitTest(pt);
      }

      public int PressedOffsetX { get; set; }

      public int PressedOffsetY { get; set; }

      public override void Paint(Graphics graphics)
      {
         // Begin and End both read IsMouseDown, adding then subtracting the same offsets, so
         // Bounds ends where it started as long as that state and the offsets do not change during
         // drawing.
         BeginAutoPressedState();
         DrawCurrentImage(graphics);
         DrawCurrentText(graphics);
         EndAutoPressedState();
      }

      private void BeginAutoPressedState()
      {
         if(IsMouseDown)
         {
            Bounds = new Rectangle(Bounds.Left+PressedOffsetX, Bounds.Top+PressedOffsetY, Bounds.Width, Bounds.Height);
         }
      }

      private void EndAutoPressedState()
      {
         if (IsMouseDown)
         {
            Bounds = new Rectangle(Bounds.Left - PressedOffsetX, Bounds.Top - PressedOffsetY, Bounds.Width, Bounds.Height);
         }
      }

      protected override void DrawDebug(Graphics graphics)
      {
         base.DrawDebug(graphics);
         if (Outline != null)
            graphics.DrawPath(Pens.Pink, Outline);
      }

      protected virtual void DrawCurrentImage(Graphics graphics)
      {
         if (!Visible) return;
         // Fallbacks: disabled uses the disabled image, else normal; pressed uses pressed, else
         // hot, else normal; hover uses hot, else normal. Nothing is drawn if every candidate is
         // null.
         if(!Enabled)
         {
            if (!TryDrawImage(m_imageDisabled, graphics))
               TryDrawImage(m_imageNormal, graphics);
         }
         else if(IsMouseDown)
         {
            if(!TryDrawImage(m_imagePressed, graphics))
            {
               if (!TryDrawImage(m_imageHot, graphics))
                  TryDrawImage(m_imageNormal, graphics);
            }
         }
         else if(IsMouseOver)
         {
            if(!TryDrawImage(m_imageHot, graphics))
               TryDrawImage(m_imageNormal, graphics);
         }
         else
         {
            TryDrawImage(m_imageNormal, graphics);
         }
      }

      protected bool TryDrawImage(Image image, Graphics graphics)
      {
         if (image != null)
         {
            DrawImage(graphics, image);
            return true;
         }
         return false;
      }

      protected override Font GetFont()
      {
         // Font lookup order: the button's own font, then the host's button font, then the host's
         // general font.
         if(Font != null) return Font;
         if(Owner.ButtonFont != null) return Owner.ButtonFont;
         return Owner.Font;
      }

      protected virtual void DrawCurrentText(Graphics graphics)
      {
         // The brush colour follows the same disabled, pressed, hover, normal precedence as the
         // images.
         if (Text == null) return;
         Brush brush = null;
         if(!Enabled)
            brush = new SolidBrush(m_textDisabledColor);
         else if (IsMouseDown)
            brush = new SolidBrush(m_textPressedColor);
         else if (IsMouseOver)
            brush = new SolidBrush(m_textHotColor);
         else
            brush = new SolidBrush(m_textNormalColor);
         DrawText(graphics, Text, brush);
         brush.Dispose();
      }

      protected override void Dispose(bool disposing)
      {
         // Only the outline is disposed; the state images are left to whoever assigned them.
         if (disposing)
         {
            if (m_outline != null) m_outline.Dispose();
            m_outline = null;
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the outline row by row. Each horizontal run of pixels with alpha exactly 255
      /// becomes a rectangle one pixel high, shifted by the bounds' corner. Example: a row with
      /// alphas 0, 255, 255, 128, 255 yields a rectangle at x=1 with width 2 and another at x=4
      /// with width 1.
      /// </summary>
      private static unsafe GraphicsPath GetImageOutline(Bitmap bitmap, Rectangle bounds)
      {
         if (bitmap == null) return null;
         var result = new GraphicsPath();

         int depth = Image.GetPixelFormatSize(bitmap.PixelFormat);
         // Formats under 32 bits per pixel carry no alpha byte to read, so the outline is just the
         // image rectangle at the bounds' corner, sized by the image, not by the bounds.
         if(depth < 32)
         {
            result.AddRectangle(new Rectangle(bounds.Left, bounds.Top, bitmap.Width, bitmap.Height));
            return result;
         }

         int width = bitmap.Width;
         int height = bitmap.Height;
         // Bytes per pixel in the 32bppArgb layout requested below; the alpha byte sits at offset
         // 3 within each pixel.
         int stepSize = 4;

         // Requesting Format32bppArgb makes GDI+ present the pixels in that layout even if the
         // bitmap is stored differently, for example as 32bppRgb.
         BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
         int start = 0;
         int opaque = 0;
         for (var y = 0; y < height; y++)
         {
            start = 0;
            // Rows are addressed through Stride because a row in memory can be longer than width
            // times 4 bytes.
            var line = (byte*)data.Scan0 + (y * data.Stride);
            for (var x = 0; x < width; x++)
            {
               opaque = *(line + (x * stepSize + 3));
               if (opaque == 255)
               {
                  start = x;
                  int end = x;
                  for (end = start; end < width; end++)
                  {
                     opaque = *(line + (end * stepSize + 3));
                     if (opaque != 255)
                        break;
                  }
                  result.AddRectangle(new Rectangle(bounds.Left+start, bounds.Top+y, end - start, 1));
                  // The loop increment then moves past end, which is already known to be
                  // non-opaque or past the row.
                  x = end;
               }
            }
         }

         // The bits must be unlocked before the bitmap is drawn or locked again.
         bitmap.UnlockBits(data);
         return result;
      }
   }
}
