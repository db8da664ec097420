/*
 * Routes camera settings get and set requests that arrive on an XMPP session to two delegates
 * supplied by the host, runs each delegate on the thread pool and answers with a result packet or
 * an error. InitializePacketHandlers registers HandleIncomingPacket for both request types.
 * HandleIncomingPacket checks that the matching delegate is set and queues GetHandlerCallback or
 * SetHandlerCallback with the packet as state. In the get path, the response packet itself serves
 * as both the camera and the constraints value that the delegate fills; in the set path, the
 * request packet is handed to the delegate as the camera to apply. Result codes map to success,
 * item-not-found or internal-error replies, and Dispose clears the session so later callbacks send
 * nothing.
 */
using System;
using System.Threading;
using System.Globalization;
using Coversant.SoapBox;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using SyriRen.Logging;
using SyriRen.Werks.XMPP.Properties;
using Syriren.Core.Interfaces;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;



namespace SyriRen.Werks.XMPP
{
  /// <summary>
  /// This class implements all of the handlers necessary to process camera settings packets.
  /// </summary>
  public class CameraSettingsPacketHandler : IDisposable, IWerksXmppPacketHandler
  {
    #region Fields

      /// <summary>
      /// Set by the first Dispose call, so the finalizer and later Dispose calls skip the clearing
      /// step.
      /// </summary>
      protected bool m_disposed;
      /// <summary>
      /// Every reply goes through this session. It becomes null after Dispose, and each callback
      /// and send helper tests it before use.
      /// </summary>
      protected ClientSessionManager m_session;
      protected ILog m_werksLog;

      /// <summary>
      /// Read once at dispatch and again on the pool thread. If one is cleared in between, the
      /// queued request gets no reply.
      /// </summary>
      protected HandlerDelegates.CameraGetSettingsHandlerDelegate m_cameraGetSettingsHandler;
      protected HandlerDelegates.CameraSetSettingsHandlerDelegate m_cameraSetSettingsHandler;


    #endregion //Fields

    #region Constructor/Destructor

      /// <summary>
      /// Constructs this packet handler for the specified session
      /// </summary>
      /// <param name="session">The session that this handler applies to</param>
      public CameraSettingsPacketHandler(ClientSessionManager session)
      {
          m_session = session;
          // Opens the log under the same name that the alerts mode handler uses. Nothing is
          // registered on the session until InitializePacketHandlers is called.
          m_werksLog = Logs.OpenNamedLog("Commander Event Log");
      }

      /// <summary>
      /// Make sure that we let go of any resources we are using before being silently GC'd
      /// </summary>
      ~CameraSettingsPacketHandler()
      {
          // Runs only when Dispose was never called, because Dispose suppresses finalization.
          if (!m_disposed)
              Dispose();
      }

    #endregion //Constructor/Destructor

    #region Dispose

      /// <summary>
      /// Clean up any resources on packet handler termination
      /// </summary>
      public void Dispose()
      {
          // Only the first call clears the session. Registrations stay in place until
          // UninitializePacketHandlers is called with the Session.
          if (!m_disposed)
          {
              m_disposed = true;
              m_session = null;
          }
          GC.SuppressFinalize(this);
      }

    #endregion //Dispose

    #region Properties
    #region Settings

      /// <summary>
      /// CameraGetSettingsCallback
      /// </summary>
      public HandlerDelegates.CameraGetSettingsHandlerDelegate CameraGetSettingsHandler
      {
        get { return m_cameraGetSettingsHandler; }
        // Assigning null makes later get requests receive a feature-not-implemented error.
        set { m_cameraGetSettingsHandler = value; }
      }

      /// <summary>
      /// CameraSetSettingsCallback
      /// </summary>
      public HandlerDelegates.CameraSetSettingsHandlerDelegate CameraSetSettingsHandler
      {
        get { return m_cameraSetSettingsHandler; }
        set { m_cameraSetSettingsHandler = value; }
      }

    #endregion Settings

    #endregion Properties

    #region Methods
    
