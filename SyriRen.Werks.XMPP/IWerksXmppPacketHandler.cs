/*
 * Lets a packet handler attach its handlers to a session and detach them later.
 */
using Coversant.SoapBox.Core;

namespace SyriRen.Werks.XMPP
{
	public interface IWerksXmppPacketHandler
	{
		void InitializePacketHandlers( Session session );

		void UninitializePacketHandlers( Session session );
	}
}
