/*
 * Builds and parses an IQ get request that asks for a camera's settings, naming the camera by its
 * MAC address. GetProperties runs the base serialization and then writes the address as a mac
 * element inside the camera child. SetProperties runs the base step and then reads that mac text
 * back into a new address. The Mac property holds the address used in both directions.
 */
using System;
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
    /// The packet used to get the Settings for the Camera:
    /// e.g. -
    /// <![CDATA[
    /// <iq type='get' id='news1'>
    ///    <camera xmlns='urn:syriren-com:xmpp:iq:camera:settings'>
    ///        <mac>001122334455</mac>
    ///    </camera>
    /// </iq>
    /// ]]>
    /// </summary>
    [AsynchronousPacket(typeof(GenericIQGetPacket))]
    public class CameraGetSettingsPacket : IQGetPacket, IDevice
    {
        /// <summary>
        /// Starts as a default MacAddress, so GetProperties has an address to write even if Mac is
        /// never set.
        /// </summary>
        private MacAddress _mac = new MacAddress();

        public CameraGetSettingsPacket()
            : base("urn:syriren-com:xmpp:iq:camera:settings", "camera", typeof(CameraGetSettingsResultResponse))
        {
        }

        /// <summary>
        /// Same as the parameterless constructor, but also addresses the request to the given
        /// recipient.
        /// </summary>
        public CameraGetSettingsPacket(JabberID to) : base("urn:syriren-com:xmpp:iq:camera:settings", "camera", typeof(CameraGetSettingsResultResponse), to)
        {
        }

        #region IPacket Members

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Runs after the base call and looks up the camera child by both name and settings
            // namespace under the iq element.
            XmlElement camera = properties["iq"]["camera", "urn:syriren-com:xmpp:iq:camera:settings"];
            camera.SetElementText("mac", _mac.ToWerksString(), "urn:syriren-com:xmpp:iq:camera:settings");
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement camera = properties["iq"]["camera", "urn:syriren-com:xmpp:iq:camera:settings"];
            // Replaces the stored address with one built from the mac element's text.
            _mac = new MacAddress(camera["mac"].GetNodeText());
        }

        /// <summary>
        /// Returns a new packet of this type that holds the default address.
        /// </summary>
        public override Packet CreateInstance()
        {
            return new CameraGetSettingsPacket();
        }

        #endregion IPacket Members

        [PacketPayload]
        public MacAddress Mac
        {
            get { return _mac; }
            set
            {
                // Refusing null keeps _mac non-null, so GetProperties can always call
                // ToWerksString on it.
                if (value == null)
                {
                    throw new ArgumentNullException("Mac");
                }
                _mac = value;
            }
        }
    }
}
