namespace SyriRen.Werks.TimeLine
{
    using System;
    using SyriRen.Werks.Controls.Windowless;

    /// <summary>
    /// Class for drawing the scale slider.
    /// </summary>
    internal class ScaleSlider : WindowlessSlider
    {
        /// <summary>
        /// The int defining how many zoom modes (levels) there are in the timeline scaling.
        /// </summary>
        private int m_discreteValues;

        /// <summary>
        /// The zoom level index.
        /// </summary>
        private int m_scaleIndex;

        /// <summary>
        /// Indicates whether this value is being changed by internal code.
        /// </summary>
        private bool m_handlingSetScaleIndex;

        /// <summary>
        /// Indicates whether the change is being done by handling the OnValueChanged event.
        /// </summary>
        private bool m_handlingValueChanged;

        /// <summary>
        /// Initializes a new instance of the ScaleSlider class.
        /// </summary>
        /// <param name="owner">An IWindowlessHost object.</param>
        /// <param name="discreteValues">The zoom settings count.</param>
        public ScaleSlider(IWindowlessHost owner, int discreteValues)
            : base(owner)
        {
            // This count sets the slider's zoom levels. It must be at least 2, or the ScaleIndex
            // setter divides by zero.
            m_discreteValues = discreteValues;
            BackgroundImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ScaleSliderBackground.png", false);
            ThumbImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.TimeLine.ScaleSliderThumb.png", false);
            ThumbHorizontalAdj = 3;
            ThumbVerticalAdj = 3;
            // Setting Value here runs OnValueChanged, so the starting index comes from the
            // midpoint; e.g. 5 levels give (int)(0.5 * 4) = 2.
            Value = 0.5F;
        }

        /// <summary>
        /// Gets or sets the ScaleIndex.
        /// </summary>
        public int ScaleIndex
        {
            get
            {
                return m_scaleIndex;
            }

            set
            {
                // Out-of-range indexes are silently ignored rather than clamped.
                if (value < 0 || value >= m_discreteValues)
                {
                    return;
                }

                try
                {
                    // This flag stops the Value assignment below from re-entering ScaleIndex
                    // through OnValueChanged.
                    m_handlingSetScaleIndex = true;

                    if (m_scaleIndex != value)
                    {
                        m_scaleIndex = value;
                        // When the change came from the slider being dragged, Value is left as
                        // dragged rather than snapped to the level's position.
                        if (!m_handlingValueChanged)
                        {
                            Value = (float)value / (m_discreteValues - 1);
                        }

                        // Only fires on an actual change; setting the same index raises nothing.
                        OnScaleChanged(EventArgs.Empty);
                    }
                }
                finally
                {
                    m_handlingSetScaleIndex = false;
                }
            }
        }

        /// <summary>
        /// Event occurs when the zoom settings changes.
        /// </summary>
        public event EventHandler ScaleChanged;

        /// <summary>
        /// Handler used when the scale slider value has changed.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        protected override void OnValueChanged(EventArgs args)
        {
            base.OnValueChanged(args);
            if (!m_handlingSetScaleIndex)
            {
                try
                {
                    m_handlingValueChanged = true;
                    // Truncation maps the slider to levels. With 5 levels, Value 0.74 gives index
                    // 2, and only Value 1.0 reaches the last level.
                    ScaleIndex = (int)(Value * (m_discreteValues - 1));
                }
                finally
                {
                    m_handlingValueChanged = false;
                }
            }
        }

        /// <summary>
        /// Raises an event to inform any event handlers that the scale has changed.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnScaleChanged(EventArgs eventArgs)
        {
            var handler = ScaleChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
