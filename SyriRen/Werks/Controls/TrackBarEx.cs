/*
 * A track bar whose small and large change both equal one step, and whose tooltip is rebuilt after
 * every value change. Lookup keys are the invariant-culture text of the value, while the default
 * tooltip text uses the current culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A track bar that moves by <see cref="ValueChangeStep"/> and shows its value as a tool tip;
    /// a value listed in <see cref="ToolTipReplacementValues"/> shows the text given there.
    /// </summary>
    public class TrackBarEx : TrackBar
    {
        private readonly ToolTip m_toolTip = new ToolTip();

        public TrackBarEx()
        {
            ToolTipReplacementValues = new Dictionary<string, string>();
        }

        [DefaultValue(1)]
        public int ValueChangeStep
        {
            // The getter reads only SmallChange, so setting LargeChange directly elsewhere makes
            // the two differ.
            get { return SmallChange; }
            set
            {
                SmallChange = value;
                LargeChange = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDictionary<string, string> ToolTipReplacementValues { get; private set; }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            string text = Value.ToString(CultureInfo.CurrentCulture);
            string replacement;
            // Keys use the invariant culture, so a value of -5 looks up "-5" whatever the culture.
            // A missing key keeps the number text.
            if (ToolTipReplacementValues.TryGetValue(Value.ToString(CultureInfo.InvariantCulture), out replacement))
            {
                text = replacement;
            }
            // The tooltip is set only when the value changes, so there is none before the first
            // change.
            m_toolTip.SetToolTip(this, text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip is owned here and is disposed with the control.
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
