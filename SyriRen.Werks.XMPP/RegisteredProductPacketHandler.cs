/*
 * Routes incoming RegisteredProductMessagePacket packets from a SoapBox session to a delegate
 * supplied by the caller, which runs on a thread-pool thread. InitializePacketHandlers registers
 * HandleIncomingPacket with the session. That callback only checks whether a delegate is set and
 * queues the packet. HandleRegisteredProductMessagePacket later passes the packet's
 * RegisteredProducts to the delegate. If no delegate is set, queuing fails or an exception
 * escapes, the packet is logged and an error packet goes back through the ClientSessionManager in
 * m_session, which Dispose clears so that queued work stops reaching the delegate.
 */
using System;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;
using SyriRen.Logging;
using System.Globalization;
using System.Threading;
using System.Reflection;
using SyriRen.Werks.XMPP.Properties;

namespace SyriRen.Werks.XMPP
{
    // Handles any incoming packets relating to the registered product message packets
    internal class RegisteredProductPacketHandler : IDisposable, IWerksXmppPacketHandler
    {
        /// <summary>
        /// Set by the first Dispose call, so a later Dispose or the finalizer does not repeat the
        /// teardown.
        /// </summary>
        protected bool m_disposed;
        /// <summary>
        /// Used to send error replies; it is null after Dispose, and the worker method checks it
        /// before calling the delegate.
        /// </summary>
        protected ClientSessionManager m_session;
        /// <summary>
        /// Every write is guarded by a null check, so a null log only suppresses logging and never
        /// stops packet handling.
        /// </summary>
        protected ILog m_werksLog;
        /// <summary>
        /// Receives the product data; while it is null, incoming packets get a
        /// feature-not-implemented error reply instead of being queued.
        /// </summary>
        protected HandlerDelegates.RegisteredProductHandlerDelegate m_registeredProductHandler;

        public RegisteredProductPacketHandler(ClientSessionManager session)
        {
            m_session = session;
            m_werksLog = Logs.OpenNamedLog("Commander Event Log");
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~RegisteredProductPacketHandler()
        {
            if (!m_disposed)
            {
                Dispose();
            }
        }

        // Dispose pattern setup - implemented to ensure Dispose is proper (thanks FxCop)
        #region IDisposable Dispose Pattern
        #region Dispose()
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                // Clearing the session makes work items still in the pool return without calling
                // the delegate; the handler stays attached to the session until
                // UninitializePacketHandlers is called.
                m_session = null;
            }
            // Also reached on a repeat Dispose, where suppressing finalization again has no
            // further effect.
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        // Methods provided to manage packet handler registration and creation
        #region Methods
        public void InitializePacketHandlers(Coversant.SoapBox.Core.Session session)
        {
            // Set up packet handlers for all Message packets
            session.AddHandler(typeof(RegisteredProductMessagePacket), HandleIncomingPacket);
        }


        // This routine is complementary to the routine above - it is used to remove
        // the packet handlers associated with this class from the packetfactory.
        public void UninitializePacketHandlers(Coversant.SoapBox.Core.Session session)
        {
            // Destroy all packet handlers that were created and added
            session.RemoveHandler(typeof(RegisteredProductMessagePacket), HandleIncomingPacket);
        }

        #endregion


        // Properties provided for the Message packet handling
        #region Properties
        public HandlerDelegates.RegisteredProductHandlerDelegate RegisteredProductMessagePacketHandler
        {
            get
            {
                return m_registeredProductHandler;
            }
            set
            {
                // The field is read twice per packet, once on arrival and again on the pool
                // thread, so replacing or clearing it in between changes what runs or drops the
                // packet.
                m_registeredProductHandler = value;
            }
        }

        #endregion


