using System.Collections.Generic;
using SyriRen.Werks.XMPP;
using System.Globalization;
using SyriRen.Logging;
using System.Diagnostics;
using SyriRen.Werks;

namespace SyriRen.Werks.RemoteViewing
{
    public class AlertsModeHandler
    {
        /// <summary>
        /// Both arguments must be non-null; either one null gives UnexpectedError and a critical
        /// log entry. Otherwise returns Success and leaves both references as they were passed in.
        /// </summary>
        public static AlertsModeGetResult Get(ref List<KeyValuePair<string, string>>  ValidAlertsModes, ref string ActiveAlertsMode)    
        {
            if (ValidAlertsModes == null || ActiveAlertsMode == null)
            {
                G.WerksEventLog.Write(LogLevel.Critical, string.Format(CultureInfo.InvariantCulture, "AlertsModeHandler.Get: null argument passed in.  Returning UnexpectedError."));

                return AlertsModeGetResult.UnexpectedError;
            }

            G.WerksEventLog.Write(LogLevel.Debug, string.Format(CultureInfo.InvariantCulture, "AlertsModeHandler.Get: Got alert settings."));
            return AlertsModeGetResult.Success;
        }

        /// <summary>
        /// A null or empty mode is rejected before the GUI is touched; any other value refreshes
        /// the alerts status display and returns Success.
        /// </summary>
        public static AlertsModeSetResult Set(string NewActiveAlertsMode)    
        {

            if (string.IsNullOrEmpty(NewActiveAlertsMode))
            {
                G.WerksEventLog.Write(LogLevel.Critical, string.Format(CultureInfo.InvariantCulture, "AlertsModeHandler.Set: Null or empty argument error"));
                return AlertsModeSetResult.UnexpectedError;
            } 

            G.MainForm.UpdateAlertsGuiStatus();

            return AlertsModeSetResult.Success;
        }
    }
}
