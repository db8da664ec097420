/*
 * Parses an alerts-enabled reply from a stream into an IAlertSiteState, as an XmlTextReader
 * subclass whose helpers all move one shared reader position. ReadAlertsEnabledResult finds
 * AlertsEnabledResult, and ReadAlertInfoElement walks its content, passing Cameras to
 * ReadCamerasElement. That method clears the state's cameras and reads each Camera through
 * ReadCameraElement. The camera helpers are entered just past their start tag and leave the reader
 * past the matching end tag, so the calling loop goes on at the next sibling.
 */
using System;
using System.Xml;
using SyriRen.Werks.Alerts;

namespace SyriRen.Werks.RemoteViewing
{
    public class ReadAlertsEnabledResponse : System.Xml.XmlTextReader
    {


        public ReadAlertsEnabledResponse(System.IO.Stream responseStream)
            : base(responseStream)
        {
        }
        #region private methods
        public void ReadAlertsEnabledResult(IAlertSiteState siteState)
        {
            // The first element in the stream must be AlertsEnabledResult; any other element here
            // throws.
            while (Read())
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "AlertsEnabledResult")
                    {
                        // Steps past the start tag so the helper begins on the first child or on
                        // whitespace.
                        Read();
                        ReadAlertInfoElement(siteState);
					}
					else
					{
						throw new Exception("Expected AlertsEnabledResult element");
                    }
                }
            }
        }

        private void ReadAlertInfoElement(IAlertSiteState siteState)
		{
            // This loop has no end-tag exit. It keeps reading to the end of the stream, stepping
            // over end tags and text with Read and skipping unknown elements whole.
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
						if (Name == "Cameras")
						{
							// An empty Cameras element has no end tag for ReadCamerasElement to
							// stop at, so it is stepped over and the state's camera list is left
							// unchanged.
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
							ReadUnknownElement();
						}
				}
				else
				{
					Read();
				}
			}
        }


        private void ReadCamerasElement(IAlertSiteState siteState)
        {

		  // Clearing first makes the reply replace the camera list instead of adding to it.
		  siteState.ClearCameras();

			
            while (!EOF)
            {
                // Each Camera consumes its own end tag, so the first end tag met here closes
                // Cameras.
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
				}
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Any child other than Camera throws.
                    if (Name == "Camera")
                    {
                        Read();
                        ReadCameraElement(siteState);
                    }
                    else
                    {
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
                        // bool.Parse accepts true or false in any letter case; other text, such as
                        // 1, throws FormatException.
                        alertsEnabled = bool.Parse(value);
                    }
					else if( Name == "ScheduleId" )
					{
						scheduleId = ReadElementContentAsString();
					}
					else if (Name == "ScheduleName")
					{
						// ScheduleName and FirmwareVersion are read and discarded, which moves the
						// reader past their end tags.
						ReadElementContentAsString();
					}
					else if (Name == "FirmwareVersion")
					{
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
