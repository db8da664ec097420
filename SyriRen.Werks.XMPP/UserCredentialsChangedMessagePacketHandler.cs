/*
 * Passes incoming UserCredentialsChangedMessagePacket packets to a delegate supplied by the
 * caller, which runs on a thread-pool thread with the packet's UserName. HandleIncomingPacket is
 * the callback that InitializePacketHandlers attaches to the session. It only decides between
 * queuing the packet and sending an error reply. HandleUserCredentialsChangedMessagePacket then
 * runs the delegate off the session's thread. Errors along either path are logged and answered
 * with an error packet through m_session, and Dispose clears m_session so that pending work items
 * stop before calling the delegate.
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
    // Handles any incoming packets relating to the user credentials changed message packets
    internal class UserCredentialsChangedMessagePacketHandler : IDisposable, IWerksXmppPacketHandler
    {
        /// <summary>
        /// Guards Dispose so the session reference is cleared only once.
        /// </summary>
        protected bool m_disposed;
        /// <summary>
        /// Target for error replies; null once disposed, which the pool-thread method treats as a
        /// signal to drop the packet.
        /// </summary>
        protected ClientSessionManager m_session;
        /// <summary>
        /// Checked for null before every write, so logging is optional to the handling logic.
        /// </summary>
        protected ILog m_werksLog;
        /// <summary>
        /// Receives the user name from each packet; a null value means packets are refused with a
        /// feature-not-implemented reply.
        /// </summary>
        protected HandlerDelegates.UserCredentialsChangedHandlerDelegate m_userCredentialsChangedHandler;

        public UserCredentialsChangedMessagePacketHandler(ClientSessionManager session)
        {
            m_session = session;
            m_werksLog = Logs.OpenNamedLog("Commander Event Log");
        }

        /// <summary>
        /// Reached only if the object is collected without Dispose having run, because Dispose
        /// suppresses finalization.
        /// </summary>
        ~UserCredentialsChangedMessagePacketHandler()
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
                // Work items already queued see the null session and skip the delegate; removing
                // the session callback still requires UninitializePacketHandlers.
                m_session = null;
            }
            // Harmless on a second call, since finalization is already suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        // Methods provided to manage packet handler registration and creation
        #region Methods
        public void InitializePacketHandlers(Coversant.SoapBox.Core.Session session)
        {
            // Set up packet handlers for all Message packets
            session.AddHandler(typeof(UserCredentialsChangedMessagePacket), HandleIncomingPacket);
        }


        // This routine is complementary to the routine above - it is used to remove
        // the packet handlers associated with this class from the packetfactory.
        public void UninitializePacketHandlers(Coversant.SoapBox.Core.Session session)
        {
            // Destroy all packet handlers that were created and added
            session.RemoveHandler(typeof(UserCredentialsChangedMessagePacket), HandleIncomingPacket);
        }

        #endregion


        // Properties provided for the Message packet handling
        #region Properties
        public HandlerDelegates.UserCredentialsChangedHandlerDelegate UserCredentialsChangedHandler
        {
            set
            {
                // Read again on the pool thread after queuing, so changing it while a packet is in
                // flight affects that packet.
                m_userCredentialsChangedHandler = value;
            }
            get
            {
                return m_userCredentialsChangedHandler;
            }
        }

        #endregion


        // Packet handlers for the various packets that could be retrieved.
        #region Packet Handlers
        // This routine actually takes the packet and checks it out
        private void HandleIncomingPacket(Packet p)
        {
            // Ensures resource messages formatted with CurrentCulture below use the program's
            // culture on the delivering thread.
            ClientSessionManager.SetThreadCulture();

            try
            {
                // The two flags choose the reply: none when the packet is queued,
                // feature-not-implemented when no delegate is set, and internal server error when
                // queuing returns false.
                bool isHandlerRegistered = false;
                bool queueWorkItemResult = false;

                // Figure out what type of object was handled.
                if (p is UserCredentialsChangedMessagePacket)                // A message packet                                                       
                {
                    UserCredentialsChangedMessagePacket userCredentialsChangedMessage = p as UserCredentialsChangedMessagePacket;
                    if (m_userCredentialsChangedHandler != null)
                    {
                        // The packet travels as the work item's state and is cast back on the pool
                        // thread.
                        isHandlerRegistered = true;
                        // Signal the delegate. It can delete the message object.
                        queueWorkItemResult = ThreadPool.QueueUserWorkItem(new WaitCallback(HandleUserCredentialsChangedMessagePacket), userCredentialsChangedMessage);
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

                    // Unlike the other error paths this send may throw; the catch below then logs
                    // it and sends an internal-server-error packet.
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

                    // The NoThrow send keeps a reply failure from raising a second exception here.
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

                // Uses NoThrow because this is already the last error path of the callback.
                ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name), p, exception));
            }
        }

        // Called when a User Credentials Changed message is received.
        private void HandleUserCredentialsChangedMessagePacket(object state)
        {
            // Sets the culture again because this method runs on a pool thread, not on the thread
            // that called HandleIncomingPacket.
            ClientSessionManager.SetThreadCulture();

            // A disposed handler, or a delegate cleared after queuing, makes the packet vanish
            // without any reply.
            if (m_session != null && m_userCredentialsChangedHandler != null)
            {
                // State always comes from the queuing call above, so a null result only occurs if
                // the method is invoked with another object.
                UserCredentialsChangedMessagePacket p = state as UserCredentialsChangedMessagePacket;

                if (p != null)
                {
                    try
                    {
                        // Exceptions from the delegate must be caught here, since one escaping a
                        // thread-pool callback terminates the process.
                        m_userCredentialsChangedHandler(p.UserName);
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

                        // Sends the sender an internal server error naming this method.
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
            // Skips sending when the handler is disposed or the session is not connected, rather
            // than failing.
            if (m_session != null && m_session.IsConnected)
            {
                m_session.SendAndForget(p);
            }
        }

        /// <summary>
        /// Same guard as SendAndForget, routed through the session's NoThrow send.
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
