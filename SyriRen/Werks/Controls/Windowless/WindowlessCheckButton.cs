namespace SyriRen.Werks.Controls.Windowless
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A windowless button control that supports 'checked' state.
    /// </summary>
    public class WindowlessCheckButton : WindowlessButton
    {
        /// <summary>
        /// Creates a new <see cref="WindowlessCheckButton"/> instance.
        /// </summary>
        /// <param name="owner">
        /// The owner/host of this windowless control.
        /// </param>
        public WindowlessCheckButton(IWindowlessHost owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this button is in the checked state.
        /// </summary>
        [DefaultValue(false)]
        public bool Checked
        {
            get
            {
                return AreStateBitsSet(StateFlags.Checked);
            }

            set
            {
                // Setting the same value is a no-op, so OnCheckedChanged and the repaint only
                // happen on a real change.
                if (value != this.Checked)
                {
                    if (value)
                    {
                        this.SetStateBits(StateFlags.Checked);
                    }
                    else
                    {
                        this.ClearStateBits(StateFlags.Checked);
                    }

                    OnCheckedChanged(value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control is in an error state.
        /// </summary>
        [DefaultValue(false)]
        public bool Error
        {
            get
            {
                return AreStateBitsSet(StateFlags.Error);
            }

            set
            {
                // Same rule as Checked: no notification or repaint unless the Error bit actually
                // flips.
                if (value != this.Error)
                {
                    if (value)
                    {
                        this.SetStateBits(StateFlags.Error);
                    }
                    else
                    {
                        this.ClearStateBits(StateFlags.Error);
                    }

                    OnErrorChanged(value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image to use when this <see cref="WindowlessCheckButton"/> is Checked.
        /// </summary>
        public Bitmap ImageChecked { get; set; }

        /// <summary>
        /// Gets or sets the image to use when this <see cref="WindowlessCheckButton"/> is Checked and is in the 'MouseDown' state.
        /// </summary>
        public Bitmap ImageCheckedPressed { get; set; }

        /// <summary>
        /// Gets or sets the image to use when this <see cref="WindowlessCheckButton"/> is Checked and has the mouse over it.
        /// </summary>
        public Bitmap ImageCheckedHot { get; set; }

        /// <summary>
        /// Gets or sets the image to use as an overlay image when this <see cref="WindowlessButton"/> is in the Error state.
        /// In the Error state, any other current image will be drawn, followed by the overlay image at the top-right
        /// corner of the control.
        /// </summary>
        public Bitmap ImageErrorOverlay { get; set; }

        /// <summary>
        /// Only forwards to the base class; kept as an override point for derived buttons.
        /// </summary>
        public override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// Draws the current image state to the specified Graphics instance.
        /// </summary>
        /// <param name="graphics">A gdi+ graphics instance used for rendering.  The instance's clipping region is assumed to be already set to update only the invalid region before this method is invoked.</param>
        protected override void DrawCurrentImage(Graphics graphics)
        {
            // All state is read once up front so the image choice and the error overlay below use
            // the same snapshot.
            bool imageDrawn = false;
            bool enabled = this.Enabled;
            bool isChecked = this.Checked;
            bool isError = this.Error;
            bool isMouseDown = this.IsMouseDown;
            bool isMouseOver = this.IsMouseOver;

            if (this.Visible)
            {
                // Checked images apply only while enabled; a checked but disabled button falls
                // through to the base class images.
                if (isChecked && enabled)
                {
                    if (isMouseDown)
                    {
                        // Each chain falls back to the next image when one is unset, so a button
                        // with only ImageChecked still shows checked when pressed or hovered.
                        imageDrawn = this.TryDrawImage(ImageCheckedPressed, graphics) ||
                                     this.TryDrawImage(ImageChecked, graphics);
                    }
                    else if (isMouseOver)
                    {
                        imageDrawn = TryDrawImage(ImageCheckedHot, graphics) ||
                                     TryDrawImage(ImageChecked, graphics) ||
                                     TryDrawImage(ImageHot, graphics);
                    }
                    else
                    {
                        imageDrawn = this.TryDrawImage(ImageChecked, graphics) ||
                                     this.TryDrawImage(ImageHot, graphics);
                    }
                }
            }

            // The base class draws the normal, hot or pressed image whenever no checked image
            // applied, including when the button is hidden.
            if (!imageDrawn)
            {
                base.DrawCurrentImage(graphics);
            }

            if (this.Visible)
            {
                // The error overlay is drawn after the main image so it lands on top, anchored to
                // the top-right corner.
                if (isError && graphics != null && ImageErrorOverlay != null)
                {
                    graphics.DrawImageUnscaled(ImageErrorOverlay, GetDrawImageLocation(ImageErrorOverlay, ContentAlignment.TopRight));
                }
            }
        }

        /// <summary>
        /// Invoked when the <see cref="Checked"/> property has changed.
        /// </summary>
        /// <param name="newValue">The new value the <see cref="Checked"/> property has been set to.</param>
        protected virtual void OnCheckedChanged(bool newValue)
        {
        }

        /// <summary>
        /// Invoked when the <see cref="Error"/> property has changed.
        /// </summary>
        /// <param name="newValue">The new value the <see cref="Error"/> property has been set to.</param>
        protected virtual void OnErrorChanged(bool newValue)
        {
        }
    }
}
