// Stand-in for the Coversant SoapBox XMPP library: a client session over TCP. It logs in with
// SASL PLAIN, binds a resource, sends packets (waiting for the reply with the same id when asked)
// and hands incoming packets to the handlers added per packet type.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Client.Connections;
using Coversant.Trace;

namespace Coversant.SoapBox.Core
{
    public enum ConnectionCloseReason
    {
        ClosedByClient,
        ClosedByServer,
        SocketError,
    }

    public class StreamOpenEventArgs : EventArgs
    {
        public StreamOpenEventArgs(string sessionFrom, string status, string streamFeatures)
        {
            SessionFrom = sessionFrom;
            Status = status;
            StreamFeatures = streamFeatures;
        }

        public string SessionFrom { get; private set; }

        public string Status { get; private set; }

        public string StreamFeatures { get; private set; }
    }

    public class Session : PacketFactory, IDisposable
    {
        private const string SaslNamespace = "urn:ietf:params:xml:ns:xmpp-sasl";
        private const string BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";
        private const string SessionNamespace = "urn:ietf:params:xml:ns:xmpp-session";

        /// <summary>
        /// How long a login step or a sent request waits for its answer, in milliseconds.
        /// </summary>
        private const int ReplyTimeout = 30000;

        private readonly ConnectionOptions m_options;
        private readonly string m_userName;
        private readonly string m_password;
        private readonly string m_resource;
        private readonly bool m_autoReconnect;
        private readonly Dictionary<string, PendingReply> m_pending = new Dictionary<string, PendingReply>();
        private XmppConnection m_connection;
        private volatile bool m_closing;

        public delegate void OnAsynchronousExceptionEventHandler(Exception ex);

        public delegate void OnAsynchronousExceptionWithSocketIDEventHandler(Exception ex, long socketID);

        public delegate void StreamOpenEventEventHandler(StreamOpenEventArgs eventArgs);

        public delegate void StreamCloseEventEventHandler(ConnectionCloseReason reason);

        /// <summary>
        /// An error on the session's own threads: reading, or handling an incoming packet.
        /// </summary>
        public event OnAsynchronousExceptionEventHandler OnAsynchronousException;

        public event OnAsynchronousExceptionWithSocketIDEventHandler OnAsynchronousExceptionWithSocketID;

        /// <summary>
        /// The stream is open and logged in, at login and after each reconnection.
        /// </summary>
        public event StreamOpenEventEventHandler StreamOpenEvent;

        public event StreamCloseEventEventHandler StreamCloseEvent;

        private Session(string userName, string password, string resource, bool autoReconnect, ConnectionOptions options)
        {
            m_userName = userName;
            m_password = password;
            m_resource = resource;
            m_autoReconnect = autoReconnect;
            m_options = options;
        }

        /// <summary>
        /// The full address the server bound this session to.
        /// </summary>
        public JabberID ClientJID { get; private set; }

        public bool IsAuthenticated { get; private set; }

        public bool IsConnected
        {
            get
            {
                XmppConnection connection = m_connection;
                return connection != null && connection.IsOpen;
            }
        }

