/*
 * Modal message box on an ISynchronizeInvoke target; only text is required, and the rest default
 * to a null caption, an OK button, no icon and Button1 as the default.
 */
using System.ComponentModel;
using System.Windows.Forms;


namespace SyriRen.Werks
{
    public interface IModalMessagesManager : ISynchronizeInvoke
    {
        DialogResult ShowModalMessageBox(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1);
    }
}
