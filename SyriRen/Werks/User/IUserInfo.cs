namespace SyriRen.Werks.User
{
    /// <summary>
    /// An interface to user info.
    /// </summary>
    public interface IUserInfo
    {
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        string UserId { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user's first name.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the user's last name.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Optional profile fields follow and are sent with create and update calls.
        /// </summary>
        string Company { get; set; }

        string Culture { get; set; }

        string Country { get; set; }

        string LocationId { get; set; }

        string LocationDisplayName { get; set; }

        /// <summary>
        /// The secret question and answer are used for password reset.
        /// </summary>
        string SecretQuestion { get; set; }

        string SecretQuestionAnswer { get; set; }

        /// <summary>
        /// The user's opt-in choices as a collection.
        /// </summary>
        IUserOptInInfoCollection UserOptIns { get;set; }
    }
}
