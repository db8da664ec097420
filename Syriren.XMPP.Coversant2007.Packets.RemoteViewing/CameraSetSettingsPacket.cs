using System;
using System.Linq;
using System.Xml;

using Coversant.SoapBox;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Core;

using Syriren.Core.Interfaces;
using Syriren.Core.Interfaces.Device;
using Syriren.Core.Types;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    /// <summary>
    /// Takes the specified ICamera object (created on the CameraManagerPacket)
    /// and then creates the XML for the actual packet that
    /// will be sent to the specified server.
    /// </summary>
    [AsynchronousPacket(typeof(GenericIQSetPacket))]
    public class CameraSetSettingsPacket : Coversant.SoapBox.Core.IQ.IQSetPacket, Syriren.Core.Interfaces.ICamera, Syriren.Core.Interfaces.IRegisterCamera, Syriren.Core.Interfaces.Device.IDevice
    {


        /// <summary>
        /// Used to construct a CameraSetSettingsPacket
        /// </summary>
        public CameraSetSettingsPacket() : base(CameraSettingsConstants.CameraSettingsNamespaceUri, CameraSettingsConstants.CameraSettingsElementName, typeof(CameraSetSettingsResultResponse))
        {
        }

        /// <summary>
        /// Used to construct a CameraSetSettingsPacket
        /// </summary>
        public CameraSetSettingsPacket(JabberID to) : base(CameraSettingsConstants.CameraSettingsNamespaceUri, CameraSettingsConstants.CameraSettingsElementName, typeof(CameraSetSettingsResultResponse), to)
        {
        }


        /// <summary>
        /// Copies the values of the packet into the properties XmlNode passed in
        /// as a parameter.
        /// </summary>
        /// <param name="properties">The packet to copy the values of this Packet into</param>
        public override void GetProperties(XmlNode properties)
        {
            // The base call must run first so the iq envelope and its camera child exist before
            // they are looked up by name and namespace below.
            base.GetProperties(properties);

            // Both the element name and the namespace must match CameraSettingsConstants; a
            // mismatch returns null and every write below fails.
            XmlElement cameraElement = properties["iq"][CameraSettingsConstants.CameraSettingsElementName, CameraSettingsConstants.CameraSettingsNamespaceUri];
            XMLNodeUtilities.SetElementText(cameraElement, "siteguid", this.SiteGuid.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            // The MAC is written with ToWerksString and read back with the MacAddress string
            // constructor, so the two formats must stay in step.
            XMLNodeUtilities.SetElementText(cameraElement, "mac", this.Mac.ToWerksString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            // Boolean and integer values go out through ToString, giving "True"/"False" and
            // culture-formatted numbers, which Convert reads back on the receiving side.
            XMLNodeUtilities.SetElementText(cameraElement, "isonline", this.Online.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            XMLNodeUtilities.SetElementText(cameraElement, "firmwareVersion", this.Firmware, CameraSettingsConstants.CameraSettingsNamespaceUri);
            XMLNodeUtilities.SetElementText(cameraElement, "name", this.Name, CameraSettingsConstants.CameraSettingsNamespaceUri);
            XMLNodeUtilities.SetElementText(cameraElement, "productId", this.ProductId.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            
            // Mirror and flip travel as attributes of a single imageOrientation element rather
            // than as child elements, and SetProperties reads them the same way.
            XmlElement imageOrientation = XMLNodeUtilities.GetCreateElement(cameraElement, "imageOrientation", CameraSettingsConstants.CameraSettingsNamespaceUri, true, true);
            XMLNodeUtilities.SetAttribute(imageOrientation, "mirror", this.Mirror.ToString());
            // The element attribute is named "flip" while the property is Invert; both directions
            // map flip to Invert.
            XMLNodeUtilities.SetAttribute(imageOrientation, "flip", this.Invert.ToString());

            XMLNodeUtilities.SetElementText(cameraElement, "resolution", this.Resolution, CameraSettingsConstants.CameraSettingsNamespaceUri);

            // video
            XMLNodeUtilities.SetElementText(cameraElement, "frameRate", this.FrameRate.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            XMLNodeUtilities.SetElementText(cameraElement, "bitRate", this.BitRate.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);

            // front panel
            if(this.EnableStatusLed != null)
            	XMLNodeUtilities.SetElementText(cameraElement, "enableStatusLed", this.EnableStatusLed.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            // The three front-panel flags are nullable: a null value omits the element entirely,
            // so the receiver can tell "leave unchanged" from an explicit false.
            if(this.EnableMotionLed != null)
            	XMLNodeUtilities.SetElementText(cameraElement, "enableMotionLed", this.EnableMotionLed.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            if(this.EnableBacklight != null)
            	XMLNodeUtilities.SetElementText(cameraElement, "enableBacklight", this.EnableBacklight.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            
            // motion detection
            XMLNodeUtilities.SetElementText(cameraElement, "enableMotionDetection", this.EnableMotionDetection.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
            XMLNodeUtilities.SetElementText(cameraElement, "motionSensitivity", this.MotionSensitivity.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);

            // alerts
            if (this.AlertsEnabled != null)
            {
                // The whole alerts block is written only when AlertsEnabled has a value;
                // MinAlertMotion, MaxAlertFrequency and AlertAction are dropped with it even if
                // set.
                XmlElement alerts = XMLNodeUtilities.GetCreateElement(cameraElement, "alerts", CameraSettingsConstants.CameraSettingsNamespaceUri, true, true);
                XMLNodeUtilities.SetElementText(alerts, "enabled", this.AlertsEnabled.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
                XMLNodeUtilities.SetElementText(alerts, "minAlertMotion", this.MinAlertMotion.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
                XMLNodeUtilities.SetElementText(alerts, "maxAlertFrequency", this.MaxAlertFrequency.ToString(), CameraSettingsConstants.CameraSettingsNamespaceUri);
                XMLNodeUtilities.SetElementText(alerts, "action", this.AlertAction, CameraSettingsConstants.CameraSettingsNamespaceUri);
            }
        }

        /// <summary>
        /// Sets the values of this packet from the properties XmlNode that was
        /// passed in as a parameter
        /// </summary>
        /// <param name="properties">The packet to update the values from</param>
        public override void SetProperties(XmlNode properties)
        {
            // Reading mirrors GetProperties: required elements are read unconditionally, so a
            // missing one makes the lookup null and the parse throws, while the optional ones are
            // checked first.
            base.SetProperties(properties);

            XmlElement cameraElement = properties["iq"][CameraSettingsConstants.CameraSettingsElementName, CameraSettingsConstants.CameraSettingsNamespaceUri];

            // The Guid constructor throws FormatException if siteguid is missing or malformed, and
            // the whole packet fails to load.
            this.SiteGuid = new Guid(XMLNodeUtilities.GetNodeText(cameraElement["siteguid"]));
            this.Mac = new MacAddress(XMLNodeUtilities.GetNodeText(cameraElement["mac"]));
            // Convert.ToBoolean accepts "True"/"False" in any case; other text throws
            // FormatException, and a null string yields false.
            this.Online = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraElement["isonline"]));
            this.Firmware = XMLNodeUtilities.GetNodeText(cameraElement["firmwareVersion"]);
            this.Name = XMLNodeUtilities.GetNodeText(cameraElement["name"]);
            // Convert.ToInt32 of a null string yields 0 rather than throwing, but non-numeric text
            // throws.
            this.ProductId = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraElement["productId"]));
            this.Mirror = XMLNodeUtilities.GetBooleanAttribute(cameraElement["imageOrientation"], "mirror");
            this.Invert = XMLNodeUtilities.GetBooleanAttribute(cameraElement["imageOrientation"], "flip");
            this.Resolution = XMLNodeUtilities.GetNodeText(cameraElement["resolution"]);

            // video
            this.FrameRate = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraElement["frameRate"]));
            this.BitRate = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraElement["bitRate"]));

            // front panel
            if(cameraElement["enableStatusLed"] == null)
            {
            	// An absent element is kept as null so a re-sent packet also omits it, preserving
            	// the "not specified" meaning.
            	this.EnableStatusLed = null;
            }
            else
            {
            	this.EnableStatusLed = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraElement["enableStatusLed"]));
            }
            if(cameraElement["enableMotionLed"] == null)
            {
            	this.EnableMotionLed = null;
            }
            else
            {
            	this.EnableMotionLed = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraElement["enableMotionLed"]));
            }
            if(cameraElement["enableBacklight"] == null)
            {
            	this.EnableBacklight = null;
            }
            else
            {
            	this.EnableBacklight = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraElement["enableBacklight"]));
            }
            
            // motion detection
            this.EnableMotionDetection = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraElement["enableMotionDetection"]));
            this.MotionSensitivity = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraElement["motionSensitivity"]));

            // alerts
            XmlElement alerts = cameraElement["alerts"];
            // Without an alerts element, AlertsEnabled becomes null but the other three alert
            // fields keep whatever values this instance already held.
            if (alerts == null)
            {
                this.AlertsEnabled = null;
            }
            else
            {
                // An alerts element without enabled still has its other children read, yet
                // GetProperties would not write this block back out because AlertsEnabled is null.
                if (alerts["enabled"] == null)
                {
                    this.AlertsEnabled = null;
                }
                else
                {
                    this.AlertsEnabled = Convert.ToBoolean(XMLNodeUtilities.GetNodeText(alerts["enabled"]));
                }
                // These three children are required whenever alerts is present; a missing one
                // throws from the element lookup.
                this.MinAlertMotion = Convert.ToInt32(XMLNodeUtilities.GetNodeText(alerts["minAlertMotion"]));
                this.MaxAlertFrequency = Convert.ToInt32(XMLNodeUtilities.GetNodeText(alerts["maxAlertFrequency"]));
                this.AlertAction = XMLNodeUtilities.GetNodeText(alerts["action"]);
            }

        }

        /// <summary>
        /// Creates a new instance of a CameraSetSettingsPacket with
        /// the default constructor.
        /// </summary>
        /// <returns>A new instance of a CameraSetSettingsPacket</returns>
        public override Packet CreateInstance()
        {
            // Delegates to the base implementation instead of constructing this type directly as
            // the result response does.
            return base.CreateInstance();
        }
        
        
        
        
        #region ICamera Members

        private MacAddress _mac = new MacAddress();
        /// <summary>
        /// Gets the the unique identifier of the camera
        /// </summary>
        [PacketPayload]
        public MacAddress Mac
        {
            get { return _mac; }
            set
            {
                // Null is rejected so GetProperties can always call ToWerksString on the MAC; the
                // default is an empty MacAddress rather than null.
                if (value == null)
                {
                    throw new ArgumentNullException("Mac");
                }

                _mac = value;
            }
        }

        /// <summary>
        /// Defaults to Guid.Empty, which is serialized as all zeros if never set.
        /// </summary>
        Guid _siteGuid;
        /// <summary>
        /// Gets the siteGuid the camera belongs to
        /// </summary>
        [PacketPayload]
        public Guid SiteGuid
        {
            get { return _siteGuid; }
            set { _siteGuid = value; }
        }

        string _name;
        /// <summary>
        /// Gets the camera name
        /// </summary>
        [PacketPayload]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        bool _online;
        /// <summary>
        /// Gets a value indicating whether the camera is online
        /// </summary>
        [PacketPayload]
        public bool Online
        {
            get { return _online; }
            set { _online = value; }
        }

        string _firmware;
        /// <summary>
        /// Gets the current firmware version of the camera
        /// </summary>
        [PacketPayload]
        public string Firmware
        {
            get { return _firmware; }
            set { _firmware = value; }
        }

        int _productId;
        /// <summary>
        /// Gets the id of the camera model
        /// </summary>
        [PacketPayload]
        public int ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }
        #endregion

        #region ICameraSettings Members

        bool _mirror;
        /// <summary>
        /// Gets a value indicating if the video should be mirrored.
        /// </summary>
        [PacketPayload]
        public bool Mirror
        {
            get { return _mirror; }
            set { _mirror = value; }
        }

        bool _invert;
        /// <summary>
        /// Gets a value indicating if the video should be flipped upside down
        /// </summary>
        [PacketPayload]
        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        
        string _resolution;
        /// <summary>
        /// Gets the resolution. Currently can equal QVGA or VGA.
        /// </summary>
        [PacketPayload]
        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        int _frameRate;
        /// <summary>
        /// Gets the current video frame rate.
        /// </summary>
        [PacketPayload]
        public int FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; }
        }

        int _bitRate;
        /// <summary>
        /// Gets the current video bit rate.
        /// </summary>
        [PacketPayload]
        public int BitRate
        {
            get { return _bitRate; }
            set { _bitRate = value; }
        }

        /// <summary>
        /// Null means the setting is absent from the packet, not off.
        /// </summary>
        bool? _enableStatusLed;
        /// <summary>
        /// Gets a value indicating if the Status LED should be on.
        /// </summary>
        [PacketPayload]
        public bool? EnableStatusLed
        {
            get { return _enableStatusLed; }
            set { _enableStatusLed = value; }
        }

        bool? _enableMotionLed;
        /// <summary>
        /// Gets a value indicating if the Motion Detection LED should be on.
        /// (Does nothing if motion detection is disabled)
        /// </summary>
        [PacketPayload]
        public bool? EnableMotionLed
        {
            get { return _enableMotionLed; }
            set { _enableMotionLed = value; }
        }

        bool? _enableBacklight;
        /// <summary>
        /// Gets a value indicating if the LCD backlight should be on
        /// </summary>
        [PacketPayload]
        public bool? EnableBacklight
        {
            get { return _enableBacklight; }
            set { _enableBacklight = value; }
        }

        bool _enableMotionDetection;
        /// <summary>
        /// Gets a value indicating if the Motion Detection subsystem is
        /// enabled.
        /// </summary>
        [PacketPayload]
        public bool EnableMotionDetection
        {
            get { return _enableMotionDetection; }
            set { _enableMotionDetection = value; }
        }

        int _motionSensitivity;
        /// <summary>
        /// Gets the minimum amount of motion necessary to trigger movement
        /// notifications.
        /// </summary>
        [PacketPayload]
        public int MotionSensitivity
        {
            get { return _motionSensitivity; }
            set { _motionSensitivity = value; }
        }

        /// <summary>
        /// Null controls whether the whole alerts block is sent, not only the enabled flag.
        /// </summary>
        bool? _alertsEnabled;
        /// <summary>
        /// Gets a value indicating if alerts are enabled.
        /// </summary>
        [PacketPayload]
        public bool? AlertsEnabled
        {
            get { return _alertsEnabled; }
            set { _alertsEnabled = value; }
        }

        int _minAlertMotion;
        /// <summary>
        /// Gets the minimum amount of motion to trigger an alert.
        /// </summary>
        [PacketPayload]
        public int MinAlertMotion
        {
            get { return _minAlertMotion; }
            set { _minAlertMotion = value; }
        }

        /// <summary>
        /// Despite the name, this is the minimum interval between alerts; larger values mean fewer
        /// alerts.
        /// </summary>
        int _maxAlertFrequency;
        /// <summary>
        /// Gets the minimum time between alerts.  For example if this was 10 minutes,
        /// an alert would be raised at most once every 10 minutes.
        /// </summary>
        [PacketPayload]
        public int MaxAlertFrequency
        {
            get { return _maxAlertFrequency; }
            set { _maxAlertFrequency = value; }
        }

        string _alertAction;
        /// <summary>
        /// Gets the alert action the camera should take.
        /// </summary>
        [PacketPayload]
        public string AlertAction
        {
            get { return _alertAction; }
            set { _alertAction = value; }
        }
        #endregion
    }
}
