// Stand-in for the Coversant SoapBox XMPP library: where and how a session connects.
using System.Globalization;

namespace Coversant.SoapBox.Core
{
    public class ConnectionOptions
    {
        /// <param name="serverName">Host name of the XMPP server, also used as its domain.</param>
        public ConnectionOptions(string serverName, int port)
        {
            ServerName = serverName;
            Port = port;
        }

        public string ServerName { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// The language of the XML stream (xml:lang).
        /// </summary>
        public CultureInfo StreamCulture { get; set; }
    }
}