        // Packet handlers for the various packets that could be retrieved.
        #region Packet Handlers
        // This routine actually takes the packet and checks it out
        private void HandleIncomingPacket(Packet p)
        {
            // Sets the program's culture on the delivering thread before any resource strings are
            // formatted with CurrentCulture.
            ClientSessionManager.SetThreadCulture();

            try
            {
                // Together these flags pick one of three outcomes: no delegate gives a
                // feature-not-implemented reply; a delegate plus a false queue result gives an
                // internal-server-error reply; a delegate plus a successful queue ends here with
                // no reply.
                bool isHandlerRegistered = false;
                bool queueWorkItemResult = false;

                // Figure out what type of object was handled.
                if (p is RegisteredProductMessagePacket)                // A RegisteredProduct packet was received                                                   
                {
                    RegisteredProductMessagePacket registeredProductMessage = p as RegisteredProductMessagePacket;
                    if (m_registeredProductHandler != null)
                    {
                        // The packet itself is the work item's state, and
                        // HandleRegisteredProductMessagePacket casts it back.
                        isHandlerRegistered = true;
                        // Signal the delegate. It can delete the message object.
                        queueWorkItemResult = ThreadPool.QueueUserWorkItem(new WaitCallback(HandleRegisteredProductMessagePacket), registeredProductMessage);
                    }
                }

                if (!isHandlerRegistered)
                {
                    // Log a write event since no-one is listening
                    if ((m_werksLog != null))
                        m_werksLog.Write(LogLevel.Information, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: {0}.{1}: No handler is registered for {2}: {3}", 
                            MethodBase.GetCurrentMethod().DeclaringType.Name, 
                            MethodBase.GetCurrentMethod().Name, 
                            p.GetType().Name, 
                            p.GetXML()));

                    // This is the only branch that uses the throwing send; if it throws, the catch
                    // below logs the failure and sends an internal-server-error packet instead.
                    ErrorPacketHelper.SendAndForgetErrorPacket(m_session, p, new FeatureNotImplementedPacketException(p, String.Format(CultureInfo.CurrentCulture, Resources.FeatureNotImplementedPacketException_NoHandler_Message, p.GetType().Name)));
                }
                else if (!queueWorkItemResult) // i.e. one handler did not succeed
                {
                    // Log an error event - the work item wasn't queued.
                    if ((m_werksLog != null))
                        m_werksLog.Write(
                            LogLevel.Information,
                            "XMPP",
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "XMPP Session Manager: {0}.{1}: Failed to queue work item to process {2}: {3}",
                                MethodBase.GetCurrentMethod().DeclaringType.Name,
                                MethodBase.GetCurrentMethod().Name,
                                p.GetType().Name,
                                p.GetXML()));

                    // The NoThrow variant keeps a send failure from turning a queuing failure into
                    // a second exception.
                    ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(p, String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_FailedToQueueWorkItem_Message, p.GetType().Name)));
                }
            }
            catch (Exception exception)
            {
                 // Log an error event - an unexpected exception occurred.
                    if ((m_werksLog != null))
                        m_werksLog.Write(
                            LogLevel.Information, 
                            "XMPP",
                            String.Format(
                                CultureInfo.InvariantCulture,
                                "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
                                MethodBase.GetCurrentMethod().DeclaringType.Name, 
                                MethodBase.GetCurrentMethod().Name, 
                                p.GetType().Name,
                                p.GetXML(),
                                exception));

                     // Sent with NoThrow so that a failure while reporting the error cannot escape
                     // this callback.
                     ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name), p, exception));
            }
        }

        // Called when a Registered Product message is received.
        private void HandleRegisteredProductMessagePacket(object state)
        {
            // Runs on a pool thread, so the culture is set here as well rather than relying on the
            // call in HandleIncomingPacket.
            ClientSessionManager.SetThreadCulture();

            // After Dispose, or if the delegate was cleared after queuing, the packet is dropped
            // silently with no error reply.
            if (m_session != null && m_registeredProductHandler != null)
            {
                // The state is always the packet queued by HandleIncomingPacket, so this cast
                // fails only when the method is called some other way.
                RegisteredProductMessagePacket p = state as RegisteredProductMessagePacket;

                if (p != null)
                {
                    try
                    {
                        // The delegate's exceptions are caught here because an unhandled exception
                        // in a thread-pool callback terminates the process.
                        m_registeredProductHandler(p.RegisteredProducts);
                    }
                    catch (Exception exception)
                    {
                        if ((m_werksLog != null))
                            m_werksLog.Write(
                                LogLevel.Information, 
                                "XMPP",
                                String.Format(
                                    CultureInfo.InvariantCulture,
                                    "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", 
                                    MethodBase.GetCurrentMethod().DeclaringType.Name, 
                                    MethodBase.GetCurrentMethod().Name, 
                                    p.GetType().Name, 
                                    p.GetXML(),
                                    exception));

                        // Replies to the packet's sender with an internal server error that names
                        // this method.
                        ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name), p, exception));
                    }
                }
            }
        }
        #endregion


        #region Private or Protected - helper methods

        // Sends the packet without expecting a response.
        private void SendAndForget(Packet p)
        {
            // Drops the packet silently when the handler is disposed or the session is
            // disconnected, instead of throwing.
            if (m_session != null && m_session.IsConnected)
            {
                m_session.SendAndForget(p);            
            }
        }

        /// <summary>
        /// Uses the same guard as SendAndForget, but sends through the session's NoThrow method.
        /// </summary>
        private void SendAndForgetNoThrow(Packet p)
        {
            if (m_session != null && m_session.IsConnected)
            {
                m_session.SendAndForgetNoThrow(p);
            }
        }

        #endregion
    }
}
