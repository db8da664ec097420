using System;

namespace Syriren.Core.Types.XMPP
{
    /// <summary>
    /// Marks a packet property whose value travels in the packet's XML payload.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PacketPayloadAttribute : Attribute
    {
    }
}
