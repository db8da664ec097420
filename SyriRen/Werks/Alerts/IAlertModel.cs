namespace SyriRen.Werks.Alerts
{
    /// <summary>
    /// Reads and writes the e-mail alert settings of the active site.
    /// </summary>
    public interface IAlertModel
    {
        IAlertSiteState GetAlertState();
        void PostAlertState(IAlertSiteState alertSiteState);
        void PostMail(string emailAddress, bool mobile);
        IAlertSiteState CreateAlertSiteState();
        void SetAlertState();
    }
}
