using System;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// The gateway's answer to a site registration: the site's registered products and the
	/// longest delay allowed before reconnecting.
	/// </summary>
	public class RegisterSiteCompleteEventArgs : ResponseTypeEventArgs
	{
		private ProductCollection<RegisteredProduct> m_registeredProducts;
		private TimeSpan m_maxReconnectDelay;

		public RegisterSiteCompleteEventArgs(ResponseType result, Exception error, bool cancelled)
			: base(result, error, cancelled)
		{
		}

		public RegisterSiteCompleteEventArgs(ResponseType result, ProductCollection<RegisteredProduct> registeredProducts, TimeSpan maxReconnectDelay)
			: base(result)
		{
			m_registeredProducts = registeredProducts;
			m_maxReconnectDelay = maxReconnectDelay;
		}

		public ProductCollection<RegisteredProduct> RegisteredProducts
		{
			get { return m_registeredProducts; }
		}

		public TimeSpan MaxReconnectDelay
		{
			get { return m_maxReconnectDelay; }
		}
	}
}
