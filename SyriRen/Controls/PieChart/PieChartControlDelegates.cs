/*
 * Delegate types for pie chart item events and item focus events.
 */
namespace SyriRen.Controls.PieChart
{
    public delegate void PieChartItemEventHandler(object sender, PieChartControl.PieChartItemEventArgs e);
    public delegate void PieChartItemFocusEventHandler(object sender, PieChartControl.PieChartItemFocusEventArgs e);
}
