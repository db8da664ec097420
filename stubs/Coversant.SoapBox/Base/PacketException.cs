// Stand-in for the Coversant SoapBox XMPP library: an error about a packet, carrying the XMPP
// stanza error (condition, type, legacy code) that answers it.
using System;
using System.Xml;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core.Message;
using Coversant.SoapBox.Core.Presence;

namespace Coversant.SoapBox.Base
{
    public enum PacketExceptionActionTypeEnum
    {
        KeepConnectionOpen,
        CloseConnection,
        Close,
        ResendPrompt,
        LogOperation,
    }

    public class PacketException : Exception
    {
        public const string StanzaErrorNamespace = "urn:ietf:params:xml:ns:xmpp-stanzas";

        public PacketException(string message, Packet packet, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : this("bad-request", "modify", 400, message, packet, innerException, actionType)
        {
        }

        protected PacketException(string condition, string errorType, int errorCode, string message, Packet packet, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(message, innerException)
        {
            Condition = condition;
            ErrorType = errorType;
            ErrorCode = errorCode;
            Packet = packet;
            ActionType = actionType;
        }

        /// <summary>
        /// The packet the error is about.
        /// </summary>
        public Packet Packet { get; internal set; }

        public PacketExceptionActionTypeEnum ActionType { get; private set; }

        /// <summary>
        /// The stanza error condition, such as "item-not-found".
        /// </summary>
        public string Condition { get; private set; }

        /// <summary>
        /// cancel, continue, modify, auth or wait.
        /// </summary>
        public string ErrorType { get; private set; }

        public int ErrorCode { get; private set; }

        /// <summary>
        /// The error stanza that answers Packet.
        /// </summary>
        public Packet CreateErrorPacket()
        {
            return CreateErrorPacket(Packet);
        }

        /// <summary>
        /// The error stanza that answers original with this error: addressed to its sender, with
        /// its id, and of its kind (iq, message or presence).
        /// </summary>
        public Packet CreateErrorPacket(Packet original)
        {
            Packet error = original is IQPacket ? new IQErrorResponse() : original is AbstractMessagePacket ? new MessageErrorPacket() : (Packet)new ErrorResponse();
            ((IErrorPacket)error).Error = this;
            if (original != null)
            {
                error.To = original.From;
                error.From = original.To;
                error.ID = original.ID;
            }
            return error;
        }

        internal void WriteError(XmlElement stanza)
        {
            XmlElement error = stanza.OwnerDocument.CreateElement("error");
            error.SetAttribute("type", ErrorType);
            error.SetAttribute("code", ErrorCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
            error.AppendChild(stanza.OwnerDocument.CreateElement(Condition, StanzaErrorNamespace));
            if (!String.IsNullOrEmpty(Message))
            {
                error.SetElementText("text", Message, StanzaErrorNamespace);
            }
            stanza.AppendChild(error);
        }

        /// <summary>
        /// The exception for the error element of stanza, of the class that raises its condition.
        /// </summary>
        internal static PacketException ReadError(XmlElement stanza, Packet packet)
        {
            XmlElement error = stanza["error"];
            string condition = "undefined-condition", text = null;
            foreach (XmlNode child in error == null ? stanza.ChildNodes : error.ChildNodes)
            {
                if (child.NamespaceURI == StanzaErrorNamespace && child.LocalName != "text")
                {
                    condition = child.LocalName;
                }
            }
            text = error == null ? null : XMLNodeUtilities.GetNodeText(error["text", StanzaErrorNamespace], condition);
            const PacketExceptionActionTypeEnum keep = PacketExceptionActionTypeEnum.KeepConnectionOpen;
            switch (condition)
            {
                case "feature-not-implemented": return new FeatureNotImplementedPacketException(text, packet, keep);
                case "internal-server-error": return new InternalServerErrorPacketException(text, packet, keep);
                case "item-not-found": return new ItemNotFoundPacketException(text, packet, keep);
                case "not-acceptable": return new NotAcceptablePacketException(text, packet, keep);
                case "unexpected-request": return new UnexpectedRequestPacketException(text, packet, keep);
                default:
                    int code;
                    Int32.TryParse(error == null ? null : error.GetAttribute("code"), out code);
                    return new PacketException(condition, error == null ? "cancel" : error.GetAttribute("type"), code, text, packet, null, keep);
            }
        }
    }

    /// <summary>
    /// An error stanza (iq, message or presence of type error).
    /// </summary>
    public interface IErrorPacket
    {
        PacketException Error { get; set; }
    }

    public class FeatureNotImplementedPacketException : PacketException
    {
        public FeatureNotImplementedPacketException(Packet packet, string message)
            : this(message, packet, PacketExceptionActionTypeEnum.KeepConnectionOpen)
        {
        }

        public FeatureNotImplementedPacketException(string message, Packet packet, PacketExceptionActionTypeEnum actionType)
            : base("feature-not-implemented", "cancel", 501, message, packet, null, actionType)
        {
        }
    }

    public class InternalServerErrorPacketException : PacketException
    {
        public InternalServerErrorPacketException(Packet packet, string message)
            : this(message, packet, PacketExceptionActionTypeEnum.KeepConnectionOpen)
        {
        }

        public InternalServerErrorPacketException(string message, Packet packet, PacketExceptionActionTypeEnum actionType)
            : this(message, packet, null, actionType)
        {
        }

        public InternalServerErrorPacketException(string message, Packet packet, Exception innerException)
            : this(message, packet, innerException, PacketExceptionActionTypeEnum.KeepConnectionOpen)
        {
        }

        public InternalServerErrorPacketException(string message, Packet packet, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base("internal-server-error", "wait", 500, message, packet, innerException, actionType)
        {
        }
    }

    public class ItemNotFoundPacketException : PacketException
    {
        public ItemNotFoundPacketException(string message, Packet packet, PacketExceptionActionTypeEnum actionType)
            : base("item-not-found", "cancel", 404, message, packet, null, actionType)
        {
        }
    }

    public class NotAcceptablePacketException : PacketException
    {
        public NotAcceptablePacketException(string message, Packet packet, PacketExceptionActionTypeEnum actionType)
            : base("not-acceptable", "modify", 406, message, packet, null, actionType)
        {
        }
    }

    /// <summary>
    /// Raised by a packet whose XML is not the request it reads.
    /// </summary>
    public class UnexpectedRequestPacketException : PacketException
    {
        public UnexpectedRequestPacketException(string message)
            : this(message, null, PacketExceptionActionTypeEnum.KeepConnectionOpen)
        {
        }

        public UnexpectedRequestPacketException(string message, Packet packet, PacketExceptionActionTypeEnum actionType)
            : base("unexpected-request", "wait", 400, message, packet, null, actionType)
        {
        }
    }
}
