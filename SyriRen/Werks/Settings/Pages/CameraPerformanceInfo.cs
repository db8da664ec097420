/*
 * Extends the camera action info with a measured value and its minimum and maximum, so a row can
 * show the value as a meter. Refresh copies the base data and, on a full refresh, also copies the
 * value and bounds from a newer instance. The Value setter raises change events for both Value and
 * NormalizedValue, so a listener can redraw the meter. NormalizedValue maps the value into 0..1
 * against the bounds. ValueString renders the value through a replaceable formatter, which
 * defaults to one decimal place.
 */
using System.Globalization;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Instances serve as the Model of CameraPerformanceItemTemplate, which subscribes to their
    /// PropertyChanged event.
    /// </summary>
    public class CameraPerformanceInfo : CameraActionInfo
    {
        /// <summary>
        /// Private members
        /// </summary>
        private double m_minimum;
        private double m_maximum;
        private double m_value;
        /// <summary>
        /// Stays null until ValueStringFormatter is first read, and that getter fills in the
        /// default formatter then.
        /// </summary>
        private ValueStringFormatterDelegate m_valueStringFormatter;

        /// <summary>
        /// Creates a new instance of CameraPerformanceInfo.
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="value"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        public CameraPerformanceInfo(CCamera camera, double value, double minimum, double maximum) : base(camera)
        {
            // The constructor writes the fields directly, so no change events are raised while the
            // object is being built.
            m_value = value;
            m_minimum = minimum;
            m_maximum = maximum;
        }

        /// <summary>
        /// Refreshes this old information with the new information received from another instance.
        /// </summary>
        /// <param name="newInfo"></param>
        /// <param name="fullRefresh"></param>
        public override void Refresh(CameraInfo newInfo, bool fullRefresh)
        {
            base.Refresh(newInfo, fullRefresh);

            if (fullRefresh)
            {
                // The cast assumes newInfo is a CameraPerformanceInfo. Any other CameraInfo type
                // throws InvalidCastException here, but only on a full refresh.
                var cameraPerformanceInfo = (CameraPerformanceInfo)newInfo;

                this.Value = cameraPerformanceInfo.Value;
                this.Minimum = cameraPerformanceInfo.Minimum;
                this.Maximum = cameraPerformanceInfo.Maximum;
            }
        }

        public double Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // This is an exact double comparison, so assigning the same value raises nothing.
                // NormalizedValue is raised as well because it is computed from m_value. Changing
                // Minimum or Maximum raises only their own names.
                if (m_value != value)
                {
                    m_value = value;
                    RaisePropertyChangedEvent(Property.Value);
                    RaisePropertyChangedEvent(Property.NormalizedValue);
                }
            }
        }

        /// <summary>
        /// Returns the string reflecting the Value. Uses a pluggable string formatter function or default one.
        /// </summary>
        public string ValueString
        {
            get { return ValueStringFormatter(Value); }
        }

        public ValueStringFormatterDelegate ValueStringFormatter
        {
            get
            {
                // Setting the formatter to null makes the next read restore
                // DefaultDoubleValueFormatter, so ValueString never calls a null delegate.
                if (m_valueStringFormatter == null)
                {
                    m_valueStringFormatter = DefaultDoubleValueFormatter;
                }
                return m_valueStringFormatter;
            }
            set
            {
                // No change event is raised for the formatter or for ValueString. A listener sees
                // new text only when it next reads ValueString.
                if (m_valueStringFormatter != value)
                {
                    m_valueStringFormatter = value;
                }
            }
        }

        public delegate string ValueStringFormatterDelegate(double value);

        /// <summary>
        /// Returns normalized value in range [0,1]
        /// </summary>
        public float NormalizedValue
        {
            get
            {
                // The checks run in order: a value at or above the maximum gives 1, and the
                // degenerate cases then give 0. Example: minimum 20, maximum 80 and value 50 give
                // (50-20)/(80-20) = 0.5, while value 90 gives 1. With maximum 0, a value of 0
                // returns 1 from the first test, and any smaller value returns 0.
                if (m_value >= m_maximum)
                {
                    return 1f;
                }
                if (m_value <= m_minimum || m_maximum <= 0.0 || m_minimum >= m_maximum)
                {
                    return 0f;
                }
                return (float)((m_value - m_minimum) / (m_maximum - m_minimum));
            }
        }

        public double Minimum
        {
            get
            {
                return m_minimum;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_minimum, value, Property.Minimum);
            }
        }

        public double Maximum
        {
            get
            {
                return m_maximum;
            }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_maximum, value, Property.Maximum);
            }
        }

        /// <param name="disposing"></param>
        protected sealed override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the formatter delegate. A later read of ValueString would fall back to
                // the default formatter.
                m_valueStringFormatter = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Default double formatter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string DefaultDoubleValueFormatter(double value)
        {
            // Zero and negative values yield an empty string. Positive values use one decimal in
            // the current culture, so 12.345 becomes 12.3 under an English culture.
            return value > 0.0 ? value.ToString("f1", CultureInfo.CurrentCulture) : string.Empty;
        }

        /// <summary>
        /// Stores public property names.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// These strings match the property names carried by PropertyChanged, and the item
            /// templates compare e.PropertyName against them.
            /// </summary>
            public const string Value = "Value";
            public const string NormalizedValue = "NormalizedValue";
            public const string Minimum = "Minimum";
            public const string Maximum = "Maximum";

        }
    }
}
