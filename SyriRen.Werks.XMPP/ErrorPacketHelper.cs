/*
 * Offers two ways to answer a packet with an error. Each picks either the session's throwing or
 * its non-throwing send method as a delegate and passes it, with the other arguments, to the
 * four-argument SendAndForgetErrorPacket.
 */
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;

namespace SyriRen.Werks.XMPP
{
  public partial class ErrorPacketHelper
  {
    /// <summary>
    /// Matches both session send methods, so either one can be bound.
    /// </summary>
    private delegate void SendPacketDelegate(Packet p);

    public static void SendAndForgetErrorPacket(ClientSessionManager sessionManager, Packet originalPacket,
                                                PacketException packetException)
    {
      SendAndForgetErrorPacket(new SendPacketDelegate(sessionManager.SendAndForget), sessionManager, originalPacket, packetException);
    }

    public static void SendAndForgetErrorPacketNoThrow(ClientSessionManager sessionManager, Packet originalPacket,
                                                       PacketException packetException)
    {
      SendAndForgetErrorPacket(new SendPacketDelegate(sessionManager.SendAndForgetNoThrow), sessionManager, originalPacket, packetException);
    }
  }
}
