using System;

using SyriRen.Werks.Alerts;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// Stores information about an email recipient.
    /// </summary>
    public class RecipientInfo :
        ObservableObjectErrorInfo,
        IItemViewModel,
        IEquatable<IItemViewModel>
    {
        /// <summary>
        /// The recipient's name.
        /// </summary>
        private String m_name;

        /// <summary>
        /// The receipient's email.
        /// </summary>
        private String m_email;

        /// <summary>
        /// The type of alert message to send the recipient.
        /// </summary>
        private AlertAttachmentType m_messageType;

        /// <summary>
        /// Creates a new instance of the RecipientInfo class.
        /// </summary>
        public RecipientInfo() : this(null, null, AlertAttachmentType.TextAndImage)
        {
        }

        /// <summary>
        /// Creates a new instance of the RecipientInfo class.
        /// </summary>
        /// <param name="info">
        /// Recipient info to copy.
        /// </param>
        public RecipientInfo(RecipientInfo info) : this(info.Name, info.Email, info.MessageType)
        {
        }

        /// <summary>
        /// Creates a new instance of the RecipientInfo class.
        /// </summary>
        /// <remarks>
        /// If the collection this recipient info belongs to is BindingList{RecipientInfo}
        /// then the RecipientInfo class must have a default constructor that initializes
        /// all of its properties.
        /// </remarks>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        /// <param name="messageType">The message type.</param>
        public RecipientInfo(String name, String email, AlertAttachmentType messageType)
        {
            m_name = name;
            m_email = email;
            m_messageType = messageType;
        }

        /// <summary>
        /// Gets or sets the recipient's name.
        /// </summary>
        public String Name
        {
            get { return m_name; }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_name, value, "Name");
            }
        }

        /// <summary>
        /// Gets or sets the recipient's email.
        /// </summary>
        public String Email
        {
            get
            {
                return m_email;
            }
            set
            {
                // Validation runs only when the value actually changes, so an unchanged email
                // keeps its earlier validation result.
                if (m_email != value)
                {
                    // Validate the new value.
                    ValidateEmail(value);

                    // Save the new value and notify.
                    m_email = value;
                    // The new email is stored even when invalid; the failure is reported through
                    // ValidationErrors, never by rejecting the value.
                    RaisePropertyChangedEvent("Email");
                }
            }
        }

        /// <summary>
        /// Gets or sets this recipient's message type.
        /// </summary>
        public AlertAttachmentType MessageType
        {
            get { return m_messageType; }
            set
            {
                // Raising "MessageTypeString" too keeps the bound description text in step with
                // the enum.
                CheckAndNotifyIfEnumValueChanged(ref m_messageType, value, "MessageType", "MessageTypeString");
            }
        }

        /// <summary>
        /// String that describes the receipient's MessageType from the MessageType collection
        /// </summary>
        public String MessageTypeString
        {
            get
            {
                switch (MessageType)
                {
                    case AlertAttachmentType.TextOnly:
                        return Properties.Resources.AlertActions_SendTextMsg_Description;
                    case AlertAttachmentType.TextAndImage:
                        return Properties.Resources.AlertActions_SendVideoFrame_Description;
                    case AlertAttachmentType.TextMessage:
                        return Properties.Resources.AlertActions_SendShortText_Description;
                    default:
                        // Unlisted attachment types show an empty description.
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Refreshes the object.
        /// </summary>
        public void Refresh(IItemViewModel other, Boolean fullRefresh = false)
        {
            // The cast throws if other is not a RecipientInfo.
            var oinfo = (RecipientInfo)other;
            this.Name = oinfo.Name;
            // Goes through the setter, so the copied email is validated again.
            this.Email = oinfo.Email;
            this.MessageType = oinfo.MessageType;
        }

        /// <summary>
        /// ID that returns the receipient's email.
        /// </summary>
        public String ID
        {
            // The email is the identity, so editing Email changes this item's ID and two
            // recipients with the same email are equal.
            get { return m_email; }
        }

        /// <summary>
        /// Determines whether the specified item view model has the same ID.
        /// </summary>
        /// <param name="other">The item view model to compare with the current model.</param>
        /// <returns>
        /// true if the ID of the specified item view model is the same as the current model; otherwise, false.
        /// </returns>
        public Boolean Equals(IItemViewModel other)
        {
            // Compares by ID only; name and message type are ignored, and other must not be null.
            return m_email == other.ID;
        }

        /// Returns a new instance of this class with a copy of the
        /// value of each field of this instance.
        IItemViewModel IItemViewModel.Clone()
        {
            // Built from the fields directly, so the copy's email is not validated again and it
            // starts with no validation errors of its own.
            return new RecipientInfo(m_name, m_email, m_messageType);
        }

        /// <summary>
        /// Validates the email for the Email
        /// </summary>
        /// <param name="value"></param>
        private void ValidateEmail(String value)
        {
            if (!CMail.ValidateEmailAddress(value))
            {
                ValidationErrors["Email"] = Properties.Resources.SetupEmailAddressForm_PleaseEnterAValidEmailAddress;
            }
            else
            {
                // An empty entry means the email has no error.
                ValidationErrors["Email"] = String.Empty;
            }
        }
    }
}
