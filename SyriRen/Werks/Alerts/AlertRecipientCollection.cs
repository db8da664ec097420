/*
 * A plain internal list of AlertRecipient objects exposed as IAlertRecipientCollection, adding
 * nothing.
 */
using System.Collections.ObjectModel;

namespace SyriRen.Werks.Alerts
{
    class AlertRecipientCollection : System.Collections.ObjectModel.Collection<AlertRecipient>, IAlertRecipientCollection
    {
    }
}
