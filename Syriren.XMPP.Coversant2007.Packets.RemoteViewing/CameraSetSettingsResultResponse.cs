using System.Linq;
using System.Xml;

using Coversant.SoapBox;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using Coversant.SoapBox.Base;

using Syriren.Core.Interfaces;
using Syriren.Core.Types;
using Syriren.Core.Types.XMPP;


namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    /// <summary>
    /// Creates a Camera packet using the specified values in the CameraSetSettingsPacket. 
    /// That packet was sent to the server and the response is
    /// the result of that request.
    /// </summary>
    [AsynchronousPacket(typeof(IQResultResponse))]    
    public class CameraSetSettingsResultResponse : IQResultPacket
    {
        /// <summary>
        /// Used to construct a CameraSetSettingsResultResponse packet
        /// </summary>
        public CameraSetSettingsResultResponse() : base(CameraSettingsConstants.CameraSettingsNamespaceUri, CameraSettingsConstants.CameraSettingsElementName)
        {
        }

        /// <summary>
        /// Used to construct a CameraSetSettingsResultResponse packet
        /// </summary>
        /// <param name="p">The packet the result is a response for</param>
        public CameraSetSettingsResultResponse(CameraSetSettingsPacket p) : base(CameraSettingsConstants.CameraSettingsNamespaceUri, CameraSettingsConstants.CameraSettingsElementName, p)
        {
        }


        /// <summary>
        /// Copies the values of the packet into the properties XmlNode passed in
        /// as a parameter.
        /// </summary>
        /// <param name="properties">The packet to copy the values of this Packet into</param>
        public override void GetProperties(XmlNode properties)
        {
            // The acknowledgement carries no payload of its own; only the base IQ result content
            // is written.
            base.GetProperties(properties);
        }

        /// <summary>
        /// Sets the values of this packet from the properties XmlNode that was
        /// passed in as a parameter
        /// </summary>
        /// <param name="properties">The packet to update the values from</param>
        public override void SetProperties(XmlNode properties)
        {
            // Nothing is read beyond the base result, so a successful reply confirms the request
            // without returning the camera's settings.
            base.SetProperties(properties);

        }

        /// <summary>
        /// Creates a new instance of a CameraSetSettingsResultResponse with
        /// the default constructor.
        /// </summary>
        /// <returns>A new instance of a CameraSetSettingsResultResponse</returns>
        public override Packet CreateInstance()
        {
            // Builds this concrete type so replies parsed by the library are typed as
            // CameraSetSettingsResultResponse, matching the type the request passes to its base.
            return new CameraSetSettingsResultResponse();
        }
    }
}
