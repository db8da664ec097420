using System;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The XMPP stream closed or the connection check failed; CloseReason says why.
	/// </summary>
	public class SessionStreamClosedEventArgs : EventArgs
	{
		private ResponseType m_closeReason;

		public SessionStreamClosedEventArgs()
			: this(ResponseType.NotConnectedToServer)
		{
		}

		public SessionStreamClosedEventArgs(ResponseType closeReason)
		{
			m_closeReason = closeReason;
		}

		public ResponseType CloseReason
		{
			get { return m_closeReason; }
		}
	}
}
