using System;

using Syriren.Core.Types.RemoteViewing;

using SyriRen.Werks.Site;
using SyriRen.Werks.XMPP;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// An interface for the MeldeTo No-Port Online manager singleton.
    /// </summary>
    public interface IRemoteViewingManager : IOnlineStatusChecker, IOnlineUserInfoManager
    {
        /// <summary>
        /// Raised when @RemoteViewingManager::LastResultType{RemoteViewingManager.LastResultType} has changed value.
        /// </summary>
        event EventHandler OnRVLastResultTypeChanged;

        /// <summary>
        /// Gets the site manager.
        /// </summary>
        ISiteManager SiteManager { get; }

        /// <summary>
        /// Gets the login status.
        /// </summary>
        LoginStatus LoginStatus { get; }

        /// <summary>
        /// Gets the last response type by user command.
        /// </summary>
        ResponseType LastResponseType { get; }

        /// <summary>
        /// Gets or sets the remote viewing state. Setting this to false causes an XMPP logout at the earliest opportunity a typical time being after the current get cameras request has finished..
        /// </summary>
        bool Enabled { get; set; }
    }
}
