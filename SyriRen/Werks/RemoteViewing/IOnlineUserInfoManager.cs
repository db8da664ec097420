using SyriRen.Werks.User;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// A remote viewing service user info manager interface.
    /// </summary>
    public interface IOnlineUserInfoManager
    {
        /// <summary>
        /// Gets or sets whether the application runs without an online account.
        /// </summary>
        bool NoOnlineAccountMode { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Check the given string to see if it is a valid email username.
        /// </summary>
        /// <param name="value">Value to check.</param>
        /// <returns>True if valid email username.</returns>
        bool ValidateEmailUsername(string value);

        /// <summary>
        /// Check the given string to see if it is a valid password.
        /// </summary>
        /// <param name="value">Value to check.</param>
        /// <returns>True if valid password.</returns>
        bool ValidatePassword(string value);

        /// <summary>
        /// Logs in the MeldeTo No-Port Online client. This method starts an asynchronous login process, the result of which is returned by LoginCompleteCallback.
        /// </summary>
        /// <param name="userName">Username used to login. This method will not return until this thread acquires a lock on the user name, so it will block anything trying to change the username and/or password simultaneously from a different thread.</param>
        /// <param name="password">Password used to login. This method will not return until this thread acquires a lock on the password so it will block anything trying to change the username and/or password simultaneously from a different thread.</param>
        /// <param name="delay">Optional delay in milliseconds to wait before attempting to login, defaults to no delay (hence the asynchronous result of this method). Passing Timeout.Infinite (-1) will prevent the threadpool thread from starting.</param>
        /// <param name="forceStop">If true the XMPP client will be forcibly stopped first before trying ot login, defaults to true.</param>
        /// <param name="forceEnable">If true the XMPP client will be forcibly enabled first before trying to login, defaults to true.</param>
        void StartLogin(string userName, string password, int delay = 0, bool forceStop = true, bool forceEnable = true);

        /// <summary>
        /// Starts the process of downloading user info from the remote online service.
        /// </summary>
        /// <param name="userInfo"></param>
        void GetUserInfo(IUserInfo userInfo);

        /// <summary>
        /// Starts the process of getting the secret question for the portion of a reset password operation.
        /// </summary>
        /// <param name="userInfo"></param>
        void GetSecretQuestionForUser(IUserInfo userInfo);

        /// <summary>
        /// Asynchronously updates user info.
        /// </summary>
        /// <param name="UserInfo"></param>
        void UpdateUserInfo(IUserInfo UserInfo);

        /// <summary>
        /// Asynchronously updates user name.
        /// </summary>
        /// <param name="p"></param>
        void UpdateUserName(string p);

        /// <summary>
        /// Asynchronously updates user password.
        /// </summary>
        /// <param name="pwd"></param>
        void UpdateUserPassword(string pwd);

        /// <summary>
        /// Asynchronously updates secret question.
        /// </summary>
        /// <param name="m_secretQuestion"></param>
        /// <param name="m_secretAnswer"></param>
        void UpdateSecretQuestion(string m_secretQuestion, string m_secretAnswer);

        /// <summary>
        /// Asynchronously creates new user.
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="password"></param>
        void CreateUser(IUserInfo userInfo, string password);
    }
}
