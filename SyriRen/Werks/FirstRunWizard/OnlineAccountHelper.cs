using System;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Online account checks that need no call to the online service.
    /// </summary>
    internal static class OnlineAccountHelper
    {
        /// <summary>
        /// True when the password is the one stored for the signed-in account.
        /// </summary>
        public static bool TryLoginOffline(string password)
        {
            var storedPassword = G.RemoteViewing.Password;
            return !string.IsNullOrEmpty(storedPassword) && string.Equals(password, storedPassword, StringComparison.Ordinal);
        }
    }
}
