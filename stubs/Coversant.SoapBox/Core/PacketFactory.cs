// Stand-in for the Coversant SoapBox XMPP library: turns incoming XML into packets of the
// registered classes and hands them to the handlers added per packet type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core.Message;
using Coversant.SoapBox.Core.Presence;

namespace Coversant.SoapBox.Core
{
    public class PacketFactory
    {
        public delegate void PacketReceivedDelegate(Packet p);

        /// <summary>
        /// The generic kind of each stanza; registered packets are tried within their kind.
        /// </summary>
        private static readonly Packet[] s_kinds =
        {
            new GenericIQGetPacket(), new GenericIQSetPacket(), new IQResultResponse(), new IQErrorResponse(),
            new MessageErrorPacket(), new NormalMessagePacket(), new AvailableRequest(), new UnavailableRequest(),
            new ProbeRequest(), new SubscribeRequest(), new SubscribedResponse(), new UnsubscribeRequest(),
            new UnsubscribedResponse(), new ErrorResponse(),
        };

        private readonly Dictionary<Type, List<Packet>> m_trees = new Dictionary<Type, List<Packet>>();
        private readonly Dictionary<Type, PacketReceivedDelegate> m_handlers = new Dictionary<Type, PacketReceivedDelegate>();

        public void AddHandler(Type packetType, PacketReceivedDelegate handler)
        {
            lock (m_handlers)
            {
                PacketReceivedDelegate existing;
                m_handlers.TryGetValue(packetType, out existing);
                m_handlers[packetType] = existing + handler;
            }
        }

        public void RemoveHandler(Type packetType, PacketReceivedDelegate handler)
        {
            lock (m_handlers)
            {
                PacketReceivedDelegate existing;
                if (m_handlers.TryGetValue(packetType, out existing))
                {
                    m_handlers[packetType] = existing - handler;
                }
            }
        }

        /// <summary>
        /// Registers packetType among the packets tried for stanzas of kind; the most derived
        /// classes are tried first. A type registered twice is kept once.
        /// </summary>
        public void AddPacketType(Type kind, Type packetType)
        {
            lock (m_trees)
            {
                List<Packet> tree;
                if (!m_trees.TryGetValue(kind, out tree))
                {
                    m_trees[kind] = tree = new List<Packet>();
                }
                if (!tree.Any(p => p.GetType() == packetType))
                {
                    tree.Add((Packet)Activator.CreateInstance(packetType));
                    tree.Sort((a, b) => Depth(b.GetType()) - Depth(a.GetType()));
                }
            }
        }

        /// <summary>
        /// The packet for xml, read through its SetProperties: the first registered packet of the
        /// stanza's kind whose MatchesXML accepts it, else the generic kind itself; null when xml
        /// is no stanza. A packet that cannot read the XML raises a PacketException about it.
        /// </summary>
        public Packet CreatePacket(XmlDocument xml)
        {
            Packet kind = s_kinds.FirstOrDefault(k => k.MatchesXML(xml));
            if (kind == null)
            {
                return null;
            }
            Packet match;
            lock (m_trees)
            {
                List<Packet> tree;
                match = m_trees.TryGetValue(kind.GetType(), out tree) ? tree.FirstOrDefault(p => p.MatchesXML(xml)) : null;
            }
            return Read((match ?? kind).CreateInstance(), xml);
        }

        /// <summary>
        /// Creates the packet for xml and hands it to the handlers of its type, or of its nearest
        /// base type that has handlers. A request (iq get or set) is answered through Reply with
        /// an error when it cannot be read (the PacketException it raised) or nothing handles it.
        /// </summary>
        public void Receive(XmlDocument xml)
        {
            Packet packet;
            try
            {
                packet = CreatePacket(xml);
            }
            catch (PacketException e)
            {
                if (!(e.Packet is IQGetPacket || e.Packet is IQSetPacket))
                {
                    throw;
                }
                Reply(e.CreateErrorPacket());
                return;
            }
            PacketReceivedDelegate handler = null;
            for (Type type = packet == null ? null : packet.GetType(); type != null && handler == null; type = type.BaseType)
            {
                lock (m_handlers)
                {
                    m_handlers.TryGetValue(type, out handler);
                }
            }
            if (handler != null)
            {
                handler(packet);
            }
            else if (packet is IQGetPacket || packet is IQSetPacket)
            {
                Reply(new FeatureNotImplementedPacketException(packet, "No handler for this request.").CreateErrorPacket());
            }
        }

        /// <summary>
        /// Sends an answer the factory makes by itself; the session puts it on the wire.
        /// </summary>
        protected virtual void Reply(Packet answer)
        {
        }

        /// <summary>
        /// Reads the packet a reply to request: as request's result type when the reply is an iq
        /// result. An error reply raises its PacketException.
        /// </summary>
        internal Packet CreateReply(Packet request, XmlDocument xml)
        {
            IQPacket iq = request as IQPacket;
            Packet reply = iq != null && iq.ResultType != null && xml.DocumentElement.GetAttribute("type") == "result"
                ? Read((Packet)Activator.CreateInstance(iq.ResultType), xml)
                : CreatePacket(xml);
            IErrorPacket error = reply as IErrorPacket;
            if (error != null)
            {
                error.Error.Packet = request;
                throw error.Error;
            }
            return reply;
        }

        private static Packet Read(Packet packet, XmlDocument xml)
        {
            try
            {
                packet.SetProperties(xml);
                return packet;
            }
            catch (Exception e)
            {
                PacketException packetException = e as PacketException ?? new PacketException(e.Message, packet, e, PacketExceptionActionTypeEnum.KeepConnectionOpen);
                if (packetException.Packet == null)
                {
                    packetException.Packet = packet;
                }
                throw packetException;
            }
        }

        private static int Depth(Type type)
        {
            return type == null ? 0 : 1 + Depth(type.BaseType);
        }
    }

    public static class AssemblyPacketScanner
    {
        /// <summary>
        /// Registers with factory every packet class of assembly marked AsynchronousPacket, under
        /// the generic kind the attribute names.
        /// </summary>
        public static void BuildPriorityTrees(Assembly assembly, PacketFactory factory)
        {
            foreach (Type type in assembly.GetTypes())
            {
                AsynchronousPacketAttribute attribute = (AsynchronousPacketAttribute)Attribute.GetCustomAttribute(type, typeof(AsynchronousPacketAttribute), false);
                if (attribute != null && !type.IsAbstract && typeof(Packet).IsAssignableFrom(type))
                {
                    factory.AddPacketType(attribute.PacketType, type);
                }
            }
        }
    }
}
