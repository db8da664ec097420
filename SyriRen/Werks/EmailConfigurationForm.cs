using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// The e-mail account settings window. CMail checks whether one is open before it asks the
    /// user to fix the settings.
    /// </summary>
    public class EmailConfigurationForm : Form
    {
    }
}
