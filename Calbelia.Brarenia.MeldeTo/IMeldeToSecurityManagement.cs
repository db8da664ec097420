/*
 * Lets callers change the security key and a user's password by passing old and new values, and
 * read users and roles, which arrive as raw pointers rather than typed interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for security management.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("DE618D26-0287-452d-82BC-A9EB09E20FD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSecurityManagement
    {
        void ChangeSecurityKey(string oldSecurityKey, string newSecurityKey);
        void ChangeUserPassword(string username, string oldPassword, string newPassword);
        IntPtr Users { get;}
        IntPtr Roles { get;}
    }
}
