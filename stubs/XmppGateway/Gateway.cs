// Stand-in for the online service's XMPP server and gateway, on 127.0.0.1: XML streams, SASL PLAIN
// login against its own accounts and the device credentials the online service (stubs/OnlineService)
// holds, resource binding, presence (echoed to the sender), routing of
// stanzas between logged-in clients (the program and remote viewers), and the gateway's own
// requests (updatecameras, storageSpace, storedvideos, VideoStreamEnded) answered from the state
// it keeps per account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using Syriren.Core.Types.RemoteViewing;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

namespace XmppGateway
{
    public class Gateway : IDisposable
    {
        private const string SaslNamespace = "urn:ietf:params:xml:ns:xmpp-sasl";
        private const string BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";

        private readonly TcpListener m_listener;
        private readonly Dictionary<string, string> m_passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, GatewaySite> m_sites = new Dictionary<string, GatewaySite>();
        private readonly List<Connection> m_connections = new List<Connection>();
        private readonly PacketFactory m_packets = new PacketFactory();

        /// <summary>
        /// Listens on 127.0.0.1:port; port 0 takes a free port.
        /// </summary>
        public Gateway(int port)
        {
            AssemblyPacketScanner.BuildPriorityTrees(typeof(StorageSpaceGetPacket).Assembly, m_packets);
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "XMPP gateway" }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// The online service whose accounts' device credentials are logins here too; null for none.
        /// </summary>
        public string ServiceUrl { get; set; }

        /// <summary>
        /// A gateway with the port, accounts, storage and videos of a settings file (see
        /// gateway.settings).
        /// </summary>
        public static Gateway Load(string path)
        {
            string[][] lines = File.ReadAllLines(path).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(l => l.Length > 0 && !l[0].StartsWith("#", StringComparison.Ordinal)).ToArray();
            Gateway gateway = new Gateway(lines.Where(l => l[0] == "port").Select(l => Int32.Parse(l[1], CultureInfo.InvariantCulture)).LastOrDefault());
            foreach (string[] line in lines)
            {
                switch (line[0])
                {
                    case "account":
                        gateway.AddAccount(line[1], line[2]);
                        break;
                    case "service":
                        gateway.ServiceUrl = line[1];
                        break;
                    case "storage":
                        gateway.Site(line[1]).StorageBytes = Int64.Parse(line[2], CultureInfo.InvariantCulture);
                        break;
                    case "video":
                        gateway.Site(line[1]).Videos.Add(new StoredVideo(line[2], Int64.Parse(line[3], CultureInfo.InvariantCulture), line.Length > 4 && line[4] == "protected"));
                        break;
                }
            }
            return gateway;
        }

        public void AddAccount(string userName, string password)
        {
            lock (m_passwords)
            {
                m_passwords[userName] = password;
            }
        }

        /// <summary>
        /// The state the gateway keeps for the account.
        /// </summary>
        public GatewaySite Site(string userName)
        {
            lock (m_sites)
            {
                GatewaySite site;
                if (!m_sites.TryGetValue(userName, out site))
                {
                    m_sites[userName] = site = new GatewaySite();
                }
                return site;
            }
        }

