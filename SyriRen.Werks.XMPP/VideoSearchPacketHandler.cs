/*
 * Receives video-search requests from an XMPP session, runs each one on a thread-pool thread
 * through a delegate supplied by the owner, and replies with either a result packet or an error
 * packet. InitializePacketHandlers registers HandleIncomingPacket for the cameras and query
 * request types. HandleIncomingPacket checks that the matching delegate is set and queues the
 * matching callback. The callback builds a result packet from the request, lets the delegate fill
 * its collections, and maps the returned status to a reply. m_session and the delegate fields are
 * shared between the receiving thread and pool threads, and the delegates must be assigned before
 * requests arrive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;

using SyriRen.Logging;
using Syriren.Core.Types;
using Syriren.Core.Types.VideoSearch;
using SyriRen.Werks.XMPP.Properties;
using Syriren.XMPP.Coversant2007.Packets.RemoteViewing;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// Handles two request types. The owner assigns delegates through the properties, and the
	/// handler adapts packets to and from those delegate calls.
	/// </summary>
	public class VideoSearchPacketHandler : IDisposable, IWerksXmppPacketHandler
	{
		/// <summary>
		/// Set once by Dispose. It lets the finalizer skip a second Dispose.
		/// </summary>
		protected Boolean m_disposed;
		/// <summary>
		/// Replies and error packets go through this session. Dispose sets it to null, after which
		/// the callbacks do nothing and SendAndForget sends nothing.
		/// </summary>
		protected ClientSessionManager m_session;
		protected ILog m_werksLog;

		/// <summary>
		/// A null delegate means no handler. HandleIncomingPacket tests it on the receiving thread
		/// and the callback tests it again on the pool thread, so a delegate cleared in between
		/// leaves the callback returning without sending anything.
		/// </summary>
		protected HandlerDelegates.VideoSearchCamerasHandlerDelegate m_videoSearchCamerasHandler;
		protected HandlerDelegates.VideoSearchFieldsHandlerDelegate m_videoSearchFieldsHandler;
		protected HandlerDelegates.VideoSearchQueryHandlerDelegate m_videoSearchQueryHandler;

		public VideoSearchPacketHandler(ClientSessionManager session)
		{
			m_session = session;
			m_werksLog = Logs.OpenNamedLog("Commander Event Log");
		}

		~VideoSearchPacketHandler()
		{
			if (m_disposed == false)
			{
				Dispose();
			}
		}

		/// <summary>
		/// Only drops the session reference. Handlers registered on a Session stay registered until
		/// UninitializePacketHandlers is called with it.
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
			// Both request types go to the same method, which picks the branch by the packet's
			// runtime type.
			session.AddHandler(typeof(VideoSearchCamerasGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.AddHandler(typeof(VideoSearchQueryGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
		}

		public void UninitializePacketHandlers(Session session)
		{
			session.RemoveHandler(typeof(VideoSearchCamerasGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
			session.RemoveHandler(typeof(VideoSearchQueryGetPacket), new PacketFactory.PacketReceivedDelegate(HandleIncomingPacket));
		}

		/// <summary>
		/// The setters are plain assignments. A value set here is read by pool threads the next
		/// time a request is handled.
		/// </summary>
		public HandlerDelegates.VideoSearchCamerasHandlerDelegate VideoSearchCamerasHandler
		{
			get { return m_videoSearchCamerasHandler; }
			set { m_videoSearchCamerasHandler = value; }
		}

		public HandlerDelegates.VideoSearchFieldsHandlerDelegate VideoSearchFieldsHandler
		{
			get { return m_videoSearchFieldsHandler; }
			set { m_videoSearchFieldsHandler = value; }
		}

		public HandlerDelegates.VideoSearchQueryHandlerDelegate VideoSearchQueryHandler
		{
			get { return m_videoSearchQueryHandler; }
			set { m_videoSearchQueryHandler = value; }
		}

		/// <summary>
		/// Runs on the thread that delivers the packet and only decides and queues, so the delegate
		/// work happens off that thread. If no delegate matches, it sends a feature-not-implemented
		/// error. If queuing fails, it sends an internal server error. Any exception here sends an
		/// internal server error that asks the client to close.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void HandleIncomingPacket(Packet p)
		{
			// Sets the thread culture before any CurrentCulture-formatted resource message below
			// is built.
			ClientSessionManager.SetThreadCulture();
			
			try
			{
				// processed is true only when the packet type matched and its delegate was set,
				// and queued holds QueueUserWorkItem's result. For example, a cameras request with
				// a null cameras delegate leaves processed false and produces the
				// feature-not-implemented error.
				Boolean processed = false;
				Boolean queued = false;

				if (p is VideoSearchCamerasGetPacket)
				{
					VideoSearchCamerasGetPacket csGet = p as VideoSearchCamerasGetPacket;

					if (m_videoSearchCamerasHandler != null)
					{
						processed = true;
						queued = ThreadPool.QueueUserWorkItem(CamerasGetHandlerCallback, csGet);
					}
				}
				else
					if (p is VideoSearchQueryGetPacket)
					{
						VideoSearchQueryGetPacket qGet = p as VideoSearchQueryGetPacket;

						if (m_videoSearchQueryHandler != null)
						{
							processed = true;
							queued = ThreadPool.QueueUserWorkItem(QueryGetHandlerCallback, qGet);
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

					// This uses the throwing variant, so a failed send lands in the catch below,
					// which reports it with the no-throw variant instead.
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

					// This branch is reached only when a delegate existed but the thread pool
					// refused the work item.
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

				// The Close action asks the client to end the exchange. The no-throw send keeps a
				// second failure from escaping this handler.
				ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, p, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), p, ex, PacketExceptionActionTypeEnum.Close));
			}
		}

		/// <summary>
		/// Pool-thread worker for a cameras request. It rechecks the session and delegate because
		/// Dispose or a property setter may have changed them after the item was queued.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void CamerasGetHandlerCallback(Object state)
		{
			ClientSessionManager.SetThreadCulture();

			if (m_session != null &&
				m_videoSearchCamerasHandler != null)
			{
				VideoSearchCamerasGetPacket csGet = state as VideoSearchCamerasGetPacket;

				if (csGet != null)
				{
					try
					{
						// The result packet is built from the request before the delegate call so
						// that the delegate can fill its Cameras collection directly.
						VideoSearchCamerasResultPacket csResult = new VideoSearchCamerasResultPacket(csGet);

						Int32 iLatestVideoRequestCount = csGet.LatestVideoRequestCount;
						List<MacAddress> requestedCameras = csGet.RequestedCameras;
						VideoSearchCameraCollection foundCameras = csResult.Cameras;

						// The delegate gets the latest-video count, the requested MAC addresses
						// and the result collection, and returns a status that picks the reply
						// below.
						VideoSearchCamerasResult searchResult = m_videoSearchCamerasHandler(iLatestVideoRequestCount, requestedCameras, ref foundCameras);

						switch (searchResult)
						{
							// Both statuses send the result packet as the delegate left it.
							case VideoSearchCamerasResult.Success:
							case VideoSearchCamerasResult.NoSearchableCamerasFound:
								SendAndForget(csResult);
								break;

							case VideoSearchCamerasResult.CameraWithMacAddressNotFound:
								// The fallback text stays when the requested list is null.
								// Otherwise the count picks the text: 0 uses the zero message, 1
								// formats that one address, and for example three addresses are
								// converted to strings, joined with the join resource string and
								// passed as a single argument.
								String messageString = Resources.VideoSearchResult_CameraWithMacAddressNotFound_Fallback_Message;

								if (requestedCameras != null)
								{
									switch (requestedCameras.Count)
									{
										case 0:
											messageString = Resources.VideoSearchResult_CameraWithMacAddressNotFound_ZeroRequested_Message;
											break;

										case 1:
											messageString = String.Format(CultureInfo.CurrentCulture, Resources.VideoSearchResult_CameraWithMacAddressNotFound_OneRequested_Message, requestedCameras[0]);
											break;

										default:
											messageString = String.Format(CultureInfo.CurrentCulture, Resources.VideoSearchResult_CameraWithMacAddressNotFound_MultipleRequested_Message, String.Join(Resources.VideoSearchResult_CameraWithMacAddressNotFound_JoinString_Message, requestedCameras.ConvertAll(a => Convert.ToString(a)).ToArray()));
											break;

									}
								}

								// Item-not-found uses ResendPrompt, unlike the internal errors,
								// which use Close.
								ErrorPacketHelper.SendAndForgetErrorPacket(m_session, csGet, new ItemNotFoundPacketException(messageString, csGet, PacketExceptionActionTypeEnum.ResendPrompt));
								break;

							default:
								// Any other status is reported as an internal server error that
								// closes the exchange.
								ErrorPacketHelper.SendAndForgetErrorPacket(m_session, csGet, new InternalServerErrorPacketException(Resources.InternalServerErrorPacketException_UnexpectedError_Message, csGet, PacketExceptionActionTypeEnum.Close));
								break;
						}
					}
					catch (Exception ex2)
					{
						// Exceptions from the delegate or from a throwing send end up here, are
						// logged with the request XML, and are answered with the no-throw variant.
						if (m_werksLog != null)
						{
							m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
								System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
								System.Reflection.MethodBase.GetCurrentMethod().Name,
								csGet.GetType().Name,
								csGet.GetXML(),
								ex2.ToString()));
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, csGet, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), csGet, ex2, PacketExceptionActionTypeEnum.Close));
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Open API; Future-proofing")]
		private void FieldsGetHandlerCallback(Object state)
		{
			ClientSessionManager.SetThreadCulture();
		}

		/// <summary>
		/// Pool-thread worker for a query request. The request's result set, result fields and
		/// criteria are passed in, and the response packet's result set, result fields and items
		/// are passed by ref for the delegate to fill.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Standard practice for asynchronous users of this token pattern; Consistency")]
		private void QueryGetHandlerCallback(Object state)
		{
			ClientSessionManager.SetThreadCulture();

			if (m_session != null &&
				m_videoSearchQueryHandler != null)
			{
				VideoSearchQueryGetPacket qGet = state as VideoSearchQueryGetPacket;

				if (qGet != null)
				{
					try
					{
						VideoSearchQueryResultPacket csResult = new VideoSearchQueryResultPacket(qGet);

						VideoSearchResultSet reqResultSet = qGet.ResultSet;
						VideoSearchFieldCollection<VideoSearchField> reqResultFields = qGet.ResultFields;
						VideoSearchFieldCollection<VideoSearchDataField> reqCriteriaFields = qGet.CriteriaFields;

						VideoSearchResultSet rspResultSet = csResult.ResultSet;
						VideoSearchFieldCollection<VideoSearchDataField> rspResultFields = csResult.ResultFields;
						VideoSearchResultItemCollection rspResultItems = csResult.ResultItems;

						VideoSearchQueryResult searchResult = m_videoSearchQueryHandler(reqResultSet, reqResultFields, reqCriteriaFields, ref rspResultSet, ref rspResultFields, ref rspResultItems);

						switch (searchResult)
						{
							case VideoSearchQueryResult.Success:
								// Only Success sends the result packet. Every other status becomes
								// an error reply.
								SendAndForget(csResult);
								break;

							case VideoSearchQueryResult.CameraWithMacAddressNotFound:
								String messageString = Resources.VideoSearchResult_CameraWithMacAddressNotFound_Fallback_Message;

								// The camera criterion supplies the addresses for the message. A
								// null field keeps the fallback text.
								VideoSearchDataField macAddressField = reqCriteriaFields[FieldName.Camera];

								if (macAddressField != null)
								{
									switch (macAddressField.Values.Count)
									{
										case 0:
											messageString = Resources.VideoSearchResult_CameraWithMacAddressNotFound_ZeroRequested_Message;
											break;

										case 1:
											messageString = String.Format(CultureInfo.CurrentCulture, Resources.VideoSearchResult_CameraWithMacAddressNotFound_OneRequested_Message, macAddressField.Values[0]);
											break;

										default:
											// With two or more values, they are joined with the
											// join resource string into one format argument.
											messageString = String.Format(CultureInfo.CurrentCulture, Resources.VideoSearchResult_CameraWithMacAddressNotFound_MultipleRequested_Message, String.Join(Resources.VideoSearchResult_CameraWithMacAddressNotFound_JoinString_Message, macAddressField.Values.ToArray()));
											break;
									}
								}

								ErrorPacketHelper.SendAndForgetErrorPacket(m_session, qGet, new ItemNotFoundPacketException(messageString, qGet, PacketExceptionActionTypeEnum.ResendPrompt));
								break;

							case VideoSearchQueryResult.UnexpectedError:
							// An explicit UnexpectedError and any status not listed are both
							// answered with an internal server error and Close.
							default:
								ErrorPacketHelper.SendAndForgetErrorPacket(m_session, qGet, new InternalServerErrorPacketException(Resources.InternalServerErrorPacketException_UnexpectedError_Message, qGet, PacketExceptionActionTypeEnum.Close));
								break;
						}
					}
					catch (Exception ex2)
					{
						if (m_werksLog != null)
						{
							m_werksLog.Write(LogLevel.Error, "XMPP", String.Format(CultureInfo.InvariantCulture, "XMPP Session Manager: Unexpected exception in {0}.{1} for {2}, {3}:\r\n{4}",
								System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
								System.Reflection.MethodBase.GetCurrentMethod().Name,
								qGet.GetType().Name,
								qGet.GetXML(),
								ex2.ToString()));
						}

						ErrorPacketHelper.SendAndForgetErrorPacketNoThrow(m_session, qGet, new InternalServerErrorPacketException(String.Format(CultureInfo.CurrentCulture, Resources.InternalServerErrorPacketException_UnexpectedException_Message, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name), qGet, ex2, PacketExceptionActionTypeEnum.Close));
					}
				}
			}
		}

		/// <summary>
		/// Sends only when the session is still set and connected. A result produced after Dispose
		/// or a disconnect is discarded without error.
		/// </summary>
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
