/*
 * Serializes an alert site's settings to a caller-supplied stream as one compact UTF-8 XML
 * document. WriteAlertState is the only entry point. It writes an AlertInfo root, then the
 * frequency and motion filter as integers, then a Cameras list and a Recipients list. Each list
 * loops over its collection and writes one child element per item, with that item's leaf elements
 * inside it. The element order comes from the call sequence, and at the end the stream is flushed
 * but not closed.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using SyriRen.Werks.XMPP;
using SyriRen.Logging;
using SyriRen.Werks.Alerts;

namespace SyriRen.Werks.RemoteViewing
{
    public class WriteUpdateAlertsRequest : XmlTextWriter
    {

        public WriteUpdateAlertsRequest(Stream requestStream)
            : base(requestStream, Encoding.UTF8)
        {
            // Formatting.None writes the whole document on one line, with no indentation
            // whitespace between elements.
            Formatting = Formatting.None;
        }

        public void WriteAlertState(IAlertSiteState siteState)
        {
            WriteStartDocument();
            WriteStartElement("AlertInfo");

            // A null siteState throws here on the first property access, after the root element
            // has already been started.
            WriteFrequency(siteState.AlertFrequency);

            WriteMotionFilter(siteState.MotionFilter);

            WriteCameras(siteState.Cameras);

            WriteRecipients(siteState.Recipients);

            WriteEndElement();
            WriteEndDocument();
            // Flush hands the buffered bytes to the stream, which stays open for the caller.
            Flush();
        }

        private void WriteFrequency(int frequency)
        {
            WriteStartElement("Frequency");
            WriteValue(frequency);
            WriteEndElement();
        }

        private void WriteMotionFilter(int motionFilter)
        {
            WriteStartElement("MotionFilter");
            WriteValue(motionFilter);
            WriteEndElement();
        }

        private void WriteCameras(IAlertCameraCollection cameras)
        {
            WriteStartElement("Cameras");
            // An empty collection still writes an empty Cameras element, so the list element is
            // present in every document.
            foreach (AlertCamera camera in cameras)
            {
                WriteCamera(camera);
            }
            WriteEndElement();
        }

        private void WriteCamera(AlertCamera camera)
        {
            WriteStartElement("Camera");
            WriteCameraName(camera.Name);
            WriteCameraMacAddress(camera.MacAddress);
            // bool.ToString gives True or False, so lowering it yields true or false, matching XML
            // boolean text.
            WriteCameraAlertEnabledState(camera.IsEnabled.ToString().ToLower());
            WriteCameraScheduleID(camera.ScheduleID);
            WriteEndElement();
        }

        private void WriteCameraName(string name)
        {
            WriteStartElement("CameraName");
            WriteValue(name);
            WriteEndElement();
        }

        private void WriteCameraMacAddress(string macAddress)
        {
            WriteStartElement("MacAddress");
            WriteValue(macAddress);
            WriteEndElement();
        }

        private void WriteCameraAlertEnabledState(string enabled)
        {
            WriteStartElement("AlertsEnabled");
            WriteValue(enabled);
            WriteEndElement();
        }
        private void WriteCameraScheduleID(string ScheduleID)
        {
            WriteStartElement("ScheduleId");
            WriteValue(ScheduleID);
            WriteEndElement();
        }

        private void WriteRecipients(IAlertRecipientCollection recipients)
        {
            WriteStartElement("Recipients");
            foreach (AlertRecipient recipient in recipients)
            {
                WriteRecipient(recipient);
            }
            WriteEndElement();
        }

        private void WriteRecipient(AlertRecipient recipient)
        {
            WriteStartElement("Recipient");
            WriteRecipientName(recipient.Name);
            WriteRecipientEmail(recipient.EmailAddress);
            // AttachmentType is written as its ToString text, and the element carrying it is named
            // MessageType rather than after the property.
            WriteRecipientMessageType(recipient.AttachmentType.ToString());
            WriteEndElement();
        }

        private void WriteRecipientName(string name)
        {
            WriteStartElement("Name");
            WriteValue(name);
            WriteEndElement();
        }

        private void WriteRecipientEmail(string email)
        {
            WriteStartElement("Email");
            WriteValue(email);
            WriteEndElement();
        }

        private void WriteRecipientMessageType(string messageType)
        {
            WriteStartElement("MessageType");
            WriteValue(messageType);
            WriteEndElement();
        }
    }
}
