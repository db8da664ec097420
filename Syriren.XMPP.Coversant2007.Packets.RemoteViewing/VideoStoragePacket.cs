/*
 * Defines the XMPP packets for remote video storage: a message that carries deleted video files,
 * an IQ get/result pair that reports storage space, and an IQ get/result pair that lists stored
 * videos. GetProperties writes a packet's payload into the XML node after the base class has run,
 * and SetProperties reads it back after its base call. Both find the payload element by name and
 * namespace under the "iq" or "message" child of the properties node. Get packets give their
 * result type to the base constructor, and result packets built from a get packet pass that packet
 * on. CreateInstance returns a new empty packet of the same type.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using System.Diagnostics;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core.Message;
using Coversant.Trace;
using Syriren.Core;
using Syriren.Core.Types.RemoteViewing;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    /// <summary>
    /// Message packet whose payload is a collection of VideoFile entries, held as a "videoFiles"
    /// element in the deleted-videos namespace inside the message element.
    /// </summary>
    [AsynchronousPacket(typeof(NormalMessagePacket))]
    [TraceableAttribute(Coversant.Trace.TraceLevel.Info)]
    public class DeletedVideosMessagePacket : AbstractMessagePacket
    {
        public DeletedVideosMessagePacket()
        {
        }

        public Collection<VideoFile> Files
        {
            get { return _files; }
            set { _files = value; }
        }

        /// <summary>
        /// Starts as an empty collection, so Files is not null until it is assigned. The `as` cast
        /// in SetProperties can still set it to null if the deserialized object is not a
        /// Collection&lt;VideoFile&gt;.
        /// </summary>
        private Collection<VideoFile> _files = new Collection<VideoFile>();

        private const string _childElementName = "videoFiles";
        private const string _childNamespace = "urn:syriren-com:xmpp:message:video:deleted-videos";

        /// <summary>
        /// Each instance gets its own serializer, built with the same element name and namespace
        /// that SetProperties and MatchesXML check for.
        /// </summary>
        private SyrirenSerializer ser =
            new SyrirenSerializer(typeof(Collection<VideoFile>), _childElementName, _childNamespace);

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            // The string indexer returns the first child element named "message", or null if there
            // is none. It is called after base.GetProperties, so it sees any content the base has
            // added.
            XmlElement message = properties["message"];
            ser.Serialize(message, Files);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement message = properties["message"];
            // Files is replaced only when the videoFiles child exists in this namespace. Otherwise
            // it keeps its current value, which is the initial empty collection on a fresh
            // instance.
            if (message[_childElementName, _childNamespace] != null)
            {
                Files = ser.Deserialize(message) as Collection<VideoFile>;
            }
        }

        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new DeletedVideosMessagePacket();
        }

        /// <summary>
        /// Decides whether an incoming document is this packet type, using only the root element
        /// and its direct children.
        /// </summary>
        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement tDocElement = XML.DocumentElement;
            // Both tests must hold. A "message" root with only a body child returns false, and so
            // does a root that has the child but uses a prefixed qualified name such as
            // "x:message", because Name includes the prefix.
            if ((tDocElement.Name.Equals("message")) &&
                (tDocElement[_childElementName, _childNamespace] != null))
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// The namespace and element name shared by StorageSpaceGetPacket and StorageSpaceResultPacket.
    /// </summary>
    public class StorageSpaceConstants
    {
        public const string StorageSpaceNamespaceUri = "urn:syriren-com:xmpp:iq:video:storage-space";
        public const string StorageSpaceElementName = "storageSpace";
    }

    /// <summary>
    /// Request for storage-space figures. It adds no fields of its own, and both constructors name
    /// StorageSpaceResultPacket as the expected result type.
    /// </summary>
    [TraceableAttribute(Coversant.Trace.TraceLevel.Info)]
    [AsynchronousPacket(typeof (GenericIQGetPacket))]
    public class StorageSpaceGetPacket : IQGetPacket
    {
        public StorageSpaceGetPacket()
            : base(StorageSpaceConstants.StorageSpaceNamespaceUri,
                   StorageSpaceConstants.StorageSpaceElementName,
                   typeof (StorageSpaceResultPacket))
        {
        }

        public StorageSpaceGetPacket(JabberID to)
            : base(StorageSpaceConstants.StorageSpaceNamespaceUri,
                   StorageSpaceConstants.StorageSpaceElementName,
                   typeof (StorageSpaceResultPacket), to)
        {
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement vsElement =
                properties["iq"][StorageSpaceConstants.StorageSpaceElementName,
                                 StorageSpaceConstants.StorageSpaceNamespaceUri];
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement vsElement =
                properties["iq"][StorageSpaceConstants.StorageSpaceElementName,
                                 StorageSpaceConstants.StorageSpaceNamespaceUri];
        }

        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new StorageSpaceGetPacket();
        }
    }

    /// <summary>
    /// Result for a storage-space request. It carries three long counters and an optional challenge
    /// byte array, each as a child of the storageSpace element.
    /// </summary>
    [AsynchronousPacket(typeof (IQResultResponse))]
    public class StorageSpaceResultPacket : IQResultPacket
    {
        public StorageSpaceResultPacket()
            : base(StorageSpaceConstants.StorageSpaceNamespaceUri,
                   StorageSpaceConstants.StorageSpaceElementName)
        {
        }

        /// <summary>
        /// Builds the result from its get packet by passing the request to the base class.
        /// </summary>
        public StorageSpaceResultPacket(StorageSpaceGetPacket p)
            : base(StorageSpaceConstants.StorageSpaceNamespaceUri,
                   StorageSpaceConstants.StorageSpaceElementName, p)
        {
        }

        [PacketPayload]
        public long Total
        {
            get { return _total; }
            set { _total = value; }
        }
        private long _total;

        [PacketPayload]
        public long Protected
        {
            get { return _protected; }
            set { _protected = value; }
        }
        private long _protected;

        [PacketPayload]
        public long Unprotected
        {
            get { return _unprotected; }
            set { _unprotected = value; }
        }
        private long _unprotected;

        [PacketPayload]
        public byte[] AuthChallenge
        {
            get { return _authChallenge; }
            set { _authChallenge = value; }
        }
        private byte[] _authChallenge;

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement storageSpaceElement =
                properties["iq"][StorageSpaceConstants.StorageSpaceElementName,
                                 StorageSpaceConstants.StorageSpaceNamespaceUri];
            // Each counter is written as decimal text in a child element in the storage-space
            // namespace. For example, Total 1048576 becomes a total element with text 1048576.
            XMLNodeUtilities.SetElementText(storageSpaceElement, "total",
                                            _total.ToString(),
                                            StorageSpaceConstants.StorageSpaceNamespaceUri);
            XMLNodeUtilities.SetElementText(storageSpaceElement, "protected",
                                            _protected.ToString(),
                                            StorageSpaceConstants.
                                                StorageSpaceNamespaceUri);
            XMLNodeUtilities.SetElementText(storageSpaceElement, "unprotected",
                                            _unprotected.ToString(),
                                            StorageSpaceConstants.
                                                StorageSpaceNamespaceUri);
            // A null challenge is written as empty text, so the authChallenge element is always
            // present. Otherwise the bytes are Base64-encoded; for example, three bytes become
            // four characters.
            string base64String = _authChallenge != null
                                      ? Convert.ToBase64String(
                                          _authChallenge)
                                      : string.Empty;
            XMLNodeUtilities.SetElementText(storageSpaceElement,
                                            "authChallenge",
                                            base64String,
                                            StorageSpaceConstants.
                                                StorageSpaceNamespaceUri);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement storageSpaceElement =
                properties["iq"][StorageSpaceConstants.StorageSpaceElementName,
                                 StorageSpaceConstants.StorageSpaceNamespaceUri];
            // Child elements are looked up by qualified name only, so the namespace of each child
            // is not checked. Convert.ToInt64 throws FormatException for non-numeric text and
            // OverflowException for values outside the long range.
            _total = Convert.ToInt64(
                XMLNodeUtilities.GetNodeText(storageSpaceElement["total"]));
            _protected =
                Convert.ToInt64(
                    XMLNodeUtilities.GetNodeText(storageSpaceElement[
                                                     "protected"]));
            _unprotected =
                Convert.ToInt64(
                    XMLNodeUtilities.GetNodeText(storageSpaceElement[
                                                     "unprotected"]));
            // Convert.FromBase64String throws FormatException on invalid Base64. Empty text
            // decodes to a zero-length array, not null.
            _authChallenge =
                Convert.FromBase64String(XMLNodeUtilities.GetNodeText(storageSpaceElement["authChallenge"]));
        }

        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new StorageSpaceResultPacket();
        }
    }

    /// <summary>
    /// Result listing stored video files. The collection is serialized as "videoFiles" in the
    /// remoteviewing namespace, nested inside the storedvideos element. This namespace differs from
    /// the one the deleted-videos message uses.
    /// </summary>
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class StoredVideosResultResponse : IQResultPacket
    {
        public StoredVideosResultResponse()
            : base(StoredVideosConstants.StoredVideosNamespaceUri,
                   StoredVideosConstants.StoredVideosElementName)
        {
        }
        
        /// <summary>
        /// Builds the response from its get packet by passing the request to the base class.
        /// </summary>
        public StoredVideosResultResponse(StoredVideosGetPacket p)
            : base(StoredVideosConstants.StoredVideosNamespaceUri,
                   StoredVideosConstants.StoredVideosElementName,
                   p)
        {
        }        

        public Collection<VideoFile> Files
        {
            get { return _files; }
            set { _files = value; }
        }

        private Collection<VideoFile> _files = new Collection<VideoFile>();
        /// <summary>
        /// Uses a different namespace from the storedvideos wrapper element, so the reader must use
        /// this same serializer configuration to find the list.
        /// </summary>
        private SyrirenSerializer ser = new SyrirenSerializer(typeof(Collection<VideoFile>), "videoFiles", "urn:syriren-com:core:remoteviewing");


        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement storedVideosElement =
            properties["iq"][StoredVideosConstants.StoredVideosElementName,
                             StoredVideosConstants.StoredVideosNamespaceUri];
            // Writes the collection inside the storedvideos element that the base class call is
            // expected to have made available under "iq".
            ser.Serialize(storedVideosElement, Files);
        }


        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement storedVideosElement =
                properties["iq"][StoredVideosConstants.StoredVideosElementName,
                                 StoredVideosConstants.StoredVideosNamespaceUri];
            // Unlike the deleted-videos message, there is no presence check here. Deserialization
            // runs on whatever is under storedvideos, and `as` sets Files to null if the result is
            // not a Collection<VideoFile>.
            Files = ser.Deserialize(storedVideosElement) as Collection<VideoFile>;
        }

        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new StoredVideosResultResponse();
        }
    }

    /// <summary>
    /// Request for the list of stored videos. It adds no fields of its own and names
    /// StoredVideosResultResponse as the expected result type.
    /// </summary>
    [AsynchronousPacket(typeof (GenericIQGetPacket))]
    public class StoredVideosGetPacket : IQGetPacket
    {
        public StoredVideosGetPacket()
            : base(StoredVideosConstants.StoredVideosNamespaceUri,
                   StoredVideosConstants.StoredVideosElementName,
                typeof(StoredVideosResultResponse))
        {
        }

        public StoredVideosGetPacket(JabberID to)
            : base(StoredVideosConstants.StoredVideosNamespaceUri,
                   StoredVideosConstants.StoredVideosElementName, typeof(StoredVideosResultResponse), to)
        {
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement vsElement =
                properties["iq"][StoredVideosConstants.StoredVideosElementName,
                                 StoredVideosConstants.StoredVideosNamespaceUri];
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement vsElement =
                properties["iq"][StoredVideosConstants.StoredVideosElementName,
                                 StoredVideosConstants.StoredVideosNamespaceUri];
        }

        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new StoredVideosGetPacket();
        }
    }

    /// <summary>
    /// Has no access modifier, so it is internal. It holds the namespace and element name shared by
    /// the two stored-video packet types.
    /// </summary>
    class StoredVideosConstants
    {
        public const string StoredVideosNamespaceUri = "urn:syriren-com:xmpp:iq:video:stored";
        public const string StoredVideosElementName = "storedvideos";
    }
}
