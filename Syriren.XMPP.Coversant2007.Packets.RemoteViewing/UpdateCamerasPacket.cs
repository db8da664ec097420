/*
 * Builds and reads the XMPP IQ exchange that updates cameras already known, in the
 * urn:syriren-com:xmpp:iq:camera:update namespace. UpdateCamerasSetPacket uses the same camera
 * collection type as registration. Each camera element adds firmwareVersion, name and productId to
 * the mac, siteguid and isonline fields. GetProperties writes the fields in one fixed layout and
 * SetProperties reads that same layout back into a fresh list entry per camera.
 * UpdateCamerasResultResponse returns an integer result code and optional exception text in the
 * same way as the register reply.
 */
using System;
using System.Xml;
using Coversant.SoapBox.Base;
using Coversant.SoapBox.Core.IQ;
using Syriren.Core.Interfaces;
using Syriren.Core.Types;
using Syriren.Core.Types.XMPP;
using Syriren.Core.Interfaces.RemoteViewing;
using Syriren.Core.Interfaces.Device;
using Syriren.Core.Types.RemoteViewing;
using Coversant.SoapBox.Core;

namespace Syriren.XMPP.Coversant2007.Packets.RemoteViewing
{
    public class UpdateCamerasConstants
    {
        public const string UpdateCameraNamespaceUri = "urn:syriren-com:xmpp:iq:camera:update";
        public const string UpdateCameraElementName = "updatecameras";
    }

    [AsynchronousPacket(typeof(GenericIQSetPacket))]
    public class UpdateCamerasSetPacket : IQSetPacket
    {
        /// <summary>
        /// Filled by callers through Cameras or by SetProperties. Nothing clears it, so repeated
        /// reads into one instance accumulate entries.
        /// </summary>
        private RegisterCameraCollection _updateCameras = new RegisterCameraCollection();

        public UpdateCamerasSetPacket()
            : base(UpdateCamerasConstants.UpdateCameraNamespaceUri, UpdateCamerasConstants.UpdateCameraElementName, typeof(UpdateCamerasResultResponse))
        {
        }

        public UpdateCamerasSetPacket(JabberID to)
            : base(UpdateCamerasConstants.UpdateCameraNamespaceUri, UpdateCamerasConstants.UpdateCameraElementName, typeof(UpdateCamerasResultResponse), to)
        {
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // This literal has to match UpdateCameraElementName. A missing element leaves the
            // indexer returning null.
            XmlElement eleCam = properties["iq"]["updatecameras", UpdateCamerasConstants.UpdateCameraNamespaceUri];

            // The camera elements are created from the owning document so that AppendChild accepts
            // them.
            XmlDocument doc = eleCam.OwnerDocument;

            XmlElement eleCams = (XmlElement)eleCam.GetCreateElement("cameras", UpdateCamerasConstants.UpdateCameraNamespaceUri, true);

            foreach (IRegisterCamera cam in _updateCameras)
            {
                XmlElement eleCamItem = doc.CreateElement("camera", UpdateCamerasConstants.UpdateCameraNamespaceUri);


                eleCamItem.SetElementText("mac", cam.Mac.ToWerksString(), UpdateCamerasConstants.UpdateCameraNamespaceUri);
                eleCamItem.SetElementText("siteguid", cam.SiteGuid.ToString(), UpdateCamerasConstants.UpdateCameraNamespaceUri);
                eleCamItem.SetElementText("isonline", cam.Online ? "1" : "0", UpdateCamerasConstants.UpdateCameraNamespaceUri);
                // The element names here, including the mixed case of firmwareVersion and
                // productId, must match the names SetProperties reads. The XmlElement indexer
                // compares names case-sensitively.
                eleCamItem.SetElementText("firmwareVersion", cam.Firmware, UpdateCamerasConstants.UpdateCameraNamespaceUri);
                eleCamItem.SetElementText("name", cam.Name, UpdateCamerasConstants.UpdateCameraNamespaceUri);
                // The product id goes out as decimal text, for example 42 becomes "42", and
                // Convert.ToInt32 turns it back into 42.
                eleCamItem.SetElementText("productId", cam.ProductId.ToString(), UpdateCamerasConstants.UpdateCameraNamespaceUri);

                eleCams.AppendChild(eleCamItem);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement eleCam = properties["iq"]["updatecameras", UpdateCamerasConstants.UpdateCameraNamespaceUri];

            // Matching by local-name() accepts cameras and camera children in any namespace. The
            // updatecameras lookup above still requires the exact URI.
            XmlNodeList nlCams = eleCam.SelectNodes("*[local-name()='cameras']/*[local-name()='camera']");

            foreach(XmlNode nCam in nlCams)
            {
                XmlElement eCam = nCam as XmlElement;
                MacAddress mac = new MacAddress(eCam["mac"].GetNodeText());

                // AddNew takes the parsed MAC and returns the new entry. The remaining fields are
                // then set on that entry.
                IRegisterCamera cam = _updateCameras.AddNew(mac);

                // new Guid throws FormatException on malformed text. Convert.ToInt32 below throws
                // on non-numeric or empty text. Either stops the loop with the earlier cameras
                // already added.
                cam.SiteGuid = new Guid(eCam["siteguid"].GetNodeText());
                cam.Online = XmlConvert.ToBoolean( eCam["isonline"].GetNodeText());
                cam.Firmware = eCam["firmwareVersion"].GetNodeText();
                cam.Name = eCam["name"].GetNodeText();
                cam.ProductId = Convert.ToInt32(eCam["productId"].GetNodeText());
            }
        }


        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new UpdateCamerasSetPacket();
        }

