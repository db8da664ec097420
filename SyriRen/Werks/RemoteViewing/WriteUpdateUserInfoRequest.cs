using System;
using System.Text;
using System.IO;
using System.Xml;
using SyriRen.Werks.User;

namespace SyriRen.Werks.RemoteViewing
{
    #region WriteUpdateUserInfoRequest

    /// <summary>
    /// Writes the HTTP Post request XML to update user information.
    /// </summary>
    public class WriteUpdateUserInfoRequest : XmlTextWriter
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteUpdateUserInfoRequest"/> class.
        /// </summary>
        /// <param name="requestStream">The request stream.</param>
        public WriteUpdateUserInfoRequest(Stream requestStream):base(requestStream, Encoding.UTF8)
        {
            // Disables indentation so the request body has no whitespace between elements.
            this.Formatting = Formatting.None;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Writes the user info.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        public void WriteUserInfo(IUserInfo userInfo)
        {
            // Elements are written in this fixed order. Roles is always written empty, whatever
            // the user info holds.
            WriteStartDocument();
            WriteStartElement("UserInfo");
            WriteUserId(userInfo.UserId);
            WriteUserName(userInfo.UserName);
            WriteLastName(userInfo.LastName);
            WriteFirstName(userInfo.FirstName);
            WriteCompany(userInfo.Company);
            WriteCulture(userInfo.Culture);
            WriteCountry(userInfo.Country);
            WriteRoles(userInfo);
            WriteLocation(userInfo);
            WriteOptIns(userInfo.UserOptIns);
            WriteEndElement();
            WriteEndDocument();
            // The writer is flushed but not closed, so the caller keeps ownership of
            // requestStream.
            Flush();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Writes the user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        private void WriteUserId(string userId)
        {
            WriteStartElement("UserId");
            WriteValue(userId);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the name of the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        private void WriteUserName(string userName)
        {
            WriteStartElement("UserName");
            WriteValue(userName);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the last name.
        /// </summary>
        /// <param name="lastName">The last name.</param>
        private void WriteLastName(string lastName)
        {
            WriteStartElement("LastName");
            WriteValue(lastName);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the first name.
        /// </summary>
        /// <param name="firstName">The first name.</param>
        private void WriteFirstName(string firstName)
        {
            WriteStartElement("FirstName");
            WriteValue(firstName);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the company.
        /// </summary>
        /// <param name="company">The company.</param>
        private void WriteCompany(string company)
        {
            WriteStartElement("Company");
            WriteValue(company);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        private void WriteCulture(string culture)
        {
            WriteStartElement("Culture");
            WriteValue(culture);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the country.
        /// </summary>
        /// <param name="country">The country.</param>
        private void WriteCountry(string country)
        {
            WriteStartElement("Country");
            WriteValue(country);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the roles.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        private void WriteRoles(IUserInfo userInfo)
        {
            // The userInfo argument is not read, so this always produces an empty Roles element.
            WriteStartElement("Roles");
            WriteEndElement();
        }

        /// <summary>
        /// Writes the location.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        private void WriteLocation(IUserInfo userInfo)
        {
            WriteStartElement("Location");
            WriteLocationId(userInfo.LocationId);
            WriteDisplayName(userInfo.LocationDisplayName);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the location id.
        /// </summary>
        /// <param name="locationId">The location id.</param>
        private void WriteLocationId(string locationId)
        {
            WriteStartElement("LocationId");
            WriteValue(locationId);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the display name.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        private void WriteDisplayName(string displayName)
        {
            WriteStartElement("DisplayName");
            WriteValue(displayName);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the opt ins.
        /// </summary>
        /// <param name="optIns">The opt ins.</param>
        private void WriteOptIns(IUserOptInInfoCollection optIns)
        {
            WriteStartElement("OptIns");
            // Each item is cast to UserOptInInfo as it is enumerated. An item of any other type
            // throws InvalidCastException partway through the document.
            foreach (UserOptInInfo optInInfo in optIns)
            {
                WriteUserOptInInfo(optInInfo);
            }
            WriteEndElement();
        }

        /// <summary>
        /// Writes the user opt in info.
        /// </summary>
        /// <param name="optInInfo">The opt in info.</param>
        private void WriteUserOptInInfo(UserOptInInfo optInInfo)
        {
            WriteStartElement("UserOptInInfo");
            WriteOptInId(optInInfo.OptInId);
            // ToString then ToLower gives lowercase text, so a bool value is written as "true" or
            // "false".
            WriteOptInValue(optInInfo.OptInValue.ToString().ToLower());
            WriteEndElement();
        }

        /// <summary>
        /// Writes the opt in id.
        /// </summary>
        /// <param name="optInId">The opt in id.</param>
        private void WriteOptInId(string optInId)
        {
            WriteStartElement("OptInId");
            WriteValue(optInId);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the opt in value.
        /// </summary>
        /// <param name="optInValue">if set to <c>true</c> [opt in value].</param>
        private void WriteOptInValue(string optInValue)
        {
            WriteStartElement("OptInValue");
            WriteValue(optInValue);
            WriteEndElement();
        }

        #endregion
    }

    #endregion
}
