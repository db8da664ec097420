/*
 * Receives three remote-viewing packet types from an XMPP session and hands each one to a delegate
 * that the owner sets. InitializePacketHandlers registers HandleIncomingPacket for all three
 * types. When a packet arrives, that method picks a callback by packet type and queues it on the
 * thread pool, so the session's receive path never waits on the delegate. Each callback runs its
 * delegate and then sends a result packet or an error packet through the ClientSessionManager.
 * Dispose clears the session reference, and after that any queued callback does nothing and no
 * packets are sent.
 */
using System;
using System.Threading;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;

using SyriRen.Logging;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The delegates are set through the properties below. A packet whose delegate is null gets a
	/// feature-not-implemented error back instead of a result.
	/// </summary>
	internal class VideoStreamPacketHandler : IDisposable,
		IWerksXmppPacketHandler
	{
		#region Protected Attributes

		/// <summary>
		/// Set once by Dispose, so the cleanup runs only once whether Dispose or the finalizer
		/// calls it.
		/// </summary>
		protected bool m_disposed = false;

		/// <summary>
		/// Used to send replies. It is null after Dispose, and every callback and both send helpers
		/// check for that before using it.
		/// </summary>
		protected ClientSessionManager m_session;

		/// <summary>
		/// May stay null. Every write to the log is guarded by a null check.
		/// </summary>
		protected ILog m_werksLog;

		/// <summary>
		/// Each delegate is null until it is assigned through its property, and
		/// HandleIncomingPacket treats null as no handler. Each callback checks again, because a
		/// delegate may be cleared after its work item was queued.
		/// </summary>
		protected HandlerDelegates.EndVideoStreamHandlerDelegate m_endVideoStreamHandler = null;
		protected HandlerDelegates.VideoControlHandlerDelegate m_videoControlHandler = null;
		protected HandlerDelegates.VideoRequestHandlerDelegate m_videoRequestHandler = null;

		#endregion

		#region Constructor

		public VideoStreamPacketHandler( ClientSessionManager session ) 
		{
			m_session = session;

			m_werksLog = Logs.OpenNamedLog( "Commander Event Log" );
		}

		/// <summary>
		/// Calls Dispose only if the owner never did.
		/// </summary>
		~VideoStreamPacketHandler() 
		{
			if ( !m_disposed ) 
			{
				Dispose();
			}
		}

		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Only drops the session reference. The handlers registered on the XMPP session stay in
		/// place until UninitializePacketHandlers is called with that session.
		/// </summary>
		public void Dispose() 
		{
			if ( !m_disposed ) 
			{
				m_disposed = true;

				m_session = null;
			}

			GC.SuppressFinalize(this);
		}

		#endregion

		#region IWerksXmppPacketHandler implementation

		/// <summary>
		/// All three packet types go to the same HandleIncomingPacket, which sorts them by type.
		/// Pass the same session to UninitializePacketHandlers to stop delivery.
		/// </summary>
		public void InitializePacketHandlers( Session session ) 
		{
			session.AddHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.AddHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.AddHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
		}
		public void UninitializePacketHandlers( Session session ) 
		{
			session.RemoveHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.RemoveHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.RemoveHandler(typeof(Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));

		}

		#endregion

		#region Public Properties

		public HandlerDelegates.EndVideoStreamHandlerDelegate EndVideoStreamHandler 
		{
			set 
			{
				m_endVideoStreamHandler = value;
			}
			get 
			{
				return m_endVideoStreamHandler;
			}
		}
		public HandlerDelegates.VideoControlHandlerDelegate VideoControlMessageHandler 
		{
			set 
			{
				m_videoControlHandler = value;
			}
			get 
			{
				return m_videoControlHandler;
			}
		}
		public HandlerDelegates.VideoRequestHandlerDelegate VideoRequestHandler 
		{
			set 
			{
				m_videoRequestHandler = value;
			}
			get 
			{
				return m_videoRequestHandler;
			}
		}
		#endregion

		#region Packet Functions

		/// <summary>
		/// Runs on the session's receive thread, and there are three outcomes. If a delegate exists
		/// and the work item is queued, the callback answers later. If there is no delegate, the
		/// sender gets a feature-not-implemented error. If queueing failed, the sender gets an
		/// internal-server-error. Any exception in this method is logged and answered with an
		/// internal-server-error through the NoThrow sender.
		/// </summary>
		private void HandleIncomingPacket( Packet p ) 
		{
			// Applies the culture that ClientSessionManager defines to this thread, so the
			// resource text formatted with CurrentCulture below follows it. Each pool callback
			// repeats this step because it runs on a different thread.
			ClientSessionManager.SetThreadCulture();

			try 
			{
				bool handlerFound = false;
				bool itemQueued = false;

				if ( p is Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket ) 
				{
					Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket endVideoStreamPacket = (p as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket);

					if ( m_endVideoStreamHandler != null ) 
					{
						handlerFound = true;

						// QueueUserWorkItem returns false when the item could not be queued, and
						// that result drives the else-if branch below.
						itemQueued = ThreadPool.QueueUserWorkItem( new WaitCallback( EndVideoStreamCallback ), endVideoStreamPacket );
					}
				}
				else if ( p is Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket ) 
				{
					Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket videoControlMessagePacket = (p as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket);

					if ( m_videoControlHandler != null ) 
					{
						handlerFound = true;

						itemQueued = ThreadPool.QueueUserWorkItem( new WaitCallback( VideoControlMessageCallback ), videoControlMessagePacket );
					}
				}
				else if ( p is Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket ) 
				{
					Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket videoRequestPacket = (p as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket);

					if ( m_videoRequestHandler != null ) 
					{
						handlerFound = true;

						itemQueued = ThreadPool.QueueUserWorkItem( new WaitCallback( VideoRequestGetCallback ), videoRequestPacket );
					}
				}

				// This branch is also reached for a packet of any other type, because handlerFound
				// stays false when none of the three branches matches.
				if ( !handlerFound ) 
				{
					if ( m_werksLog != null ) 
					{
						// The log text uses InvariantCulture, while the reply uses the localized
						// resource formatted with CurrentCulture.
						m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: {0}.{1}: No handler is registered for {2}: {3}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML() ) );
					}

					// This send sits inside the try, so if it throws, the catch below logs the
					// exception and sends a second reply, an internal-server-error.
					ErrorPacketHelper.SendAndForgetErrorPacket( m_session, p, new FeatureNotImplementedPacketException( p, string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.FeatureNotImplementedPacketException_NoHandler_Message, p.GetType().Name ) ) );
				}
				else if ( !itemQueued ) 
				{
					if ( m_werksLog != null ) 
					{
						m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: {0}.{1}: Failed to queue work item to process {2}: {3}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML() ) );
					}

					ErrorPacketHelper.SendAndForgetErrorPacketNoThrow( m_session, p, new InternalServerErrorPacketException( p, string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_FailedToQueueWorkItem_Message, p.GetType().Name ) ) );
				}
			}
			catch ( Exception ex ) 
			{
				if ( m_werksLog != null ) 
				{
					m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML(), ex ) );
				}

				ErrorPacketHelper.SendAndForgetErrorPacketNoThrow( m_session, p, new InternalServerErrorPacketException( string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name ), p, ex, PacketExceptionActionTypeEnum.LogOperation ) );
			}
		}
		/// <summary>
		/// Answers an end-of-stream request. The delegate returns a state and fills out parameters
		/// with a duration and a flag saying whether that duration is valid. Only
		/// StateCodes.Success sends the result with the duration. Any other state gets an
		/// internal-server-error reply instead, so the sender never receives the failing state
		/// code.
		/// </summary>
		private void EndVideoStreamCallback( object state ) 
		{
			ClientSessionManager.SetThreadCulture();

			// If Dispose has run or the delegate was cleared after queueing, the packet is dropped
			// without a reply.
			if ( m_session != null && m_endVideoStreamHandler != null ) 
			{
				// state is the packet that was passed to QueueUserWorkItem. The as-cast gives null
				// for any other object, and a null packet is ignored.
				Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket p = state as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamGetPacket;

				if ( p != null ) 
				{
					try 
					{
						Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamResultResponse response = new Syriren.XMPP.Coversant2007.Packets.RemoteViewing.EndVideoStreamResultResponse( p );

						bool durationValid = false;
						TimeSpan duration = new TimeSpan( 0 );

						response.State = m_endVideoStreamHandler( out durationValid, out duration );

						response.Duration = duration;
						response.DurationValid = durationValid;

						switch ( response.State ) 
						{
							case Syriren.Core.Types.RemoteViewing.StateCodes.Success:
							{
								SendAndForget( response );
								break;
							}
							default:
							{
								ErrorPacketHelper.SendAndForgetErrorPacket( m_session, p, new InternalServerErrorPacketException( Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_UnexpectedError_Message, p, PacketExceptionActionTypeEnum.LogOperation ) );
								break;
							}
						}
					}
					catch ( Exception ex ) 
					{
						if ( m_werksLog != null ) 
						{
							m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML(), ex ) );
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow( m_session, p, new InternalServerErrorPacketException( string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name ), p, ex, PacketExceptionActionTypeEnum.LogOperation ) );
					}
				}
			}
		}
		/// <summary>
		/// Passes every field of the request to the delegate and sends the result with whatever
		/// state the delegate returns, whether it succeeded or not. The delegate's run time is
		/// logged in milliseconds at Debug level.
		/// </summary>
		private void VideoRequestGetCallback( object state ) 
		{
			ClientSessionManager.SetThreadCulture();

			if ( m_session != null && m_videoRequestHandler != null ) 
			{
				Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket p = state as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestGetPacket;

				if ( p != null ) 
				{
					try 
					{
						Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestResultResponse response = new Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoRequestResultResponse( p );

						Stopwatch sw = new Stopwatch();
						sw.Start();
						
						response.State = m_videoRequestHandler( p.StreamName, p.Sources, p.Url, p.TimeLimit, p.DataRate, p.FrameRate, p.RequestIP, p.Stream, p.Width, p.Height );
						
						sw.Stop();
						
						if ( m_werksLog != null ) 
						{
							m_werksLog.Write( LogLevel.Debug, "XMPP", string.Format( CultureInfo.InvariantCulture,  "XMPP Session Manager, {0}, video request handler took {1} ms", MethodBase.GetCurrentMethod().Name, sw.ElapsedMilliseconds ) );
						}

						// Goes through the private helper, which drops the reply without notice
						// when the session is not connected.
						SendAndForget( response );
					}
					catch ( Exception ex ) 
					{
						if ( m_werksLog != null ) 
						{
							m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML(), ex ) );
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow( m_session, p, new InternalServerErrorPacketException( string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name ), p, ex, PacketExceptionActionTypeEnum.LogOperation ) );
					}
				}
			}
		}
		/// <summary>
		/// A control message gets no reply when it succeeds. Only an exception from the delegate
		/// produces an error packet.
		/// </summary>
		private void VideoControlMessageCallback( object state ) 
		{
			ClientSessionManager.SetThreadCulture();

			if ( m_session != null && m_videoControlHandler != null ) 
			{
				Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket p = state as Syriren.XMPP.Coversant2007.Packets.RemoteViewing.VideoControlMessagePacket;

				if ( p != null ) 
				{
					try 
					{
						m_videoControlHandler( p.Control, p.CurrentItem );
					}
					catch ( Exception ex ) 
					{
						if ( m_werksLog != null ) 
						{
							m_werksLog.Write( LogLevel.Error, "XMPP", string.Format( CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, p.GetType().Name, p.GetXML(), ex ) );
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow( m_session, p, new InternalServerErrorPacketException( string.Format( CultureInfo.CurrentCulture, Werks.XMPP.Properties.Resources.InternalServerErrorPacketException_UnexpectedException_Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name ), p, ex, PacketExceptionActionTypeEnum.LogOperation ) );
					}
				}
			}
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Skips the send without any error when the handler has been disposed or the session
		/// reports that it is not connected.
		/// </summary>
		private void SendAndForget( Packet p )
		{
			if ( m_session != null && m_session.IsConnected )
			{
				m_session.SendAndForget( p );
			}
		}
		private void SendAndForgetNoThrow( Packet p ) 
		{
			if ( m_session != null && m_session.IsConnected ) 
			{
				m_session.SendAndForgetNoThrow( p  );
			}
		}

		#endregion
	}
}
