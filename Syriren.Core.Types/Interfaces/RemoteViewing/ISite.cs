using System;

namespace Syriren.Core.Interfaces.RemoteViewing
{
    /// <summary>
    /// A site (one Werks installation) as the online service knows it.
    /// </summary>
    public interface ISite
    {
        Guid SiteGuid { get; set; }

        string SiteName { get; set; }
    }
}
