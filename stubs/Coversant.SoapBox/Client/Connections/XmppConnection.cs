// Stand-in for the Coversant SoapBox XMPP library: one TCP connection to an XMPP server, read as
// a stream of top-level elements (stream features, SASL answers, stanzas).
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Coversant.SoapBox.Client.Connections
{
    public class XmppConnection : IDisposable
    {
        private static long s_lastSocketID;
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly object m_writeLock = new object();
        private XmlReader m_reader;
        private volatile bool m_open = true;

        /// <summary>
        /// Connects; reads wait at most readTimeout milliseconds until ReadTimeout changes it.
        /// </summary>
        public XmppConnection(string host, int port, int readTimeout)
        {
            m_client = new TcpClient();
            m_client.Connect(host, port);
            m_stream = m_client.GetStream();
            m_stream.ReadTimeout = readTimeout;
            SocketID = Interlocked.Increment(ref s_lastSocketID);
        }

        public long SocketID { get; private set; }

        public bool IsOpen
        {
            get { return m_open; }
        }

        /// <summary>
        /// The "from" of the server's stream header.
        /// </summary>
        public string StreamFrom { get; private set; }

        public int ReadTimeout
        {
            set { m_stream.ReadTimeout = value; }
        }

        /// <summary>
        /// Opens a new XML stream to the domain and returns the server's stream features.
        /// </summary>
        public XmlElement OpenStream(string domain, CultureInfo culture)
        {
            Write(String.Format(CultureInfo.InvariantCulture,
                "<?xml version='1.0'?><stream:stream to='{0}' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0' xml:lang='{1}'>",
                SecurityElement.Escape(domain), culture == null ? "en" : culture.Name));
            m_reader = XmlReader.Create(m_stream, new XmlReaderSettings { IgnoreWhitespace = true, CloseInput = false });
            Wait(() => m_reader.MoveToContent());
            StreamFrom = m_reader.GetAttribute("from");
            return ReadElement();
        }

        /// <summary>
        /// The next top-level element of the stream; null when the server ended the stream.
        /// </summary>
        /// <exception cref="Coversant.SoapBox.Base.TimeoutException">Nothing came within the read timeout.</exception>
        public XmlElement ReadElement()
        {
            return Wait(() =>
            {
                do
                {
                    if (!m_reader.Read() || m_reader.Depth == 0)
                    {
                        return null;
                    }
                }
                while (m_reader.NodeType != XmlNodeType.Element);
                XmlDocument document = new XmlDocument();
                document.Load(m_reader.ReadSubtree());
                return document.DocumentElement;
            });
        }

        public void Write(string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            lock (m_writeLock)
            {
                m_stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Ends the XML stream; the server then closes the connection.
        /// </summary>
        public void Close()
        {
            if (m_open)
            {
                m_open = false;
                Write("</stream:stream>");
            }
        }

        public void Dispose()
        {
            m_open = false;
            m_client.Close();
        }

        private static T Wait<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (IOException e)
            {
                SocketException socketException = e.InnerException as SocketException;
                if (socketException != null && socketException.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new Coversant.SoapBox.Base.TimeoutException("The XMPP server did not answer in time.");
                }
                throw;
            }
        }
    }
}
