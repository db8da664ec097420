using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Orders list view items by one column. A cell's Tag holds its raw value (a count, a byte total
    /// or a name) and is compared when both cells have one; otherwise the cell texts are compared.
    /// </summary>
    internal class ListViewItemComparer : IComparer<ListViewItem>
    {
        private readonly int m_column;
        private readonly SortOrder m_sortOrder;

        public ListViewItemComparer(int column, SortOrder sortOrder)
        {
            m_column = column;
            m_sortOrder = sortOrder;
        }

        public int Compare(ListViewItem x, ListViewItem y)
        {
            ListViewItem.ListViewSubItem cellX = x.SubItems[m_column];
            ListViewItem.ListViewSubItem cellY = y.SubItems[m_column];

            int result;
            IComparable valueX = cellX.Tag as IComparable;
            if (valueX != null && cellY.Tag != null && cellX.Tag.GetType() == cellY.Tag.GetType())
            {
                result = valueX.CompareTo(cellY.Tag);
            }
            else
            {
                result = string.Compare(cellX.Text, cellY.Text, StringComparison.CurrentCulture);
            }

            return m_sortOrder == SortOrder.Descending ? -result : result;
        }
    }
}
