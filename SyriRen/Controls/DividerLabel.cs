/*
 * Draws a label whose text is flanked by a horizontal etched line that fills the space the text
 * leaves free. OnPaint lets the base Label draw the text, then measures it. It uses the horizontal
 * part of TextAlign to choose a free span on the left, the right or both sides, and draws each
 * span as a dark row over a light row at mid-height.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace SyriRen.Controls
{
    public class DividerLabel : System.Windows.Forms.Label
    {
        private System.ComponentModel.Container components = null;

        public DividerLabel()
        {
            // This call is required by the component designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose releases the container; on the finalizer path disposing is
            // false and managed objects are left alone.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        protected override void  OnPaint(PaintEventArgs pe)
        {
 	         base.OnPaint(pe);

             Rectangle bounds = this.ClientRectangle;
             Graphics g = pe.Graphics;

             // The free spans start or stop at the text's measured edges, so a wider text shortens
             // the lines.
             SizeF textSize = g.MeasureString(this.Text, this.Font);

             // Integer division happens before the conversion, so a height of 15 gives a center
             // row of 7.
             float cen = bounds.Height/2;
             float ltext = 0;
             float ldash = 0;
             float rtext = 0;
             float rdash = 0;

             // Only the horizontal alignment matters, because the top, middle and bottom variants
             // share each case; the line always sits at mid-height.
             switch (this.TextAlign)
             {
                 case ContentAlignment.TopRight:
                 case ContentAlignment.MiddleRight:
                 case ContentAlignment.BottomRight:
                     ltext = bounds.Left + this.Padding.Left ;
                     ldash = bounds.Left + (bounds.Width - textSize.Width) - this.Padding.Left;
                     break;
                 case ContentAlignment.TopCenter:
                 case ContentAlignment.MiddleCenter:
                 case ContentAlignment.BottomCenter:
                     ltext = bounds.Left + this.Padding.Left;
                     // With a width of 200, a text width of 50 and padding 3 on both sides, the
                     // left span runs from 3 to 72 and the right span from 128 to 197.
                     ldash = bounds.Left + bounds.Width/2 - textSize.Width/2 - this.Padding.Left;
                     rtext = bounds.Left + bounds.Width/2 + textSize.Width/2 + this.Padding.Right;
                     rdash = bounds.Right - this.Padding.Right;
                     break;
                 case ContentAlignment.TopLeft:
                 case ContentAlignment.MiddleLeft:
                 case ContentAlignment.BottomLeft:
                 default:
                     rtext = bounds.Left + textSize.Width + this.Padding.Right;
                     rdash = bounds.Right - this.Padding.Right;
                     break;
             }

             // A span is drawn only when its end lies past its start, so text wider than the label
             // leaves that side blank; spans left at zero fail this test.
             if (ldash > ltext)
             {
                 // A dark row sits one pixel above center and a light row sits at center, then a
                 // one-pixel light mark closes the dark row's right end.
                 g.DrawLine(SystemPens.ControlDark,
                     ltext, cen - 1,
                     ldash - 1, cen - 1);
                 g.DrawLine(SystemPens.ControlLightLight,
                     ltext, cen,
                     ldash, cen);
                 g.DrawLine(SystemPens.ControlLightLight,
                     ldash - 1, cen - 1,
                     ldash - 1, cen);
             }
             if (rdash > rtext)
             {
                 g.DrawLine(SystemPens.ControlDark,
                     rtext, cen - 1,
                     rdash - 1, cen - 1);
                 g.DrawLine(SystemPens.ControlLightLight,
                     rtext, cen,
                     rdash, cen);
                 g.DrawLine(SystemPens.ControlLightLight,
                     rdash - 1, cen - 1,
                     rdash - 1, cen);
             }
        }
    }
}
