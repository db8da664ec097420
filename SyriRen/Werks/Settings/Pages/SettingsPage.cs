using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Base of the settings pages. A page hands its view model to the presenter, which loads and
    /// saves it. The plain page, with no view model, stands in the dialog before a page is chosen.
    /// </summary>
    public class SettingsPage : UserControl, ISettingsPageView
    {
        /// <summary>
        /// Opens another settings page; set by the presenter when the page is shown.
        /// </summary>
        internal SetStartPageType m_setStart;

        public virtual ISettingsViewModel ViewModel
        {
            get { return null; }
        }

        /// <summary>
        /// Returns true when the page has handled the command key.
        /// </summary>
        public virtual bool HandleCmdKey(ref Message msg, Keys keyData)
        {
            return false;
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBoxExtensions.ShowModalMessageBox(this, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Adds the component to the page's container, which is created when missing, so that it
        /// is disposed with the page.
        /// </summary>
        protected static void TrackForDispose(ref IContainer components, IComponent component)
        {
            ControlHelpers.RegisterComponent(component, ref components);
        }
    }
}
