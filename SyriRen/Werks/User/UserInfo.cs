/*
 * A plain data holder behind IUserInfo. Each property reads and writes its own private backing
 * field with no validation, conversion or change notification, so any string, including null, is
 * stored exactly as assigned. The only work done at construction is creating an empty opt-in
 * collection, so a fresh instance never returns null from UserOptIns until a caller assigns null
 * through its setter.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SyriRen.Werks.User
{
    public class UserInfo : IUserInfo
    {
        public UserInfo()
        {

            // The collection is created up front so callers can add opt-ins straight away without
            // first assigning a collection.
            m_optInIds = new UserOptInInfoCollection();
        }

        #region IUserInfo Members

        public string UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public string LastName
        {
            get { return m_lastName; }
            set { m_lastName = value; }
        }

        public string FirstName
        {
            get { return m_firstName; }
            set { m_firstName = value; }
        }

        public string Company
        {
            get { return m_company; }
            set { m_company = value; }
        }

        public string Culture
        {
            get { return m_culture; }
            set { m_culture = value; }
        }

        public string Country
        {
            get { return m_country; }
            set { m_country = value; }
        }

        public string LocationId
        {
            get { return m_locationId; }
            set { m_locationId = value; }
        }

        public string LocationDisplayName
        {
            get { return m_locationDisplayName; }
            set { m_locationDisplayName = value; }
        }

        public string SecretQuestion
        {
            get { return m_SecretQuestion; }
            set { m_SecretQuestion = value; }
        }

        /// <summary>
        /// Kept as the given string; nothing in this class hashes, trims or normalises it.
        /// </summary>
        public string SecretQuestionAnswer
        {
            get { return m_SecretQuestionAnswer; }
            set { m_SecretQuestionAnswer = value; }
        }


        /// <summary>
        /// The setter replaces the whole collection, and any opt-ins held by the previous one are
        /// no longer reachable through this object.
        /// </summary>
        public IUserOptInInfoCollection UserOptIns
        {
            get { return m_optInIds; }
            set { m_optInIds = value; }
        }

        /// <summary>
        /// The field is typed as the interface, so the setter accepts any IUserOptInInfoCollection
        /// implementation, not only UserOptInInfoCollection.
        /// </summary>
        private IUserOptInInfoCollection m_optInIds;

        


        private string m_userId;
        private string m_userName;
        private string m_lastName;
        private string m_firstName;
        private string m_company;
        private string m_culture;
        private string m_country;
        private string m_locationId;
        private string m_locationDisplayName;        
        private string m_SecretQuestion;
        private string m_SecretQuestionAnswer;

        #endregion
    }
}
