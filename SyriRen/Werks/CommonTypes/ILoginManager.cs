using System;

namespace SyriRen.Werks.CommonTypes
{
    /// <summary>
    /// Asks for the online account's login before the program may be used, and logs out.
    /// </summary>
    public interface ILoginManager : IPersistentStateController
    {
        bool IsLoginRequired { get; }

        bool LoginInProgress { get; }

        event EventHandler<PropertyValueChangedEventArgs<bool>> LoginRequiredChanged;

        bool TryLogin();

        bool TryLogout(bool prompt);
    }
}
