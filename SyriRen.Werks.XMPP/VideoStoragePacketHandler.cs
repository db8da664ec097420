/*
 * Receives deleted-video notices from an XMPP session and passes their file list to a delegate on
 * a thread-pool thread. InitializePacketHandlers registers HandleIncomingPacket for the
 * deleted-videos message type. HandleIncomingPacket checks that the delegate is set and queues
 * HandleDeletedVideosMessagePacket, which calls the delegate with the message's files. Nothing is
 * sent back on success, and only failures produce error packets to the session. Dispose sets
 * m_session to null, after which queued work does nothing, and the delegate must be assigned
 * through DeletedVideosMessagePacketHandler before messages arrive.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;

using SyriRen.Logging;
using SyriRen.Werks.XMPP.Properties;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;

namespace SyriRen.Werks.XMPP
{
	internal class VideoStoragePacketHandler : IDisposable, IWerksXmppPacketHandler
	{
		protected Boolean m_disposed;
		protected ClientSessionManager m_session;
		protected ILog m_werksLog;

		/// <summary>
		/// A null value here makes incoming notices fail with a feature-not-implemented error
		/// instead of being queued.
		/// </summary>
		protected HandlerDelegates.DeletedVideosHandlerDelegate m_deletedVideosHandler;

		public VideoStoragePacketHandler(ClientSessionManager session)
		{
			m_session = session;
			m_werksLog = Logs.OpenNamedLog("Commander Event Log");
		}

		~VideoStoragePacketHandler()
		{
			if (m_disposed == false)
			{
				Dispose();
			}
		}

		/// <summary>
		/// Only drops the session reference. UninitializePacketHandlers must still be called to
		/// unregister from the Session.
		/// </summary>
		public void Dispose()
		{
			if (m_disposed == false)
			{
				m_disposed = true;

				m_session = null;
			}

			GC.SuppressFinalize(this);
		}

		public void InitializePacketHandlers(Session session)
		{
			session.AddHandler(typeof(DeletedVideosMessagePacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
		}

		public void UninitializePacketHandlers(Session session)
		{
			session.RemoveHandler(typeof(DeletedVideosMessagePacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
		}

		public HandlerDelegates.DeletedVideosHandlerDelegate DeletedVideosMessagePacketHandler
		{
			get { return m_deletedVideosHandler; }
			set { m_deletedVideosHandler = value; }
		}

		/// <summary>
		/// Runs on the receiving thread and only queues work. A missing delegate gives a
		/// feature-not-implemented error, a refused work item gives an internal server error, and
		/// an exception gives an internal server error with Close.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void HandleIncomingPacket(Packet p)
		{
			ClientSessionManager.SetThreadCulture();

			try
			{
				// processed means the type matched and the delegate was set, and queued is the
				// thread pool's answer. Both must be true for the notice to reach the delegate.
				Boolean processed = false;
				Boolean queued = false;

				if (p is DeletedVideosMessagePacket)
				{
					DeletedVideosMessagePacket dfm = p as DeletedVideosMessagePacket;

					if (m_deletedVideosHandler != null)
					{
						processed = true;
						queued = ThreadPool.QueueUserWorkItem(HandleDeletedVideosMessagePacket, dfm);
					}
				}

				if (processed == false)
				{
					if (m_werksLog != null)
					{
						m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: {0}.{1}: No handler is registered for {2}: {3}",
							System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
							System.Reflection.MethodBase.GetCurrentMethod().Name,
							p.GetType().Name,
							p.GetXML()));
					}

					// This uses the throwing send, so a failure here is handled by the catch
					// below.
					ErrorPacketHelper.SendAndForgetErrorPacket(m_session, p, new FeatureNotImplementedPacketException(p, String.Format(CultureInfo.CurrentCulture, Resources.FeatureNotImplementedPacketException_NoHandler_Message, p.GetType().Name)));
				}
				else
					if (queued == false)
					{
						if (m_werksLog != null)
						{
							m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: {0}.{1}: Failed to queue work item to process {2}: {3}",
								System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
								System.Reflection.MethodBase.GetCurrentMethod().Name,
								p.GetType().Name,
								p.GetXML()));
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(p, String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_FailedToQueueWorkItem_Message, p.GetType().Name)));
					}
			}
			catch (Exception ex)
			{
				if (m_werksLog != null)
				{
					m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
						System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
						System.Reflection.MethodBase.GetCurrentMethod().Name,
						p.GetType().Name,
						p.GetXML(),
						ex.ToString()));
				}

				ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), p, ex, PacketExceptionActionTypeEnum.Close));
			}
		}

		/// <summary>
		/// Pool-thread worker. It rechecks the session and delegate because either may have changed
		/// since queuing.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void HandleDeletedVideosMessagePacket(Object state)
		{
			ClientSessionManager.SetThreadCulture();

			if (m_session != null &&
				m_deletedVideosHandler != null)
			{
				DeletedVideosMessagePacket dfm = state as DeletedVideosMessagePacket;

				if (dfm != null)
				{
					try
					{
						// The delegate gets only the file list and returns nothing, so no reply is
						// sent for a notice that is handled.
						m_deletedVideosHandler(dfm.Files);
					}
					catch (Exception ex)
					{
						// An exception from the delegate is logged with the message XML and
						// answered with an internal server error that asks the client to close.
						if (m_werksLog != null)
						{
							m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
								System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
								System.Reflection.MethodBase.GetCurrentMethod().Name,
								dfm.GetType().Name,
								dfm.GetXML(),
								ex.ToString()));
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, dfm, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), dfm, ex, PacketExceptionActionTypeEnum.Close));
					}
				}
			}
		}

		private void SendAndForget(Packet p)
		{
			if (m_session != null &&
				m_session.IsConnected)
			{
				m_session.SendAndForget(p);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void SendAndForgetNoThrow(Packet p)
		{
			if (m_session != null &&
				m_session.IsConnected)
			{
				m_session.SendAndForgetNoThrow(p);
			}
		}
	}
}
