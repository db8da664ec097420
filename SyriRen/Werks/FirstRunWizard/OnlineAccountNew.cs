/*
 * Collects the new-account entries (confirmations, names, cultures, secret question and answer,
 * three opt-ins) and, when run as a task, creates the account through the remote viewing service,
 * then signs in through the base class's RunLogin. The constructor attaches a handler under each
 * entry's property name that calls the matching validator, and it fills the culture list and both
 * culture names. Run builds a UserInfo from the current property values, adds the opt-ins in the
 * order product, partner, terms, and calls CreateUser with the password. It sets the progress
 * message and logs in only after that call returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using SyriRen.Werks.RemoteViewing;
using SyriRen.Werks.User;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Creates a new online account from the wizard's entries and then signs in with it the way
    /// OnlineAccount does.
    /// </summary>
    public class OnlineAccountNew : OnlineAccount, IOnlineAccountNew<OnlineAccountNew>
    {
        // Opt-in ids the online service knows: product updates, partner news, terms of service.
        private const string _productOptInId = "1";
        private const string _contactOptInId = "2";
        private const string _termsOptInId = "3";

        /// <summary>
        /// Backing fields for the properties below; each setter goes through
        /// CheckAndNotifyIfValueChanged with its own PropName entry.
        /// </summary>
        private string m_userNameConfirm;
        private string m_passwordConfirm;
        private string m_firstName;
        private string m_lastName;
        private string m_onlineCultureName;
        private string m_onlineFormatCultureName;
        private string m_secretQuestion;
        private string m_secretAnswer;
        private bool m_termsOptIn;
        private bool m_contactOptIn;
        private bool m_productOptIn;
        private string m_progressMessage;

        public OnlineAccountNew(IRemoteViewingManager remoteViewing = null)
            : base(true, remoteViewing)
        {
            // A change of the first entry checks its confirmation again.
            AttachExtHandler("UserName", name => ValidateUserNameConfirm(m_userNameConfirm));
            // The lambdas ignore their name argument and read the field, so each check uses
            // whatever value is stored when the handler runs.
            AttachExtHandler("UserNameConfirm", name => ValidateUserNameConfirm(m_userNameConfirm));
            AttachExtHandler("Password", name => ValidatePasswordConfirm(m_passwordConfirm));
            AttachExtHandler("PasswordConfirm", name => ValidatePasswordConfirm(m_passwordConfirm));
            // Only these eight names get a handler; SecretQuestion, both culture names and the
            // product and partner opt-ins are not checked here.
            AttachExtHandler("FirstName", name => ValidateFirstName(m_firstName));
            AttachExtHandler("LastName", name => ValidateLastName(m_lastName));
            AttachExtHandler("SecretAnswer", name => ValidateSecretAnswer(m_secretAnswer));
            AttachExtHandler("TermsOptIn", name => ValidateTermsOptIn(m_termsOptIn));

            // The available cultures are copied into a new list, so the sort below reorders only
            // this copy.
            UICultures = new List<CultureInfo>(SyriRenCultureManager.AvailableUICultures);
            // Sorted case-insensitively by native name, so "Deutsch", "English" and "français"
            // come out in that order despite the lower-case f.
            UICultures.Sort((lhs, rhs) => string.Compare(lhs.NativeName, rhs.NativeName, StringComparison.InvariantCultureIgnoreCase));
            // The account culture starts as the pending UI culture and the format culture as the
            // thread's current culture, so the two can differ until the user picks.
            m_onlineCultureName = SyriRenCultureManager.PendingUICulture.Name;
            m_onlineFormatCultureName = CultureInfo.CurrentCulture.Name;
        }

        #region Properties

        public string UserNameConfirm
        {
            get { return m_userNameConfirm; }
            set { CheckAndNotifyIfValueChanged(ref m_userNameConfirm, value, PropName.OnlineAccountNew.UserNameConfirm); }
        }

        public string PasswordConfirm
        {
            get { return m_passwordConfirm; }
            set { CheckAndNotifyIfValueChanged(ref m_passwordConfirm, value, PropName.OnlineAccountNew.PasswordConfirm); }
        }

        public string FirstName
        {
            get { return m_firstName; }
            set { CheckAndNotifyIfValueChanged(ref m_firstName, value, PropName.OnlineAccountNew.FirstName); }
        }

        public string LastName
        {
            get { return m_lastName; }
            set { CheckAndNotifyIfValueChanged(ref m_lastName, value, PropName.OnlineAccountNew.LastName); }
        }

        /// <summary>
        /// Set only in the constructor; the page binds to this sorted copy.
        /// </summary>
        public List<CultureInfo> UICultures { get; private set; }

        public string OnlineCultureName
        {
            get { return m_onlineCultureName; }
            set { CheckAndNotifyIfValueChanged(ref m_onlineCultureName, value, PropName.OnlineAccountNew.OnlineCultureName); }
        }

        public string OnlineFormatCultureName
        {
            get { return m_onlineFormatCultureName; }
            set { CheckAndNotifyIfValueChanged(ref m_onlineFormatCultureName, value, PropName.OnlineAccountNew.OnlineFormatCultureName); }
        }

        public string SecretQuestion
        {
            get { return m_secretQuestion; }
            set { CheckAndNotifyIfValueChanged(ref m_secretQuestion, value, PropName.OnlineAccountNew.SecretQuestion); }
        }

        public string SecretAnswer
        {
            get { return m_secretAnswer; }
            set { CheckAndNotifyIfValueChanged(ref m_secretAnswer, value, PropName.OnlineAccountNew.SecretAnswer); }
        }

        public bool TermsOptIn
        {
            get { return m_termsOptIn; }
            set { CheckAndNotifyIfValueChanged(ref m_termsOptIn, value, PropName.OnlineAccountNew.TermsOptIn); }
        }

        public bool ContactOptIn
        {
            get { return m_contactOptIn; }
            set { CheckAndNotifyIfValueChanged(ref m_contactOptIn, value, PropName.OnlineAccountNew.ContactOptIn); }
        }

        public bool ProductOptIn
        {
            get { return m_productOptIn; }
            set { CheckAndNotifyIfValueChanged(ref m_productOptIn, value, PropName.OnlineAccountNew.ProductOptIn); }
        }

        public string ProgressMessage
        {
            get { return m_progressMessage; }
            set { CheckAndNotifyIfValueChanged(ref m_progressMessage, value, PropName.OnlineAccountNew.ProgressMessage); }
        }

        #endregion

        /// <summary>
        /// Calls base initialization first, then clears the message that an earlier Run may have
        /// set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ProgressMessage = string.Empty;
        }

        /// <summary>
        /// Creates the account, then signs in with it. A failed create throws, which ends the
        /// task with that error; a ModelException carries the text shown to the user.
        /// </summary>
        public override void Run(ITaskStatus taskStatus)
        {
            // Marked as running before any call to the online service.
            Status = System.Threading.Tasks.TaskStatus.Running;

            // UserName comes from the base class; the account's culture is OnlineCultureName.
            var userInfo = new UserInfo
            {
                UserName = UserName,
                FirstName = FirstName,
                LastName = LastName,
                Culture = OnlineCultureName,
                SecretQuestion = SecretQuestion,
                SecretQuestionAnswer = SecretAnswer
            };
            // All three opt-ins are always sent with their ids, so an unticked box goes out as
            // false rather than being left out.
            userInfo.UserOptIns.Add(new UserOptInInfo(_productOptInId, ProductOptIn));
            userInfo.UserOptIns.Add(new UserOptInInfo(_contactOptInId, ContactOptIn));
            userInfo.UserOptIns.Add(new UserOptInInfo(_termsOptInId, TermsOptIn));

            // Password is the base class's entry; PasswordConfirm only takes part in validation
            // and is not sent.
            RemoteViewing.CreateUser(userInfo, Password);

            // Reached only when CreateUser returns; if it throws, no progress message is set and
            // no login is attempted.
            ProgressMessage = FirstRunWizardResources.NewAccountCreatedProgress;
            RunLogin(taskStatus);
        }

        /// <summary>
        /// The explicit interface member returns this instance, so generic callers get the typed
        /// OnlineAccountNew.
        /// </summary>
        OnlineAccountNew IOnlineAccount<OnlineAccountNew>.AsObject
        {
            get { return this; }
        }
    }
}
