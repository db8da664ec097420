using SyriRen.Controls.PieChart;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The view of the disk quota page, which draws the storage pie chart.
    /// </summary>
    public interface IDiskQuotaView
    {
        void SetStorageGraphItems(params PieChartItem[] items);
    }
}
