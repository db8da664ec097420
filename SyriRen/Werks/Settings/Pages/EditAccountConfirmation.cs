using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using SyriRen.Logging;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// A dialog window that asks the account holder for the online password before editing the account.
    /// </summary>
    public partial class EditAccountConfirmation : Form
    {
        /// <summary>
        /// The edit account confirmation view model.
        /// </summary>
        private EditAccountConfirmationViewModel m_viewModel;

        /// <summary>
        /// Creates a new instance of the EditAccountConfirmation class.
        /// </summary>
        public EditAccountConfirmation()
        {
            // The controls must exist before the label text and bindings below are set.
            InitializeComponent();

            // Get the remote viewing manager.
            RemoteViewingManager remoteViewing = G.RemoteViewing;

            // Cache the view model.
            m_viewModel = new EditAccountConfirmationViewModel(remoteViewing);

            // Shares the application's command center icon with its other windows.
            this.Icon = MyBitmaps.CommandCenterIcon;

            // Set the user name.
            String userAccount = String.Format(CultureInfo.CurrentCulture, Properties.Resources.EditAccountConfirmation_User_Name_Details, remoteViewing.UserName);

            m_userAccountlabel.Text = userAccount;

            BindToViewModel();

            // Gives the password box keyboard focus when the dialog opens, so typing and Enter
            // (the accept button) work at once.
            m_onlinePasswordFld.Select();
        }

        /// <summary>
        /// Set up the bindings to the view model.
        /// </summary>
        private void BindToViewModel()
        {
            // Bind to the password.
            m_onlinePasswordFld.CreateBinding("Text", m_viewModel, "Password", DataSourceUpdateMode.OnPropertyChanged);

            // Bind to the error message.
            m_passwordErrorInfo.CreateBinding("Text", m_viewModel, "ErrorMessage", DataSourceUpdateMode.OnPropertyChanged);

            // Bind to the error message visibility.
            m_passwordErrorInfo.CreateBinding("Visible", m_viewModel, "HasErrorMessage", DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Handles clicking in the "Edit Account" button.
        /// </summary>
        /// <param name="sender">Control that was clicked.</param>
        /// <param name="e">Event arguments.</param>
        private void OnEditAccountClicked(Object sender, EventArgs e)
        {
            // Ask the view model to validate.
            m_viewModel.Validate();

            // Validate only sets ErrorMessage on failure, and editing the password clears it, so
            // no error here means the password was accepted.
            if (!m_viewModel.HasErrorMessage)
            {
                // Setting DialogResult closes a modal dialog; when validation fails the dialog
                // stays open with the error shown.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be cleaned; otherwise, false.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            // See if we need to clean up any resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Bindings are cleared so the controls stop holding and listening to the view model.
            if (disposing)
            {
                // Clear the data bindings.
                this.ClearDataBindings();
            }

            // Let the base class clean up its resources.
            base.Dispose(disposing);
        }
    }
}
