/*
 * Exposes the CCamMaint internet check through a virtual method that subclasses can override.
 */
using SyriRen.Werks.Interop;

namespace SyriRen.Werks.RemoteViewing
{
    public class InternetChecker
    {
        public virtual bool CheckInternet()
        {
            return CCamMaint.CheckInternet();
        }
    }
}
