/*
 * Email alert page view that edits one RecipientInfo in a dialog.
 */
using System.Windows.Forms;

namespace SyriRen.Werks.Settings.Pages
{
    public interface IEmailAlertPage : ISettingsPageView
    {
        DialogResult EditRecipient(RecipientInfo recipient);
    }
}
