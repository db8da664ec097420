/*
 * Routes alerts-mode get and set requests that arrive on an XMPP session to two delegates supplied
 * by the host, then sends back either a result packet or an error. InitializePacketHandlers
 * registers HandleIncomingPacket for both request types. When a request arrives,
 * HandleIncomingPacket checks that the matching delegate is set and queues GetHandlerCallback or
 * SetHandlerCallback on the thread pool, passing the packet as state. Each callback calls its
 * delegate, turns the returned result code into a reply and sends that reply through the
 * ClientSessionManager held in m_session. Failures at either stage are logged and answered with an
 * error packet instead of being thrown, and once Dispose clears m_session, queued callbacks send
 * nothing.
 */
using System;
using System.Globalization;
using System.Threading;
using Coversant.SoapBox;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using SyriRen.Logging;
using SyriRen.Werks.XMPP.Properties;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;
using System.Collections.Generic;

namespace SyriRen.Werks.XMPP
{
  /// <summary>
  /// Both delegates must be assigned through the properties before their requests can succeed.
  /// While a delegate is null, requests of its type are answered with a feature-not-implemented
  /// error.
  /// </summary>
  public class AlertsModePacketHandler : IDisposable, IWerksXmppPacketHandler
  {
    #region Fields

      /// <summary>
      /// Set by the first Dispose call. It lets the finalizer skip Dispose, and it makes later
      /// Dispose calls skip the clearing step.
      /// </summary>
      protected bool m_disposed;
      /// <summary>
      /// Every reply goes through this session. It becomes null after Dispose, which is why the
      /// callbacks and the send helpers test it before use.
      /// </summary>
      protected ClientSessionManager m_session;
      /// <summary>
      /// Opened under the same name as the camera settings handler's log. Each write is guarded by
      /// a null check, so if no log was returned, only the warnings are lost.
      /// </summary>
      protected ILog m_werksLog;

      /// <summary>
      /// The host assigns these delegates through the properties. Each one is read when a packet is
      /// dispatched and again on the pool thread, so clearing it in between makes the queued
      /// callback return without sending any reply.
      /// </summary>
      protected HandlerDelegates.AlertsModeGetHandlerDelegate m_alertsModeGetHandler;
      protected HandlerDelegates.AlertsModeSetHandlerDelegate m_alertsModeSetHandler;

    #endregion //Fields

    #region Constructor/Destructor

      /// <summary>
      /// Constructs this packet handler for the specified session
      /// </summary>
      /// <param name="session">The session that this handler applies to</param>
      public AlertsModePacketHandler(ClientSessionManager session)
      {
          m_session = session;
          // Only the log is opened here, and the session is stored. No packet types are registered
          // until InitializePacketHandlers is called with a Session.
          m_werksLog = Logs.OpenNamedLog("Commander Event Log");
      }

      /// <summary>
      /// Make sure that we let go of any resources we are using before being silently GC'd
      /// </summary>
      ~AlertsModePacketHandler()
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
          // The guard makes repeated calls harmless, since only the first call clears the session.
          // Dispose does not remove the session registrations; UninitializePacketHandlers does
          // that.
          if (!m_disposed)
          {
              m_disposed = true;
              m_session = null;
          }
          // Called on every Dispose, including the call from the finalizer, so the runtime does
          // not finalize this object afterwards.
          GC.SuppressFinalize(this);
      }

    #endregion //Dispose

    #region Properties

      #region AlertsMode

        /// <summary>
        /// AlertsModeGetCallback
        /// </summary>
        public HandlerDelegates.AlertsModeGetHandlerDelegate AlertsModeGetHandler
        {
            get { return m_alertsModeGetHandler; }
            // Assigning null turns get handling off, so later get requests are answered with a
            // feature-not-implemented error.
            set { m_alertsModeGetHandler = value; }
        }

        /// <summary>
        /// AlertsModeSetCallback
        /// </summary>
        public HandlerDelegates.AlertsModeSetHandlerDelegate AlertsModeSetHandler
        {
            get { return m_alertsModeSetHandler; }
            set { m_alertsModeSetHandler = value; }
        }

      #endregion //AlertsMode

    #endregion Properties

    #region Methods

