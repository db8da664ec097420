/*
 * Serializes one alerts-enabled flag to the given stream as a compact UTF-8 XML document: an
 * AlertsEnabledInfo root holding a single AlertsEnabled element.
 */
using System.IO;
using System.Xml;
using System.Text;
using SyriRen.Werks.XMPP;
using SyriRen.Logging;
using SyriRen.Werks.Alerts;

namespace SyriRen.Werks.RemoteViewing
{
    public class WriteUpdateAlertsEnabledRequest : XmlTextWriter
    {

        public WriteUpdateAlertsEnabledRequest(Stream requestStream)
            : base(requestStream, Encoding.UTF8)
        {
            Formatting = Formatting.None;
        }

        public void WriteAlertState(bool alertsEnabled)
        {
            WriteStartDocument();
            WriteStartElement("AlertsEnabledInfo");

            WriteAlertsEnabled(alertsEnabled);
           
            WriteEndElement();
            WriteEndDocument();
            // Flush pushes the buffered bytes into the stream, which stays open for the caller to
            // send or close.
            Flush();
        }
        private void WriteAlertsEnabled(bool alertsEnabled)
        {
            WriteStartElement("AlertsEnabled");
            // WriteValue on a bool writes the XML boolean form, lowercase true or false.
            WriteValue(alertsEnabled);
            WriteEndElement();
        }
    }
}