        [PacketPayload]
        public RegisterCameraCollection Cameras
        {
            get { return _updateCameras; }
        }
    }


    /// <summary>
    /// Reply to an update request, holding a ResponseType code and an optional exception. The
    /// second constructor passes the answered set packet to the base.
    /// </summary>
    [AsynchronousPacket(typeof(IQResultResponse))]
    public class UpdateCamerasResultResponse : IQResultPacket, IRemoteViewingResult
    {
        private ResponseType _resultCode;
        private Exception _exception;

        public UpdateCamerasResultResponse()
            : base(UpdateCamerasConstants.UpdateCameraNamespaceUri, UpdateCamerasConstants.UpdateCameraElementName)
        {
        }

        public UpdateCamerasResultResponse(UpdateCamerasSetPacket p)
            : base(UpdateCamerasConstants.UpdateCameraNamespaceUri, UpdateCamerasConstants.UpdateCameraElementName, p)
        {
        }

        [PacketPayload]
        public ResponseType Result
        {
            get { return _resultCode; }
            set { _resultCode = value; }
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

            XmlElement ele = properties["iq"]["updatecameras", UpdateCamerasConstants.UpdateCameraNamespaceUri];

            // The result travels as the integer behind the enum. The exception, when present,
            // travels as its full ToString text.
            ele.SetElementText("result", ((int)this.Result).ToString(), UpdateCamerasConstants.UpdateCameraNamespaceUri);
            if (this.ResultException != null)
                ele.SetElementText("exception", this.ResultException.ToString(), UpdateCamerasConstants.UpdateCameraNamespaceUri);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement ele = properties["iq"]["updatecameras", UpdateCamerasConstants.UpdateCameraNamespaceUri];


            // The cast accepts any integer, so a code with no matching ResponseType member is kept
            // as is.
            this.Result = (ResponseType)Convert.ToInt32(ele["result"].GetNodeText());

            if (!string.IsNullOrEmpty(ele["exception"].GetNodeText()))
            {
                // The received text becomes the Message of a plain Exception, so the original
                // exception type is not rebuilt.
                this.ResultException = new Exception(ele["exception"].GetNodeText());
            }
        }

        /// <summary>
        /// Returns a blank response. Its fields are then filled by a later SetProperties call.
        /// </summary>
        public override Coversant.SoapBox.Base.Packet CreateInstance()
        {
            return new UpdateCamerasResultResponse();
        }
    }
}