      /// <summary>
      /// Called to initialize this packet processor.
      /// </summary>
      /// <param name="session">The session that manages this processor.</param>
      public void InitializePacketHandlers(Session session)
      {
        // Both request types share one entry point, which tells them apart by their runtime type.
        session.AddHandler(typeof(AlertsModeGetPacket), HandleIncomingPacket);
        session.AddHandler(typeof(AlertsModeSetPacket), HandleIncomingPacket);
      }

      /// <summary>
      /// Called when this packet processor is being unloaded.
      /// </summary>
      /// <param name="session">The session that manages this processor</param>
      public void UninitializePacketHandlers(Session session)
      {
        // The removal has to name the same Session and the same method that were used at
        // registration for the handler to match.
        session.RemoveHandler(typeof(AlertsModeGetPacket), HandleIncomingPacket);
        session.RemoveHandler(typeof(AlertsModeSetPacket), HandleIncomingPacket);
      }


      /// <summary>
      /// Does none of the delegate work itself. processed records whether a delegate exists for the
      /// packet's type, and success records whether the pool accepted the work item. A reply is
      /// sent here only when one of them is false; after a successful queue, the callback sends the
      /// reply.
      /// </summary>
      private void HandleIncomingPacket(Packet p)
      {
         // Sets this thread's culture before any of the resource messages below are formatted with
         // CurrentCulture.
         ClientSessionManager.SetThreadCulture();
         try
         {
            bool processed = false;
            bool success = false;
            
            // The two type checks exclude each other. A packet that matches neither leaves
            // processed false and is treated the same as a missing delegate.
            if (p is AlertsModeGetPacket)
            {
               AlertsModeGetPacket getAlertsModePacket = p as AlertsModeGetPacket;
               if (m_alertsModeGetHandler != null)
               {
                  processed = true;
                  // The packet travels to the callback as its state object. If the pool cannot
                  // queue the item, QueueUserWorkItem returns false.
                  success = ThreadPool.QueueUserWorkItem(new WaitCallback(GetHandlerCallback), getAlertsModePacket);
               }                
            }
            else if (p is AlertsModeSetPacket)
            {
               AlertsModeSetPacket setAlertsModePacket = p as AlertsModeSetPacket;
               if (m_alertsModeSetHandler != null)
               {
                  processed = true;
                  success = ThreadPool.QueueUserWorkItem(new WaitCallback(SetHandlerCallback), setAlertsModePacket);
               }
            }

            // Example: a set request that arrives while AlertsModeSetHandler is null is logged as
            // "XMPP Session Manager: AlertsModePacketHandler.HandleIncomingPacket: No handler is
            // registered for AlertsModeSetPacket: " followed by the packet XML. It is then
            // answered with feature-not-implemented.
            if (!processed)
            {
               if (m_werksLog != null)
                  m_werksLog.Write(LogLevel.Warning, "XMPP",
                                   String.Format(CultureInfo.InvariantCulture,
                                                 "XMPP Session Manager: {0}.{1}: No handler is registered for {2}: {3}",
                                                 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                                                 System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                 p.GetType().Name, p.GetXML()));

               // This send uses the throwing variant inside the try block, so if it fails, the
               // catch below logs the failure and replies again through the no-throw path.
               ErrorPacketHelper.SendAndForgetErrorPacket(m_session, p,
                                                          new FeatureNotImplementedPacketException(p,
                                                                                                   String.Format(
                                                                                                      CultureInfo.
                                                                                                         CurrentCulture,
                                                                                                      Resources
                                                                                                         .
                                                                                                         FeatureNotImplementedPacketException_NoHandler_Message,
                                                                                                      p.GetType().Name)));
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
               // A queue failure is answered with an internal server error whose text names the
               // packet type. The reply goes through the session's SendAndForgetNoThrow.
               ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p,
                                                                 new InternalServerErrorPacketException(p,
                                                                                                        String.Format(
                                                                                                           CultureInfo.
                                                                                                              CurrentCulture,
                                                                                                           Resources
                                                                                                              .
                                                                                                              InternalServerErrorPacketException_FailedToQueueWorkItem_Message,
                                                                                                           p.
                                                                                                              GetType().
                                                                                                              Name)));
            }
         }
         catch (Exception ex)
         {
            // Any exception from the type checks, the queuing, the logging or the first error send
            // lands here. Log text uses the invariant culture, reply text uses the current
            // culture, and the connection is kept open.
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
                                                                                  GetCurrentMethod().
                                                                                  DeclaringType.
                                                                                  Name,
                                                                               System.Reflection.MethodBase.
                                                                                  GetCurrentMethod().
                                                                                  Name), p, ex,
                                                                 PacketExceptionActionTypeEnum.KeepConnectionOpen));
         }
      }

      /// <summary>
      /// Callback handler for AlertsModeGet
      /// </summary>
      private void GetHandlerCallback(object state)
      {
         // This runs on a pool thread, so the culture has to be set again here.
         ClientSessionManager.SetThreadCulture();
         // Checks the session and the delegate again, because Dispose or a property change may
         // have happened after the item was queued. If either is null, the request gets no reply.
         if (m_session != null && m_alertsModeGetHandler != null)
         {
            AlertsModeGetPacket getAlertsModePacket = state as AlertsModeGetPacket;
            // If the state is not a get packet, the cast yields null and nothing is sent.
            if (getAlertsModePacket != null)
            {
               try
               {
                  // Built from the request before the delegate runs, then filled with the
                  // delegate's output.
                  AlertsModeGetResultPacket getInputsResponsePacket =
                     new AlertsModeGetResultPacket(getAlertsModePacket);

                   // The callback fills these in place or replaces them.
                   List<KeyValuePair<string, string>> alertsModes = new List<KeyValuePair<string, string>>();
                   // If the delegate leaves these untouched, the response carries this initial
                   // string and an empty list.
                   String activeAlertsMode = String.Empty;

                   // Example: the delegate adds two key/value pairs, sets activeAlertsMode to one
                   // of the keys and returns Success; both pairs and that string are copied into
                   // the response, which is then sent. The values are copied even when the result
                   // is an error, but in that case only the error packet is sent.
                   AlertsModeGetResult result = m_alertsModeGetHandler(ref alertsModes, ref activeAlertsMode);
                   getInputsResponsePacket.ActiveAlertsMode = activeAlertsMode;
                   getInputsResponsePacket.AlertsModes = alertsModes;

                  // Only Success produces a result packet. UnexpectedError and any other value
                  // become an internal server error that keeps the connection open.
                  switch (result)
                  {
                     case AlertsModeGetResult.Success:
                        // SendAndForget sends nothing when the session has been cleared or is not
                        // connected, so a successful result can be dropped without any reply.
                        SendAndForget(getInputsResponsePacket);
                        break;
                     case AlertsModeGetResult.UnexpectedError:
                     default:
                        ErrorPacketHelper.SendAndForgetErrorPacket(m_session, getAlertsModePacket,
                                                                   new InternalServerErrorPacketException(
                                                                      Resources.
                                                                         InternalServerErrorPacketException_UnexpectedError_Message,
                                                                      getAlertsModePacket,
                                                                      PacketExceptionActionTypeEnum.
                                                                         KeepConnectionOpen));
                        break;
                  }
               }
               catch (Exception ex)
               {
                  // GetCurrentMethod here names GetHandlerCallback, so the log shows which stage
                  // failed. The reply uses the no-throw send because no code above this callback
                  // on the pool thread catches exceptions.
                  if (m_werksLog != null)
                     m_werksLog.Write(LogLevel.Warning, "XMPP",
                                      String.Format(CultureInfo.InvariantCulture,
                                                    "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
                                                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.
                                                       Name,
                                                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                    getAlertsModePacket.GetType().Name, getAlertsModePacket.GetXML(),
                                                    ex));
                  ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, getAlertsModePacket,
                                                                    new InternalServerErrorPacketException(
                                                                       String.Format(CultureInfo.CurrentCulture,
                                                                                     Resources
                                                                                        .
                                                                                        InternalServerErrorPacketException_UnexpectedException_Message,
                                                                                     System.Reflection.MethodBase.
                                                                                        GetCurrentMethod().
                                                                                        DeclaringType.
                                                                                        Name,
                                                                                     System.Reflection.MethodBase.
                                                                                        GetCurrentMethod().Name),
                                                                       getAlertsModePacket, ex,
                                                                       PacketExceptionActionTypeEnum.
                                                                          KeepConnectionOpen));
               }
            }
         }
      }

      /// <summary>
      /// Callback handler for AlertsModeSet
      /// </summary>
      private void SetHandlerCallback(object state)
      {
         // Follows the same steps as GetHandlerCallback. Here the delegate receives only the
         // requested mode string, and its result code selects one of four replies.
         ClientSessionManager.SetThreadCulture();
         if (m_session != null && m_alertsModeSetHandler != null)
         {
            AlertsModeSetPacket setAlertsModePacket = state as AlertsModeSetPacket;
            if (setAlertsModePacket != null)
            {
               try
               {
                  // No fields are set on this packet beyond what its constructor takes from the
                  // request, and it is sent only on Success.
                  AlertsModeSetResultPacket setInputsReponsePacket =
                     new AlertsModeSetResultPacket(setAlertsModePacket);
  
                   AlertsModeSetResult result = m_alertsModeSetHandler(setAlertsModePacket.ActiveAlertsMode);

                  // NullOrEmptyArgumentException and InvalidModeException are answered as not
                  // acceptable and close the connection. UnexpectedError and any other value are
                  // answered with an internal server error and keep it open.
                  switch (result)
                  {
                     case AlertsModeSetResult.Success:
                        SendAndForget(setInputsReponsePacket);
                        break;
                     case AlertsModeSetResult.NullOrEmptyArgumentException:
                        ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setAlertsModePacket,
                                                                   new NotAcceptablePacketException(
                                                                      Resources.NotAcceptablePacketException_NullOrEmptyArgument_Message,
                                                                      setAlertsModePacket,
                                                                      PacketExceptionActionTypeEnum.CloseConnection));
                        break;
                     case AlertsModeSetResult.InvalidModeException:
                        // The message is formatted with the rejected mode taken from the request,
                        // so the client sees which value was refused.
                        ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setAlertsModePacket,
                                                                   new NotAcceptablePacketException(
                                                                      String.Format(CultureInfo.CurrentCulture,
                                                                                    Resources
                                                                                       .
                                                                                       AlertsModeSetResult_InvalidModeException_Message,
                                                                                    setAlertsModePacket.
                                                                                       ActiveAlertsMode),
                                                                      setAlertsModePacket,
                                                                      PacketExceptionActionTypeEnum.CloseConnection));
                        break;
                     case AlertsModeSetResult.UnexpectedError:
                     default:
                        ErrorPacketHelper.SendAndForgetErrorPacket(m_session, setAlertsModePacket,
                                                                   new InternalServerErrorPacketException(
                                                                      Resources.InternalServerErrorPacketException_UnexpectedError_Message,
                                                                      setAlertsModePacket,
                                                                      PacketExceptionActionTypeEnum.KeepConnectionOpen));
                        break;
                  }
               }
               catch (Exception ex)
               {
                  // Logs under SetHandlerCallback's name and replies through the no-throw path,
                  // for the same reason as in the get callback.
                  if (m_werksLog != null)
                     m_werksLog.Write(LogLevel.Warning, "XMPP",
                                      String.Format(CultureInfo.InvariantCulture,
                                                    "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
                                                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.
                                                       Name,
                                                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                                                    setAlertsModePacket.GetType().Name, setAlertsModePacket.GetXML(),
                                                    ex));
                  ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, setAlertsModePacket,
                                                                    new InternalServerErrorPacketException(
                                                                       String.Format(CultureInfo.CurrentCulture,
                                                                                     Resources
                                                                                        .
                                                                                        InternalServerErrorPacketException_UnexpectedException_Message,
                                                                                     System.Reflection.MethodBase.
                                                                                        GetCurrentMethod().
                                                                                        DeclaringType.
                                                                                        Name,
                                                                                     System.Reflection.MethodBase.
                                                                                        GetCurrentMethod().Name),
                                                                       setAlertsModePacket, ex,
                                                                       PacketExceptionActionTypeEnum.
                                                                          KeepConnectionOpen));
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
         // the session's send may throw, and the try blocks in both callbacks catch that.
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

    #endregion //Methods
  }

}
