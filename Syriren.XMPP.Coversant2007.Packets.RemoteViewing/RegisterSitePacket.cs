/*
 * Builds and parses the XMPP packets for registering a site and for two notifications sent to it.
 * RegisterSiteSetPacket writes the site's version numbers, name, guid, online flag and optional
 * operating system details into a "registersite" child of an iq stanza. RegisterSiteResultResponse
 * is named in its constructors as the reply, and carries a numeric result, a reconnect delay, a
 * serialized registered-product collection and an optional exception message.
 * RegisteredProductMessagePacket and UserCredentialsChangedMessagePacket ride on message stanzas
 * and are recognised by MatchesXML finding their namespaced child. Every packet calls the base
 * GetProperties or SetProperties first and then writes or reads its own elements, while
 * RegisteredProductSerializer is a separate attribute-based reader and writer for products.
 */
using System;
using System.Xml;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core.Message;

using Syriren.Core.Interfaces;
using Syriren.Core.Interfaces.RemoteViewing;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
	#region RegisteredProductSerializer
	/// <summary>
	/// Writes and reads registered products as attributes on "product" elements under a
	/// "registeredProducts" element, with the same namespace used by the register-site packets;
	/// read expects the shape that write produces.
	/// </summary>
	[Obsolete]
	class RegisteredProductSerializer
	{
		/// <summary>
		/// Gets or creates the registeredProducts element under q and appends one product element
		/// per registered product, each holding a limits child. Booleans are written as "1"/"0",
		/// enum values as their integer codes and dates as UTC XML date strings.
		/// </summary>
		public static void write(XmlElement q, XmlDocument document, Syriren.Core.Types.Products.ProductCollection<Syriren.Core.Types.Products.Product> RegisteredProducts)
		{

			XmlElement products = Coversant.SoapBox.Base.XMLNodeUtilities.GetCreateElement((XmlElement)q, "registeredProducts", "urn:syriren-com:xmpp:iq:site:register", true);


			foreach (Syriren.Core.Types.Products.Product product in RegisteredProducts)
			{
                // Items that are not RegisteredProduct instances are skipped without any element,
                // because the renewal and date fields exist only on that type.
                Syriren.Core.Types.Products.RegisteredProduct rp = product as Syriren.Core.Types.Products.RegisteredProduct;
                if (rp != null)
                {
                    // create the product element
                    XmlElement productElement = document.CreateElement("product", "urn:syriren-com:xmpp:iq:site:register");
                    productElement.SetAttribute("sku", product.Sku);
                    productElement.SetAttribute("productId", product.ProductId.ToString());
                    productElement.SetAttribute("autoRenew", rp.IsAutoRenew ? "1" : "0");
                    // Expiry and registration dates are optional; read leaves them unset when the
                    // attribute is absent or empty, so an unset date round-trips as unset.
                    if (rp.DateExpires != null)
                        productElement.SetAttribute("expires", XmlConvert.ToString(rp.DateExpires.Value, XmlDateTimeSerializationMode.Utc));
                    productElement.SetAttribute("name", product.Name);
                    productElement.SetAttribute("description", product.Description);
                    productElement.SetAttribute("active", product.IsActive ? "1" : "0");
                    productElement.SetAttribute("licensetype", ((int)product.LicenseId).ToString());
                    productElement.SetAttribute("category", ((int)product.CategoryId).ToString());
                    if (rp.DateRegistered != null)
                        productElement.SetAttribute("registeredDate", XmlConvert.ToString(rp.DateRegistered.Value, XmlDateTimeSerializationMode.Utc));

                    // create the limit elements

                    XmlElement limits = document.CreateElement("limits", "urn:syriren-com:xmpp:iq:site:register");

                    // The limits element is appended even when ProductLimits is empty, so read
                    // always finds a limits child for products written here.
                    foreach (Syriren.Core.Types.Products.ProductLimit limit in product.ProductLimits)
                    {
                        XmlElement limitElement = document.CreateElement("limit", "urn:syriren-com:xmpp:iq:site:register");
                        limitElement.SetAttribute("id", limit.LimitId.ToString());
                        limitElement.SetAttribute("limitType", ((int)limit.LimitTypeId).ToString());
                        limitElement.SetAttribute("unit", limit.Unit.ToString());
                        limitElement.SetAttribute("unitType", ((int)limit.UnitId).ToString());
                        limits.AppendChild(limitElement);
                    }

                    productElement.AppendChild(limits);

                    products.AppendChild(productElement);
                }
			}
		}

		/// <summary>
		/// Rebuilds a collection of RegisteredProduct items from the registeredProducts element
		/// under q, treating each child node as a product element and each child of its limits
		/// element as a limit.
		/// </summary>
		public static Syriren.Core.Types.Products.ProductCollection<Syriren.Core.Types.Products.Product> read(XmlElement q)
		{
            Syriren.Core.Types.Products.ProductCollection<Syriren.Core.Types.Products.Product> result =
                new Syriren.Core.Types.Products.ProductCollection<Syriren.Core.Types.Products.Product>();
            Syriren.Core.Types.Products.RegisteredProduct item;
			XmlElement productsNode = Coversant.SoapBox.Base.XMLNodeUtilities.GetElement((XmlElement)q, "registeredProducts", "urn:syriren-com:xmpp:iq:site:register");

			foreach (XmlNode childNode in productsNode.ChildNodes)
			{
				XmlElement e = childNode as XmlElement;

				item = new Syriren.Core.Types.Products.RegisteredProduct();

				// Category, licence type, limit type and unit type come back as integer codes cast
				// to their enums, mirroring the (int) casts in write; for example a category
				// attribute of "2" becomes (ProductCategory)2.
				item.CategoryId = (ProductCategory)Convert.ToInt32(e.GetAttribute("category"));
				item.ProductId = new Guid(e.GetAttribute("productId"));
				item.Sku = e.GetAttribute("sku");
				// XmlConvert.ToBoolean accepts "1" and "0" as well as "true" and "false", so the
				// "1"/"0" values written above parse back correctly.
				item.IsAutoRenew = XmlConvert.ToBoolean(e.GetAttribute("autoRenew"));
				item.Name = e.GetAttribute("name");
				item.Description = e.GetAttribute("description");
				item.LicenseId = (LicenseType)Convert.ToInt32(e.GetAttribute("licensetype"));
				item.IsActive = XmlConvert.ToBoolean(e.GetAttribute("active"));
				if (!String.IsNullOrEmpty(e.GetAttribute("expires")))
					item.DateExpires = XmlConvert.ToDateTime(e.GetAttribute("expires"), XmlDateTimeSerializationMode.Utc);

				if (!String.IsNullOrEmpty(e.GetAttribute("registeredDate")))
					item.DateRegistered = XmlConvert.ToDateTime(e.GetAttribute("registeredDate"), XmlDateTimeSerializationMode.Utc);

				XmlElement limits = Coversant.SoapBox.Base.XMLNodeUtilities.GetElement((XmlElement)e, "limits", "urn:syriren-com:xmpp:iq:site:register");
				foreach (XmlNode limit in limits.ChildNodes)
				{
					XmlElement limitElement = limit as XmlElement;
					Syriren.Core.Types.Products.ProductLimit l = new Syriren.Core.Types.Products.ProductLimit();
					l.LimitId = new Guid(limitElement.GetAttribute("id"));
					l.LimitTypeId = (ProductLimitType)Convert.ToInt32(limitElement.GetAttribute("limitType"));
					l.Unit = Convert.ToInt64(limitElement.GetAttribute("unit"));
					l.UnitId = (UnitType)Convert.ToInt32(limitElement.GetAttribute("unitType"));
					item.ProductLimits.Add(l);
				}

				result.Add(item);
			}

			return result;
		}
	}
	#endregion

	#region RegisterSiteConstants
	/// <summary>
	/// Namespace URIs and element names shared by the register-site request and response and by the
	/// credentials-changed message.
	/// </summary>
	public class RegisterSiteConstants
	{
        public const string RegisterSiteNamespaceUri = "urn:syriren-com:xmpp:iq:site:register";
		public const string RegisterSiteElementName = "registersite";

        public const string UserCredentialsChangedNamespaceUri = "urn:syriren-com:xmpp:message:site:user-credentials-changed";
        public const string UserCredentialsChangedElementName = "credentialschanged";
	}
	#endregion

	#region RegisterSiteSetPacket
	/// <summary>
	/// Request a site sends to register itself, carrying its version, identity, online state and
	/// operating system; it also exposes these values through ISite.
	/// </summary>
	[AsynchronousPacket(typeof(GenericIQSetPacket))]
	public class RegisterSiteSetPacket : IQSetPacket, ISite
	{
        #region Fields

        private int _build;
        private int _major;
        private int _minor;
        private string _siteName;
        private int _revision;
        private Guid _siteGuid;
        /// <summary>
        /// _isXmpp and _JIDResource are neither written by GetProperties nor read by SetProperties,
        /// so they never travel in the XML.
        /// </summary>
        private bool _isXmpp;
        private string _JIDResource;
        private bool _isOnline;
        /// <summary>
        /// _culture is not written to the payload; SetProperties fills it from the base packet's
        /// Culture.
        /// </summary>
        private string _culture;
		private SiteOperatingSystem _operatingSystem;

        #endregion

        /// <summary>
        /// Pairs this request with RegisterSiteResultResponse as its reply type.
        /// </summary>
        public RegisterSiteSetPacket()
			: base(RegisterSiteConstants.RegisterSiteNamespaceUri, RegisterSiteConstants.RegisterSiteElementName, typeof (RegisterSiteResultResponse))
		{				
            // this packet will not fire the HideCultureInfo internal
		    // as we need to send this packet in English
            HideCultureInfo = false;
		}
		/// <summary>
		/// Same as the parameterless constructor, but also addresses the packet to the given
		/// JabberID.
		/// </summary>
		public RegisterSiteSetPacket(JabberID to)
			: base(RegisterSiteConstants.RegisterSiteNamespaceUri, RegisterSiteConstants.RegisterSiteElementName, typeof(RegisterSiteResultResponse), to)
		{
            // this packet will not fire the HideCultureInfo internal
            // as we need to send this packet in English
            HideCultureInfo = false;
		}

        /// <summary>
        /// Lets the base build the iq stanza, then writes each value as text inside the
        /// registersite element; numbers become decimal strings (Major 3, Minor 2 give
        /// &lt;major&gt;3&lt;/major&gt; and &lt;minor&gt;2&lt;/minor&gt;) and Online becomes "1" or
        /// "0".
        /// </summary>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Depends on base.GetProperties having already created the registersite element in its
            // namespace inside the iq element.
            XmlElement iq = properties["iq"][RegisterSiteConstants.RegisterSiteElementName, RegisterSiteConstants.RegisterSiteNamespaceUri];
            XMLNodeUtilities.SetElementText(iq, "build", Build.ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "major", Major.ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "minor", Minor.ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "sitename", SiteName, RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "revision", Revision.ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "siteGuid", SiteGuid.ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "online", Online ? "1" : "0", RegisterSiteConstants.RegisterSiteNamespaceUri);

			// The operatingSystem element is written only when OperatingSystem is set, and each of
			// its attributes only when that value is present, so SetProperties must treat all of
			// them as optional.
			if (OperatingSystem != null)
			{
				XmlElement operatingSystem = XMLNodeUtilities.GetCreateElement(iq, "operatingSystem", RegisterSiteConstants.RegisterSiteNamespaceUri, true, true);
				if (operatingSystem != null)
				{
					if (OperatingSystem.Version != null)
						operatingSystem.SetAttribute("version", OperatingSystem.Version.ToString());

					if (!String.IsNullOrEmpty(OperatingSystem.Platform))
						operatingSystem.SetAttribute("platform", OperatingSystem.Platform);

					if (!String.IsNullOrEmpty(OperatingSystem.VersionString))
						operatingSystem.SetAttribute("versionString", OperatingSystem.VersionString);
				}
			}
        }

        /// <summary>
        /// Reverses GetProperties: version numbers parse with Convert.ToInt32, siteGuid with the
        /// Guid constructor and online with XmlConvert.ToBoolean, so malformed text in any of these
        /// makes the call throw.
        /// </summary>
        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement parameters = properties["iq"][RegisterSiteConstants.RegisterSiteElementName, RegisterSiteConstants.RegisterSiteNamespaceUri];
		    Build = System.Convert.ToInt32(XMLNodeUtilities.GetNodeText(parameters["build"]));
            Major = System.Convert.ToInt32(XMLNodeUtilities.GetNodeText(parameters["major"]));
            Minor = System.Convert.ToInt32(XMLNodeUtilities.GetNodeText(parameters["minor"]));
            SiteName = XMLNodeUtilities.GetNodeText(parameters["sitename"]);
            Revision = System.Convert.ToInt32(XMLNodeUtilities.GetNodeText(parameters["revision"]));
            SiteGuid = new Guid(XMLNodeUtilities.GetNodeText(parameters["siteGuid"]));
            Online = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(parameters["online"]));
            // The culture comes from the base packet rather than the payload; the SiteCulture
            // setter turns a null or empty name into "en-US".
            SiteCulture = base.Culture.Name;

			// Looked up by local name and namespace; when the element is absent OperatingSystem
			// keeps its current value, which is null on a new instance.
			XmlElement operatingSystem = parameters["operatingSystem", RegisterSiteConstants.RegisterSiteNamespaceUri];
			if (operatingSystem != null)
			{
				OperatingSystem = new SiteOperatingSystem();

				string versionString = operatingSystem.GetAttribute("version");
				// A version attribute that is not in a form the Version constructor accepts makes
				// it throw, stopping the rest of the read.
				if (!String.IsNullOrEmpty(versionString))
					OperatingSystem.Version = new Version(versionString);

				string platform = operatingSystem.GetAttribute("platform");
				if (!String.IsNullOrEmpty(platform))
					OperatingSystem.Platform = platform;

				string versionString2 = operatingSystem.GetAttribute("versionString");
				if (!String.IsNullOrEmpty(versionString2))
					OperatingSystem.VersionString = versionString2;
			}
        }

		public override Packet CreateInstance()
		{		
			return new RegisterSiteSetPacket();
		}

        /// <summary>
        /// Never stores null or empty: setting either stores "en-US". Before any set, the getter
        /// returns null.
        /// </summary>
        public string SiteCulture
        {
            get
            {
                return _culture;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _culture = "en-US";
                }
                else
                {
                    _culture = value;
                }
            }
       }

        public bool Online
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
            }
        }

        /// <summary>
        /// The XMPP resource component of the site user. 
        /// </summary>
        public string JIDResource
        {
            get
            {
                return _JIDResource;
            }
            set
            {
                _JIDResource = value;
            }
        }

        /// <summary>
        /// True if site is an Xmpp site, false if it's not XMPP or is unknown
        /// </summary>
        public bool IsXmpp
        {
            get
            {
                return _isXmpp;
            }
            set
            {
                _isXmpp = value;
            }
        }

        #region Public (Exposed) Properties

        /// <summary>
        /// The build version number of the site
        /// </summary>
        [PacketPayload]
        public int Build
        {
            get
            {
                return _build;
            }
            set
            {
                _build = value;
            }
        }

        /// <summary>
        /// The major version number of the site
        /// </summary>
        [PacketPayload]
        public int Major
        {
            get
            {
                return _major;
            }
            set
            {
                _major = value;
            }
        }

        /// <summary>
        /// The minor version number of the site
        /// </summary>
        [PacketPayload]
        public int Minor
        {
            get
            {
                return _minor;
            }
            set
            {
                _minor = value;
            }
        }

        /// <summary>
        /// The name of the site
        /// </summary>
        [PacketPayload]
        public string SiteName
        {
            get
            {
                return _siteName;
            }
            set
            {
                _siteName = value;
            }
        }

        /// <summary>
        /// The source code revision number of the site
        /// </summary>
        [PacketPayload]
        public int Revision
        {
            get
            {
                return _revision;
            }
            set
            {
                _revision = value;
            }
        }

        /// <summary>
        /// The guid that represents this site instance
        /// </summary>
        [PacketPayload]
        public Guid SiteGuid
        {
            get
            {
                return _siteGuid;
            }
            set
            {
                _siteGuid = value;
            }
        }

		/// <summary>
		/// Gets or sets the operating system on which the site is operating
		/// </summary>
		[PacketPayload]
		public SiteOperatingSystem OperatingSystem
		{
			get
			{
				return _operatingSystem;
			}
			set
			{
				_operatingSystem = value;
			}
		}
        #endregion
	}
	#endregion

	#region RegisterSiteResultResponse
	/// <summary>
	/// Reply to RegisterSiteSetPacket, reporting the outcome, how long the site may wait between
	/// reconnect attempts, its registered products and any error message.
	/// </summary>
	[AsynchronousPacket(typeof(IQResultResponse))]
	public class RegisterSiteResultResponse : IQResultPacket, IRemoteViewingResult
	{
        #region Fields
        private ResponseType _result;
        private Exception _exception;
        private ProductCollection<RegisteredProduct> _rProducts;
        private TimeSpan _maxReconnectDelay;
        #endregion

		public RegisterSiteResultResponse()
			: base(RegisterSiteConstants.RegisterSiteNamespaceUri, RegisterSiteConstants.RegisterSiteElementName)
		{
            // this packet will not fire the HideCultureInfo internal
            // as we need to send this packet in English
            HideCultureInfo = false;
		}
		/// <summary>
		/// Builds the reply for the given request, which is handed to the base constructor.
		/// </summary>
		public RegisterSiteResultResponse(RegisterSiteSetPacket p)
			: base(RegisterSiteConstants.RegisterSiteNamespaceUri, RegisterSiteConstants.RegisterSiteElementName, p)
		{
            // this packet will not fire the HideCultureInfo internal
            // as we need to send this packet in English
            HideCultureInfo = false;
		}

        #region Public (Exposed) Properties

        /// <summary>
        /// The result of the IQ packet - be it pass or fail.
        /// </summary>
        [PacketPayload]
        public Syriren.Core.Types.RemoteViewing.ResponseType Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        /// <summary>
        /// The maximum time for the site to sleep between reconnect attemps (the first reconnect might be scheduled for immediately or after a few seconds.)
        /// </summary>
        [PacketPayload]
        public TimeSpan MaxReconnectDelay
        {
            get
            {
                return _maxReconnectDelay;
            }
            set
            {
                _maxReconnectDelay = value;
            }
        }

        /// <summary>
        /// The exception that was thrown if the result was ResponseType.Exception
        /// </summary>
        [PacketPayload]
        public Exception ResultException
        {
            get
            {
                return _exception;
            }
            set
            {
                _exception = value;
            }
        }

        /// <summary>
        /// The registered product Collection
        /// </summary>
        [PacketPayload]
        public Syriren.Core.Types.Products.ProductCollection<Syriren.Core.Types.Products.RegisteredProduct> RegisteredProducts
        {
            // Created on first read, so the getter never returns null; assigning null just makes
            // the next read create a new empty collection.
            get
            {
                if (_rProducts == null)
                {
                    _rProducts = new ProductCollection<RegisteredProduct>();
                }

                return _rProducts;
            }
            set
            {
                _rProducts = value;
            }
        }

        
        #endregion

        /// <summary>
        /// Writes result as its integer code and MaxReconnectDelay as an XML duration string, for
        /// example one minute as "PT1M"; registered products go into a "regprod" element as the
        /// collection's own serialized XML.
        /// </summary>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement iq = properties["iq"][RegisterSiteConstants.RegisterSiteElementName, RegisterSiteConstants.RegisterSiteNamespaceUri];
            XMLNodeUtilities.SetElementText(iq, "result", ((int)Result).ToString(), RegisterSiteConstants.RegisterSiteNamespaceUri);
            XMLNodeUtilities.SetElementText(iq, "MaxReconnectDelay", XmlConvert.ToString(MaxReconnectDelay), RegisterSiteConstants.RegisterSiteNamespaceUri);
            // The regprod element must exist before the indexer on the next line looks it up by
            // name, or that lookup would yield null.
            XMLNodeUtilities.GetCreateElement(iq, "regprod", RegisterSiteConstants.RegisterSiteNamespaceUri, true);
            iq["regprod"].InnerXml = RegisteredProducts.Serialize;

            // Only the exception's message is sent; its type, stack trace and inner exceptions are
            // not.
            if (ResultException != null)
            {
                XMLNodeUtilities.SetElementText(iq, "exception", ResultException.Message, RegisterSiteConstants.RegisterSiteNamespaceUri);
            }
        }

        /// <summary>
        /// Reads back what GetProperties writes; result is cast from its integer code to
        /// ResponseType.
        /// </summary>
        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement iq = properties["iq"][RegisterSiteConstants.RegisterSiteElementName, RegisterSiteConstants.RegisterSiteNamespaceUri];
            // One-minute fallback, passed to GetNodeText as default text, used for
            // MaxReconnectDelay; it is formatted with XmlConvert.ToString so that
            // XmlConvert.ToTimeSpan can parse it back into the same one minute.
            TimeSpan defaultMax = new TimeSpan(0, 1, 0);
            this.Result = (ResponseType)Convert.ToInt32(XMLNodeUtilities.GetNodeText(iq["result"]));
            this.MaxReconnectDelay = XmlConvert.ToTimeSpan(XMLNodeUtilities.GetNodeText(iq["MaxReconnectDelay"], XmlConvert.ToString(defaultMax)));
            // Uses the inner XML of regprod, matching GetProperties, which put the serialized
            // collection inside that element.
            this.RegisteredProducts = Syriren.Core.Types.Products.ProductCollection<RegisteredProduct>.Load(iq["regprod"].InnerXml);

            if (!String.IsNullOrEmpty(XMLNodeUtilities.GetNodeText(iq["exception"])))
            {
                // The received message is wrapped in a plain Exception with no inner exception, so
                // GetBaseException returns that same exception.
                Exception ex = new Exception(XMLNodeUtilities.GetNodeText(iq["exception"]));
                this.ResultException = ex.GetBaseException();
            }
        }
    }
	#endregion

	#region RegisteredProductMessagePacket
	/// <summary>
	/// Message stanza whose body is a serialized collection of registered products.
	/// </summary>
	[Coversant.Trace.Traceable(Coversant.Trace.TraceLevel.Verbose)]
    [AsynchronousPacket(typeof(NormalMessagePacket))]
    public class RegisteredProductMessagePacket : AbstractMessagePacket
    {
        /// <summary>
        /// Root element name and namespace of the serialized collection; SetProperties and
        /// MatchesXML use them to find it, so they must match what ProductCollection.Serialize
        /// produces.
        /// </summary>
        private const string  _childElementName = "RegisteredProducts";
        private const string _childNamespace     = "urn:syriren-com:core:types:products:productcollection"; 
        
        private ProductCollection<RegisteredProduct> _rProducts;

        /// <summary>
        /// The registered product Collection
        /// </summary>
        [PacketPayload]
        public ProductCollection<RegisteredProduct> RegisteredProducts
        {
            get
            {
                if (_rProducts == null)
                {
                    _rProducts = new ProductCollection<RegisteredProduct>();
                }

                return _rProducts;
            }
            set
            {
                _rProducts = value;
            }
        }

        public RegisteredProductMessagePacket():base()
        {
            HideCultureInfo = false;
        }

        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement message = properties["message"];

            // Setting InnerXml replaces all children of the message element, including any that
            // base.GetProperties added, leaving only the serialized collection.
            message.InnerXml = RegisteredProducts.Serialize;
        }

        public override void SetProperties(System.Xml.XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement normal = properties["message"];
            // Looked up by local name and namespace; when there is no such child,
            // RegisteredProducts keeps its current value.
            XmlElement payload = normal[_childElementName, _childNamespace];
            if (payload != null)
            {
                // Load receives the whole element via OuterXml here, whereas
                // RegisterSiteResultResponse passes the inner XML of its regprod wrapper.
                RegisteredProducts = ProductCollection<RegisteredProduct>.Load(payload.OuterXml);
            }
        }

        public override Packet CreateInstance()
        {
            return new RegisteredProductMessagePacket();
        }

        /// <summary>
        /// Claims a document only when its root is named "message" and has a RegisteredProducts
        /// child in the product-collection namespace. Name is the qualified name, so a root with a
        /// prefix does not match.
        /// </summary>
        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement xElement = XML.DocumentElement;

            if (xElement.Name.Equals("message") && xElement[_childElementName, _childNamespace] != null)
                return true;

            return false;
        }		
    }
	#endregion

	#region UserCredentialsChangedMessagePacket
	/// <summary>
	/// Message stanza telling a site that the credentials of the named user have changed.
	/// </summary>
	[Coversant.Trace.Traceable(Coversant.Trace.TraceLevel.Verbose)]
    [AsynchronousPacket(typeof(NormalMessagePacket))]
    public class UserCredentialsChangedMessagePacket : AbstractMessagePacket
    {
		/// <summary>
		/// Same strings as RegisterSiteConstants.UserCredentialsChangedElementName and
		/// UserCredentialsChangedNamespaceUri but declared separately, so the two pairs must be
		/// kept equal by hand.
		/// </summary>
		private   const string _childElementName					= "credentialschanged";
		private   const string _childNamespace						= "urn:syriren-com:xmpp:message:site:user-credentials-changed";
		
		private string _userName;

		/// <summary>
		/// The user's username
		/// </summary>
		[PacketPayload]
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

		public UserCredentialsChangedMessagePacket()
			: base()
        {
            HideCultureInfo = false;
        }

        /// <summary>
        /// Lets the base build the message element, then gets or creates the credentialschanged
        /// child and writes the user name as a username element in that namespace.
        /// </summary>
        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement message = properties["message"];
			XmlElement ucc = XMLNodeUtilities.GetCreateElement(message, _childElementName, _childNamespace, true);
			if (ucc != null)
			{
				XMLNodeUtilities.SetElementText(ucc, "username", this._userName, _childNamespace);
			}
        }

        /// <summary>
        /// Reads the user name from credentialschanged/username; if either element is missing,
        /// UserName keeps its current value.
        /// </summary>
        public override void SetProperties(System.Xml.XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement normal = properties["message"];
            XmlElement payload = normal[_childElementName, _childNamespace];
			if (payload != null)
			{
				// Single-argument indexer, so the username child is matched by qualified name, not
				// by namespace.
				XmlElement username = payload["username"];
				if (username != null)
				{
					_userName = username.InnerText;
				}
			}
        }

        public override Packet CreateInstance()
        {
            return new UserCredentialsChangedMessagePacket();
        }

        /// <summary>
        /// Same test as RegisteredProductMessagePacket.MatchesXML, but for the credentialschanged
        /// child; the two message packets are told apart only by that child element.
        /// </summary>
        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement xElement = XML.DocumentElement;

            if (xElement.Name.Equals("message") && xElement[_childElementName, _childNamespace] != null)
                return true;

            return false;
        }	
    }
	#endregion
}
