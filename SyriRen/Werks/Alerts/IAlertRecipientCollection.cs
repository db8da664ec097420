using System.Collections.Generic;

namespace SyriRen.Werks.Alerts
{
    /// <summary>
    /// The e-mail alert recipients of a site.
    /// </summary>
    public interface IAlertRecipientCollection : ICollection<AlertRecipient>
    {
    }
}
