namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Centralized definition of constants used for Property names where Binding is used on WPF
    /// </summary>
    public class PropName
    {
        #region LCA Common

        /// <summary>
        /// Names of the properties as they appear in ChooseSiteViewModel class
        /// </summary>
        public static class ChooseSite
        {
            /// <summary>
            /// List of all sites
            /// </summary>
            public const string ExistingSites = "ExistingSites";
            /// <summary>
            /// Raised by ChooseSiteViewModel when the site list gets or loses its first item.
            /// </summary>
            public const string HasAtLeastOneExistingSite = "HasAtLeastOneExistingSite";

            /// <summary>
            /// Index of the site in the list that has been selected by the user
            /// </summary>
            public const string SelectedSiteIndex = "SelectedSiteIndex";

            /// <summary>
            /// List of cameras in the chosen site
            /// </summary>
            public const string SelectedSiteCameras = "SelectedSiteCameras";

            /// <summary>
            /// Flag that indicates whether the list of sites option is chosen by the user
            /// </summary>
            public const string SitesInfoAvailable = "SitesInfoAvailable";

            /// <summary>
            /// Flag that indicates whether the list of existing user has been chosen by the user
            /// </summary>
            public const string ChooseUseExistingSiteOption = "ChooseUseExistingSiteOption";

            /// <summary>
            /// Flag that indicates whether the option to create a new site has been chosen by the user
            /// </summary>
            public const string ChooseCreateNewSiteOption = "ChooseCreateNewSiteOption";

            /// <summary>
            /// Flag that indicates whether there are errors when accessing the site
            /// </summary>
            public const string HasErrors = "HasErrors";

            /// <summary>
            /// Flag that indicates whether the site should be selected next time the application is restarted
            /// </summary>
            public const string AutomaticallySelectLastActiveSite = "AutomaticallySelectLastActiveSite";
        }

        /// <summary>
        /// Names of the properties as they appear in the OnlineAccountViewModel class
        /// </summary>
        public static class OnlineAccount
        {
            public const string UserName = "UserName";
            public const string Password = "Password";
            /// <summary>
            /// Same string as TaskRunner.IsBusy; both name one property.
            /// </summary>
            public const string IsBusy = "IsBusy";
        }

        /// <summary>
        /// Names of the properties as they appear in the OnlineAccountNewViewModel class
        /// </summary>
        public static class OnlineAccountNew
        {
            public const string CreateModeEnabled = "CreateModeEnabled";

            public const string UserNameConfirm    = "UserNameConfirm";
            public const string PasswordConfirm    = "PasswordConfirm";
            public const string FirstName          = "FirstName";
            public const string LastName           = "LastName";
            public const string UICultures         = "UICultures";
            public const string OnlineCultureName  = "OnlineCultureName";
            public const string OnlineFormatCultureName = "OnlineFormatCultureName";
            public const string SecretQuestion     = "SecretQuestion";
            public const string SecretAnswer       = "SecretAnswer";
            public const string TermsOptIn         = "TermsOptIn";
            public const string ContactOptIn       = "ContactOptIn";
            public const string ProductOptIn       = "ProductOptIn";
            public const string ProgressMessage    = "ProgressMessage";
        }

        /// <summary>
        /// Names of the properties as they appear in the ITaskRunner class
        /// </summary>
        public static class TaskRunner
        {
            /// <summary>
            /// ChooseSiteViewModel raises IsBusy through this constant.
            /// </summary>
            public const string IsBusy          = "IsBusy";
            public const string ProgressPercent = "ProgressPercent";
            public const string ProgressMessage = "ProgressMessage";
            public const string ShowProgress    = "ShowProgress";
            public const string ShowRetry       = "ShowRetry";
        }

        /// <summary>
        /// Names of the properties as they appear in the Validator class
        /// </summary>
        public static class Validator
        {
            /// <summary>
            /// ChooseSiteViewModel raises IsValid together with ErrorMessage, because validity
            /// depends on the message.
            /// </summary>
            public const string IsValid        = "IsValid";
            public const string ErrorMessage   = "ErrorMessage";
            public const string HasErrorMessage = "HasErrorMessage";
        }
        #endregion
    }
}
