using System.ComponentModel;
using System.Windows.Forms;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Builds the settings pages' layout: a column of labels beside a column of fields, on a page
    /// the size of the settings dialog's page area. Texts come from the page's resources under
    /// each control's name.
    /// </summary>
    internal static class PageLayout
    {
        public static TableLayoutPanel Create(Control page)
        {
            var layout = new TableLayoutPanel { AutoScroll = true, ColumnCount = 2, Dock = DockStyle.Fill, Name = "m_layout" };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            page.Controls.Add(layout);
            page.Size = new System.Drawing.Size(590, 430);
            return layout;
        }

        /// <summary>
        /// Adds the control as the next row, beside a label named after it.
        /// </summary>
        public static T AddRow<T>(this TableLayoutPanel layout, ComponentResourceManager resources, string name, T control) where T : Control
        {
            var label = new Label { AutoSize = true, Name = name + "Lbl" };
            resources.ApplyResources(label, label.Name);
            layout.Controls.Add(label, 0, layout.RowCount);
            return layout.AddWide(resources, name, control, 1);
        }

        /// <summary>
        /// Adds the control as the next row, across both columns unless a column is given.
        /// </summary>
        public static T AddWide<T>(this TableLayoutPanel layout, ComponentResourceManager resources, string name, T control, int column = 0) where T : Control
        {
            control.Name = name;
            resources.ApplyResources(control, name);
            layout.Controls.Add(control, column, layout.RowCount);
            if (column == 0)
            {
                layout.SetColumnSpan(control, 2);
            }
            layout.RowCount++;
            return control;
        }
    }
}
