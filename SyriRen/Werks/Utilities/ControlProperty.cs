/*
 * Property names of Windows Forms controls, kept as string constants so code that refers to a
 * control property by its name shares one spelling.
 */
using System.Windows.Forms;

namespace SyriRen.Werks.Utilities
{
    internal class ControlProperty
    {
        public const string Enabled = "Enabled";
        public const string Visible = "Visible";
        public const string Checked = "Checked";
        public const string ForeColor = "ForeColor";
        public const string Text = "Text";
        public const string Image = "Image";
        public const string SelectedIndex = "SelectedIndex";
        public const string Value = "Value";
        public const string Name = "Name";
    }
}
