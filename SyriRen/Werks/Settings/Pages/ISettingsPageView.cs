/*
 * Base settings page view: ISynchronizeInvoke for UI-thread marshalling, plus a message box with a
 * chosen default button.
 */
using System.ComponentModel;
using System.Windows.Forms;
namespace SyriRen.Werks.Settings.Pages
{
    public interface ISettingsPageView : ISynchronizeInvoke
    {
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
    }
}
