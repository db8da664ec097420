using System;
using System.Globalization;

using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// View model for the edit account confirmation dialog.
    /// </summary>
    public class EditAccountConfirmationViewModel :
        ObservableObject
    {
        /// <summary>
        /// The password of the SyriRen Online account.
        /// </summary>
        private String m_password;

        /// <summary>
        /// Indicates whether we have an error message.
        /// </summary>
        private Boolean m_hasErrorMessage;

        /// <summary>
        /// Error message to indicate the password was wrong.
        /// </summary>
        private String m_errorMessage;

        /// <summary>
        /// The remote viewing services object.
        /// </summary>
        private readonly RemoteViewingManager m_onlineServices;

        /// <summary>
        /// Creates a new instance of EditAccountConfirmationViewModel.
        /// </summary>
        /// <param name="remoteViewing">
        /// Remote viewing manager providing the authentication.
        /// </param>
        public EditAccountConfirmationViewModel(RemoteViewingManager remoteViewing = null)
        {
            // Remember the remote viewing services.
            m_onlineServices = remoteViewing ?? G.RemoteViewing;

            // Explicit starting state: no password and no error, so the error label starts hidden.
            m_password = null;
            m_errorMessage = null;
            m_hasErrorMessage = false;
        }

        /// <summary>
        /// Contains the current password in the dialog.
        /// </summary>
        public String Password
        {
            get { return m_password; }
            set { CheckAndNotifyIfValueChanged(ref m_password, value, "Password"); }
        }

        /// <summary>
        /// Indicates whether we have an error message.
        /// </summary>
        public Boolean HasErrorMessage
        {
            get { return m_hasErrorMessage; }
            set { CheckAndNotifyIfValueChanged(ref m_hasErrorMessage, value, "HasErrorMessage"); }
        }

        /// <summary>
        /// Property for the error message to call out the password is wrong.
        /// </summary>
        public String ErrorMessage
        {
            get { return m_errorMessage; }
            set { CheckAndNotifyIfValueChanged(ref m_errorMessage, value, "ErrorMessage"); }
        }

        /// <summary>
        /// Validates the password.
        /// </summary>
        public void Validate()
        {
            // Check for an empty password.
            if (String.IsNullOrWhiteSpace(m_password))
            {
                // A blank or whitespace-only password fails without attempting a login.
                ErrorMessage = Properties.Resources.Message_NoPassword;
            }
            else
            {
                // Check the password against the account.
                if (!OnlineAccountHelper.TryLoginOffline(m_password))
                {
                    // Notify the user of a wrong password.
                    ErrorMessage = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Message_InvalidPassword);
                }
            }
        }

        /// <summary>
        /// Derived properties are kept in step here: editing the password clears any stale error,
        /// and every change to ErrorMessage recomputes HasErrorMessage, which drives the error
        /// label's visibility.
        /// </summary>
        protected override void OnPropertyChanged(String propertyName)
        {
            if (propertyName == "Password")
            {
                // Setting ErrorMessage re-enters this method with "ErrorMessage", which then hides
                // the error label.
                ErrorMessage = null;
            }
            else if (propertyName == "ErrorMessage")
            {
                HasErrorMessage = !String.IsNullOrWhiteSpace(m_errorMessage);
            }
        }
    }
}
