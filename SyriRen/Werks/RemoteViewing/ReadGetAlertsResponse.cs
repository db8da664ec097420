/*
 * Parses an alert settings reply into an IAlertSiteState: the alert frequency, the motion filter,
 * the camera list and the recipient list. ReadAlertSiteState finds AlertInfo, and
 * ReadAlertInfoElement dispatches each child to a helper that reads it and leaves the reader on
 * the following node. Cameras and Recipients each clear their list in the state before adding the
 * parsed entries, while an empty or absent element leaves that list unchanged. All helpers share
 * this reader's position, so each one must consume exactly its own element, end tag included.
 */
using System;
using System.Xml;
using SyriRen.Werks.Alerts;

namespace SyriRen.Werks.RemoteViewing
{
    public class ReadGetAlertsResponse : System.Xml.XmlTextReader
    {

        #region ctor

        public ReadGetAlertsResponse(System.IO.Stream responseStream)
            : base(responseStream)
        {
        }
        #endregion

        #region private methods
        public void ReadAlertSiteState(IAlertSiteState siteState)
        {
            // The first element in the stream must be AlertInfo; any other element here throws.
            while (Read())
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "AlertInfo")
                    {
                         // Steps past the AlertInfo start tag so the helper begins on its first
                         // child or on whitespace.
                         Read();
                         ReadAlertInfoElement(siteState);
                    }
                    else
                    {
                        throw new Exception("Expected AlertInfo element");
                    }

                }
            }
        }

        private void ReadAlertInfoElement(IAlertSiteState siteState)
        {
            // This loop has no end-tag exit. It reads on to the end of the stream, stepping over
            // end tags and text and skipping unknown elements.
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Frequency")
                    {
                        // Frequency and MotionFilter are read as integers. ReadElementContentAsInt
                        // moves past the end tag and throws on text that is not an integer.
                        ReadFrequencyElement(siteState);
                    }
                    else
                        if (Name == "MotionFilter")
                        {
                            ReadMotionFilterElement(siteState);
                        }
                        else
                        {
                            if (Name == "Cameras")
                            {
                                // An empty Cameras element is stepped over without clearing the
                                // camera list, because ReadCamerasElement would find no end tag of
                                // its own.
                                if (IsEmptyElement)
                                {
                                    Read();
                                }
                                else
                                {
                                    Read();
                                    ReadCamerasElement(siteState);
                                }
                            }
                            else
                            {
                                if (Name == "Recipients")
                                {
                                    // An empty Recipients element likewise leaves the recipient
                                    // list unchanged.
                                    if (IsEmptyElement)
                                    {
                                        Read();
                                    }
                                    else
                                    {
                                        Read();
                                        ReadRecipientsElement(siteState);
                                    }
                                }
                                else
                                {
                                    // Unknown children are skipped with their content.
                                    ReadUnknownElement();
                                }
                            }
                        }

                }
                else
                {
                    Read();
                }
            }

        }

        private void ReadFrequencyElement(IAlertSiteState siteState)
        {
            int value = ReadElementContentAsInt();
            siteState.AlertFrequency = value;
       }
        private void ReadMotionFilterElement(IAlertSiteState siteState)
        {
            int value = ReadElementContentAsInt();
            siteState.MotionFilter = value;
        }
        private void ReadRecipientsElement(IAlertSiteState siteState)
        {
            // Clearing first makes the reply replace the recipient list instead of adding to it.
            siteState.ClearRecipients();

            while (!EOF)
            {
                // Each Recipient consumes its own end tag, so the first end tag met here closes
                // Recipients.
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Any child other than Recipient throws.
                    if (Name == "Recipient")
                    {
                        Read();
                        ReadRecipientElement(siteState);
                    }
                    else
                    {
                        throw new Exception("Expected Recipient element");
                    }
                }
                else
                {
                    Read();
                }
            }
        }

        private void ReadRecipientElement(IAlertSiteState siteState)
        {
            // A Recipient missing a child keeps an empty string for it.
            string recipientName = "";
            string email = "";
            string messageType = "";
            
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Name")
                    {
                        recipientName = ReadElementContentAsString();
                    }
                    else if (Name == "Email")
                    {
                        email = ReadElementContentAsString();
                    }
                    else if (Name == "MessageType")
                    {
                        messageType = ReadElementContentAsString();
                    }
                    else
                    {
                        // An unknown element is skipped with its content and its end tag.
                        ReadUnknownElement();
                    }

                    //no Read
                }
                else
                {
                    Read();
                }
            }
            
            // A recipient needs all three values; if any one is missing or empty, the recipient is
            // dropped without error.
            if (recipientName.Length > 0 && email.Length > 0 && messageType.Length > 0)
            {
                // The message type is matched to an AlertAttachmentType member name ignoring case,
                // or taken as a number; an unknown name throws ArgumentException.
                AlertAttachmentType attachmentType = (AlertAttachmentType) Enum.Parse(typeof(AlertAttachmentType), messageType, true);
                siteState.AddRecipient(recipientName, email, attachmentType);
            }
        }


        private void ReadCamerasElement(IAlertSiteState siteState)
        {

			// Clearing first makes the reply replace the camera list.
			siteState.ClearCameras();
			
            while (!EOF)
            {
                // The first end tag met here closes Cameras, since each Camera consumes its own
                // end tag.
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Camera")
                    {
                        Read();
                        ReadCameraElement(siteState);
                    }
                    else
                    {
                        // Any child other than Camera throws.
                        throw new Exception("Expected Camera element");
                    }
                }
                else
                {
                    Read();
                }
            }
        }

        private void ReadCameraElement(IAlertSiteState siteState)
        {
            // A Camera missing one of these children keeps these empty or false defaults.
            string cameraName = "";
            string macAddress = "";
            bool alertsEnabled = false;
			
			string scheduleId = "";

			
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "CameraName")
                    {
                        cameraName = ReadElementContentAsString();
                    }
                    else if (Name == "MacAddress")
                    {
                        macAddress = ReadElementContentAsString();
                    }
                    else if (Name == "AlertsEnabled")
                    {
                        string value = ReadElementContentAsString();
                        // bool.Parse accepts true or false in any letter case; other text throws
                        // FormatException.
                        alertsEnabled = bool.Parse(value);
                    }
					else if( Name == "ScheduleId" )
					{
						scheduleId = ReadElementContentAsString();
					}
					else if (Name == "FirmwareVersion")
					{
						// FirmwareVersion is read and discarded; any other unknown child, such as
						// ScheduleName, is skipped below.
						ReadElementContentAsString();
					}
                    else
                    {
                        ReadUnknownElement();
                    }
                }
                else
                {
                    Read();
                }
            }
			
            // A camera without a name or MAC address is dropped without error.
            if (cameraName.Length > 0 && macAddress.Length > 0)
            {
                // Stays -1 when MacAddress2Camera finds no camera for the MAC address.
                int index = -1;
                CCamera camera = G.CameraMgr.MacAddress2Camera(macAddress);
                if (camera != null)
                {
                    index = camera.s8CameraNumber;
                }
                siteState.AddCamera(cameraName, macAddress, index, alertsEnabled,scheduleId);
            }
        }

        /// <summary>
        /// Skips the element the reader is on, with all of its children and its end tag.
        /// </summary>
        private void ReadUnknownElement()
        {
            Skip();
        }

        #endregion
    }
}
