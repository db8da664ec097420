/*
 * Prompts for creating an account, logging in and confirming edits. Each prompt reports the user's
 * choice as a DialogResult. A control validation hook is also included.
 */
using System.Windows.Forms;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Expanded account settings view testability interface.
    /// </summary>
    interface IAccountSettingsView
    {
        DialogResult ShowCreateAccountDialog();
        DialogResult ShowLoginDialog();
        DialogResult ShowEditAccountConfirmDialog();
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
        void ValidateControls();
    }
}
