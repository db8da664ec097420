using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A radio button drawn as a flat, borderless button row with its image before the text.
    /// </summary>
    public class FlatRadioButton : RadioButton
    {
        public FlatRadioButton()
        {
            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.CheckedBackColor = SystemColors.Highlight;
            TextAlign = ContentAlignment.MiddleLeft;
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            Margin = Padding.Empty;
        }
    }
}
