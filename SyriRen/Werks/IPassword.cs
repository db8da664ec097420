using System;

namespace SyriRen.Werks
{
    /// <summary>
    /// The user password and the access control settings that decide which functions ask for it.
    /// </summary>
    public interface IPassword
    {
        event EventHandler PasswordAuthorizationExpired;
        event EventHandler AccessControlChanged;

        CPassword._AccessControlObject AccessControlObject { get; }

        bool bAddSinkDisable { get; set; }
        bool bPasswordIsDefault { get; }
        bool bUsingPrivatePassword { get; }

        CPassword.PwdAuthenticateResult AuthenticatePassword(string requestedFunction, bool bCheckAutoAuthentication);

        void RegisterForExternalEvents();
        void UnRegisterForExternalEvents();
    }
}
