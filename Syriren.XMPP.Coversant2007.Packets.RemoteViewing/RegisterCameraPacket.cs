/*
 * Builds and reads the XMPP IQ exchange that registers cameras in the
 * urn:syriren-com:xmpp:iq:camera:register namespace. RegisterCamerasSetPacket writes each camera
 * as a camera element with mac, siteguid and isonline children, and its SetProperties reads back
 * the layout that its GetProperties writes. RegisterCamerasResultResponse carries a numeric result
 * code and, when set, the text of an exception. In both classes GetProperties and SetProperties
 * call the base method first and then work inside the registercameras element.
 */
using System;
using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core;
using Coversant.SoapBox.Core.IQ;
using Syriren.Core.Interfaces;
using Syriren.Core.Types;
using Syriren.Core.Types.XMPP;
using Syriren.Core.Interfaces.RemoteViewing;
using Syriren.Core.Types.RemoteViewing;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    public class RegisterCamerasConstants
    {
        public const string RegisterCameraNamespaceUri = "urn:syriren-com:xmpp:iq:camera:register";
        public const string RegisterCameraElementName = "registercameras";
    }

    [AsynchronousPacket(typeof(GenericIQSetPacket))]
    public class RegisterCamerasSetPacket : IQSetPacket
    {
        /// <summary>
        /// Created with the packet and never replaced. SetProperties appends to it without
        /// clearing, so reading a second payload into the same instance adds to the cameras already
        /// held.
        /// </summary>
        private RegisterCameraCollection _registerCameras = new RegisterCameraCollection();

        public RegisterCamerasSetPacket()
            : base(RegisterCamerasConstants.RegisterCameraNamespaceUri, RegisterCamerasConstants.RegisterCameraElementName,typeof(RegisterCamerasResultResponse))
        {
        }

        public RegisterCamerasSetPacket(JabberID to)
            : base(RegisterCamerasConstants.RegisterCameraNamespaceUri, RegisterCamerasConstants.RegisterCameraElementName,typeof(RegisterCamerasResultResponse), to)
        {
        }


        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // The literal must stay equal to RegisterCameraElementName. If the element is absent,
            // the indexer yields null.
            XmlElement eleCam = properties["iq"]["registercameras", RegisterCamerasConstants.RegisterCameraNamespaceUri];

            // New nodes must come from this document, because AppendChild rejects a node that was
            // created by another XmlDocument.
            XmlDocument doc = eleCam.OwnerDocument;

            XmlElement eleCams = (XmlElement)eleCam.GetCreateElement("cameras", RegisterCamerasConstants.RegisterCameraNamespaceUri, true);

            foreach (IRegisterCamera cam in _registerCameras)
            {
                XmlElement eleCamItem = doc.CreateElement("camera", RegisterCamerasConstants.RegisterCameraNamespaceUri);


                eleCamItem.SetElementText("mac", cam.Mac.ToWerksString(), RegisterCamerasConstants.RegisterCameraNamespaceUri);
                eleCamItem.SetElementText("siteguid", cam.SiteGuid.ToString(), RegisterCamerasConstants.RegisterCameraNamespaceUri);
                // Writes 1 or 0, which XmlConvert.ToBoolean in SetProperties parses back to true
                // or false.
                eleCamItem.SetElementText("isonline", cam.Online ? "1" : "0", RegisterCamerasConstants.RegisterCameraNamespaceUri);
                eleCams.AppendChild(eleCamItem);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement eleCam = properties["iq"]["registercameras", RegisterCamerasConstants.RegisterCameraNamespaceUri];

            // local-name() ignores namespaces, so cameras and camera children match whatever
            // namespace they carry. The outer lookup still needs the exact namespace URI.
            XmlNodeList nlCams = eleCam.SelectNodes("*[local-name()='cameras']/*[local-name()='camera']");

            foreach (XmlNode nCam in nlCams)
            {
                XmlElement eCam = nCam as XmlElement;

                MacAddress mac = new MacAddress(eCam["mac"].GetNodeText());

                IRegisterCamera cam = _registerCameras.AddNew(mac);

                // Text that is not a GUID makes new Guid throw FormatException. The cameras read
                // before it stay in the collection.
                cam.SiteGuid = new Guid(eCam["siteguid"].GetNodeText());
                cam.Online = XmlConvert.ToBoolean(eCam["isonline"].GetNodeText());
            }
        }


        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new RegisterCamerasSetPacket();
        }

        [PacketPayload]
        public RegisterCameraCollection Cameras
        {
            get { return _registerCameras; }
        }

    }



    /// <summary>
    /// Answers a register request with a ResponseType code and an optional exception. The second
    /// constructor hands the set packet it answers to the base.
    /// </summary>
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class RegisterCamerasResultResponse : IQResultPacket, IRemoteViewingResult
    {
        private ResponseType _result;
        private Exception _exception;

        public RegisterCamerasResultResponse()
            : base(RegisterCamerasConstants.RegisterCameraNamespaceUri, RegisterCamerasConstants.RegisterCameraElementName)
        {
        }

        public RegisterCamerasResultResponse(RegisterCamerasSetPacket p)
            : base(RegisterCamerasConstants.RegisterCameraNamespaceUri, RegisterCamerasConstants.RegisterCameraElementName, p)
        {
        }

        [PacketPayload]
        public ResponseType Result
        {
            get { return _result; }
            set { _result = value; }
        }

        [PacketPayload]
        public Exception ResultException
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement ele = properties["iq"]["registercameras", RegisterCamerasConstants.RegisterCameraNamespaceUri];

            // The enum is written as its integer value. The exception is written through ToString,
            // so its type name, message and stack trace are sent as plain text.
            ele.SetElementText("result", ((int)this.Result).ToString(), RegisterCamerasConstants.RegisterCameraNamespaceUri);
            if (this.ResultException != null)
                ele.SetElementText("exception", this.ResultException.ToString(), RegisterCamerasConstants.RegisterCameraNamespaceUri);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement ele = properties["iq"]["registercameras", RegisterCamerasConstants.RegisterCameraNamespaceUri];

            // The cast does not check that the number names a defined ResponseType member, so an
            // unknown code still yields an enum value.
            this.Result = (ResponseType)Convert.ToInt32(ele["result"].GetNodeText());

            if (!string.IsNullOrEmpty(ele["exception"].GetNodeText()))
            {
                // Only the text survives: the rebuilt exception is a plain Exception whose Message
                // holds the sender's whole ToString output.
                this.ResultException = new Exception(ele["exception"].GetNodeText());
            }
        }
    }
}
