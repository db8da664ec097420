/*
 * Paints a flat gray background, then a vertical dark gradient in a rounded rectangle inset from
 * the top, then a logo image centred in that area. OnLayout computes the gradient area and logo
 * bounds that OnPaintBackground reuses, so painting relies on layout having run first. The image
 * and brush made in the constructor are owned by the panel and released in Dispose.
 */
namespace SyriRen.Werks.Controls
{
   #region using

   using System.Drawing;
   using System.Drawing.Drawing2D;
   using System.Windows.Forms;

   using SyriRen.Werks.Utilities;

   #endregion using

   public class LogoPanel : Panel
   {
      #region construction

      public LogoPanel()
      {
         // User painting with double buffering keeps the layered fills from flickering, and
         // ResizeRedraw repaints the whole panel when its size changes.
         this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                       ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer |
                       ControlStyles.OptimizedDoubleBuffer, true);
         m_liveLogoImage = Properties.Resources.LiveLogo;
         m_liveLogoSize = m_liveLogoImage.Size;
         m_backBrush = new SolidBrush(C.Color_CalbeliaGray1);
      }

      #endregion construction

      #region method overrides

      protected override void OnLayout(LayoutEventArgs e)
      {
         // After disposal the brush and image are null, so layout and painting must stop here.
         if (IsDisposed) return;
         base.OnLayout(e);
         Rectangle clientRect = ClientRectangle;
         // Leaves a two pixel strip at the top where only the flat background shows.
         int areaTop = 2;
         m_gradientArea = new Rectangle(clientRect.Left, clientRect.Top + areaTop, clientRect.Width, clientRect.Height - areaTop);
         // Centred on the area's size, not its offset: a 200x58 area with a 100x40 logo gives (50,
         // 9). A logo larger than the area gets a negative offset.
         m_liveLogoBounds = new Rectangle(new Point((m_gradientArea.Width - m_liveLogoSize.Width) / 2, (m_gradientArea.Height - m_liveLogoSize.Height) / 2), m_liveLogoSize);
      }

      protected override void OnPaintBackground(PaintEventArgs e)
      {
         if (IsDisposed) return;
         base.OnPaintBackground(e);
         // draw the background color
         e.Graphics.FillRectangle(m_backBrush, ClientRectangle);
         // draw the gradient overlay
         using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(m_gradientArea,
                                                                                  m_startGradientColor,
                                                                                  m_endGradientColor, 90f))
         {
         
            linearGradientBrush.Blend = m_gradientBlend;
            using (GraphicsPath roundedRect = GraphicsHelpers.GetRoundedRectangle(m_gradientArea, 2f, 2f, 2f, .02f))
            {
               // The path is disposed with its using block because one is built on each paint.
               e.Graphics.FillPath(linearGradientBrush, roundedRect);
            }
         }
         // draw the logo
         e.Graphics.DrawImageUnscaled(m_liveLogoImage, m_liveLogoBounds);
      }

      #endregion method overrides

      #region instance implementation

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // clean up managed resources
            m_gradientBlend = null;
            m_backBrush.Dispose(); m_backBrush = null;
            m_liveLogoImage.Dispose(); m_liveLogoImage = null;
         }
         base.Dispose(disposing);
      }

      #endregion instance implementation

      #region data

      private Image m_liveLogoImage;

      private Rectangle m_liveLogoBounds;
      private Size m_liveLogoSize;
      
      private Color m_startGradientColor = Color.FromArgb(65, 64, 66);
      private Color m_endGradientColor = Color.FromArgb(35, 31, 32);
      /// <summary>
      /// The start colour holds until a third of the height, is half blended at the middle and
      /// reaches the end colour at two thirds.
      /// </summary>
      private Blend m_gradientBlend = new Blend() { Positions = new float[] { 0f, .33f, .5f, .66f, 1f }, Factors = new float[] { 0f, 0f, 0.5f, 1f, 1f } };
      private Rectangle m_gradientArea;
      
      private Brush m_backBrush;
      #endregion data
   }
}
