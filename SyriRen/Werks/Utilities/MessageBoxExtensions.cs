using System.ComponentModel;
using System.Windows.Forms;

namespace SyriRen.Werks.Utilities
{
	/// <summary>
	/// Provides useful extensions to the MessageBox class
	/// </summary>
	public static class MessageBoxExtensions
	{
		/// <summary>
        /// A delegate to abstract (lift) away the SyncInvoker type
        /// </summary>
        /// <param name="owner">The owner window</param>
        /// <param name="text">The message text</param>
        /// <param name="caption">The message caption</param>
        /// <param name="buttons">The message buttons</param>
        /// <param name="icon">The message icon type</param>
        /// <param name="defaultButton">The message default button</param>
        /// <returns> A DialogResult value</returns>
        private delegate DialogResult ShowModalMessageBox_Delegate(
            IWin32Window owner, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton);

        /// <summary>
        /// Shows the requested MessageBox to the user
        /// </summary>
        /// <param name="owner">The owner window</param>
        /// <param name="text">The message text</param>
        /// <param name="caption">The message caption</param>
        /// <param name="buttons">The message buttons</param>
        /// <param name="icon">The message icon type</param>
        /// <param name="defaultButton">The message default button</param>
        /// <returns> A DialogResult value</returns>
		private static DialogResult ShowOwnedModalMessageBox(
            IWin32Window owner, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton)
		{
            // A null, empty or whitespace-only caption falls back to the application name from the
            // resources.
            string captionText = string.IsNullOrWhiteSpace(caption) ?
                Properties.Resources.ApplicationName : caption;

            // With no owner, the box is shown unowned and may appear behind the active window.
            if (owner == null)
            {
                return MessageBox.Show(text, captionText, buttons, icon, defaultButton);
            }

            return MessageBox.Show(owner, text, captionText, buttons, icon, defaultButton);
		}

        /// <summary>
        /// Shows the requested MessageBox to the user
        /// </summary>
        /// <param name="syncInvoker">The control on who's thread this MessageBox will be shown</param>
        /// <param name="owner">The owner window</param>
        /// <param name="text">The message text</param>
        /// <param name="caption">The message caption</param>
        /// <param name="buttons">The message buttons</param>
        /// <param name="icon">The message icon type</param>
        /// <param name="defaultButton">The message default button</param>
        /// <returns> A DialogResult value</returns>
        public static DialogResult ShowModalMessageBox(
            this ISynchronizeInvoke syncInvoker,
            IWin32Window owner, string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // A null invoker yields DialogResult.Abort instead of throwing, so callers cannot tell
            // this apart from a user's Abort.
            if (syncInvoker == null)
            {
                return DialogResult.Abort;
            }

            // When called off the UI thread, the call is marshalled synchronously. The calling
            // thread blocks until the user closes the box.
            if (syncInvoker.InvokeRequired)
            {
                return (DialogResult)syncInvoker.Invoke(
                    new ShowModalMessageBox_Delegate(ShowOwnedModalMessageBox),
                    new object[] { owner, text, caption, buttons, icon, defaultButton });
            }

            return ShowOwnedModalMessageBox(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Shows the requested MessageBox to the user
        /// </summary>
        /// <param name="control">The owner of the MessageBox</param>
        /// <param name="text">The message text</param>
        /// <param name="caption">The message caption</param>
        /// <param name="buttons">The message buttons</param>
        /// <param name="icon">The message icon type</param>
        /// <param name="defaultButton">The message default button</param>
        /// <returns> A DialogResult value</returns>
        public static DialogResult ShowModalMessageBox(this Control control,
            string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            if (control == null)
            {
                return DialogResult.Abort;
            }

            if (control.InvokeRequired)
            {
                // The control is passed as the owner, so the box is parented to the control's
                // window.
                return (DialogResult)control.Invoke(
                    new ShowModalMessageBox_Delegate(ShowOwnedModalMessageBox),
                    new object[] { control, text, caption, buttons, icon, defaultButton });
            }

            return ShowOwnedModalMessageBox(control, text, caption, buttons, icon, defaultButton);
        }

	}
}
