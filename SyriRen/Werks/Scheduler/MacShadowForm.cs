/*
 * Draws a soft, semi-transparent shadow behind a hosted inner form and runs that form as a modal
 * dialog. The constructors create or accept the inner form, make this form its owner, size the
 * shadow from the inner form's bounds and then call the inner form's Init with this form. When the
 * shadow is shown, it opens the inner form modally, copies its dialog result and closes itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace SyriRen.Werks.Scheduler
{
    public class MacShadowForm<T> : ShapedForm, IShadowForm<T> where T : Form, IShadowedForm<T>, new()
    {
        private int _shadowThickness;
        private IContainer components;

        public MacShadowForm()
        {
            // The inner form must be assigned before ShadowThickness is set, because the setter
            // reads the inner form's bounds.
            InitializeComponent();
            InnerForm = new T();
            InnerForm.Form.Owner = this;
            ShadowThickness = 10;
            InnerForm.Init(this);
        }

        public MacShadowForm(T innerForm)
        {
            InitializeComponent();
            InnerForm = innerForm;
            innerForm.Owner = this;
            ShadowThickness = 10;
            InnerForm.Init(this);
        }

        public int ShadowThickness
        {
            get { return _shadowThickness; }
            set
            {
                // Negative values are made positive, so -5 gives a thickness of 5.
                _shadowThickness = Math.Abs(value);
                // Each side grows by the thickness: inner bounds (100,100,300,200) with thickness
                // 10 give (90,90,320,220).
                Bounds = Rectangle.Inflate(InnerForm.Form.Bounds, _shadowThickness, _shadowThickness);
            }
        }

        public T InnerForm { get; private set; }

        protected override void PaintFrame(Graphics g)
        {
            using (GraphicsPath path = Shape.GetElementContour(ClientRectangle))
            {
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    // The gradient runs from black at the form's centre to white at the contour,
                    // and InitializeComponent sets Opacity to 0.35 so it shows as a faint shadow.
                    brush.CenterPoint = new PointF(Bounds.Width/2f, Bounds.Height/2f);
                    brush.CenterColor = Color.Black;
                    brush.SurroundColors = new[] {Color.White};
                    // The focus scales keep solid black over the central 70% of the width and 85%
                    // of the height.
                    brush.FocusScales = new PointF(0.7f, 0.85f);
                    g.FillPath(brush, path);
                }
            }
        }

        private void MacShadowForm_Shown(object sender, EventArgs e)
        {
            // ShowDialog blocks until the inner form closes, and its result becomes this form's
            // DialogResult before the shadow closes.
            DialogResult = InnerForm.Form.ShowDialog(this);
            Close();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // MacShadowForm
            // 
            AllowResize = false;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(300, 213);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MacShadowForm";
            Opacity = 0.35;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "MacShadowForm";
            Shown += MacShadowForm_Shown;
            ResumeLayout(false);
        }

        #endregion

        #region IShadowForm<T> Members

        ElementShape IShadowForm<T>.Shape
        {
            get { return Shape; }

            set { Shape = value; }
        }

        void IShadowForm<T>.Close()
        {
            Close();
        }

        #endregion
    }
}
