/*
 * Manages one XMPP client session for a site: it logs in and out, sends storage, stored-video and
 * stream-ended requests to a gateway address, and reports results through events. LoginAsync
 * starts BeginLogin and queues LoginCallback on the thread pool. That callback finishes the login,
 * attaches the packet handlers to the new session, announces presence and starts a one-shot timer
 * that repeats presence plus a probe packet as a connection check. Logout reverses those steps and
 * disposes the session. Seven packet-handler objects are created once, re-attached to each new
 * session, and expose their delegates through pass-through properties. Events are raised per
 * subscriber on pool threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Runtime.Remoting.Messaging;

using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

using Syriren.Core.Types;
using Syriren.Core.Types.RemoteViewing;

using SyriRen.Logging;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core.Message;
using Coversant.SoapBox.Core.Presence;

namespace SyriRen.Werks.XMPP
{
  /// <summary>
  /// Holds at most one live session in m_session at a time. LoginAsync logs out any previous
  /// session before starting a new one. The packet-handler objects outlive individual sessions and
  /// are disposed only by Dispose, so the same instance can log in and out repeatedly until it is
  /// disposed.
  /// </summary>
  public class ClientSessionManager : IDisposable
  {
    //
    // Culture information
    //
    private static CultureInfo s_uiCulture = null;
    /// <summary>
    /// Both culture fields are static, so every instance shares them. SetThreadCulture copies them
    /// onto whatever thread runs a callback, timer tick or event dispatch, so assigning them
    /// affects all later background work across the process.
    /// </summary>
    private static CultureInfo s_formatCulture = null;

    //
    // Misc data
    //
    protected ILog m_werksLog = null;
    /// <summary>
    /// Null whenever no login has completed. LoginCallback assigns it, and Logout or a failed login
    /// sets it back to null. Every request method and callback checks it first, because a logout
    /// can run between sending a request and receiving its reply.
    /// </summary>
    protected Session m_session = null;
    protected string m_serverName;
    protected int m_serverPort;
    /// <summary>
    /// Always the fixed value set in the constructor. GatewayJabberID joins it with m_serverName to
    /// build the address that every gateway request is sent to.
    /// </summary>
    protected string m_gatewayName;    
    protected string m_siteGuid;
    protected Version m_clientVersion;
    /// <summary>
    /// Set at the start of Dispose, so a second Dispose call, or the finalizer after an explicit
    /// Dispose, skips the shutdown work.
    /// </summary>
    private bool m_disposed = false;
    
    //
    // Camera Settings packet, needed outside XMPP handlers
    //
    private CameraSettingsPacketHandler m_cameraSettingsPacketHandler = null;

    //
    // Video search (query cameras) packet, needed outside XMPP handlers
    //
    private VideoSearchPacketHandler m_videoSearchPacketHandler = null;

    //
    // Registered product packet, needed outside XMPP handlers
    //
    private RegisteredProductPacketHandler m_registeredProductPacketHandler = null;

    //
    // Video stream packets, needed outside XMPP handlers
    //
    private VideoStreamPacketHandler m_videoStreamPacketHandler = null;

    //
    // Video storage packets, needed outside XMPP handlers
    //
    private VideoStoragePacketHandler m_videoStoragePacketHandler = null;

    //
    // Alert mode packets, needed outside XMPP handlers
    //
    private AlertsModePacketHandler m_alertsModePacketHandler = null;

    //
    // User credentials changed messages, needed outside XMPP handlers
    //
    private UserCredentialsChangedMessagePacketHandler m_userCredentialsChangedMessagePacketHandler = null;

    //
    // Availability packet sending
    //
    private Timer m_AvailableRequestPacketTimer = null;
    /// <summary>
    /// Base period for the presence check: 7,200,000 ms is two hours. The first check after login
    /// is scheduled at a random point between half and double this value. Each later successful
    /// check reschedules at exactly this value.
    /// </summary>
    private int m_availablePresencePacketMillisecondInterval = 7200000;

    /// <summary>
    /// Every event below is raised through FireEventAsync, never inline. Subscribers therefore run
    /// on pool threads, or on a control's UI thread, after the raising method has already moved on.
    /// Sender is always this manager.
    /// </summary>
    public event EventHandler<ResponseTypeEventArgs> LoginComplete;
    public event EventHandler<RegisterSiteCompleteEventArgs> RegisterSiteComplete;
    public event EventHandler SessionStreamOpened;
    public event EventHandler<SessionStreamClosedEventArgs> SessionStreamClosed;
    public event EventHandler<ResponseTypeEventArgs> UpdateCamerasComplete;
    public event EventHandler<ResponseTypeEventArgs> RegisterCamerasComplete;
    public event EventHandler<GetStorageSpaceEventArgs> StorageSpaceRequestComplete;
    public event EventHandler<VideoCollectionEventArgs> StoredVideoRequestComplete;

    /// <summary>
    /// Only stores settings and builds helper objects; no network traffic happens here. The seven
    /// packet handlers receive this manager so they can use its session wrappers. The timer is
    /// created disabled, so nothing is sent until a login succeeds.
    /// </summary>
    public ClientSessionManager(string xmppServerName, int xmppServerPort, string siteGuid, Version clientVersion)
    {
        // The log may come back null; every later write in this class is guarded by a null check
        // for that reason, apart from a few places that write directly.
        m_werksLog = Logs.OpenNamedLog("Commander Event Log");

        //
        // Store the server address
        //
        m_serverName = xmppServerName;
        m_serverPort = xmppServerPort;
        // Fixed gateway node name. With a server name of "srv", GatewayJabberID yields
        // "_no_more_gateway_.srv".
        m_gatewayName = "_no_more_gateway_";

        //
        // Create the camera packet, needed outside XMPP handlers
        //
        m_cameraSettingsPacketHandler = new CameraSettingsPacketHandler(this);

        //
        // Create the video search packet, needed outside the XMPP handler
        //
        m_videoSearchPacketHandler = new VideoSearchPacketHandler(this);

        //
        // Create the registered software packetsetting, needed outside XMPP handlers
        //
        m_registeredProductPacketHandler = new RegisteredProductPacketHandler(this);

        //
        // Create the video management packet handler
        //
        m_videoStreamPacketHandler = new VideoStreamPacketHandler(this);

        //
        // Create the video storage packet handler
        //
        m_videoStoragePacketHandler = new VideoStoragePacketHandler(this);

        //
        // Create the alerts mode packet handler
        //
        m_alertsModePacketHandler = new AlertsModePacketHandler(this);
        
        //
        // Create the user credentials changed packet handler
        //
        m_userCredentialsChangedMessagePacketHandler = new UserCredentialsChangedMessagePacketHandler(this);

        //
        // Save the site guid for the presence packets and client version
        //
        m_siteGuid = siteGuid;
        m_clientVersion = clientVersion;

        //
        // Initialize the timer for available requests
        //
        m_AvailableRequestPacketTimer = new Timer(SendAvailableRequestPacket, null, Timeout.Infinite, Timeout.Infinite);

        //
        // Log a successful start
        //
        if( null != m_werksLog )
        {
            m_werksLog.Write(LogLevel.Info, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Server: {0}:{1}", m_serverName, m_serverPort));  
        }
    }
    
    /// <summary>
    /// Runs only if Dispose was never called, because Dispose suppresses finalization. In that case
    /// it performs the same shutdown, including Logout.
    /// </summary>
    ~ClientSessionManager()
    {
        if( !m_disposed )
        {
          Dispose();
        }
    }

    /// <summary>
    /// Order matters. Logout runs first, and it detaches the packet handlers from the live session.
    /// Only after that are the handler objects disposed, so they are never torn down while still
    /// attached to a session.
    /// </summary>
    public void Dispose()
    {
      if (!m_disposed)
      {
        // Setting the flag before doing any work means a call made during shutdown, such as the
        // finalizer, will not repeat the teardown.
        m_disposed = true;
        Logout();

        //
        // Shut down XMPP packet handlers
        //
        m_videoStreamPacketHandler.Dispose();
        m_cameraSettingsPacketHandler.Dispose();
        m_videoSearchPacketHandler.Dispose();
        m_videoStoragePacketHandler.Dispose();
        m_registeredProductPacketHandler.Dispose();
        m_alertsModePacketHandler.Dispose();
        m_userCredentialsChangedMessagePacketHandler.Dispose();
      }

      // Called on every Dispose, even a repeated one, so the finalizer never runs after any
      // explicit Dispose.
      GC.SuppressFinalize(this);
    }

    public static CultureInfo UICulture
    {
      get
      {
        return s_uiCulture;
      }
      set
      {
        s_uiCulture = value;
      }
    }

    public static CultureInfo FormatCulture
    {
      get
      {
        return s_formatCulture;
      }
      set
      {
        s_formatCulture = value;
      }
    }

    /// <summary>
    /// Applies the shared static cultures to the calling thread. Every pool, timer and async-I/O
    /// callback in this class calls it first, so that formatting and resource lookups on those
    /// threads follow the configured cultures rather than the pool thread's defaults.
    /// </summary>
    public static void SetThreadCulture()
    {
      Thread.CurrentThread.CurrentUICulture = UICulture;
      Thread.CurrentThread.CurrentCulture = FormatCulture;
    }

    /// <summary>
    /// Does no network work. It writes an Unexpected log entry and returns, so
    /// UpdateCamerasComplete is never raised by this method.
    /// </summary>
    public void UpdateCamerasAsync(RegisterCameraCollection cameras)
    {
      if (m_werksLog != null)
      {
        m_werksLog.Write(LogLevel.Unexpected, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
      }
    }

    /// <summary>
    ///     Asynchronous request for the storage space information
    /// </summary>
    public void GetStorageSpaceAsync()
    {
        try
        {
            // Without a session, the request is dropped after logging and no
            // StorageSpaceRequestComplete event follows, so callers cannot rely on that event
            // always arriving.
            if (null == m_session)
            {
                if( null != m_werksLog )
                {
                    m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: m_session is null", MethodBase.GetCurrentMethod().Name ) );
                }
                return;
            }

            StorageSpaceGetPacket packet = new StorageSpaceGetPacket();
            packet.To = GatewayJabberID();
            // The reply is handled by GetStorageSpaceCallback, which raises
            // StorageSpaceRequestComplete only when the reply really is a
            // StorageSpaceResultPacket.
            m_session.BeginSend(packet, new AsyncCallback(GetStorageSpaceCallback));
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
        }
    }

    /// <summary>
    ///     Request the storage space information in a synchronous manner
    /// </summary>
    /// <returns></returns>
    public GetStorageSpaceEventArgs GetStorageSpace()
    {
        // A missing session is turned into an exception on purpose, so it shares the single catch
        // path: it is logged and the method returns null.
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }

            StorageSpaceGetPacket packet = new StorageSpaceGetPacket();
            packet.To = GatewayJabberID();
            // The direct cast throws if the server answers with any other packet type. That
            // exception is caught below, so the caller simply gets null.
            StorageSpaceResultPacket sendResult = (StorageSpaceResultPacket)m_session.Send(packet);
            if (null != sendResult)
            {
                GetStorageSpaceEventArgs e = new GetStorageSpaceEventArgs(sendResult.Total, sendResult.Protected, sendResult.Unprotected, sendResult.AuthChallenge);
                return e;
            }
            // Null is returned in three cases: no session, a null reply, or any exception. Callers
            // cannot tell these cases apart from the return value alone.
            return null;
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
            return null;
        }
    }

    /// <summary>
    ///     Request the Stored Videos list in a synchronous manner
    /// </summary>
    /// <returns></returns>
    public VideoCollectionEventArgs GetStoredVideoList()
    {
        // Same pattern as GetStorageSpace: a missing session, a null reply, a reply of the wrong
        // type or any other failure all end in a logged error and a null return.
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }

            StoredVideosGetPacket packet = new StoredVideosGetPacket();
            packet.To = GatewayJabberID();
            StoredVideosResultResponse sendResult = (StoredVideosResultResponse)m_session.Send(packet);
            if (null != sendResult)
            {
                // Wraps the reply's file collection directly in the event args; no filtering or
                // copying is done here.
                VideoCollectionEventArgs e = new VideoCollectionEventArgs(sendResult.Files);
                return e;
            }
            return null;
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
            return null;
        }
    }

    /// <summary>
    ///     Asynchronous request for the StoredVideos list
    /// </summary>
    public void GetStoredVideoListAsync()
    {
        try
        {
            // With no session, nothing is sent and StoredVideoRequestComplete is not raised.
            if (null == m_session)
            {
                if( null != m_werksLog )
                {
                    m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: m_session is null", MethodBase.GetCurrentMethod().Name ) );
                }
                return;
            }

            StoredVideosGetPacket packet = new StoredVideosGetPacket();
            packet.To = GatewayJabberID();
            // GetStoredVideoListCallback receives the reply and raises StoredVideoRequestComplete
            // only for a StoredVideosResultResponse.
            m_session.BeginSend(packet, new AsyncCallback( GetStoredVideoListCallback ));
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
        }
    }

    /// <summary>
    /// Sends nothing. It only logs an Unexpected entry and always reports ServerErrorInternal to
    /// the caller.
    /// </summary>
    public ResponseTypeEventArgs UpdateCameras(RegisterCameraCollection cameras)
    {
      if (m_werksLog != null)
      {
        m_werksLog.Write(LogLevel.Unexpected, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
      }
      return new ResponseTypeEventArgs(ResponseType.ServerErrorInternal);
    }

    /// <summary>
    /// Sends the stream-ended report to the gateway and waits for the reply. Every parameter is
    /// copied onto the packet unchanged; duration is meaningful only together with durationValid.
    /// </summary>
    public ResponseTypeEventArgs VideoStreamEnded(string streamName, StreamType streamType, Uri url, StateCodes state, bool durationValid, TimeSpan duration)
    {
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }
            VideoStreamEndedGetPacket packet = new VideoStreamEndedGetPacket();
            packet.To = GatewayJabberID();
            packet.StreamName = streamName;
            packet.Stream = streamType;
            packet.Url = url;
            packet.State = state;
            packet.DurationValid = durationValid;
            packet.Duration = duration;
            // A reply of a different type makes the cast throw, which falls into the catch and
            // returns NotConnectedToServer.
            VideoStreamEndedResultResponse sendResult = (VideoStreamEndedResultResponse)m_session.Send(packet);
            if (null != sendResult)
            {
                ResponseTypeEventArgs e = new ResponseTypeEventArgs(sendResult.Result);
                return e;
            }
            // A null reply is reported as NotConnectedToServer, the same value used for
            // exceptions, so callers see one failure code for every failure.
            return new ResponseTypeEventArgs(ResponseType.NotConnectedToServer);
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
            return new ResponseTypeEventArgs(ResponseType.NotConnectedToServer);
        }
    }

    /// <summary>
    /// Sends nothing. It only logs an Unexpected entry and always returns ServerErrorInternal.
    /// </summary>
    public ResponseTypeEventArgs RegisterCameras(RegisterCameraCollection cameras)
    {
      if (m_werksLog != null)
      {
        m_werksLog.Write(LogLevel.Unexpected, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
      }
      return new ResponseTypeEventArgs(ResponseType.ServerErrorInternal);
    }

    /// <summary>
    /// Only logs an Unexpected entry. RegisterCamerasComplete is never raised from here.
    /// </summary>
    public void RegisterCamerasAsync(RegisterCameraCollection cameras)
    {
      if (m_werksLog != null)
      {
        m_werksLog.Write(LogLevel.Unexpected, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
      }
    }

    /// <summary>
    /// Starts a login without blocking the caller. The outcome always arrives through
    /// LoginComplete, whether it succeeds, fails during setup here, or fails later in
    /// LoginCallback.
    /// </summary>
    public void LoginAsync(string userName, string password, string resource)
    {
        try
        {
            if (m_werksLog != null)
            {
                m_werksLog.Write(LogLevel.Info, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Login: userName: {0}, resource: {1}{2}", userName, resource, (null != m_session) ? string.Format(CultureInfo.InvariantCulture, ", Already Logged in: )", m_session.ClientJID) : ""));
            }
            //
            // Did someone forget to Logout just in case?
            //
            if (null != m_session)
            {
                // A previous session is fully torn down first: handlers are detached, the timer is
                // stopped and the session is disposed. This keeps m_session limited to one
                // connection.
                Logout();
            }

            //
            // Setup the request
            //
            bool autoReconnect = true;
            // The stream culture comes from the shared static UICulture, so it takes whatever
            // value was set before login.
            ConnectionOptions options = new ConnectionOptions(m_serverName, m_serverPort);
            options.StreamCulture = UICulture;
            // JabberID.EscapeNode is applied to the user name before it goes into the login; the
            // password and resource are passed as given.
            string unescapedUserName = JabberID.EscapeNode(userName);
            // No callback is given to BeginLogin. Instead LoginCallback is queued on the pool with
            // the IAsyncResult, and its EndLogin call, following the usual begin/end pattern,
            // waits there for completion. If queueing fails, the failure is only logged and
            // LoginComplete is never raised.
            IAsyncResult result = Session.BeginLogin(unescapedUserName, password, resource, autoReconnect, options, null, null);

            //
            // Add the callback to the thread pool
            //
            bool bQueued = ThreadPool.QueueUserWorkItem(new WaitCallback(LoginCallback), result);
            if (!bQueued && (null != m_werksLog))
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Failed to queue LoginCallback on a thread pool thread"));
            }
        }
        catch (FileNotFoundException exc)
        {
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc));
            }
            // Failures thrown synchronously while starting the login are reported through
            // LoginComplete as well, using the three-argument constructor with true as its last
            // argument. LoginCallback passes false for the same argument.
            FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.ClientErrorInternal, exc, true));
        }
        catch (System.Net.Sockets.SocketException exc)
        {
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}, Sockets.SocketException: {1}", MethodBase.GetCurrentMethod().Name, exc.Message));
            }
            FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.NotConnectedToServer, exc, true));
        }
        catch (Exception exc)
        {
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc));
            }
            FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.ClientErrorInternal, exc, true));
        }
    }

    /// <summary>
    /// Safe to call with no session, in which case it does nothing. The finally block always ends
    /// with m_session null, so afterward IsConnected is false and the request methods fail fast.
    /// </summary>
    public void Logout()
    {
        try
        {
            if (null != m_session)
            {
                if (m_werksLog != null)
                {
                    m_werksLog.Write(LogLevel.Info, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Logout: ClientJID: {0}", m_session.ClientJID));
                }

                // The session events are unsubscribed before the stream is closed. Because of
                // that, the stream close caused by logging out does not reach
                // Session_StreamCloseEvent and does not raise SessionStreamClosed. Removal with a
                // new delegate works because delegates compare equal by target and method.
                m_session.OnAsynchronousException -= new Session.OnAsynchronousExceptionEventHandler(Session_OnAsynchronousException);
                m_session.OnAsynchronousExceptionWithSocketID -= new Session.OnAsynchronousExceptionWithSocketIDEventHandler(Session_OnAsynchronousExceptionWithSocketID);
                m_session.StreamOpenEvent -= new Session.StreamOpenEventEventHandler(Session_StreamOpenEvent);
                m_session.StreamCloseEvent -= new Session.StreamCloseEventEventHandler(Session_StreamCloseEvent);

                // Must run while m_session is still set, because the removal calls go through it.
                UninitializeHandlersForSession();

                //
                // Tell the server
                //
                if (m_session.IsConnected)
                {
                    // The unavailable presence and stream close are sent only on a live
                    // connection. After that the timer is disabled, so a pending presence check
                    // will not fire against a session that is about to be disposed.
                    UnavailableRequest request = new UnavailableRequest("Werks");
                    m_session.SendAndForget(request);
                    m_session.CloseStream();
                }

                //
                // Turn off the availability timer
                //
                m_AvailableRequestPacketTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in Logout: {0}", exc ) );

                //
                // Workaround for a case where the session is in an unknown state.  Calling
                // Session.Dispose() raises an unhandled exception on a background thread instead
                // of being handled internally.  
                //
                if( exc.InnerException != null && exc.InnerException.GetType() == typeof(ObjectDisposedException) )
                {
                    // Setting the field to null here makes the finally block skip Dispose for a
                    // session that has already reported ObjectDisposedException.
                    m_session = null;
                    m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in Logout has inner exception of type ObjectDisposedException.  null'ing out session instead of Disposing."));
                }
            }
        }
        finally
        {
            // Dispose failures are logged and swallowed, so Logout never throws to its callers.
            if (null != m_session)
            {
                try
                {
                    m_session.Dispose();
                }
                catch( Exception exc )
                {
                    m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in Logout when disposing session: {0}", exc ) );
                }
            }
            
            // Cleared whether Dispose succeeded or not. A later LoginAsync therefore always starts
            // from no session.
            m_session = null;
        }
    }

    /// <summary>
    /// Performs no registration. It logs an Unexpected entry and returns, so RegisterSiteComplete
    /// is never raised from here.
    /// </summary>
    public void RegisterSiteAsync(Version werksVersion, string siteName, Guid siteGuid, SiteOperatingSystem operatingSystem)
    {
      if (m_werksLog != null)
      {
        m_werksLog.Write(LogLevel.Unexpected, String.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name));
      }
    }

    /// <summary>
    /// Creates and returns a default gateway JID for this site.  The site's 
    /// server is used as the server part of the gateway, not the server that 
    /// we were initially logged in with.  This allows the gateway's site admin 
    /// domain to be different than the site's domain.
    /// </summary>
    /// <returns>the default gateway JID</returns>
    private JabberID GatewayJabberID()
    {
        // The address is built from the fixed gateway node and the login server name joined with a
        // dot, formatted with the invariant culture so the result does not depend on thread
        // culture.
        return new JabberID(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", m_gatewayName, m_serverName));
    }

#region Session wrappers
    /// <summary>
    /// Silently drops the packet when there is no session or it is disconnected. Exceptions from
    /// the session's own send still reach the caller.
    /// </summary>
    public void SendAndForget(Packet p)
    {
        if (m_session != null && m_session.IsConnected)
        {
            m_session.SendAndForget(p);
        }
    }

    /// <summary>
    /// Same as SendAndForget, except any exception is logged and swallowed. This suits callers on
    /// handler threads that must not fail.
    /// </summary>
    public void SendAndForgetNoThrow(Packet p)
    {
        try
        {
            SendAndForget(p);
        }
        catch (Exception exc)
        {
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in ClientSessionManager.SendAndForgetNoThrow: {0}", exc));
            }
        }
    }
#endregion

    /// <summary>
    /// Each handler-delegate property below forwards to one of the packet-handler objects. The null
    /// checks fall back to returning null on get and ignoring the value on set. The handler fields
    /// are assigned in the constructor and not cleared anywhere in this class.
    /// </summary>
    public HandlerDelegates.DeletedVideosHandlerDelegate DeletedVideosMessagePacketHandler
    {
        get
        {
            if( null != m_videoStoragePacketHandler )
            {
                return m_videoStoragePacketHandler.DeletedVideosMessagePacketHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoStoragePacketHandler )
            {
                m_videoStoragePacketHandler.DeletedVideosMessagePacketHandler = value;
            }
        }
    }

    public HandlerDelegates.EndVideoStreamHandlerDelegate EndVideoStreamHandler
    {
        get
        {
            if( null != m_videoStreamPacketHandler )
            {
                return m_videoStreamPacketHandler.EndVideoStreamHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoStreamPacketHandler )
            {
                m_videoStreamPacketHandler.EndVideoStreamHandler = value;
            }
        }
    }

    public HandlerDelegates.VideoControlHandlerDelegate VideoControlMessageHandler
    {
        get
        {
            if( null != m_videoStreamPacketHandler )
            {
                return m_videoStreamPacketHandler.VideoControlMessageHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoStreamPacketHandler )
            {
                m_videoStreamPacketHandler.VideoControlMessageHandler = value;
            }
        }
    }

    public HandlerDelegates.VideoRequestHandlerDelegate VideoRequestHandler
    {
        get
        {
            if( null != m_videoStreamPacketHandler )
            {
                return m_videoStreamPacketHandler.VideoRequestHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoStreamPacketHandler )
            {
                m_videoStreamPacketHandler.VideoRequestHandler = value;
            }
        }
    }

    public HandlerDelegates.CameraGetSettingsHandlerDelegate CameraGetSettingsHandler
    {
        get
        {
            if( null != m_cameraSettingsPacketHandler )
            {
                return m_cameraSettingsPacketHandler.CameraGetSettingsHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_cameraSettingsPacketHandler )
            {
                m_cameraSettingsPacketHandler.CameraGetSettingsHandler = value;
            }
        }
    }

    public HandlerDelegates.CameraSetSettingsHandlerDelegate CameraSetSettingsHandler
    {
        get
        {
            if( null != m_cameraSettingsPacketHandler )
            {
                return m_cameraSettingsPacketHandler.CameraSetSettingsHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_cameraSettingsPacketHandler )
            {
                m_cameraSettingsPacketHandler.CameraSetSettingsHandler = value;
            }
        }
    }

    public HandlerDelegates.VideoSearchCamerasHandlerDelegate VideoSearchCamerasHandler
    {
        get
        {
            if( null != m_videoSearchPacketHandler )
            {
                return m_videoSearchPacketHandler.VideoSearchCamerasHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoSearchPacketHandler )
            {
                m_videoSearchPacketHandler.VideoSearchCamerasHandler = value;
            }
        }
    }

    public HandlerDelegates.VideoSearchFieldsHandlerDelegate VideoSearchFieldsHandler
    {
        get
        {
            if( null != m_videoSearchPacketHandler )
            {
                return m_videoSearchPacketHandler.VideoSearchFieldsHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoSearchPacketHandler )
            {
                m_videoSearchPacketHandler.VideoSearchFieldsHandler = value;
            }
        }
    }

    public HandlerDelegates.VideoSearchQueryHandlerDelegate VideoSearchQueryHandler
    {
        get
        {
            if( null != m_videoSearchPacketHandler )
            {
                return m_videoSearchPacketHandler.VideoSearchQueryHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_videoSearchPacketHandler )
            {
                m_videoSearchPacketHandler.VideoSearchQueryHandler = value;
            }
        }
    }

    public HandlerDelegates.RegisteredProductHandlerDelegate RegisteredProductHandler
    {
        get
        {
            if( null != m_registeredProductPacketHandler )
            {
                return m_registeredProductPacketHandler.RegisteredProductMessagePacketHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_registeredProductPacketHandler )
            {
                m_registeredProductPacketHandler.RegisteredProductMessagePacketHandler = value;
            }
        }
    }

    public HandlerDelegates.AlertsModeGetHandlerDelegate AlertsModeGetHandler
    {
        get
        {
            if( null != m_alertsModePacketHandler )
            {
                return m_alertsModePacketHandler.AlertsModeGetHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_alertsModePacketHandler )
            {
                m_alertsModePacketHandler.AlertsModeGetHandler = value;
            }
        }
    }

    public HandlerDelegates.AlertsModeSetHandlerDelegate AlertsModeSetHandler
    {
        get
        {
            if( null != m_alertsModePacketHandler )
            {
                return m_alertsModePacketHandler.AlertsModeSetHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_alertsModePacketHandler )
            {
                m_alertsModePacketHandler.AlertsModeSetHandler = value;
            }
        }
    }

    public HandlerDelegates.UserCredentialsChangedHandlerDelegate UserCredentialsChangedHandler
    {
        get
        {
            if( null != m_userCredentialsChangedMessagePacketHandler )
            {
                return m_userCredentialsChangedMessagePacketHandler.UserCredentialsChangedHandler;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if( null != m_userCredentialsChangedMessagePacketHandler )
            {
                m_userCredentialsChangedMessagePacketHandler.UserCredentialsChangedHandler = value;
            }
        }
    }

    /// <summary>
    /// Returns the address given to the constructor. The value never changes during the object's
    /// lifetime.
    /// </summary>
    public string ServerName
    {
        get
        {
            return m_serverName;
        }
    }

    public int ServerPort
    {
        get
        {
            return m_serverPort;
        }
    }

    public string GatewayName
    {
        get
        {
            return m_gatewayName;
        }
    }

    /// <summary>
    /// Reports false while logged out. Otherwise it reflects the session's own connection state.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            bool result = false;
            if( null != m_session )
            {
                result = m_session.IsConnected;
            }
            return result;
        }
    }

    /// <summary>
    /// Periodically send an available request packet to make sure that the connection is still working.  
    /// If any of the packets respond with SocketException or TimeoutException:
    /// 	- Send a SessionStreamClosedEventArgs event to force us to reestablish our presence and reupdate all cameras
    /// </summary>
    /// <param name="state"></param>
    private void SendAvailableRequestPacket(object state)
    {
      // Timer callback. It re-announces presence and then sends an UpdateCamerasSetPacket to the
      // gateway as a round-trip probe. A missing session, a missing or wrong reply, or any
      // exception raises SessionStreamClosed with NotConnectedToServer and leaves the timer off.
      // Only a good reply re-arms it.
      SetThreadCulture();
      try
      {
        if (null == m_session)
        {
          throw new Exception("m_session is null!");
        }

        // Built the same way as the presence packet in LoginCallback, with the same capabilities
        // node, version and site guid extension. This one is sent with Send rather than
        // SendAndForget, and its reply is not inspected.
        AvailableRequest request = new AvailableRequest(AvailableRequest.ShowValuesEnum.Normal, "Commander");
        request.EntityCapabilitiesNode = "syriren.command-center";
        request.EntityCapabilitiesVersion = m_clientVersion.ToString();
        request.EntityCapabilitiesExtensions.Add(m_siteGuid);
        Packet p = m_session.Send(request);

        UpdateCamerasSetPacket packet = new UpdateCamerasSetPacket();
        packet.To = GatewayJabberID();
        // The as cast turns a reply of any other type into null, so a wrong reply counts as a
        // failed check just like no reply.
        UpdateCamerasResultResponse sendResult = m_session.Send(packet) as UpdateCamerasResultResponse;

        if (sendResult == null)
        {
          if (m_werksLog != null)
          {
            m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Failed to send UpdateCamerasSetPacket in periodic connection check.  Attempting reconnection."));
          }
          // Nothing re-arms the timer on this path. Any further checks depend on a new login that
          // schedules them again.
          FireEventAsync(SessionStreamClosed, new SessionStreamClosedEventArgs(ResponseType.NotConnectedToServer));
        }
        else
        {
          // One-shot again, due exactly one interval from now. With the default value the next
          // check runs in two hours.
          m_AvailableRequestPacketTimer.Change(m_availablePresencePacketMillisecondInterval, Timeout.Infinite);
        }
      }
      catch (Exception ex)
      {
        if (null != m_werksLog)
        {
          m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
        }
        // Any exception is treated as a lost connection, including the deliberate one thrown for a
        // missing session.
        FireEventAsync(SessionStreamClosed, new SessionStreamClosedEventArgs(ResponseType.NotConnectedToServer));
      }
    }

    #region Callbacks

    /// <summary>
    /// Callback that is queued onto a threadpool thread for asynchronous login logic
    /// </summary>
    /// <param name="state"></param>
    protected void LoginCallback(object state)
    {
      // Runs on a pool thread and blocks in EndLogin until the login finishes. It leaves exactly
      // one LoginComplete in flight per login: OK, NotConnectedToServer, BadLogin or
      // ClientErrorInternal.
      SetThreadCulture();
      try
      {
        IAsyncResult ar = (IAsyncResult)state;
        // m_session is assigned before its state is checked. Code running on other threads may
        // therefore briefly see a session that has not finished initializing.
        m_session = Session.EndLogin(ar);

        // A null result with no exception is reported as NotConnectedToServer.
        if (null == m_session)
        {
          //
          // No session and no exception...  must have timed out!
          //
          if (m_werksLog != null)
          {
            m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: LoginCallback - EndLogin returned null!"));
          }
          FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.NotConnectedToServer));
        }
        else if (!m_session.IsConnected || !m_session.IsAuthenticated)
        {
          //
          // Not connected or authenticated
          //
          if( null != m_werksLog )
          {
              m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: LoginCallback, session not usable - IsConnected: {0}, IsAuthenticated: {1}!", m_session.IsConnected, m_session.IsAuthenticated));
          }

          // A session that exists but is not both connected and authenticated is discarded. Errors
          // from closing or disposing it are ignored, because the login is already being reported
          // as failed.
          try
          {
              if( m_session.IsConnected )
              {
                  m_session.CloseStream();
              }
          }
          catch( Exception )
          {
              //
              // ignore
              //
          }
          finally
          {
              if( null != m_session )
              {
                  try
                  {
                      m_session.Dispose();
                  }
                  catch( Exception )
                  {
                      //
                      // ignore
                      //
                  }
              }
              m_session = null;
          }
          
          // This path fires LoginComplete without arming the timer or subscribing to session
          // events, since there is no session left to watch.
          FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.NotConnectedToServer));
        }
        else
        {
          //
          // Register all incoming packet handlers here
          //
          InitializeHandlersForSession();
          
          //
          // Send an available presence packet
          //
          AvailableRequest request = new AvailableRequest(AvailableRequest.ShowValuesEnum.Normal, "Commander");
          request.EntityCapabilitiesNode = "syriren.command-center";
          request.EntityCapabilitiesVersion = m_clientVersion.ToString();
          request.EntityCapabilitiesExtensions.Add(m_siteGuid);
          // InitializeHandlersForSession runs before this presence announcement. That ordering
          // means packets that arrive in response already have handlers attached.
          m_session.SendAndForget(request);

          //
          // Sign the on
          //
          FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.OK));

          //
          // Register event handlers for dealing with asynchronous exceptions from the session
          //
          m_session.OnAsynchronousException += new Session.OnAsynchronousExceptionEventHandler(Session_OnAsynchronousException);
          // Subscribed only after LoginComplete has been queued. Logout removes these same four
          // handlers before closing the stream.
          m_session.OnAsynchronousExceptionWithSocketID += new Session.OnAsynchronousExceptionWithSocketIDEventHandler(Session_OnAsynchronousExceptionWithSocketID);
          m_session.StreamOpenEvent += new Session.StreamOpenEventEventHandler(Session_StreamOpenEvent);
          m_session.StreamCloseEvent += new Session.StreamCloseEventEventHandler(Session_StreamCloseEvent);

          //
          // Sleep a random amount of time to a two hour interval
          //
          if (m_availablePresencePacketMillisecondInterval > 1)
          {
            // The interval check skips scheduling for values of 1 or less. Otherwise the first
            // check is randomized so that sessions do not all probe at the same moment.
            Random random = new Random(Environment.TickCount);
            // Next returns at least the lower bound and below the upper bound. With the default
            // 7,200,000 the first check falls between 3,600,000 and 14,399,999 ms, which is one to
            // four hours.
            int timerInterval = random.Next(m_availablePresencePacketMillisecondInterval / 2, m_availablePresencePacketMillisecondInterval * 2);
            if (null != m_werksLog)
            {
              m_werksLog.Write(LogLevel.Info, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: LoginCallback, scheduling available request packet in {0} milliseconds", timerInterval));
            }
            // One-shot: due time only, no period. SendAvailableRequestPacket decides whether to
            // run again.
            m_AvailableRequestPacketTimer.Change(timerInterval, Timeout.Infinite);
          }
        }
      }
      catch (Coversant.SoapBox.Base.NotAuthorizedSASLException)
      {
        // A SASL authorization rejection is the only case reported as BadLogin, and it is not
        // logged.
        FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.BadLogin));
      }
      catch (System.Net.Sockets.SocketException exc)
      {
        if (m_werksLog != null)
        {
          m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unable to connect to server when logging in: {0}", exc.Message));
        }
        // Socket and timeout failures both map to NotConnectedToServer. They are distinguished
        // only by the exception carried in the event args.
        FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.NotConnectedToServer, exc, false));
      }
      catch (Coversant.SoapBox.Base.TimeoutException exc)
      {
        if (m_werksLog != null)
        {
          m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager, Timeout: {0}", exc.Message));
        }
        FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.NotConnectedToServer, exc, false));
      }
      catch (Exception exc)
      {
        if( null != m_werksLog )
        {
          m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in LoginCallback: {0}", exc ) );
        }
        FireEventAsync(LoginComplete, new ResponseTypeEventArgs(ResponseType.ClientErrorInternal, exc, false));
      }
    }

    /// <summary>
    /// Completes an async register-cameras send. A matching reply raises RegisterCamerasComplete
    /// with the server's result and returns early. A wrong reply type or an exception falls through
    /// to a single ClientErrorInternal event, so exactly one event is raised.
    /// </summary>
    protected void RegisterCamerasCallback(IAsyncResult ar)
    {
      SetThreadCulture();
      try
      {
        if (null == m_session)
        {
          throw new Exception("m_session is null!");
        }
        Packet PacketResult = m_session.EndSend(ar);
        if (PacketResult is RegisterCamerasResultResponse)
        {
          RegisterCamerasResultResponse packetResult = PacketResult as RegisterCamerasResultResponse;
          FireEventAsync(RegisterCamerasComplete, new ResponseTypeEventArgs(packetResult.Result));
          // Returning here is what keeps the fallback event at the end of the method from also
          // firing.
          return;
        }
        else
        {
          m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: received {1}", MethodBase.GetCurrentMethod().Name, PacketResult.GetType().Name));
        }
      }
      catch (Exception exc)
      {
        if (null != m_werksLog)
        {
          m_werksLog.Write(LogLevel.Unexpected, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc));
        }
      }
      // Reached after a logged exception or an unexpected reply type.
      FireEventAsync(RegisterCamerasComplete, new ResponseTypeEventArgs(ResponseType.ClientErrorInternal));
    }

    /// <summary>
    /// Unlike the camera callbacks, this has no fallback. A wrong reply type or an exception is
    /// only logged, and StoredVideoRequestComplete is not raised.
    /// </summary>
    protected void GetStoredVideoListCallback(IAsyncResult ar)
    {
        SetThreadCulture();
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }
            // EndSend collects the reply that matches the IAsyncResult given to BeginSend in
            // GetStoredVideoListAsync.
            Packet packetResult = m_session.EndSend(ar);
            if (packetResult is StoredVideosResultResponse)
            {
                StoredVideosResultResponse result = packetResult as StoredVideosResultResponse;
                FireEventAsync(StoredVideoRequestComplete, new VideoCollectionEventArgs(result.Files));
            }
            else
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: received {1}", MethodBase.GetCurrentMethod().Name, packetResult.GetType().Name));
            }
        }
        catch (Exception exc)
        {
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc));
            }
        }
    }

    /// <summary>
    /// Raises StorageSpaceRequestComplete with total, protected, unprotected and auth-challenge
    /// values copied from the reply. Failures are only logged, so no event is raised for them.
    /// </summary>
    protected void GetStorageSpaceCallback(IAsyncResult ar)
    {
        SetThreadCulture();
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }
            Packet packetResult = m_session.EndSend(ar);
            if (packetResult is StorageSpaceResultPacket)
            {
                StorageSpaceResultPacket result = packetResult as StorageSpaceResultPacket;
                FireEventAsync(StorageSpaceRequestComplete, new GetStorageSpaceEventArgs(result.Total, result.Protected, result.Unprotected, result.AuthChallenge));
            }
            else
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: received {1}", MethodBase.GetCurrentMethod().Name, packetResult.GetType().Name));
            }
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
        }
    }

    /// <summary>
    /// Same single-event pattern as RegisterCamerasCallback: the server's result on a matching
    /// reply, otherwise one ClientErrorInternal event after logging.
    /// </summary>
    protected void UpdateCamerasCallback(IAsyncResult ar)
    {
        SetThreadCulture();
        try
        {
            if (null == m_session)
            {
                throw new Exception("m_session is null!");
            }
            Packet packetResult = m_session.EndSend(ar);
            if (packetResult is UpdateCamerasResultResponse)
            {
                UpdateCamerasResultResponse result = packetResult as UpdateCamerasResultResponse;
                FireEventAsync(UpdateCamerasComplete, new ResponseTypeEventArgs(result.Result));
                return;
            }
            else
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: received {1}", MethodBase.GetCurrentMethod().Name, packetResult.GetType().Name));
            }
        }
        catch (Exception exc)
        {
            if( null != m_werksLog )
            {
                m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc ) );
            }
        }
        // Reached only when no result was delivered above.
        FireEventAsync(UpdateCamerasComplete, new ResponseTypeEventArgs(ResponseType.ClientErrorInternal));
    }

    /// <summary>
    /// Maps timeouts, error packets and other exceptions to NotConnectedToServer, each carrying its
    /// exception. A reply of the wrong type is only logged.
    /// </summary>
    protected void RegisterSiteCallback(IAsyncResult ar)
    {
      SetThreadCulture();
      // With no session at all, the method returns without any event, so RegisterSiteComplete is
      // not raised in that case.
      if (null != m_session)
      {
        try
        {
          Packet packetResult = m_session.EndSend(ar);
          if (packetResult is RegisterSiteResultResponse)
          {
            RegisterSiteResultResponse result = packetResult as RegisterSiteResultResponse;
            FireEventAsync(RegisterSiteComplete, new RegisterSiteCompleteEventArgs(result.Result, result.RegisteredProducts, result.MaxReconnectDelay));
          }
          else
          {
            m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}: received {1}", MethodBase.GetCurrentMethod().Name, packetResult.GetType().Name));
          }
        }
        catch (Coversant.SoapBox.Base.TimeoutException exc)
        {
          if (null != m_werksLog)
          {
            m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Timeout in {0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name));
          }
          FireEventAsync(RegisterSiteComplete, new RegisterSiteCompleteEventArgs(ResponseType.NotConnectedToServer, exc, false));
        }
        catch (PacketException packetException)
        {
          if (null != m_werksLog)
          {
            m_werksLog.Write( LogLevel.Unexpected, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Error packet received in {0}.{1}. Error code: {2}, Type: {3}, Message: {4}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, packetException.ErrorCode, packetException.GetType().FullName, packetException.Message ) );
          }
          FireEventAsync(RegisterSiteComplete, new RegisterSiteCompleteEventArgs(ResponseType.NotConnectedToServer, packetException, false));
        }
        catch (Exception exception)
        {
          if (null != m_werksLog)
          {
            m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected error in {0}.{1}.\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, exception));
          }
          FireEventAsync(RegisterSiteComplete, new RegisterSiteCompleteEventArgs(ResponseType.NotConnectedToServer, exception, false));
        }
      }
    }

    #endregion

    #region Session event handlers
    /// <summary>
    /// Session event for asynchronous connection shutdown exceptions
    /// </summary>
    /// <param name="ex"></param>
    private void Session_OnAsynchronousException(Exception ex)
    {
      // Only logs. The connection-loss handling here is done by Session_StreamCloseEvent and the
      // periodic check.
      if (null != m_werksLog)
      {
        string buffer = string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Session raised async exception: {0}", ex);

        m_werksLog.Write(LogLevel.Unexpected, "XMPP", buffer);
      }
    }

    /// <summary>
    /// Session event for asynchronous connection shutdown exceptions
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="socketID"></param>
    private void Session_OnAsynchronousExceptionWithSocketID(Exception ex, long socketID)
    {
      if (null != m_werksLog)
      {
        string buffer = string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Session raised async exception with socket id ({0}): {1}", socketID, ex);

        m_werksLog.Write(LogLevel.Unexpected, "XMPP", buffer);
      }
    }

    /// <summary>
    /// Indicates that the stream has been opened.  This can happen on reconnecting from a previous break.
    /// </summary>
    /// <param name="eventArgs"></param>
    private void Session_StreamOpenEvent(StreamOpenEventArgs eventArgs)
    {
      // Subscribed only for a session that logged in successfully. It can fire again after a
      // reconnect, which the session attempts because login asked for auto-reconnect.
      if (null != m_werksLog)
      {
        string buffer = string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Session raised stream open event: From: {0}, ID: {1}, Status: {2}, StreamFeatures: {3}", eventArgs.SessionFrom, eventArgs.SessionFrom, eventArgs.Status, eventArgs.StreamFeatures);

        m_werksLog.Write(LogLevel.Info, "XMPP", buffer);
      }
      // Subscribers receive no details about the stream; the stream data is written only to the
      // log.
      FireEventAsync(SessionStreamOpened, EventArgs.Empty);
    }

    /// <summary>
    /// Indicates that the stream has been closed.  Note that when sending the UnavailableRequest
    /// in Logout, this event gets fired with reason ClosedByClient.
    /// </summary>
    /// <param name="reason"></param>
    private void Session_StreamCloseEvent(ConnectionCloseReason reason)
    {
      // Subscribers get a SessionStreamClosedEventArgs built with no arguments. The close reason
      // is only logged.
      if (null != m_werksLog)
      {
        string buffer = string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Session raised stream close event: {0}", reason);

        m_werksLog.Write(LogLevel.Info, "XMPP", buffer);
      }
      // The same event is raised by the periodic check with NotConnectedToServer, so subscribers
      // may see it from either source.
      FireEventAsync(SessionStreamClosed, new SessionStreamClosedEventArgs());
    }

    #endregion

    #region XMPP handlers

    /// <summary>
    /// Must run after m_session is set. It registers the packet types from the listed assemblies
    /// with the session, attaches the generic message, presence and IQ handlers, and then lets each
    /// packet-handler object attach its own handlers.
    /// </summary>
    protected void InitializeHandlersForSession()
    {
        // Scan the packet assemblies for xmpp packets and add them to our packet factory
        AssemblyPacketScanner.BuildPriorityTrees(typeof(Syriren.Core.Types.MacAddress).Assembly, m_session);
        // Each call scans the assembly that contains the named packet type. Any packet type these
        // assemblies define becomes known to the session.
        AssemblyPacketScanner.BuildPriorityTrees(typeof(CameraGetSettingsPacket).Assembly, m_session);
        AssemblyPacketScanner.BuildPriorityTrees(typeof(RegisterCamerasSetPacket).Assembly, m_session);
        AssemblyPacketScanner.BuildPriorityTrees(typeof(RegisterSiteSetPacket).Assembly, m_session);
        AssemblyPacketScanner.BuildPriorityTrees(typeof(AlertsModeGetPacket).Assembly, m_session);
        AssemblyPacketScanner.BuildPriorityTrees(typeof(VideoSearchFieldsGetPacket).Assembly, m_session);
        AssemblyPacketScanner.BuildPriorityTrees(typeof(VideoRequestGetPacket).Assembly, m_session);

        // Add other packets... 
        m_session.AddHandler(typeof(MessageErrorPacket), new PacketFactory.PacketReceivedDelegate(OnIncomingMessage));
        // The three message packet types and the presence and IQ types below all route to the
        // OnIncoming methods in this class.
        m_session.AddHandler(typeof(MessagePacket), new PacketFactory.PacketReceivedDelegate(OnIncomingMessage));
        m_session.AddHandler(typeof(NormalMessagePacket), new PacketFactory.PacketReceivedDelegate(OnIncomingMessage));
        m_session.AddHandler(typeof(AvailableRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(UnavailableRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(ProbeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(SubscribeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(SubscribedResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(UnsubscribeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(UnsubscribedResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(ErrorResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.AddHandler(typeof(IQErrorResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingIQError));
        m_session.AddHandler(typeof(IQResultResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingIQResult));
        m_session.AddHandler(typeof(IQGetPacket), new PacketFactory.PacketReceivedDelegate(OnIncomingIQGetPacket));
        m_session.AddHandler(typeof(IQSetPacket), new PacketFactory.PacketReceivedDelegate(OnIncomingIQSetPacket));

        // Every handler object receives the same session. UninitializeHandlersForSession detaches
        // each of them again through this same session.
        m_cameraSettingsPacketHandler.InitializePacketHandlers(m_session);
        m_videoSearchPacketHandler.InitializePacketHandlers(m_session);
        m_videoStreamPacketHandler.InitializePacketHandlers(m_session);
        m_registeredProductPacketHandler.InitializePacketHandlers(m_session);
        m_videoStoragePacketHandler.InitializePacketHandlers(m_session);
        m_alertsModePacketHandler.InitializePacketHandlers(m_session);
        m_userCredentialsChangedMessagePacketHandler.InitializePacketHandlers(m_session);
    }

    protected void UninitializeHandlersForSession()
    {
        // Each removal uses a new delegate that compares equal to the one added, since both have
        // the same target and method.
        m_session.RemoveHandler(typeof(AvailableRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(UnavailableRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(ProbeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(SubscribeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(SubscribedResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(UnsubscribeRequest), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(UnsubscribedResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(ErrorResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingPresence));
        m_session.RemoveHandler(typeof(IQErrorResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingIQError));
        m_session.RemoveHandler(typeof(IQResultResponse), new PacketFactory.PacketReceivedDelegate(OnIncomingIQResult));
        m_session.RemoveHandler(typeof(IQGetPacket), new PacketFactory.PacketReceivedDelegate(OnIncomingIQGetPacket));
        m_session.RemoveHandler(typeof(IQSetPacket), new PacketFactory.PacketReceivedDelegate(OnIncomingIQSetPacket));

        // Runs during Logout while m_session is still assigned.
        m_videoStreamPacketHandler.UninitializePacketHandlers(m_session);
        m_cameraSettingsPacketHandler.UninitializePacketHandlers(m_session);
        m_videoSearchPacketHandler.UninitializePacketHandlers(m_session);
        m_registeredProductPacketHandler.UninitializePacketHandlers(m_session);
        m_videoStoragePacketHandler.UninitializePacketHandlers(m_session);
        m_alertsModePacketHandler.UninitializePacketHandlers(m_session);
        m_userCredentialsChangedMessagePacketHandler.UninitializePacketHandlers(m_session);
    }

    #endregion

    #region Incoming xmpp handlers

    /// <summary>
    /// Empty. Incoming messages of the registered types are accepted and discarded here.
    /// </summary>
    protected void OnIncomingMessage(Packet p)
    {
    }

    /// <summary>
    /// Empty. All presence types registered in InitializeHandlersForSession are accepted and
    /// discarded.
    /// </summary>
    protected void OnIncomingPresence(Packet p)
    {
    }

    protected void OnIncomingRoster(Packet p)
    {
    }

    protected void OnIncomingRosterChange(Packet p)
    {
    }

    /// <summary>
    /// Empty. Generic IQ error, result, get and set packets routed here are accepted and ignored.
    /// </summary>
    protected void OnIncomingIQError(Packet p)
    {
    }

    protected void OnIncomingIQResult(Packet p)
    {
    }

    protected void OnIncomingIQGetPacket(Packet p)
    {
    }

    protected void OnIncomingIQSetPacket(Packet p)
    {
    }

    /// <summary>
    ///     Helper function for async handler invocation
    /// </summary>
    protected void FireEventAsync<TDelegate, TArgs>(TDelegate eventDelegate, TArgs eventArgs) where TDelegate : class
    {
        // The caller passes the event field's current value, so subscribers added later are not
        // included in this raise. A null delegate means no subscribers, and nothing is queued.
        if (null != eventDelegate)
        {
            // 
            // Queue them all up individually instead of with a giant delegate combine, because
            // some of them may take a while to execute (normal client handlers)
            //
            foreach (Delegate handlerDelegate in (eventDelegate as Delegate).GetInvocationList())
            {
                // Each subscriber gets its own package of delegate, sender (this manager) and
                // args, because WaitCallback carries just one state object.
                FireEventAsyncInfo info = new FireEventAsyncInfo(handlerDelegate, this, eventArgs);

                // If queueing fails, that subscriber is skipped and the failure is only logged.
                // Other subscribers are still queued.
                bool bQueued = ThreadPool.QueueUserWorkItem(new WaitCallback(FireEventAsyncCallback), info );
                if (!bQueued && (null != m_werksLog))
                {
                    m_werksLog.Write(LogLevel.Unexpected, string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Failed to queue FireEventAsyncCallback on a thread pool thread in {0} with {1} targetting {2}.", MethodBase.GetCurrentMethod().Name, handlerDelegate.Method.Name, (handlerDelegate.Target != null) ? (handlerDelegate.Target.GetType().FullName) : "null"));
                }
            }
        }
    }

    /// <summary>
    /// Immutable holder for one pending event call: the single target delegate, the sender and the
    /// args.
    /// </summary>
    private class FireEventAsyncInfo
    {
        private Delegate m_handlerDelegate;
        private object m_sender;
        private object m_eventArgs;

        public FireEventAsyncInfo(Delegate handlerDelegate, object sender, object eventArgs)
        {
            m_handlerDelegate = handlerDelegate;
            m_sender = sender;
            m_eventArgs = eventArgs;
        }

        public Delegate HandlerDelegate
        {
            get { return m_handlerDelegate; }
        }
        public object Sender
        {
            get { return m_sender; }
        }
        public object EventArgs
        {
            get { return m_eventArgs; }
        }
    }
    
    /// <summary>
    /// Callback for the above helper function
    /// </summary>
    /// <param name="state"></param>
    [OneWay]
    protected void FireEventAsyncCallback(object state)
    {
      // The culture is set before the handler runs, so the handler's own formatting follows the
      // configured cultures even on a pool thread.
      SetThreadCulture();
      Delegate handlerDelegate = null;
      FireEventAsyncInfo info = (FireEventAsyncInfo)state;
      try
      {
          handlerDelegate = info.HandlerDelegate;
          object sender = info.Sender;
          object eventArgs = info.EventArgs;
          if (handlerDelegate != null)
          {
              //
              // Check for a winforms target and invoke on that thread if necessary
              //
              System.Windows.Forms.Control target = handlerDelegate.Target as System.Windows.Forms.Control;
              // Control.Invoke needs a window handle. A control target without one is called
              // directly on the pool thread instead.
              if (null != target && target.IsHandleCreated)
              {
                  // Invoke runs the handler on the control's UI thread and blocks this pool thread
                  // until the handler returns.
                  target.Invoke(handlerDelegate, new object[] { sender, eventArgs });
              }
              else
              {
                  // DynamicInvoke wraps any exception thrown by the handler in a
                  // TargetInvocationException, which the catch below logs.
                  handlerDelegate.DynamicInvoke(new object[] { sender, eventArgs });
              }
          }
          else
          {
            //
            // This should never happen...
            //
            if (null != m_werksLog)
            {
                m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: {0} unexpectedly received a null handlerDelegate", MethodBase.GetCurrentMethod().Name));
            }

          }
      }
      catch (Exception e)
      {
          // Handler exceptions are logged and never propagate, so one failing subscriber cannot
          // bring down the pool thread or affect the others.
          if (null != m_werksLog)
          {
              m_werksLog.Write(LogLevel.Unexpected, "XMPP", string.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0} with {1} targetting {2}: {3}", MethodBase.GetCurrentMethod().Name, handlerDelegate.Method.Name, (handlerDelegate.Target != null) ? (handlerDelegate.Target.GetType().FullName) : "null", e));
          }
      }
    }
    #endregion

    #region Public accessors

    /// <summary>
    /// A changed value takes effect the next time the timer is armed, either at login or after a
    /// successful check. A value of 1 or less stops the check from being scheduled at login.
    /// </summary>
    public int AvailablePresencePacketMillisecondInterval
    {
        get
        {
            return m_availablePresencePacketMillisecondInterval;
        }
        set
        {
            m_availablePresencePacketMillisecondInterval = value;
        }
    }
    #endregion
  }
}