        public void Dispose()
        {
            m_listener.Stop();
            lock (m_connections)
            {
                foreach (Connection connection in m_connections)
                {
                    connection.Close();
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    new Thread(Serve) { IsBackground = true, Name = "XMPP gateway client" }.Start(client);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
                // Stopped between two accepts.
            }
        }

        private void Serve(object state)
        {
            Connection connection = new Connection((TcpClient)state);
            try
            {
                // Any domain the client names is accepted and put in its address, where an RFC
                // 6120 server answers an unknown domain with a host-unknown stream error.
                string domain = connection.OpenStream();
                // Only SASL PLAIN is offered, without the STARTTLS feature that RFC 6120 servers
                // offer.
                connection.Write(StreamHeader(domain) + "<stream:features><mechanisms xmlns='" + SaslNamespace + "'><mechanism>PLAIN</mechanism></mechanisms></stream:features>");
                XmlElement auth = connection.Read();
                // The authorization identity in plain[0] is ignored, where RFC 4616 has the server
                // act as that identity when it is given.
                string[] plain = auth == null ? new string[0] : Encoding.UTF8.GetString(Convert.FromBase64String(auth.InnerText)).Split('\0');
                string password;
                lock (m_passwords)
                {
                    m_passwords.TryGetValue(plain.Length == 3 ? plain[1] : String.Empty, out password);
                }
                if ((password == null || password != plain[2]) && !(plain.Length == 3 && ServiceHolds(plain[1], plain[2])))
                {
                    connection.Write("<failure xmlns='" + SaslNamespace + "'><not-authorized/></failure></stream:stream>");
                    return;
                }
                connection.Write("<success xmlns='" + SaslNamespace + "'/>");
                connection.OpenStream();
                connection.Write(StreamHeader(domain) + "<stream:features><bind xmlns='" + BindNamespace + "'/></stream:features>");
                XmlElement bind = connection.Read();
                XmlElement resource = bind["bind", BindNamespace]["resource", BindNamespace];
                // A resource already bound is neither refused nor replaced, so two connections can
                // share an address, where RFC 6120 has the server refuse, replace or rename it.
                connection.Jid = new JabberID(plain[1] + "@" + domain + "/" + (resource == null ? Guid.NewGuid().ToString("N") : resource.InnerText));
                lock (m_connections)
                {
                    m_connections.Add(connection);
                }
                connection.Write("<iq type='result' id='" + bind.GetAttribute("id") + "'><bind xmlns='" + BindNamespace + "'><jid>" + System.Security.SecurityElement.Escape(connection.Jid.ToString()) + "</jid></bind></iq>");
                for (XmlElement stanza = connection.Read(); stanza != null; stanza = connection.Read())
                {
                    Route(connection, stanza);
                }
                connection.Write("</stream:stream>");
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                {
                    Console.Error.WriteLine("XMPP gateway: " + e);
                }
            }
            finally
            {
                lock (m_connections)
                {
                    m_connections.Remove(connection);
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Whether the online service holds these device credentials: its device check answers without 401.
        /// </summary>
        private bool ServiceHolds(string userName, string password)
        {
            if (ServiceUrl == null)
            {
                return false;
            }
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
                try
                {
                    client.DownloadString(ServiceUrl + "devices");
                    return true;
                }
                catch (WebException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Presence without an address goes back to the sender; a stanza to a bare domain is a
        /// request to the gateway; anything else goes to the client it names (a bare address: that
        /// user's latest login). A request to a client that is not logged in is answered with an
        /// error.
        /// </summary>
        private void Route(Connection sender, XmlElement stanza)
        {
            string to = stanza.GetAttribute("to");
            stanza.SetAttribute("from", sender.Jid.ToString());
            // A stanza with no to address other than presence is dropped unanswered, so roster and
            // other account requests get no reply, where RFC 6120 has the server handle them for
            // the account.
            if (to.Length == 0)
            {
                // Presence goes back only to the sender, not to subscribers as RFC 6121 sets out.
                if (stanza.LocalName == "presence")
                {
                    stanza.SetAttribute("to", sender.Jid.ToString());
                    sender.Write(stanza.OuterXml);
                }
                return;
            }
            JabberID address = new JabberID(to);
            if (address.User == null)
            {
                Answer(sender, stanza.OwnerDocument);
                return;
            }
            Connection receiver;
            lock (m_connections)
            {
                // A bare address picks the latest login, where RFC 6121 picks by presence
                // priority.
                receiver = m_connections.LastOrDefault(c => address.Resource == null ? String.Equals(c.Jid.BareJID, address.BareJID, StringComparison.OrdinalIgnoreCase) : c.Jid.Equals(address));
            }
            if (receiver != null)
            {
                try
                {
                    receiver.Write(stanza.OuterXml);
                }
                catch (IOException)
                {
                }
            }
            else if (stanza.LocalName == "iq" && (stanza.GetAttribute("type") == "get" || stanza.GetAttribute("type") == "set"))
            {
                // RFC 6121 answers an iq to an address with no connected resource with
                // service-unavailable, but this gives item-not-found, and messages and presence
                // sent there are dropped.
                Packet request = new GenericIQGetPacket();
                request.SetProperties(stanza.OwnerDocument);
                sender.Write(new ItemNotFoundPacketException(to + " is not logged in.", request, PacketExceptionActionTypeEnum.KeepConnectionOpen).CreateErrorPacket().GetXML());
            }
        }

        /// <summary>
        /// Answers the gateway's own requests from the sender's account state.
        /// </summary>
        private void Answer(Connection sender, XmlDocument xml)
        {
            Packet request;
            try
            {
                request = m_packets.CreatePacket(xml);
            }
            catch (PacketException e)
            {
                sender.Write(e.CreateErrorPacket().GetXML());
                return;
            }
            GatewaySite site = Site(sender.Jid.User);
            Packet answer;
            lock (site)
            {
                if (request is UpdateCamerasSetPacket)
                {
                    site.Cameras = ((UpdateCamerasSetPacket)request).Cameras;
                    answer = new UpdateCamerasResultResponse((UpdateCamerasSetPacket)request) { Result = ResponseType.OK };
                }
                else if (request is StorageSpaceGetPacket)
                {
                    byte[] challenge = new byte[16];
                    using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(challenge);
                    }
                    answer = new StorageSpaceResultPacket((StorageSpaceGetPacket)request)
                    {
                        Total = site.StorageBytes,
                        Protected = site.Videos.Where(v => v.Protected).Sum(v => v.Bytes),
                        Unprotected = site.Videos.Where(v => !v.Protected).Sum(v => v.Bytes),
                        AuthChallenge = challenge,
                    };
                }
                else if (request is StoredVideosGetPacket)
                {
                    StoredVideosResultResponse videos = new StoredVideosResultResponse((StoredVideosGetPacket)request);
                    foreach (StoredVideo video in site.Videos)
                    {
                        videos.Files.Add(new VideoFile { Id = video.Id });
                    }
                    answer = videos;
                }
                else if (request is VideoStreamEndedGetPacket)
                {
                    site.EndedStreams.Add((VideoStreamEndedGetPacket)request);
                    answer = new VideoStreamEndedResultResponse((VideoStreamEndedGetPacket)request) { Result = ResponseType.OK };
                }
                else if (request is IQGetPacket || request is IQSetPacket)
                {
                    answer = new FeatureNotImplementedPacketException(request, "The gateway does not answer this request.").CreateErrorPacket();
                }
                else
                {
                    return;
                }
            }
            sender.Write(answer.GetXML());
        }

        private static string StreamHeader(string domain)
        {
            return "<?xml version='1.0'?><stream:stream xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0' id='"
                + Guid.NewGuid().ToString("N") + "' from='" + System.Security.SecurityElement.Escape(domain) + "'>";
        }

        /// <summary>
        /// One client's connection, read as a stream of top-level elements.
        /// </summary>
        private class Connection
        {
            private readonly TcpClient m_client;
            private readonly NetworkStream m_stream;
            private readonly object m_writeLock = new object();
            private XmlReader m_reader;

            public Connection(TcpClient client)
            {
                m_client = client;
                m_stream = client.GetStream();
            }

            public JabberID Jid { get; set; }

            /// <summary>
            /// Reads the client's stream header and returns the domain it names.
            /// </summary>
            public string OpenStream()
            {
                m_reader = XmlReader.Create(m_stream, new XmlReaderSettings { IgnoreWhitespace = true, CloseInput = false });
                m_reader.MoveToContent();
                return m_reader.GetAttribute("to");
            }

            /// <summary>
            /// The next top-level element; null when the client ended the stream.
            /// </summary>
            public XmlElement Read()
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
            }

            public void Write(string xml)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                lock (m_writeLock)
                {
                    m_stream.Write(bytes, 0, bytes.Length);
                }
            }

            public void Close()
            {
                m_client.Close();
            }
        }
    }
}
