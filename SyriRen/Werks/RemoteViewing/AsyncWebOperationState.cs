/*
 * Downloads an online data response body into a byte array through chained asynchronous reads and
 * reports the outcome to a client callback. GotResponse expects the result of the request's
 * begin-get-response operation; it checks the status and length, sizes a buffer and starts the
 * first read. GotStreamBytes handles each completed read and starts the next until a zero-byte
 * read, then checks the total. On success it runs the got-bytes callback and then the client
 * callback with a null error. Failures are logged and passed to the client callback as a
 * ModelException unless the operation was cancelled, and the state disposes itself on every exit
 * except a pending read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RemoteViewing
{
	public class AsyncWebOperationState<T> : BaseCancellableAsyncResult<T>
	{
		/// <summary>
		/// The first buffer holds at most this many bytes; larger bodies grow it by doubling in
		/// NextReadCount instead of allocating the whole length up front.
		/// </summary>
		private const int InitialBufferSize = 81920;

		private readonly IOnlineDataRequest m_request;

		private readonly T m_clientData;

		private readonly Action<T, Exception> m_clientCallback;

		private readonly Action<AsyncWebOperationState<T>> m_gotBytesCallback;

		private IOnlineDataResponse m_response;

		private Stream m_responseStream;

		private byte[] m_responseBytes;

		/// <summary>
		/// Bytes still expected; together with m_responseBytesRead it always sums to the declared
		/// content length.
		/// </summary>
		private int m_responseBytesToRead;

		private int m_responseBytesRead;

		public IOnlineDataRequest Request
		{
			get
			{
				return m_request;
			}
		}

		public Action<T, Exception> ClientCallback
		{
			get
			{
				return m_clientCallback;
			}
		}

		public T ClientData
		{
			get
			{
				return m_clientData;
			}
		}

		public Action<AsyncWebOperationState<T>> GotBytesCallback
		{
			get
			{
				return m_gotBytesCallback;
			}
		}

		public byte[] StreamBytes
		{
			get
			{
				return m_responseBytes;
			}
		}

		public Stream Stream
		{
			get
			{
				return m_responseStream;
			}
		}

		public AsyncWebOperationState(IOnlineDataRequest serviceRequest, T clientData, Action<T, Exception> clientCallback, Action<AsyncWebOperationState<T>> gotBytesCallback)
		{
			m_request = serviceRequest;
			m_clientData = clientData;
			m_clientCallback = clientCallback;
			m_gotBytesCallback = gotBytesCallback;
			// Exposes the client data as the async result's state object.
			base.AsyncState = clientData;
		}

		public void GotResponse(IAsyncResult result)
		{
			try
			{
				m_response = m_request.EndGetResponse(result);
				// A cancellation that arrived while waiting stops here without calling the client
				// and releases the response.
				if (base.IsCanceled)
				{
					this.TryDispose();
					return;
				}
				// A non-OK status throws into the catch below, so the client receives a
				// ModelException.
				if (!m_response.AcceptStatusCode(HttpStatusCode.OK))
				{
					throw new Exception("Failed to GetAllSitesStatus with code: {0}".FormatAsInvariant(m_response.GetStatusCode<HttpStatusCode>()));
				}
				long contentLength = m_response.ContentLength;
				// A negative length or one beyond int.MaxValue cannot size an int-indexed array,
				// so it is rejected.
				if (contentLength < 0 || contentLength > int.MaxValue)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invalid response content length {0}", contentLength));
				}
				m_responseBytesToRead = (int)contentLength;
				// For a 200000-byte body the buffer starts at 81920 bytes; for an empty body it
				// starts empty.
				m_responseBytes = new byte[Math.Min(m_responseBytesToRead, InitialBufferSize)];
				m_responseBytesRead = 0;
				m_responseStream = m_response.GetResponseStream();
				int count = NextReadCount();
				m_responseStream.BeginRead(StreamBytes, m_responseBytesRead, count, GotStreamBytes, this);
			}
			catch (Exception ex)
			{
				SyriRen.Logging.FormatInvariantLogger.WriteInvariant(G.WerksEventLog, SyriRen.Logging.LogLevel.Info, "Async getting response failed for {0}: {1}", m_request, ex);
				if (!base.IsCanceled)
				{
					string message = Properties.Resources.Settings_Error_Load;
					WebException webException = ex as WebException;
					// Only an HTTP 401 protocol error swaps in the changed-credentials message;
					// every other failure uses the generic load error.
					if (webException != null && webException.Status == WebExceptionStatus.ProtocolError)
					{
						HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
						if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
						{
							message = Properties.Resources.AccountCredentialsChanged;
						}
					}
					m_clientCallback(m_clientData, new ModelException("Attempt to get response failed!", message, ex));
				}
				this.TryDispose();
			}
		}

		private void GotStreamBytes(IAsyncResult result)
		{
			// Only a read that returned bytes and queued the next read clears this, which keeps
			// the buffer and stream alive while that read is pending.
			bool disposeWhenDone = true;
			try
			{
				int bytesRead = m_responseStream.EndRead(result);
				if (base.IsCanceled)
				{
					return;
				}
				if (bytesRead > 0)
				{
					disposeWhenDone = false;
					m_responseBytesRead += bytesRead;
					m_responseBytesToRead -= bytesRead;
					int count = NextReadCount();
					m_responseStream.BeginRead(StreamBytes, m_responseBytesRead, count, GotStreamBytes, this);
					return;
				}
				// A zero-byte read ends the stream, so the body counts as complete only if every
				// declared byte arrived and the buffer is filled exactly.
				if (m_responseBytesToRead != 0 || m_responseBytesRead != m_responseBytes.Length)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Expected {0} bytes, but read {1} bytes", (long)m_responseBytesRead + m_responseBytesToRead, m_responseBytesRead));
				}
				// Runs before the finally block disposes the state, so this callback can still use
				// StreamBytes.
				m_gotBytesCallback(this);
				if (!base.IsCanceled)
				{
					m_clientCallback(m_clientData, null);
				}
				base.IsCompleted = true;
			}
			catch (Exception ex)
			{
				FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Info, "Async getting response data failed for {0}: {1}", m_request, ex);
				if (!base.IsCanceled)
				{
					string message = Properties.Resources.Settings_Error_Load;
					WebException webException = ex as WebException;
					if (webException != null && webException.Status == WebExceptionStatus.ProtocolError)
					{
						HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
						if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
						{
							message = Properties.Resources.AccountCredentialsChanged;
						}
					}
					m_clientCallback(m_clientData, new ModelException("Attempt to get response's content failed!", message, ex));
				}
			}
			finally
			{
				if (disposeWhenDone)
				{
					Dispose();
				}
			}
		}

		private int NextReadCount()
		{
			if (m_responseBytesToRead > 0 && m_responseBytesRead >= m_responseBytes.Length)
			{
				// When the buffer is full it doubles, capped at the declared total: 81920 becomes
				// min(163840, 200000) = 163840, then 200000. Max with 1 lets an empty buffer grow.
				long newSize = Math.Min(Math.Max((long)m_responseBytes.Length * 2, 1L), (long)m_responseBytesRead + m_responseBytesToRead);
				Array.Resize(ref m_responseBytes, (int)newSize);
			}
			// Reads no more than the remaining bytes or the free space, whichever is smaller.
			return Math.Min(m_responseBytesToRead, m_responseBytes.Length - m_responseBytesRead);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_responseStream.TryDispose();
				m_responseStream = null;
				m_response.TryDispose();
				m_response = null;
				if (m_responseBytes != null)
				{
					Array.Resize(ref m_responseBytes, 0);
					m_responseBytes = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
