using System;
using System.Drawing;

namespace SyriRen.Controls.PieChart
{
    /// <summary>
    /// One slice of a <see cref="PieChartControl"/>; its share of the pie is its weight over the
    /// sum of all weights. A change of any value raises <see cref="Changed"/>.
    /// </summary>
    public class PieChartItem
    {
        private double m_weight;
        private Color m_color;
        private string m_text;

        public PieChartItem(double weight, Color color, string text, string toolTipText)
        {
            m_weight = weight;
            m_color = color;
            m_text = text;
            ToolTipText = toolTipText;
        }

        public event EventHandler Changed;

        public double Weight
        {
            get { return m_weight; }
            set { m_weight = value; OnChanged(); }
        }

        public Color Color
        {
            get { return m_color; }
            set { m_color = value; OnChanged(); }
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; OnChanged(); }
        }

        public string ToolTipText { get; set; }

        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
