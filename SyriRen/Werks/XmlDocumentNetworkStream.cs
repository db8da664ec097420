using System;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace SyriRen.Werks
{
    /// <summary>
    /// Exchanges whole XML documents over a connected socket, one root element after another.
    /// </summary>
    public class XmlDocumentNetworkStream : IDisposable
    {
        private NetworkStream m_stream;
        private XmlReader m_reader;
        private bool m_onLastDocument;

        /// <param name="socket">The connected socket; it stays open when this stream is disposed.</param>
        /// <param name="maxDocumentLength">The most characters a peer may send, or -1 for no limit.</param>
        /// <param name="timeoutMs">How long a receive or send may wait, in milliseconds.</param>
        public XmlDocumentNetworkStream(Socket socket, int maxDocumentLength, int timeoutMs)
        {
            m_stream = new NetworkStream(socket, false);
            m_stream.ReadTimeout = timeoutMs;
            m_stream.WriteTimeout = timeoutMs;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.MaxCharactersInDocument = maxDocumentLength > 0 ? maxDocumentLength : 0;
            m_reader = XmlReader.Create(m_stream, settings);
        }

        /// <summary>
        /// Waits for the next document; null once the peer has closed the connection.
        /// </summary>
        public XmlDocument Receive()
        {
            // The reader stays on the end of the last document until the next one is wanted, so
            // a reply can go out before more input arrives.
            if (m_onLastDocument)
            {
                m_reader.Read();
            }
            if (m_reader.MoveToContent() != XmlNodeType.Element)
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            using (XmlReader subtree = m_reader.ReadSubtree())
            {
                doc.Load(subtree);
            }
            m_onLastDocument = true;
            return doc;
        }

        public void Send(XmlDocument doc)
        {
            byte[] data = new UTF8Encoding(false).GetBytes(doc.OuterXml);
            m_stream.Write(data, 0, data.Length);
            m_stream.Flush();
        }

        public void Dispose()
        {
            m_reader.Close();
            m_stream.Dispose();
        }
    }
}
