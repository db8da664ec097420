using System;
using System.ComponentModel;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The outcome of a request to the XMPP server or gateway, with the exception that ended it,
	/// if any.
	/// </summary>
	public class ResponseTypeEventArgs : AsyncCompletedEventArgs
	{
		private ResponseType m_result;

		public ResponseTypeEventArgs(ResponseType result)
			: this(result, null, false)
		{
		}

		public ResponseTypeEventArgs(ResponseType result, Exception error, bool cancelled)
			: base(error, cancelled, null)
		{
			m_result = result;
		}

		public ResponseType Result
		{
			get { return m_result; }
		}
	}
}
