using System.Collections.Generic;

namespace SyriRen.Werks.Alerts
{
    /// <summary>
    /// The cameras of a site with their e-mail alert state.
    /// </summary>
    public interface IAlertCameraCollection : ICollection<AlertCamera>
    {
    }
}
