using Coversant.SoapBox.Base;

namespace SyriRen.Werks.XMPP
{
  public partial class ErrorPacketHelper
  {
    /// <summary>
    /// Sends the error stanza that answers originalPacket with packetException through send.
    /// </summary>
    private static void SendAndForgetErrorPacket(SendPacketDelegate send, ClientSessionManager sessionManager, Packet originalPacket,
                                                 PacketException packetException)
    {
      send(packetException.CreateErrorPacket(originalPacket));
    }
  }
}
