/*
 * Listens on a TCP port for XML status requests and answers each one with an error document saying
 * the request was not understood. All state is static. The port is set only by RestoreState, so
 * RestoreState must run before Start, and while the port is 0, Start and Stop do nothing. Start
 * binds the listening socket. AcceptConnection re-arms itself after every accept and hands each
 * client to its own background thread running ProcessConnection. Stop closes the socket. m_lock
 * guards m_listener, and a non-null m_listener also tells connection threads to keep serving.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;

using SyriRen.Logging;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks
{
  public class CameraStatusRequestMonitor
  {
    #region Private data members

    /// <summary>
    /// The port that this monitor is bound to
    /// </summary>
    private static int m_monitorPort = 0;

    /// <summary>
    /// A reference to the socket object
    /// </summary>
    private static Socket m_listener = null;

    /// <summary>
    /// The size of the pending connection queue
    /// </summary>
    private static int m_pendingConnectionQueueSize = 100;

    /// <summary>
    /// A synchronization object
    /// </summary>
    private static object m_lock = new object();

    #endregion // Private data members

    #region Constructors

    /// <summary>
    /// Prevents a default instance of the CameraStatusRequestMonitor class 
    /// from being created.
    /// </summary>
    private CameraStatusRequestMonitor()
    {
    }

    #endregion // Constructors

    #region Public properties

    /// <summary>
    /// Gets the port used by this monitor
    /// </summary>
    public static int MonitorPort
    {
      get { return m_monitorPort; }
    }

    #endregion // Public properties

    #region Public methods

    /// <summary>
    /// Starts monitoring for camera status requests
    /// </summary>
    public static void Start()
    {
      // A port of 0 means RestoreState never supplied one, so the monitor stays off.
      if (m_monitorPort != 0)
      {
        lock (m_lock)
        {
          // A second Start while the socket is live does nothing, so at most one listener and one
          // pending accept exist.
          if (m_listener == null)
          {
            try
            {
              // Binds on all local IPv4 addresses at the restored port; a port already in use
              // makes Bind throw and lands in the catch.
              IPEndPoint localEP = new IPEndPoint(IPAddress.Any, m_monitorPort);
              m_listener = new Socket(localEP.AddressFamily,
                SocketType.Stream, ProtocolType.Tcp);
              m_listener.Bind(localEP);
              m_listener.Listen(m_pendingConnectionQueueSize);
              // The callback runs on a thread-pool thread, and AcceptConnection queues the next
              // accept from there, keeping the chain going.
              m_listener.BeginAccept(new AsyncCallback(AcceptConnection), null);
            }
            catch (Exception ex)
            {
              // Stop re-enters m_lock, which this thread already holds, and closes any half-built
              // socket so m_listener is null again and a later Start can retry.
              Stop();
              G.WerksEventLog.Write(LogLevel.Error,
                string.Format(CultureInfo.InvariantCulture,
                "Unexpected exception in {0}.{1}: {2}",
                MethodBase.GetCurrentMethod().DeclaringType.FullName,
                MethodBase.GetCurrentMethod().Name,
                ex));
            }
          }
        } // lock (m_lock)
      }
    }

    /// <summary>
    /// Stops monitoring for camera status requests
    /// </summary>
    public static void Stop()
    {
      if (m_monitorPort != 0)
      {
        lock (m_lock)
        {
          try
          {
            if (m_listener != null)
            {
              // Closing the socket invokes the pending accept callback; because m_listener is
              // nulled under the same lock, that callback skips EndAccept and does not re-arm, and
              // connection threads stop after their current request.
              m_listener.Close();
              m_listener = null;
            }
          }
          catch (Exception ex)
          {
            G.WerksEventLog.Write(LogLevel.Error,
              string.Format(CultureInfo.InvariantCulture,
              "Unexpected exception in {0}.{1}: {2}",
              MethodBase.GetCurrentMethod().DeclaringType.FullName,
              MethodBase.GetCurrentMethod().Name,
              ex));
          }
        } // lock (m_lock)
      }
    }

    #endregion // Public methods

    #region Protected methods

    /// <summary>
    /// Accepts a connection on the monitor socket
    /// </summary>
    /// <param name="result">A possibly null IAsyncResult object</param>
    protected static void AcceptConnection(IAsyncResult result)
    {
      Socket client = null;
      try
      {
        // Holding the lock keeps Stop from closing and nulling the socket between the null check
        // and EndAccept.
        lock (m_lock)
        {
          if (m_listener != null)
          {
            try
            {
              // If EndAccept throws, the finally still queues the next accept so one bad
              // connection does not end listening; the exception then reaches the outer catch and
              // is logged.
              client = m_listener.EndAccept(result);
            }
            finally
            {
              if (!G.bAppTerminating)
                m_listener.BeginAccept(new AsyncCallback(AcceptConnection), null);
            }
          }
        } // lock (m_lock)

        if (client != null)
        {
          // A client accepted during shutdown is closed at once instead of being served.
          if (G.bAppTerminating)
          {
            client.Close();
            client = null;
          }
          else
          {
            Thread conThread = new Thread(ProcessConnection);
            // A background thread, so open connections do not keep the process alive at exit.
            conThread.IsBackground = true;
            conThread.Name = "Camera Status Request Connection";
            // Starting under G.Lock_ThreadCreation serializes this with any other thread start
            // that takes the same lock.
            lock (G.Lock_ThreadCreation)
              conThread.Start(client);
          }
        }
      }
      catch (Exception ex)
      {
        G.WerksEventLog.Write(LogLevel.Error,
          string.Format(CultureInfo.InvariantCulture,
          "Unexpected exception in {0}.{1}: {2}",
          MethodBase.GetCurrentMethod().DeclaringType.FullName,
          MethodBase.GetCurrentMethod().Name,
          ex));
        // Closes the client when the failure came after the accept, for example if its thread
        // could not be started.
        if (client != null)
        {
          try { client.Close(); }
          catch (Exception ex2)
          {
            G.WerksEventLog.Write(LogLevel.Error,
              string.Format(CultureInfo.InvariantCulture,
              "Unexpected exception in {0}.{1}: {2}",
              MethodBase.GetCurrentMethod().DeclaringType.FullName,
              MethodBase.GetCurrentMethod().Name,
              ex2));
          }
          client = null;
        }
      }
    }

    /// <summary>
    /// Processes incoming requests on the connection socket
    /// </summary>
    /// <param name="state">The connection socket</param>
    private static void ProcessConnection(object state)
    {
      Socket client = null;
      XmlDocumentNetworkStream docStream = null;

      try
      {
        client = state as Socket;
        if (client != null)
        {
          docStream = new XmlDocumentNetworkStream(client, -1, 60000);
          // Serving only while the listener exists means a Stop that lands before this thread runs
          // ends the connection without reading.
          bool isConnected = false;
          lock (m_lock)
            isConnected = m_listener != null;
          while (isConnected)
          {
            // A null document ends the loop and the connection. The listener check runs only
            // between requests, so Stop does not interrupt a Receive that is waiting.
            XmlDocument doc = docStream.Receive();
            if (doc == null)
              break;
            XmlElement requestElement = doc.DocumentElement;
            // No request type is handled, so every request, whatever its element, is logged at
            // error level as unknown.
            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
              "{0}.{1} received unknown message (localName='{2}', namespaceUri='{3}')",
              MethodBase.GetCurrentMethod().DeclaringType.FullName,
              MethodBase.GetCurrentMethod().Name,
              requestElement.LocalName,
              requestElement.NamespaceURI));

            // Just send back an error saying we didn't understand the request
            XmlDocument xmlDocOut = new XmlDocument();
            // For a request with messageId='42' the reply is <error xmlns='urn:syriren.com:status'
            // version='1.0' messageId='42'><message>Request not understood</message></error>, with
            // message in the same namespace.
            String messageDoc = "<error xmlns='urn:syriren.com:status' version='1.0'/>";
            xmlDocOut.LoadXml(messageDoc);
            XmlElement msgElem = xmlDocOut.CreateElement(string.Empty, "message", "urn:syriren.com:status");
            msgElem.AppendChild(xmlDocOut.CreateTextNode("Request not understood"));
            xmlDocOut.DocumentElement.AppendChild(msgElem);

            // GetAttribute returns an empty string when the attribute is absent, so the reply
            // carries messageId only when the request had a non-empty one.
            String messageId = requestElement.GetAttribute("messageId");
            if (!string.IsNullOrEmpty(messageId))
              xmlDocOut.DocumentElement.SetAttribute("messageId", messageId);

            docStream.Send(xmlDocOut);

            // During application shutdown the loop ends after this reply without waiting for Stop.
            if (!G.bAppTerminating)
            {
              lock (m_lock)
                isConnected = m_listener != null;
            }
            else
            {
              // No need to wait for the server to shutdown
              isConnected = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        G.WerksEventLog.Write(LogLevel.Error,
          string.Format(CultureInfo.InvariantCulture,
          "Unexpected exception in {0}.{1}: {2}",
          MethodBase.GetCurrentMethod().DeclaringType.FullName,
          MethodBase.GetCurrentMethod().Name,
          ex));
      }
      finally
      {
        // The stream is disposed before the socket is closed, each in its own try, so a failure
        // disposing the stream still lets the socket close.
        if (docStream != null)
        {
          try { docStream.Dispose(); }
          catch (Exception ex2)
          {
            G.WerksEventLog.Write(LogLevel.Error,
              string.Format(CultureInfo.InvariantCulture,
              "Unexpected exception when closing document stream in {0}.{1}: {2}",
              MethodBase.GetCurrentMethod().DeclaringType.FullName,
              MethodBase.GetCurrentMethod().Name,
              ex2));
          }
          docStream = null;
        }

        if (client != null)
        {
          try { client.Close(); }
          catch (Exception ex2)
          {
            G.WerksEventLog.Write(LogLevel.Error,
              string.Format(CultureInfo.InvariantCulture,
              "Unexpected exception when closing connection in {0}.{1}: {2}",
              MethodBase.GetCurrentMethod().DeclaringType.FullName,
              MethodBase.GetCurrentMethod().Name,
              ex2));
          }
          client = null;
        }
      }
    }

    public static void RestoreState(StreamReader sr)
    {
      string hdrLine, objID, strLineCount, line;
      // When CompareFileVersionToVersion(2, 0, 53) is below 0 or no parameter line can be read,
      // the port is left as it was, which from a fresh start is 0 and keeps the monitor off.
      if ((CPers.CompareFileVersionToVersion(2, 0, 53) >= 0)
        && (CPers.GetParamsFromNextLine(sr, out hdrLine, out objID, out strLineCount, out line)))
      {
        try
        {
          // A non-numeric or out-of-range value is ignored, leaving the earlier port in place.
          m_monitorPort = Convert.ToInt32(line, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
        }
      }
    }

    public static void SaveState(StreamWriter sw)
    {
      // Port 5000 writes "CameraStatusRequestMonitor:1:MonitorPort:5000" followed by a "/" line,
      // the record RestoreState reads back; an unset port is saved as 0.
      string line = string.Format(CultureInfo.InvariantCulture, "CameraStatusRequestMonitor:1:{0}:{1}",
        "MonitorPort", m_monitorPort);
      sw.WriteLine(line);
      sw.WriteLine("/");
    }

    #endregion // Protected methods
  }
}
