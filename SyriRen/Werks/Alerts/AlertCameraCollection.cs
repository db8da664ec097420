/*
 * A plain list of AlertCamera objects exposed as IAlertCameraCollection, adding nothing.
 */
using System.Collections.ObjectModel;

namespace SyriRen.Werks.Alerts
{
    public class AlertCameraCollection : System.Collections.ObjectModel.Collection<AlertCamera>, IAlertCameraCollection
    {
    }
}
