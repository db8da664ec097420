/*
 * Implements IAlertModel by handing reads and writes to the RemoteViewingManager returned by
 * G.RemoteViewing. GetAlertState builds an empty AlertSiteState and has the manager fill it.
 * PostAlertState and PostMail pass their arguments straight through to the manager.
 * CreateAlertSiteState returns a fresh state that no call has filled.
 */
using SyriRen.Werks.RemoteViewing;

namespace SyriRen.Werks.Alerts
{
    class AlertModel : IAlertModel
    {
        #region IAlertModel implementation

        public IAlertSiteState GetAlertState()
        {
            IAlertSiteState alertSiteState = new AlertSiteState();
            RemoteViewingManager rvMgr = G.RemoteViewing;
            // The manager fills the object it is given rather than returning one, so any field it
            // leaves untouched keeps its constructor default.
            rvMgr.GetAlertState(alertSiteState);
            return alertSiteState;
        }

        public void PostAlertState(IAlertSiteState alertSiteState)
        {
            RemoteViewingManager rvMgr = G.RemoteViewing;
            rvMgr.PostAlertState(alertSiteState);
        }

        public void PostMail(string emailAddress, bool mobile)
        {
            RemoteViewingManager rvMgr = G.RemoteViewing;
            rvMgr.PostMail(emailAddress, mobile);
        }

        public IAlertSiteState CreateAlertSiteState()
        {
            return new AlertSiteState();
        }

        public void SetAlertState()
        {
        }

        #endregion // IAlertModel implementation
    }
}