    /// <summary>
      /// Called to initialize this packet processor.
      /// </summary>
      /// <param name="session">The session that manages this processor.</param>
      public void InitializePacketHandlers(Session session)
      {
        // Both request types go to one method, which tells them apart by runtime type.
        session.AddHandler(typeof(CameraGetSettingsPacket), HandleIncomingPacket);
        session.AddHandler(typeof(CameraSetSettingsPacket), HandleIncomingPacket);
      }

      /// <summary>
      /// Called when this packet processor is being unloaded.
      /// </summary>
      /// <param name="session">The session that manages this processor</param>
      public void UninitializePacketHandlers(Session session)
      {
        // The Session and method passed here must match those used at registration for the
        // handlers to be removed.
        session.RemoveHandler(typeof(CameraSetSettingsPacket), HandleIncomingPacket);
        session.RemoveHandler(typeof(CameraGetSettingsPacket), HandleIncomingPacket);
      }

      /// <summary>
      /// Process any incoming packets that we handle
      /// </summary>
      /// <param name="p">The incoming packet</param>
      private void HandleIncomingPacket(Packet p)
      {
         // Sets this thread's culture before the resource messages below are formatted with
         // CurrentCulture.
         ClientSessionManager.SetThreadCulture();
         try
         {
            bool processed = false;
            bool success = false;
            
            // The checks exclude each other. A packet that matches neither type, or whose delegate
            // is null, leaves processed false.
            if (p is CameraGetSettingsPacket)
            {
              CameraGetSettingsPacket getCameraSettingsPacket = p as CameraGetSettingsPacket;
              if (m_cameraGetSettingsHandler != null)
              {
                processed = true;
                // The method group converts to WaitCallback, and the packet becomes its state. A
                // false return means the item was not queued.
                success = ThreadPool.QueueUserWorkItem(GetHandlerCallback, getCameraSettingsPacket);
              }
            }
            else if (p is CameraSetSettingsPacket)
            {
              CameraSetSettingsPacket setCameraSettingsPacket = p as CameraSetSettingsPacket;
              if (m_cameraSetSettingsHandler != null)
              {
                processed = true;
                success = ThreadPool.QueueUserWorkItem(SetHandlerCallback, setCameraSettingsPacket);
              }
            }

            // Example: a get request that arrives with no get delegate set is logged as "XMPP
            // Session Manager: CameraSettingsPacketHandler.HandleIncomingPacket: No handler is
            // registered for CameraGetSettingsPacket: " plus the packet XML, then answered with
            // feature-not-implemented.
            if (!processed)
            {
               if (m_werksLog != null)
                  m_werksLog.Write(LogLevel.Warning, "XMPP",
                                   String.Format(CultureInfo.InvariantCulture,
                                                 "XMPP Session Manager: {0}.{1}: No handler is registered for {2}: {3}",
                                                 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                 System.Reflection.MethodBase.GetCurrentMethod().Name, p.GetType().Name,
                                                 p.GetXML()));

               // This throwing send sits inside the try block, so a send failure is caught below
               // and answered again through the no-throw path.
               ErrorPacketHelper.SendAndForgetErrorPacket(m_session, p,
                                                          new FeatureNotImplementedPacketException(p,
                                                                                                   String.Format(
                                                                                                      CultureInfo.
                                                                                                        CurrentCulture,
                                                                                                      Resources
                                                                                                        .
                                                                                                        FeatureNotImplementedPacketException_NoHandler_Message,
                                                                                                      p.GetType().
                                                                                                        Name)));
            }
            else if (!success)
            {
               if (m_werksLog != null)
                  m_werksLog.Write(LogLevel.Warning, "XMPP",
                                   String.Format(CultureInfo.InvariantCulture,
                                                 "XMPP Session Manager: {0}.{1}: Failed to queue work item to process {2}: {3}",
                                                 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, 
                                                 System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                 p.GetType().Name, p.GetXML()));
               // A queue failure becomes an internal server error whose text names the packet
               // type.
               ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p,
                                                                 new InternalServerErrorPacketException(p,
                                                                                                        String.Format(
                                                                                                           CultureInfo.
                                                                                                             CurrentCulture,
                                                                                                           Resources
                                                                                                             .
                                                                                                             InternalServerErrorPacketException_FailedToQueueWorkItem_Message,
                                                                                                           p.GetType().
                                                                                                             Name)));
            }
         }
         catch (Exception ex)
         {
            // Catches anything thrown above, including the first error send. The log uses
            // invariant culture, the reply uses current culture, and the connection stays open.
            if (m_werksLog != null)
               m_werksLog.Write(LogLevel.Warning, "XMPP",
                                String.Format(CultureInfo.InvariantCulture,
                                              "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
                                              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                              System.Reflection.MethodBase.GetCurrentMethod().Name, p.GetType().Name,
                                              p.GetXML(), ex));
            ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p,
                                                              new InternalServerErrorPacketException(
                                                                 String.Format(CultureInfo.CurrentCulture,
                                                                               Resources
                                                                                 .
                                                                                 InternalServerErrorPacketException_UnexpectedException_Message,
                                                                               System.Reflection.MethodBase.
                                                                                 GetCurrentMethod().DeclaringType.
                                                                                 Name,
                                                                               System.Reflection.MethodBase.
                                                                                 GetCurrentMethod().Name), p, ex,
                                                                 PacketExceptionActionTypeEnum.KeepConnectionOpen));
         }
      }

    #endregion Methods

       /// <summary>
      /// Callback handler for CameraGetSettings
      /// </summary>      
      private void GetHandlerCallback(object state)
      {
          // Runs on a pool thread, so the culture is set again before any formatting.
          ClientSessionManager.SetThreadCulture();
          // Checks again because Dispose or a property change may have happened after the item was
          // queued. If either value is null, the request gets no reply.
          if (m_session != null && m_cameraGetSettingsHandler != null)
          {
              CameraGetSettingsPacket getCameraSettingsPacket = state as CameraGetSettingsPacket;
              if (getCameraSettingsPacket != null)
              {
                  try
                  {
                      CameraGetSettingsResultResponse getCameraSettingsResponsePacket =
                         new CameraGetSettingsResultResponse(getCameraSettingsPacket);
                      // The Mac is copied from the request before the delegate runs, so the reply
                      // names the camera that was requested.
                      getCameraSettingsResponsePacket.Mac = getCameraSettingsPacket.Mac;

                      // The response packet itself serves as the ICamera and ICameraConstraints
                      // values, which the callback fills in place.
                      ICamera camera = getCameraSettingsResponsePacket;
                      ICameraConstraints constraints = getCameraSettingsResponsePacket;
                      // Because both locals start as the response packet, writes the delegate
                      // makes in place reach the reply. If the delegate assigns a different object
                      // to camera or constraints, that object is not sent, since only the response
                      // packet goes to SendAndForget.
                      CameraGetSettingsResult result = m_cameraGetSettingsHandler(getCameraSettingsPacket.Mac, ref camera, ref constraints);
                      // Only Success sends the filled response. A Mac that is not found closes the
                      // connection, while a camera that is not detected, and every other value,
                      // keep it open.
                      switch (result)
                      {
                          case CameraGetSettingsResult.Success:
                              SendAndForget(getCameraSettingsResponsePacket);
                              break;

                          case CameraGetSettingsResult.CameraWithMacAddressNotFound:
                              // Example: when the delegate cannot match the request's Mac, it
                              // returns CameraWithMacAddressNotFound. The client then receives an
                              // item-not-found error whose text is formatted with that Mac, and
                              // the connection is closed.
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, getCameraSettingsPacket, new ItemNotFoundPacketException(String.Format(CultureInfo.CurrentCulture, Resources.CameraSettingsResult_CameraWithMacAddressNotFound_Message, getCameraSettingsPacket.Mac), getCameraSettingsPacket, PacketExceptionActionTypeEnum.CloseConnection));
                              break;

                          case CameraGetSettingsResult.CameraNotDetected:
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, getCameraSettingsPacket, new ItemNotFoundPacketException(Resources.CameraSettingsResult_CameraNotDetected_Message, getCameraSettingsPacket, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                              break;

                          default:
                              // Also covers any result value that has no case of its own.
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, getCameraSettingsPacket, new InternalServerErrorPacketException(Resources.InternalServerErrorPacketException_UnexpectedError_Message, getCameraSettingsPacket, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                              break;
                      }
                  }
                  catch (Exception ex)
                  {
                      // GetCurrentMethod names GetHandlerCallback here, so the log records the
                      // callback, the packet type and its XML together with the exception.
                      if (m_werksLog != null)
                          m_werksLog.Write(LogLevel.Warning, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, getCameraSettingsPacket.GetType().Name, getCameraSettingsPacket.GetXML(), ex));
                      // Uses the no-throw send because no code above this callback on the pool
                      // thread catches exceptions.
                      ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, getCameraSettingsPacket, new Coversant.SoapBox.Base.InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), getCameraSettingsPacket, ex, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                  }
              }
          }
      }

      /// <summary>
      /// Callback handler for CameraSetSettings
      /// </summary>      
      private void SetHandlerCallback(object state)
      {
          // Follows the same steps as GetHandlerCallback, except that the delegate receives the
          // request packet and nothing is filled into the response.
          ClientSessionManager.SetThreadCulture();
          if (m_session != null && m_cameraSetSettingsHandler != null)
          {
              CameraSetSettingsPacket setCameraSettingsPacket = state as CameraSetSettingsPacket;
              if (setCameraSettingsPacket != null)
              {
                  try
                  {
                      CameraSetSettingsResultResponse setCameraSettingsResponsePacket =
                         new CameraSetSettingsResultResponse(setCameraSettingsPacket);

                      // The request packet is passed directly as the camera to apply, with no copy
                      // made here, so the delegate reads the requested settings straight from the
                      // packet.
                      ICamera camera = setCameraSettingsPacket;
                      CameraSetSettingsResult result = m_cameraSetSettingsHandler(camera);
                      // The result codes map to the same replies and connection actions as in the
                      // get path, and the Mac in the not-found message comes from the request.
                      switch (result)
                      {
                          case CameraSetSettingsResult.Success:
                              SendAndForget(setCameraSettingsResponsePacket);
                              break;

                          case CameraSetSettingsResult.CameraWithMacAddressNotFound:
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setCameraSettingsPacket, new ItemNotFoundPacketException(String.Format(CultureInfo.CurrentCulture, Resources.CameraSettingsResult_CameraWithMacAddressNotFound_Message, setCameraSettingsPacket.Mac), setCameraSettingsPacket, PacketExceptionActionTypeEnum.CloseConnection));
                              break;

                          case CameraSetSettingsResult.CameraNotDetected:
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setCameraSettingsPacket, new ItemNotFoundPacketException(Resources.CameraSettingsResult_CameraNotDetected_Message, setCameraSettingsPacket, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                              break;

                          default:
                              ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setCameraSettingsPacket, new InternalServerErrorPacketException(Resources.InternalServerErrorPacketException_UnexpectedError_Message, setCameraSettingsPacket, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                              break;
                      }
                  }
                  catch (Exception ex)
                  {
                      // Logs under SetHandlerCallback's name, then replies through the no-throw
                      // path, for the same reason as in the get callback.
                      if (m_werksLog != null)
                          m_werksLog.Write(LogLevel.Warning, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, setCameraSettingsPacket.GetType().Name, setCameraSettingsPacket.GetXML(), ex));
                      ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, setCameraSettingsPacket, new Coversant.SoapBox.Base.InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), setCameraSettingsPacket, ex, PacketExceptionActionTypeEnum.KeepConnectionOpen));
                  }
              }
          }
      }

      /// <summary>
      /// Send a packet without expecting a response.  May throw
      /// </summary>
      /// <param name="p">The packet to send.  It should already be initialized with all appropriate properties</param>
      private void SendAndForget(Packet p)
      {
          // Drops the packet when the session is null (after Dispose) or not connected. Otherwise
          // the session's send may throw, and the callbacks' try blocks catch that.
          if (m_session != null && m_session.IsConnected)
              m_session.SendAndForget(p);
      }

      /// <summary>
      /// Send a packet without expecting a response.  Does not throw
      /// </summary>
      /// <param name="p">The packet to send.  It should already be initialized with all appropriate properties</param>
      private void SendAndForgetNoThrow(Packet p)
      {
          // Uses the same guard as SendAndForget but calls the session's non-throwing send.
          if (m_session != null && m_session.IsConnected)
              m_session.SendAndForgetNoThrow(p);
      }
  
  }
}
