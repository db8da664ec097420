// Stand-in for the Coversant SoapBox XMPP library: marks a packet class for the packet factory.
using System;

namespace Coversant.SoapBox.Core
{
    /// <summary>
    /// Registers the packet class, when AssemblyPacketScanner scans its assembly, among the
    /// packets the factory tries for stanzas of the given generic kind (GenericIQGetPacket,
    /// IQResultResponse, NormalMessagePacket ...).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AsynchronousPacketAttribute : Attribute
    {
        public AsynchronousPacketAttribute(Type packetType)
        {
            PacketType = packetType;
        }

        public Type PacketType { get; private set; }
    }
}
