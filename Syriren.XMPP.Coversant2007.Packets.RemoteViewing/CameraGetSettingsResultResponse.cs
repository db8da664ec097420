/*
 * Carries a camera's full settings as an XMPP IQ result, mapping between its properties and a
 * camera element inside the iq stanza. GetProperties writes the current values into an XML node,
 * and SetProperties reads the same layout back, so the two methods must change together whenever
 * an element is added or renamed. Nullable flags and the whole alerts block are written only when
 * they hold a value, and they are read back as null when their elements are absent. The resolution
 * options are rebuilt on every read, while the frame rate and alert action options keep their
 * earlier contents when the incoming XML has none.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;

using Syriren.Core.Interfaces;
using Syriren.Core.Interfaces.Device;
using Syriren.Core.Types;
using Syriren.Core.Types.XMPP;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    /// <summary>
    /// Holds one camera's settings together with the allowed choices for resolution, bit rate,
    /// frame rate and alert action, plus the min and max bounds for motion sensitivity and the
    /// alert thresholds. The setters on SiteGuid, Mac, Name, Resolution and AlertAction throw on
    /// missing values, so parsing incoming XML stops at the first such gap instead of storing it.
    /// </summary>
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class CameraGetSettingsResultResponse : IQResultPacket, ICamera, IRegisterCamera, IDevice, ICameraConstraints
    {
        /// <summary>
        /// Namespace given to the camera element and to every child element this class creates;
        /// both constants are also passed to the base constructors.
        /// </summary>
        private const string CameraSettingsIQNamespace = "urn:syriren-com:xmpp:iq:camera:settings";

        private const string CameraSettingsIQTag = "camera";

        /// <summary>
        /// Parameterless form used by CreateInstance; every field stays at its default and every
        /// collection starts empty.
        /// </summary>
        public CameraGetSettingsResultResponse()
            : base(CameraSettingsIQNamespace, CameraSettingsIQTag)
        {
        }

        /// <summary>
        /// Passes p, the request packet, to the base constructor together with the camera namespace
        /// and tag.
        /// </summary>
        public CameraGetSettingsResultResponse(CameraGetSettingsPacket p)
            : base(CameraSettingsIQNamespace, CameraSettingsIQTag, p)
        {
        }

        /// <summary>
        /// Assigned only through SiteGuid, whose setter rejects Guid.Empty, so once set it never
        /// holds the empty guid.
        /// </summary>
        private Guid _siteGuid;

        private string _name;

        private int _maxNameLength;

        private bool _online;

        private string _firmware;

        private int _productId;

        private bool _mirror;

        private bool _invert;

        private string _resolution;

        private int _frameRate;

        private int _bitRate;

        /// <summary>
        /// Null means no status LED setting: GetProperties then omits the enableStatusLed element,
        /// and SetProperties sets null when that element is missing. The motion LED and backlight
        /// fields follow the same rule.
        /// </summary>
        private bool? _enableStatusLed;

        private bool? _enableMotionLed;

        private bool? _enableBacklight;

        private bool _enableMotionDetection;

        private int _motionSensitivity;

        private int _motionSensitivityMin;

        private int _motionSensitivityMax;

        /// <summary>
        /// Null suppresses the whole alerts element on write, so the alert thresholds, units and
        /// action below are sent only when this has a value.
        /// </summary>
        private bool? _alertsEnabled;

        private int _minAlertMotion;

        private int _maxAlertFrequency;

        /// <summary>
        /// Starts as a new MacAddress so that GetProperties can call ToWerksString before any value
        /// is assigned.
        /// </summary>
        private MacAddress _mac = new MacAddress();

        private string _minAlertMotionUnits;

        private int _minAlertMotionMin;

        private int _minAlertMotionMax;

        private string _maxAlertFrequencyUnits;

        private int _maxAlertFrequencyMin;

        private int _maxAlertFrequencyMax;

        private string _alertAction;

        /// <summary>
        /// The three collection fields are created here and never reassigned, only exposed through
        /// getters, so callers fill them in place and they are never null.
        /// </summary>
        private List<KeyValuePair<string, string>> _allowedFrameRates = new List<KeyValuePair<string, string>>();

        private AllowedResolutionCollection _allowedResolutions = new AllowedResolutionCollection();

        private List<KeyValuePair<string, string>> _alertActions = new List<KeyValuePair<string, string>>();

        #region Packet members

        /// <summary>
        /// Get all properties from class
        /// </summary>
        /// <param name="properties"></param>
        public override void GetProperties(System.Xml.XmlNode properties)
        {
            // Runs the base serialisation first. The camera element is then found under the iq
            // child of properties, and the two-key indexer needs both the tag and the namespace to
            // match.
            base.GetProperties(properties);

            XmlElement cameraNode = properties["iq"][CameraSettingsIQTag, CameraSettingsIQNamespace];

            // Writes each scalar setting as a child element. Booleans go through
            // XmlConvert.ToString, giving "true" or "false", which XmlConvert.ToBoolean in
            // SetProperties reads back.
            XMLNodeUtilities.SetElementText(cameraNode, "siteguid", this.SiteGuid.ToString(), CameraSettingsIQNamespace);
            XMLNodeUtilities.SetElementText(cameraNode, "mac", this.Mac.ToWerksString(), CameraSettingsIQNamespace);
            XMLNodeUtilities.SetElementText(cameraNode, "isonline", XmlConvert.ToString(this.Online), CameraSettingsIQNamespace);
            XMLNodeUtilities.SetElementText(cameraNode, "firmwareVersion", this.Firmware, CameraSettingsIQNamespace);
            // The name element carries its limit as a maxLength attribute and gets text only when
            // Name is non-empty, so an empty name yields an element with just the attribute.
            XmlElement nameNode = XMLNodeUtilities.GetCreateElement(cameraNode, "name", CameraSettingsIQNamespace, true, true);
            XMLNodeUtilities.SetAttribute(nameNode, "maxLength", this.MaxNameLength.ToString());
            if (!string.IsNullOrEmpty(this.Name)) nameNode.InnerText = this.Name;

            XMLNodeUtilities.SetElementText(cameraNode, "productId", this.ProductId.ToString(), CameraSettingsIQNamespace);
            // Mirror and Invert share one imageOrientation element as attributes. Invert is
            // written under the attribute name flip, and SetProperties reads flip back into
            // Invert.
            XmlElement imageOrientationNode = XMLNodeUtilities.GetCreateElement(cameraNode, "imageOrientation", CameraSettingsIQNamespace, true, true);
            XMLNodeUtilities.SetAttribute(imageOrientationNode, "mirror", XmlConvert.ToString(this.Mirror));
            XMLNodeUtilities.SetAttribute(imageOrientationNode, "flip", XmlConvert.ToString(this.Invert));
            // Resolution is nested as resolution/value so that the allowed options can sit beside
            // the current value.
            XmlElement resolutionNode = XMLNodeUtilities.GetCreateElement(cameraNode, "resolution", CameraSettingsIQNamespace, true);
            XMLNodeUtilities.SetElementText(resolutionNode, "value", this.Resolution, CameraSettingsIQNamespace);
            // create options node for resolutions.
            if (this._allowedResolutions != null && this._allowedResolutions.Count > 0)
            {
                // Each allowed resolution becomes a resolutionItem with name and value attributes.
                // For example, an entry named "VGA" with value "640x480" gives resolutionItem
                // name="VGA" value="640x480" under resolution/options.
                XmlElement resolutionsOptionsNode = XMLNodeUtilities.GetCreateElement(
                    resolutionNode, "options", CameraSettingsIQNamespace, true);
                foreach (AllowedResolution ai in this._allowedResolutions)
                {
                    XmlElement el = resolutionsOptionsNode.OwnerDocument.CreateElement("resolutionItem",
                        CameraSettingsIQNamespace);
                    XMLNodeUtilities.SetAttribute(el, "name", ai.Name);
                    XMLNodeUtilities.SetAttribute(el, "value", ai.Value);
                    // create options node for bitrates for each resolution.
                    if (ai.AllowedBitRates != null && ai.AllowedBitRates.Count > 0)
                    {
                        // The bitRateItems element is obtained through the options node and then
                        // appended under the current resolutionItem. This moves it into the item
                        // it belongs to, which is where SetProperties looks for the bit rates.
                        XmlElement bitRatesNode = XMLNodeUtilities.GetCreateElement(
                            resolutionsOptionsNode, "bitRateItems", CameraSettingsIQNamespace, true);
                        foreach (KeyValuePair<string, string> kvp in ai.AllowedBitRates)
                        {
                            XmlElement bEl = bitRatesNode.OwnerDocument.CreateElement("bitRateItem",
                                CameraSettingsIQNamespace);
                            XMLNodeUtilities.SetAttribute(bEl, "name", kvp.Key);
                            XMLNodeUtilities.SetAttribute(bEl, "value", kvp.Value);
                            bitRatesNode.AppendChild(bEl);
                        }
                        el.AppendChild(bitRatesNode);
                    }
                    resolutionsOptionsNode.AppendChild(el);
                }
            }
            // Frame rate uses the same value/options shape as resolution, but its options are flat
            // option elements with no nested bit rates.
            XmlElement frameRateNode = XMLNodeUtilities.GetCreateElement(cameraNode, "frameRate", CameraSettingsIQNamespace, true);
            XMLNodeUtilities.SetElementText(frameRateNode, "value", this.FrameRate.ToString(), CameraSettingsIQNamespace);
            if (this._allowedFrameRates != null && this._allowedFrameRates.Count > 0)
            {
                XmlElement frameRatesOptionsNode = XMLNodeUtilities.GetCreateElement(
                    frameRateNode, "options", CameraSettingsIQNamespace, true);
                foreach (KeyValuePair<string, string> kvp in this._allowedFrameRates)
                {
                    XmlElement el = frameRatesOptionsNode.OwnerDocument.CreateElement("option",
                        CameraSettingsIQNamespace);
                    XMLNodeUtilities.SetAttribute(el, "name", kvp.Key);
                    XMLNodeUtilities.SetAttribute(el, "value", kvp.Value);
                    frameRatesOptionsNode.AppendChild(el);
                }
            }
            // The LED and backlight flags are written as "1" or "0" rather than "true" or "false".
            // XmlConvert.ToBoolean accepts both forms, so SetProperties reads them the same way as
            // the other booleans.
            XMLNodeUtilities.SetElementText(cameraNode, "bitRate", this.BitRate.ToString(), CameraSettingsIQNamespace);
            if (this.EnableStatusLed.HasValue)
                XMLNodeUtilities.SetElementText(cameraNode, "enableStatusLed", this.EnableStatusLed.Value ? "1" : "0", CameraSettingsIQNamespace);
            if (this.EnableMotionLed.HasValue)
                XMLNodeUtilities.SetElementText(cameraNode, "enableMotionLed", this.EnableMotionLed.Value ? "1" : "0", CameraSettingsIQNamespace);
            if (this.EnableBacklight.HasValue)
                XMLNodeUtilities.SetElementText(cameraNode, "enableBacklight", this.EnableBacklight.Value ? "1" : "0", CameraSettingsIQNamespace);
            XMLNodeUtilities.SetElementText(cameraNode, "enableMotionDetection", XmlConvert.ToString(this.EnableMotionDetection), CameraSettingsIQNamespace);
            // The motionSensitivity element must exist before the next two lines, because they
            // find it by indexer to attach the bounds. For example, sensitivity 5 with range 1 to
            // 10 gives text 5 with min="1" and max="10".
            XMLNodeUtilities.SetElementText(cameraNode, "motionSensitivity", this.MotionSensitivity.ToString(), CameraSettingsIQNamespace);
            XMLNodeUtilities.SetAttribute(cameraNode["motionSensitivity"], "min", this.MotionSensitivityMin.ToString());
            XMLNodeUtilities.SetAttribute(cameraNode["motionSensitivity"], "max", this.MotionSensitivityMax.ToString());

            // All the alert settings live in one alerts element that exists only when
            // AlertsEnabled has a value; with null, the thresholds, units and action are not
            // written at all.
            if (this.AlertsEnabled.HasValue)
            {
                XmlElement alertsNode = XMLNodeUtilities.GetCreateElement(cameraNode, "alerts", CameraSettingsIQNamespace, true, true);
                XMLNodeUtilities.SetElementText(alertsNode, "enabled", this.AlertsEnabled.Value ? "1" : "0", CameraSettingsIQNamespace);
                XMLNodeUtilities.SetElementText(alertsNode, "minAlertMotion", this.MinAlertMotion.ToString(), CameraSettingsIQNamespace);
                // Units and bounds are attributes on the threshold elements just written, found by
                // the indexer on alertsNode, so each SetElementText must come before its
                // SetAttribute calls.
                XMLNodeUtilities.SetAttribute(alertsNode["minAlertMotion"], "units", this.MinAlertMotionUnits);
                XMLNodeUtilities.SetAttribute(alertsNode["minAlertMotion"], "min", this.MinAlertMotionMin.ToString());
                XMLNodeUtilities.SetAttribute(alertsNode["minAlertMotion"], "max", this.MinAlertMotionMax.ToString());
                XMLNodeUtilities.SetElementText(alertsNode, "maxAlertFrequency", this.MaxAlertFrequency.ToString(), CameraSettingsIQNamespace);
                XMLNodeUtilities.SetAttribute(alertsNode["maxAlertFrequency"], "units", this.MaxAlertFrequencyUnits);
                XMLNodeUtilities.SetAttribute(alertsNode["maxAlertFrequency"], "min", this.MaxAlertFrequencyMin.ToString());
                XMLNodeUtilities.SetAttribute(alertsNode["maxAlertFrequency"], "max", this.MaxAlertFrequencyMax.ToString());

                // The alert action uses the value/options shape; an empty _alertActions list
                // writes only the current value.
                XmlElement actionNode = XMLNodeUtilities.GetCreateElement(alertsNode, "action", CameraSettingsIQNamespace, true);
                XMLNodeUtilities.SetElementText(actionNode, "value", this.AlertAction, CameraSettingsIQNamespace);

                // create options node for alert actions.
                if (this._alertActions != null && this._alertActions.Count > 0)
                {
                    XmlElement actionsOptionsNode = XMLNodeUtilities.GetCreateElement(actionNode, "options", CameraSettingsIQNamespace, true);
                    foreach (KeyValuePair<string, string> kvp in this._alertActions)
                    {
                        XmlElement el = actionsOptionsNode.OwnerDocument.CreateElement("option", CameraSettingsIQNamespace);
                        XMLNodeUtilities.SetAttribute(el, "name", kvp.Key);
                        XMLNodeUtilities.SetAttribute(el, "value", kvp.Value);
                        actionsOptionsNode.AppendChild(el);
                    }
                }
            }
        }

        /// <summary>
        /// Set all properties to class
        /// </summary>
        /// <param name="properties"></param>
        public override void SetProperties(XmlNode properties)
        {
            // Reads the layout GetProperties writes. The camera element must be present, since its
            // children are reached through indexers on it. The required scalars are assigned in
            // order, so a malformed value throws from Guid, XmlConvert or Convert at that point
            // and leaves the later properties unchanged.
            base.SetProperties(properties);

            XmlElement cameraNode = properties["iq"][CameraSettingsIQTag, CameraSettingsIQNamespace];

            // Values go through the property setters, so an empty guid raises
            // ArgumentNullException from SiteGuid, and the Name setter likewise rejects null.
            this.SiteGuid = new Guid(XMLNodeUtilities.GetNodeText(cameraNode["siteguid"]));
            this.Mac = new MacAddress(XMLNodeUtilities.GetNodeText(cameraNode["mac"]));
            this.Online = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraNode["isonline"]));
            this.Firmware = XMLNodeUtilities.GetNodeText(cameraNode["firmwareVersion"]);
            this.Name = XMLNodeUtilities.GetNodeText(cameraNode["name"]);
            this.MaxNameLength = XMLNodeUtilities.GetIntegerAttribute(cameraNode["name"], "maxLength");
            this.ProductId = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraNode["productId"]));
            this.Mirror = XMLNodeUtilities.GetBooleanAttribute(cameraNode["imageOrientation"], "mirror");
            this.Invert = XMLNodeUtilities.GetBooleanAttribute(cameraNode["imageOrientation"], "flip");
            XmlNode resolutionNode = cameraNode["resolution"];
            this.Resolution = XMLNodeUtilities.GetNodeText(resolutionNode["value"]);
            // The resolution list is cleared on every read, so a packet without resolution options
            // ends with none, unlike the frame rates and alert actions below.
            this._allowedResolutions.Clear();
            if (resolutionNode["options"] != null && resolutionNode["options"].HasChildNodes)
            {
                foreach (XmlNode node in resolutionNode["options"])
                {
                    // Only element children are taken, which skips whitespace and comment nodes.
                    // Each item's name and value attributes feed AddNew, and its bitRateItems
                    // children become that resolution's allowed bit rates.
                    if (node is XmlElement)
                    {
                        XmlElement el = node as XmlElement;
                        AllowedResolution ai = this._allowedResolutions.AddNew(el.GetAttribute("name"), el.GetAttribute("value"));
                        if (el["bitRateItems"] != null && el["bitRateItems"].HasChildNodes)
                        {
                            foreach (XmlNode bNode in el["bitRateItems"])
                            {
                                if (bNode is XmlElement)
                                {
                                    XmlElement bEl = bNode as XmlElement;
                                    ai.AllowedBitRates.Add(new KeyValuePair<string, string>(bEl.GetAttribute("name"), bEl.GetAttribute("value")));
                                }
                            }
                        }
                    }
                }
            }
            // The frameRate element must exist, since its value child is reached by chaining
            // indexers.
            this.FrameRate = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraNode["frameRate"]["value"]));

            // load frame rates if element exists, otherwise do nothing so we maintain our older list.
            XmlElement frameRatesNode = cameraNode["frameRate"]["options"];
            // The frame rate list is replaced only when options with children arrive. For example,
            // a reply carrying just frameRate/value leaves the earlier list as it was.
            if (frameRatesNode != null && frameRatesNode.HasChildNodes)
            {
                this._allowedFrameRates.Clear();
                foreach (XmlNode node in frameRatesNode)
                {
                    if (node is XmlElement)
                    {
                        XmlElement el = node as XmlElement;
                        this._allowedFrameRates.Add(new KeyValuePair<string, string>(el.GetAttribute("name"), el.GetAttribute("value")));
                    }
                }
            }
            this.BitRate = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraNode["bitRate"]));
            // Each optional flag maps element presence to the nullable. A missing enableStatusLed
            // gives null, "1" or "true" gives true, and "0" or "false" gives false.
            if (cameraNode["enableStatusLed"] == null)
            {
                this.EnableStatusLed = null;
            }
            else
            {
                
                this.EnableStatusLed = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraNode["enableStatusLed"]));
            }
            if (cameraNode["enableMotionLed"] == null)
            {
                this.EnableMotionLed = null;
            }
            else
            {

                this.EnableMotionLed = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraNode["enableMotionLed"]));
            }
            if (cameraNode["enableBacklight"] == null)
            {
                this.EnableBacklight = null;
            }
            else
            {

                this.EnableBacklight = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraNode["enableBacklight"]));
            }
            // Motion detection and sensitivity are required: their elements are read without null
            // checks, and the min and max bounds come from attributes on motionSensitivity.
            this.EnableMotionDetection = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(cameraNode["enableMotionDetection"]));
            this.MotionSensitivity = Convert.ToInt32(XMLNodeUtilities.GetNodeText(cameraNode["motionSensitivity"]));
            this.MotionSensitivityMin = XMLNodeUtilities.GetIntegerAttribute(cameraNode["motionSensitivity"], "min");
            this.MotionSensitivityMax = XMLNodeUtilities.GetIntegerAttribute(cameraNode["motionSensitivity"], "max");

            // parse alerts should alerts exist.
            XmlElement alertsNode = cameraNode["alerts"];
            // Returning here skips every alert field. With no alerts element, AlertsEnabled
            // becomes null, while the thresholds, units, action and action options keep their
            // earlier values.
            if (alertsNode == null)
            {
                this.AlertsEnabled = null;
                return;
            }
            // An alerts element without an enabled child still has its thresholds parsed, but
            // AlertsEnabled stays null, so a later GetProperties on this object omits the alerts
            // element entirely.
            if(alertsNode["enabled"] == null)
                this.AlertsEnabled = null;
            else
            {
                this.AlertsEnabled = XmlConvert.ToBoolean(XMLNodeUtilities.GetNodeText(alertsNode["enabled"]));
            }
            
            // The threshold elements are required inside alerts. Their units are read with
            // GetAttribute directly, which returns an empty string when the attribute is absent.
            this.MinAlertMotion = Convert.ToInt32(XMLNodeUtilities.GetNodeText(alertsNode["minAlertMotion"]));
            this.MinAlertMotionUnits = alertsNode["minAlertMotion"].GetAttribute("units");
            this.MinAlertMotionMin = XMLNodeUtilities.GetIntegerAttribute(alertsNode["minAlertMotion"], "min");
            this.MinAlertMotionMax = XMLNodeUtilities.GetIntegerAttribute(alertsNode["minAlertMotion"], "max");
            this.MaxAlertFrequency = Convert.ToInt32(XMLNodeUtilities.GetNodeText(alertsNode["maxAlertFrequency"]));
            this.MaxAlertFrequencyUnits = alertsNode["maxAlertFrequency"].GetAttribute("units");
            this.MaxAlertFrequencyMin = XMLNodeUtilities.GetIntegerAttribute(alertsNode["maxAlertFrequency"], "min");
            this.MaxAlertFrequencyMax = XMLNodeUtilities.GetIntegerAttribute(alertsNode["maxAlertFrequency"], "max");

            XmlNode actionNode = alertsNode["action"];
            // The action element must exist, since its children are read through it. The value
            // goes through the AlertAction setter, which throws ArgumentNullException for null or
            // empty text.
            this.AlertAction = XMLNodeUtilities.GetNodeText(actionNode["value"], null);

            // load alert action options if element exists, otherwise do nothing so we maintain our older list.
            XmlElement alertActionsNode = actionNode["options"];
            // As with frame rates, the alert action list is replaced only when options with
            // children arrive.
            if (alertActionsNode != null && alertActionsNode.HasChildNodes)
            {
                this._alertActions.Clear();
                foreach (XmlNode node in alertActionsNode)
                {
                    if (node is XmlElement)
                    {
                        XmlElement el = node as XmlElement;
                        this._alertActions.Add(new KeyValuePair<string, string>(el.GetAttribute("name"), el.GetAttribute("value")));
                    }
                }
            }
        }

        /// <summary>
        /// Create new instance of this plugin from factory
        /// </summary>
        /// <returns></returns>
        public override Packet CreateInstance()
        {
            // Gives a fresh object with every field at its default and empty collections, so no
            // state carries over from this instance.
            return new CameraGetSettingsResultResponse();
        }

        #endregion Packet members

        #region Interface implementations

        /// <summary>
        /// Both null and empty are rejected with ArgumentNullException, which is stricter than
        /// Resolution, whose setter rejects only null.
        /// </summary>
        [PacketPayload]
        public string AlertAction
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("AlertAction");

                this._alertAction = value;
            }
            get { return this._alertAction; }
        }

        [PacketPayload]
        public string MinAlertMotionUnits
        {
            set { this._minAlertMotionUnits = value; }
            get { return this._minAlertMotionUnits; }
        }

        [PacketPayload]
        public int MinAlertMotionMin
        {
            set { this._minAlertMotionMin = value; }
            get { return this._minAlertMotionMin; }
        }

        [PacketPayload]
        public int MinAlertMotionMax
        {
            set { this._minAlertMotionMax = value; }
            get { return this._minAlertMotionMax; }
        }

        [PacketPayload]
        public string MaxAlertFrequencyUnits
        {
            set { this._maxAlertFrequencyUnits = value; }
            get { return this._maxAlertFrequencyUnits; }
        }

        [PacketPayload]
        public int MaxAlertFrequencyMin
        {
            set { this._maxAlertFrequencyMin = value; }
            get { return this._maxAlertFrequencyMin; }
        }

        [PacketPayload]
        public int MaxAlertFrequencyMax
        {
            set { this._maxAlertFrequencyMax = value; }
            get { return this._maxAlertFrequencyMax; }
        }

        /// <summary>
        /// Written as the min and max attributes on motionSensitivity; nothing here checks that
        /// MotionSensitivity lies between them.
        /// </summary>
        [PacketPayload]
        public int MotionSensitivityMin
        {
            set { this._motionSensitivityMin = value; }
            get { return this._motionSensitivityMin; }
        }

        [PacketPayload]
        public int MotionSensitivityMax
        {
            set { this._motionSensitivityMax = value; }
            get { return this._motionSensitivityMax; }
        }


        [PacketPayload]
        public int MaxNameLength
        {
            set { this._maxNameLength = value; }
            get { return this._maxNameLength; }
        }

        /// <summary>
        /// Get-only: callers add or remove pairs on the returned list itself, and SetProperties
        /// replaces its contents only when the XML carries frame rate options.
        /// </summary>
        [PacketPayload]
        public List<KeyValuePair<string, string>> AllowedFrameRates
        {
            get { return this._allowedFrameRates; }
        }

        [PacketPayload]
        public List<KeyValuePair<string, string>> AlertActions
        {
            get { return this._alertActions; }
        }

        /// <summary>
        /// The same collection instance is cleared and refilled by every SetProperties call, so a
        /// reference taken earlier sees the new contents.
        /// </summary>
        [PacketPayload]
        public AllowedResolutionCollection AllowedResolutions
        {
            get { return _allowedResolutions; }
        }

        [PacketPayload]
        public bool Mirror
        {
            set { this._mirror = value; }
            get { return this._mirror; }
        }

        [PacketPayload]
        public bool Invert
        {
            set { this._invert = value; }
            get { return this._invert; }
        }

        
        /// <summary>
        /// Only null is rejected; an empty string is accepted and stored.
        /// </summary>
        [PacketPayload]
        public string Resolution
        {
            set { 
                if(value == null )
                    throw new ArgumentNullException("Resolution");

                this._resolution = value; 
            }
            get { return this._resolution; }
        }
       
        [PacketPayload]
        public int FrameRate
        {
            set { this._frameRate = value; }
            get { return this._frameRate; }
        }

        [PacketPayload]
        public int BitRate
        {
            set { this._bitRate = value; }
            get { return this._bitRate; }
        }

        /// <summary>
        /// Setting null removes enableStatusLed from the next GetProperties output.
        /// </summary>
        [PacketPayload]
        public bool? EnableStatusLed
        {
            set { this._enableStatusLed = value; }
            get { return this._enableStatusLed; }
        }

        [PacketPayload]
        public bool? EnableMotionLed
        {
            set { this._enableMotionLed = value; }
            get { return this._enableMotionLed; }
        }

        [PacketPayload]
        public bool? EnableBacklight
        {
            set { this._enableBacklight = value; }
            get { return this._enableBacklight; }
        }

        [PacketPayload]
        public bool EnableMotionDetection
        {
            set { this._enableMotionDetection = value; }
            get { return this._enableMotionDetection; }
        }

        [PacketPayload]
        public int MotionSensitivity
        {
            set { this._motionSensitivity = value; }
            get { return this._motionSensitivity; }
        }

        /// <summary>
        /// Setting null drops the whole alerts element from GetProperties output, even when the
        /// threshold properties hold values.
        /// </summary>
        [PacketPayload]
        public bool? AlertsEnabled
        {
            set { this._alertsEnabled = value; }
            get { return this._alertsEnabled; }
        }

        [PacketPayload]
        public int MinAlertMotion
        {
            set { this._minAlertMotion = value; }
            get { return this._minAlertMotion; }
        }

        [PacketPayload]
        public int MaxAlertFrequency
        {
            set { this._maxAlertFrequency = value; }
            get { return this._maxAlertFrequency; }
        }


        /// <summary>
        /// Get/Set this device mac address
        /// </summary>
        [PacketPayload]
        public MacAddress Mac
        {
            // Rejects null, and the field starts non-null, so GetProperties can always call
            // ToWerksString on it.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Mac");

                this._mac = value;
            }
            get { return this._mac; }
        }

        /// <summary>
        /// Get/Set this device's siteguid
        /// </summary>
        [PacketPayload]
        public Guid SiteGuid
        {
            // Guid.Empty counts as missing and raises ArgumentNullException. Until the first set,
            // the field keeps its default, and GetProperties writes that default.
            set
            {
                if (value == Guid.Empty)
                    throw new ArgumentNullException("SiteGuid");

                this._siteGuid = value;
            }
            get { return this._siteGuid; }
        }

        /// <summary>
        /// Get/Set this device's online state
        /// </summary>
        [PacketPayload]
        public bool Online
        {
            set { this._online = value; }
            get { return this._online; }
        }

        /// <summary>
        /// Get/Set this device's firmware version
        /// </summary>
        [PacketPayload]
        public string Firmware
        {
            set { this._firmware = value; }
            get { return this._firmware; }
        }

        /// <summary>
        /// Get/Set this device's name
        /// </summary>
        [PacketPayload]
        public string Name
        {
            // Null is rejected but an empty string is accepted; GetProperties then writes no text
            // into the name element.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Name");

                this._name = value;
            }
            get { return this._name; }
        }

        /// <summary>
        /// Get/Set this device's Product Id
        /// </summary>
        [PacketPayload]
        public int ProductId
        {
            set { this._productId = value; }
            get { return this._productId; }
        }


        #endregion Interface implementations
    }
}
