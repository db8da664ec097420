// Stand-in for the Coversant SoapBox XMPP library: iq stanzas. A request (get or set) names the
// packet type its result is read as; a result answers the request with the same id.
using System;
using System.Xml;
using Coversant.SoapBox.Base;

namespace Coversant.SoapBox.Core.IQ
{
    /// <summary>
    /// An iq of one type whose payload is the element QueryElementName in QueryNamespace; the
    /// generic packets (no query element) match any iq of their type.
    /// </summary>
    public abstract class IQPacket : Packet
    {
        protected IQPacket(string iqType, string queryNamespace, string queryElementName, Type resultType)
        {
            IQType = iqType;
            QueryNamespace = queryNamespace;
            QueryElementName = queryElementName;
            ResultType = resultType;
        }

        /// <summary>
        /// get, set, result or error.
        /// </summary>
        public string IQType { get; private set; }

        public string QueryNamespace { get; private set; }

        public string QueryElementName { get; private set; }

        /// <summary>
        /// The packet type the answer to this request is read as.
        /// </summary>
        public Type ResultType { get; private set; }

        public override XmlDocument XMLSkeleton
        {
            get { return Skeleton("iq"); }
        }

        /// <summary>
        /// Also creates the (empty) query element, which the packet then fills.
        /// </summary>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iq = Root(properties);
            iq.SetAttribute("type", IQType);
            if (QueryElementName != null)
            {
                iq.GetCreateElement(QueryElementName, QueryNamespace, true);
            }
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement iq = XML.DocumentElement;
            return iq.LocalName == "iq" && iq.GetAttribute("type") == IQType
                && (QueryElementName == null || iq[QueryElementName, QueryNamespace ?? String.Empty] != null);
        }
    }

    public abstract class IQGetPacket : IQPacket
    {
        protected IQGetPacket(string queryNamespace, string queryElementName, Type resultType)
            : base("get", queryNamespace, queryElementName, resultType)
        {
        }

        protected IQGetPacket(string queryNamespace, string queryElementName, Type resultType, JabberID to)
            : this(queryNamespace, queryElementName, resultType)
        {
            To = to;
        }
    }

    public abstract class IQSetPacket : IQPacket
    {
        protected IQSetPacket(string queryNamespace, string queryElementName, Type resultType)
            : base("set", queryNamespace, queryElementName, resultType)
        {
        }

        protected IQSetPacket(string queryNamespace, string queryElementName, Type resultType, JabberID to)
            : this(queryNamespace, queryElementName, resultType)
        {
            To = to;
        }
    }

    public abstract class IQResultPacket : IQPacket
    {
        protected IQResultPacket(string queryNamespace, string queryElementName)
            : base("result", queryNamespace, queryElementName, null)
        {
        }

        /// <summary>
        /// The result of request: to its sender, with its id and culture.
        /// </summary>
        protected IQResultPacket(string queryNamespace, string queryElementName, Packet request)
            : this(queryNamespace, queryElementName)
        {
            To = request.From;
            From = request.To;
            ID = request.ID;
            Culture = request.Culture;
        }
    }

    /// <summary>
    /// Any iq get no registered packet matches.
    /// </summary>
    public class GenericIQGetPacket : IQGetPacket
    {
        public GenericIQGetPacket()
            : base(null, null, typeof(IQResultResponse))
        {
        }
    }

    /// <summary>
    /// Any iq set no registered packet matches.
    /// </summary>
    public class GenericIQSetPacket : IQSetPacket
    {
        public GenericIQSetPacket()
            : base(null, null, typeof(IQResultResponse))
        {
        }
    }

    /// <summary>
    /// Any iq result no registered packet matches.
    /// </summary>
    public class IQResultResponse : IQResultPacket
    {
        public IQResultResponse()
            : base(null, null)
        {
        }
    }

    /// <summary>
    /// An iq error; Error holds the stanza error.
    /// </summary>
    public class IQErrorResponse : IQPacket, IErrorPacket
    {
        public IQErrorResponse()
            : base("error", null, null, null)
        {
        }

        public PacketException Error { get; set; }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            Error.WriteError(Root(properties));
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            Error = PacketException.ReadError(Root(properties), this);
        }
    }
}