        /// <summary>
        /// Connects and logs in on another thread. With autoReconnect the session connects and
        /// logs in again whenever the server or the network drops the connection.
        /// </summary>
        public static IAsyncResult BeginLogin(string userName, string password, string resource, bool autoReconnect, ConnectionOptions options, AsyncCallback callback, object state)
        {
            Session session = new Session(userName, password, resource, autoReconnect, options);
            Task<Session> task = Task.Factory.StartNew(s => { session.Connect(); return session; }, state);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        /// <summary>
        /// Waits for the login and returns the session.
        /// </summary>
        /// <exception cref="NotAuthorizedSASLException">The server refused the user name or password.</exception>
        /// <exception cref="SocketException">The server could not be reached.</exception>
        /// <exception cref="Coversant.SoapBox.Base.TimeoutException">The server did not answer in time.</exception>
        public static Session EndLogin(IAsyncResult ar)
        {
            try
            {
                return ((Task<Session>)ar).Result;
            }
            catch (AggregateException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Sends p and waits for its reply: for an iq request the result, read as the request's
        /// result type; for other packets the next stanza with p's id.
        /// </summary>
        /// <exception cref="PacketException">The reply is an error.</exception>
        /// <exception cref="Coversant.SoapBox.Base.TimeoutException">No reply came in time.</exception>
        public Packet Send(Packet p)
        {
            return EndSend(BeginSend(p, null));
        }

        public IAsyncResult BeginSend(Packet p, AsyncCallback callback)
        {
            PendingReply pending = new PendingReply(p, callback);
            lock (m_pending)
            {
                m_pending[p.ID] = pending;
            }
            pending.Timer = new Timer(state => Complete(p.ID, null, new Base.TimeoutException("No reply to " + p.GetType().Name + " " + p.ID + ".")), null, ReplyTimeout, Timeout.Infinite);
            try
            {
                SendAndForget(p);
            }
            catch (Exception e)
            {
                Complete(p.ID, null, e);
            }
            return pending;
        }

        public Packet EndSend(IAsyncResult ar)
        {
            PendingReply pending = (PendingReply)ar;
            pending.AsyncWaitHandle.WaitOne();
            if (pending.Exception != null)
            {
                ExceptionDispatchInfo.Capture(pending.Exception).Throw();
            }
            return pending.Reply;
        }

        public void SendAndForget(Packet p)
        {
            XmppConnection connection = m_connection;
            if (connection == null || !connection.IsOpen)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            string xml = p.GetXML();
            TraceListeners.TracePacket(p.GetType(), "Sent", xml);
            connection.Write(xml);
        }

        /// <summary>
        /// Ends the stream; the session does not reconnect after this.
        /// </summary>
        public void CloseStream()
        {
            m_closing = true;
            XmppConnection connection = m_connection;
            if (connection != null)
            {
                connection.Close();
            }
        }

        public void Dispose()
        {
            m_closing = true;
            XmppConnection connection = m_connection;
            if (connection != null)
            {
                connection.Dispose();
            }
        }

        protected override void Reply(Packet answer)
        {
            SendAndForget(answer);
        }

        private void Connect()
        {
            XmppConnection connection = new XmppConnection(m_options.ServerName, m_options.Port, ReplyTimeout);
            try
            {
                connection.OpenStream(m_options.ServerName, m_options.StreamCulture);
                connection.Write("<auth xmlns='" + SaslNamespace + "' mechanism='PLAIN'>" + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + m_userName + "\0" + m_password)) + "</auth>");
                XmlElement answer = connection.ReadElement();
                if (answer == null || answer.LocalName != "success")
                {
                    throw new NotAuthorizedSASLException(answer == null ? "The server closed the stream." : answer.InnerXml);
                }
                IsAuthenticated = true;
                XmlElement features = connection.OpenStream(m_options.ServerName, m_options.StreamCulture);
                XmlElement bound = Request(connection, "<iq type='set' id='bind'><bind xmlns='" + BindNamespace + "'><resource>" + SecurityElement.Escape(m_resource) + "</resource></bind></iq>");
                ClientJID = new JabberID(bound["bind", BindNamespace]["jid", BindNamespace].InnerText);
                XmlElement session = features == null ? null : features["session", SessionNamespace];
                if (session != null && session["optional", SessionNamespace] == null)
                {
                    Request(connection, "<iq type='set' id='session'><session xmlns='" + SessionNamespace + "'/></iq>");
                }
                connection.ReadTimeout = Timeout.Infinite;
                m_connection = connection;
                new Thread(ReadLoop) { IsBackground = true, Name = "XMPP session " + connection.SocketID }.Start(connection);
                StreamOpenEventEventHandler opened = StreamOpenEvent;
                if (opened != null)
                {
                    opened(new StreamOpenEventArgs(connection.StreamFrom, "Open", features == null ? null : features.InnerXml));
                }
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static XmlElement Request(XmppConnection connection, string iq)
        {
            connection.Write(iq);
            XmlElement answer = connection.ReadElement();
            if (answer == null || answer.GetAttribute("type") != "result")
            {
                throw answer == null ? new SocketException((int)SocketError.ConnectionReset) : (Exception)PacketException.ReadError(answer, null);
            }
            return answer;
        }

        private void ReadLoop(object state)
        {
            XmppConnection connection = (XmppConnection)state;
            ConnectionCloseReason reason = ConnectionCloseReason.ClosedByServer;
            try
            {
                for (XmlElement stanza = connection.ReadElement(); stanza != null; stanza = connection.ReadElement())
                {
                    TraceListeners.TracePacket(GetType(), "Received", stanza.OuterXml);
                    XmlDocument xml = stanza.OwnerDocument;
                    PendingReply pending;
                    lock (m_pending)
                    {
                        m_pending.TryGetValue(stanza.GetAttribute("id"), out pending);
                    }
                    string type = stanza.GetAttribute("type");
                    if (pending != null && (stanza.LocalName != "iq" || type == "result" || type == "error"))
                    {
                        Packet reply = null;
                        Exception exception = null;
                        try
                        {
                            reply = CreateReply(pending.Request, xml);
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }
                        Complete(pending.Request.ID, reply, exception);
                    }
                    else
                    {
                        ThreadPool.QueueUserWorkItem(Dispatch, xml);
                    }
                }
            }
            catch (Exception e)
            {
                if (!m_closing)
                {
                    reason = ConnectionCloseReason.SocketError;
                    RaiseAsynchronousException(e, connection.SocketID);
                }
            }
            connection.Dispose();
            if (m_closing)
            {
                reason = ConnectionCloseReason.ClosedByClient;
            }
            lock (m_pending)
            {
                foreach (PendingReply pending in new List<PendingReply>(m_pending.Values))
                {
                    Complete(pending.Request.ID, null, new SocketException((int)SocketError.ConnectionReset));
                }
            }
            StreamCloseEventEventHandler closed = StreamCloseEvent;
            if (closed != null)
            {
                closed(reason);
            }
            while (m_autoReconnect && !m_closing)
            {
                Thread.Sleep(5000);
                try
                {
                    if (!m_closing)
                    {
                        Connect();
                    }
                    return;
                }
                catch (Exception e)
                {
                    RaiseAsynchronousException(e, connection.SocketID);
                }
            }
        }

        private void Dispatch(object xml)
        {
            try
            {
                Receive((XmlDocument)xml);
            }
            catch (Exception e)
            {
                RaiseAsynchronousException(e, m_connection.SocketID);
            }
        }

        private void Complete(string id, Packet reply, Exception exception)
        {
            PendingReply pending;
            lock (m_pending)
            {
                if (!m_pending.TryGetValue(id, out pending))
                {
                    return;
                }
                m_pending.Remove(id);
            }
            pending.Complete(reply, exception);
        }

        private void RaiseAsynchronousException(Exception e, long socketID)
        {
            OnAsynchronousExceptionEventHandler handler = OnAsynchronousException;
            if (handler != null)
            {
                handler(e);
            }
            OnAsynchronousExceptionWithSocketIDEventHandler socketHandler = OnAsynchronousExceptionWithSocketID;
            if (socketHandler != null)
            {
                socketHandler(e, socketID);
            }
        }

        /// <summary>
        /// A sent packet waiting for its reply.
        /// </summary>
        private class PendingReply : IAsyncResult
        {
            private readonly ManualResetEvent m_done = new ManualResetEvent(false);
            private readonly AsyncCallback m_callback;

            public PendingReply(Packet request, AsyncCallback callback)
            {
                Request = request;
                m_callback = callback;
            }

            public Packet Request { get; private set; }

            public Packet Reply { get; private set; }

            public Exception Exception { get; private set; }

            public Timer Timer { get; set; }

            public object AsyncState
            {
                get { return null; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return m_done; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted
            {
                get { return m_done.WaitOne(0); }
            }

            public void Complete(Packet reply, Exception exception)
            {
                Reply = reply;
                Exception = exception;
                if (Timer != null)
                {
                    Timer.Dispose();
                }
                m_done.Set();
                if (m_callback != null)
                {
                    ThreadPool.QueueUserWorkItem(state => m_callback(this));
                }
            }
        }
    }
}
