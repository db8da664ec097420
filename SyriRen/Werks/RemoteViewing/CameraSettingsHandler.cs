using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Syriren.Core;
using Syriren.Core.Attributes;
using Syriren.Core.Interfaces;
using Syriren.Core.Interfaces.Device;
using Syriren.Core.Types;

using SyriRen.Logging;
using SyriRen.Werks.Site;
using SyriRen.Werks.XMPP;

namespace SyriRen.Werks.RemoteViewing
{
	/// <summary>
	/// Helper to process GetCameraSettings messages from the NVR
	/// </summary>
	public class CameraSettingsHandler
	{
		/// <summary>
		/// Typed Byte constants make the conditional expressions below produce a Byte, so they
		/// compare directly with the byte flags in the strCamCtrl structure.
		/// </summary>
		private const Byte byte1 = 1, byte0 = 0;

		#region Get

		/// <summary>
		/// Populates the camera with the current settings from the matching camera.
		/// </summary>
		/// <param name="macAddress">Camera MAC address.</param>
		/// <param name="cameraProperties">Camera properties that will be set.</param>
		/// <param name="cameraConstraints">Camera constraints that will be set.</param>
		/// <returns>CameraGetSettingsResult code that has results of the retrieval attempt.</returns>
		public static CameraGetSettingsResult Get(MacAddress macAddress, ref Syriren.Core.Interfaces.ICamera cameraProperties, ref ICameraConstraints cameraConstraints)
		{
			// Make sure thread culture is correct before displaying any strings or we get English strings
			SyriRenCultureManager.SetThreadCulture();

			// All three arguments must be non-null. Nothing is filled in and no lookup is done
			// when any of them is null.
			if (macAddress == null || cameraProperties == null || cameraConstraints == null)
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"CameraSettingsHandler.Get: null argument passed in.  Returning CameraUnexpectedError."));

				return CameraGetSettingsResult.CameraUnexpectedError;
			}

			CameraGetSettingsResult result = CameraGetSettingsResult.Success;

			// The camera is looked up by the Werks-formatted MAC string. Null means no camera has
			// that address.
			CCamera camera = G.CameraMgr.MacAddress2Camera(macAddress.ToWerksString());

			if (camera == null)
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"CameraSettingsHandler.Get: Camera not found for MAC address {0}.",
					macAddress.ToWerksString()));

				result = CameraGetSettingsResult.CameraWithMacAddressNotFound;
			}
			else if (!camera.IsDetected)
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Get: Camera '{1}' ({2}) not UPnP detected. /H{3}", camera.s8CameraNumber,
					camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index));

				result = CameraGetSettingsResult.CameraNotDetected;
			}
			else
			{
				G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Get: Getting camera settings for '{1}' ({2}). /H{3}", camera.s8CameraNumber,
					camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index));
	
				// Camera constraints
				cameraConstraints.MaxNameLength = C.s8MaxLenCameraName;
				cameraConstraints.MotionSensitivityMin = 0;
				cameraConstraints.MotionSensitivityMax = 100;
				cameraConstraints.MinAlertMotionMin = 0;
				cameraConstraints.MinAlertMotionMax = 99;
				cameraConstraints.MinAlertMotionUnits = "seconds";
				cameraConstraints.MaxAlertFrequencyMin = 0;
				cameraConstraints.MaxAlertFrequencyMax = 99;
				cameraConstraints.MaxAlertFrequencyUnits = "minutes";

				// Set up constraints for the allowed resolution values
				AllowedResolution vgaResolution = cameraConstraints.AllowedResolutions.AddNew(
					CamRes.VGA_640x480.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CamRes.VGA_640x480.GetShortDescription());
				// Each entry pairs a localized label with an invariant numeric value. Set compares
				// against the numeric value, so the values must stay culture-free.
				vgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 400), "400"));
				vgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 600), "600"));
				vgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 800), "800"));
				AllowedResolution qvgaResolution = cameraConstraints.AllowedResolutions.AddNew(
					CamRes.QVGA_320x240.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CamRes.QVGA_320x240.GetShortDescription());
				qvgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 150), "150"));
				qvgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 300), "300"));
				qvgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 450), "450"));
				qvgaResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, 600), "600"));

				// Set up constraints for the allowed frame rate values
				// A value of 150 = 15 FPS, a value of 100 = 10FPS, and a value of 50 = 5FPS.
				cameraConstraints.AllowedFrameRates.Add(new KeyValuePair<string, string>(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					SyriRen.Werks.Properties.Resources.RemoteViewing_CameraSettingsHandler_FPS, 15), "150"));
				cameraConstraints.AllowedFrameRates.Add(new KeyValuePair<string, string>(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					SyriRen.Werks.Properties.Resources.RemoteViewing_CameraSettingsHandler_FPS, 10), "100"));
				cameraConstraints.AllowedFrameRates.Add(new KeyValuePair<string, string>(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					SyriRen.Werks.Properties.Resources.RemoteViewing_CameraSettingsHandler_FPS, 5), "50"));

				// Set up constraints for the allowed alert actions
				cameraConstraints.AlertActions.Add(new KeyValuePair<string, string>(
					CCamera.AlertActions.DoNothing.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CCamera.AlertActions.DoNothing.ToString()));
				cameraConstraints.AlertActions.Add(new KeyValuePair<string, string>(
					CCamera.AlertActions.SendTextMsg.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CCamera.AlertActions.SendTextMsg.ToString()));
				cameraConstraints.AlertActions.Add(new KeyValuePair<string, string>(
					CCamera.AlertActions.SendVideoFrame.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CCamera.AlertActions.SendVideoFrame.ToString()));
				cameraConstraints.AlertActions.Add(new KeyValuePair<string, string>(
					CCamera.AlertActions.SendVideoSegment.GetDescription(SyriRen.Werks.Properties.Resources.ResourceManager), CCamera.AlertActions.SendVideoSegment.ToString()));

				// Current values
				ISite site = G.RemoteViewing.SiteManager.ActiveSite;
				// Guid.Empty is reported when there is no active site.
				cameraProperties.SiteGuid = site != null ? site.SiteId : Guid.Empty;
				// This branch is reached only when IsDetected is true, so the camera is reported
				// as online.
				cameraProperties.Online = true;
				cameraProperties.Firmware = camera.strFirmwareVersion;
				cameraProperties.Name = camera.strCamNameNotNullOrEmpty;
				cameraProperties.ProductId = camera.ProductId;
				cameraProperties.Mirror = camera.bImageMirror;
				cameraProperties.Invert = camera.bImageFlip;
				// QVGA is the default. If the camera reports neither known resolution, Resolution
				// is left unset but the bit rate check below still runs against the QVGA list.
				AllowedResolution allowedResolution = qvgaResolution;
				if (camera.CamResolution == CamRes.VGA_640x480)
				{
					cameraProperties.Resolution = CamRes.VGA_640x480.GetShortDescription();
					allowedResolution = vgaResolution;
				}
				else if (camera.CamResolution == CamRes.QVGA_320x240)
				{
					cameraProperties.Resolution = CamRes.QVGA_320x240.GetShortDescription();
					allowedResolution = qvgaResolution;
				}
				cameraProperties.FrameRate = camera.u16FrameRateX10;
				// Invariant formatting keeps this string comparable with the preset values such as
				// "150".
				string value = cameraProperties.FrameRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
				bool contains = false;
				foreach (var pair in cameraConstraints.AllowedFrameRates)
				{
					if (pair.Value == value)
					{
						contains = true;
						break;
					}
				}

				// If the camera's current rate is not one of the three presets, it is added so the
				// client can still show the current value. The label uses integer division, so a
				// stored 75 is listed as 7 FPS with the value "75".
				if (!contains)
				{
					cameraConstraints.AllowedFrameRates.Add(new KeyValuePair<string, string>(string.Format(System.Globalization.CultureInfo.CurrentCulture,
						SyriRen.Werks.Properties.Resources.RemoteViewing_CameraSettingsHandler_FPS, cameraProperties.FrameRate / 10), value));
				}

				cameraProperties.BitRate = camera.u16TargetBitrateKbps;
				value = cameraProperties.BitRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
				contains = false;
				foreach (var pair in allowedResolution.AllowedBitRates)
				{
					if (pair.Value == value)
					{
						contains = true;
						break;
					}
				}

				// The current bit rate is added only to the list for the resolution the camera is
				// using. Here the label is formatted from the string value rather than from a
				// number.
				if (!contains)
				{
					allowedResolution.AllowedBitRates.Add(new KeyValuePair<string,string>(string.Format(
						System.Globalization.CultureInfo.CurrentCulture, SyriRen.Werks.Properties.Resources.BitRate_0_KilobitsPerSecond, value), value));
				}

				// Null means the setting does not apply to this camera. Device types not handled
				// in the switch leave all three LED values null.
				cameraProperties.EnableStatusLed = null;
				cameraProperties.EnableMotionLed = null;
				cameraProperties.EnableBacklight = null;
				// Devices with status LEDs report that setting only from firmware 1.54. On older
				// firmware it stays null, and SetLEDs ignores it there.
				switch (camera.DeviceType)
				{
					case FirmwareDeviceType.SyriRenStandardCamera:
					case FirmwareDeviceType.SyriRenStandardPoECamera:
						// Firmware 1.54 introduced bEnableStatusLEDs
						if (camera.GetFwVersion() >= new Version(1, 54))
						{
							cameraProperties.EnableStatusLed = camera.bEnableStatusLEDs;
						}
						cameraProperties.EnableMotionLed = camera.bEnableMotionLED;
						break;
					case FirmwareDeviceType.SyriRenOutdoorCamera:
					case FirmwareDeviceType.SyriRenDayNightCamera:
					case FirmwareDeviceType.SyriRenDayNightPoECamera:
						cameraProperties.EnableMotionLed = camera.bEnableMotionLED;
						break;
					case FirmwareDeviceType.SyriRenSpyCamera:
						// Displayed as "Enable Backlight" in UI instead of "Enable Motion LED"
						cameraProperties.EnableBacklight = camera.bEnableMotionLED;
						break;
				}

				cameraProperties.EnableMotionDetection = camera.MD_bEnabledInCamera;
				cameraProperties.MotionSensitivity = camera.u16MotionDetSens;

				// Alert settings will not be avaliable if the sender email validation fails
				cameraProperties.AlertsEnabled = null;
				// AlertsEnabled stays null when alert email settings do not validate. SetAlerts
				// treats null as "leave alerts unchanged", so the two methods must agree on this
				// rule.
				if (G.Mail.ValidateEmailValues(CMail.RecipientsType.AlertsRecipients, true) == CMail.EmailSetupResult.NoErrors)
				{
					// Only the manual arming state and the manual alert values are reported.
					cameraProperties.AlertsEnabled = camera.AlertsArmedStatus == CCamera.AlertsArmed.ArmedManually;
					cameraProperties.AlertAction = camera.AlertAction_Manual.ToString();
					cameraProperties.MinAlertMotion = camera.u16MinMotionForEmail_Manual;
					// The stored value is in seconds and is reported in minutes using integer
					// division. For example, 5940 s gives 99 and 90 s gives 1, so values that are
					// not whole minutes are rounded down when shown.
					cameraProperties.MaxAlertFrequency = camera.u16MaxFrequencyForEmail_Manual / 60; // Stored in seconds
				}

				G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Get: Got camera settings for '{1}' ({2}). /H{3}", camera.s8CameraNumber,
					camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index));
			}

			return result;
		}

		#endregion

		#region Set

		/// <summary>
		/// Sets the camera settings using the camera's current settings. This function assumes that camera settings that the
		/// user can modify are already validated. For example, the frame rate is an ICamera is checked to see that the the value 
		/// allowed by the XMPP client. If not the setting is ignored and the NVR's cooresponding setting stays unchanged.
		/// </summary>
		/// <param name="cameraProperties">Camera properties that will be set.</param>
		/// <returns>CameraSetSettingsResult code that has results of the set attempt.</returns>
		public static CameraSetSettingsResult Set(Syriren.Core.Interfaces.ICamera cameraProperties)
		{
			// With no properties to apply there is nothing to look up, so this returns without
			// touching any camera.
			if (cameraProperties == null)
			{
				G.WerksEventLog.Write(LogLevel.Warning, "CameraSettingsHandler.Set: null argument passed in.  Returning CameraUnexpectedError.");
				return CameraSetSettingsResult.CameraUnexpectedError;
			}

			CameraSetSettingsResult result = CameraSetSettingsResult.Success;

			CCamera camera = G.CameraMgr.MacAddress2Camera(cameraProperties.Mac.ToWerksString());

			if (camera == null)
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"CameraSettingsHandler.Set: Camera not found for MAC address {0}.", cameraProperties.Mac.ToWerksString()));

				result = CameraSetSettingsResult.CameraWithMacAddressNotFound;
			}
			else if (!camera.IsDetected)
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Set: Camera '{1}' ({2}) not UPnP detected. /H{3}", camera.s8CameraNumber,
					camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index));

				result = CameraSetSettingsResult.CameraNotDetected;
			}
			else
			{
				G.WerksEventLog.Write(LogLevel.Info, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Set: Setting camera settings for '{1}' ({2}). /H{3}", camera.s8CameraNumber,
					camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index));

				// We can potentially change values in both the CCamera instance and the strCamCtrl
				// object returned from that class. After changing any values in the strCamCtrl object,
				// we MUST call the SetCamCtrlStructure method to actually change the underlying camera parameters. We don't do
				// this immediately in case more than one value changes so we only send one packet to the camera.
				bool needToUpdateStructure = false, needToRestartGraph = false;
				// All setters below write into this one object, so changes add up and are sent
				// together. CCamera properties that are set directly take effect on their own,
				// without this object.
				strCamCtrl cameraPropertyStructure = camera.strCamCtrl;
		
				// Hold on to listing of modified settings to output for logging
				List<string> settingsChanged = new List<string>();

				// The order matters: SetResolution must run before SetBitRate, which reads the
				// resolution from the structure.
				SetName(camera, cameraProperties, settingsChanged);
				SetFlipAndMirror(camera, cameraPropertyStructure, ref needToUpdateStructure, cameraProperties, settingsChanged);
				SetResolution(camera, cameraPropertyStructure, ref needToUpdateStructure, ref needToRestartGraph,
					cameraProperties, settingsChanged);
				SetFrameRate(camera, cameraPropertyStructure, ref needToUpdateStructure, cameraProperties, settingsChanged);
				SetBitRate(camera, cameraPropertyStructure, ref needToUpdateStructure, cameraProperties, settingsChanged);
				SetLEDs(camera, cameraPropertyStructure, ref needToUpdateStructure, cameraProperties, settingsChanged);
				SetMotionDetection(camera, cameraPropertyStructure, ref needToUpdateStructure, cameraProperties, settingsChanged);

				// Update the structure without remote preview restart
				bool updateStructureSuccess = true;
				// Changes gathered in the structure are sent in a single call, and only if some
				// setter marked it dirty. Cameras where IsWasatchCamera is true are never sent the
				// structure, and updateStructureSuccess stays true for them.
				if (needToUpdateStructure && !camera.IsWasatchCamera)
				{
					updateStructureSuccess = camera.SetCamCtrlStructure(cameraPropertyStructure);
				}

				// We set the alerts separately because only relevant info can be set. Here, if alerts
				// cannot be setup then we sinmply ignore the alert setting in the ICamera object and keep
				// the aleady-setup NVR camera object's settings.
				SetAlerts(camera, cameraProperties, settingsChanged);

				// The stream restart comes after the structure update, so the new stream starts
				// with the resolution that was just written. It runs even if SetCamCtrlStructure
				// returned false.
				if (needToRestartGraph)
				{
					camera.StartVideoStream(0);
				}

				UpdateSetupControlsIfVisible();

				string settings;
				// Changed settings are joined one per line, with tab indents, into a single log
				// entry.
				if (settingsChanged.Count > 0)
				{
					settings = string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, CameraSettingsHandler.Set: Set camera settings for '{1}' ({2}). Structure update {3}. /H{4}\r\nRemotely changed the settings: \r\n\t{5}",
						camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera,
						updateStructureSuccess ? "succeeded" : "failed", camera.s8Index,
						string.Join("\r\n\t", settingsChanged.ToArray()));
				}
				else
				{
					settings = string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, CameraSettingsHandler.Set: Set camera settings for '{1}' ({2}). No settings changed. /H{3}",
						camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, camera.s8Index);
				}

				G.WerksEventLog.Write(LogLevel.Info, settings);
			}

			return result;
		}

		/// <summary>
		/// Changes the camera's name.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetName(CCamera camera, Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// Names are compared with ordinal, case-sensitive string equality, so a change in case
			// alone counts as a rename.
			if (camera.strAssignedName != cameraProperties.Name)
			{
				settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, Name: Old={1}, New={2}", camera.s8CameraNumber, camera.strAssignedName, cameraProperties.Name));
				camera.strAssignedName = cameraProperties.Name;
			}
		}

		/// <summary>
		/// Sets the flip and mirror settings.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetFlipAndMirror(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// Flipping the camera requires firmware 1.98+
			Version fwVersion = camera.GetFwVersion();

			// The comparison uses the structure's byte flag. Below firmware 1.98 the new value
			// goes to the CCamera property instead, so the structure flag is not updated and the
			// same difference is found again on the next Set.
			if (cameraPropertyStructure.bImageMirror != (cameraProperties.Mirror ? byte1 : byte0))
			{
				settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, Mirror: Old={1}, New={2}", camera.s8CameraNumber, cameraPropertyStructure.bImageMirror != 0, cameraProperties.Mirror));

				// Change in the camera property structure if FW 1.98+ since we need to Stop/Start
				if (fwVersion >= new Version(1, 98))
				{
					cameraPropertyStructure.bImageMirror = cameraProperties.Mirror ? byte1 : byte0;
					needToUpdateStructure = true;
				}
				else
				{
					camera.bImageMirror = cameraProperties.Mirror;
				}
			}

			if (cameraPropertyStructure.bImageFlip != (cameraProperties.Invert ? byte1 : byte0))
			{
				settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, Flip: Old={1}, New={2}", camera.s8CameraNumber, cameraPropertyStructure.bImageFlip != 0, cameraProperties.Invert));

				// Change in the camera property structure if FW 1.98+ since we need to Stop/Start
				if (fwVersion >= new Version(1, 98))
				{
					cameraPropertyStructure.bImageFlip = cameraProperties.Invert ? byte1 : byte0;
					needToUpdateStructure = true;
				}
				else
				{
					camera.bImageFlip = cameraProperties.Invert;
				}
			}
		}

		/// <summary>
		/// Sets the resolution.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="needToRestartGraph">Set to true if the camera's graph needs to be restarted so that the changes can go into effect.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetResolution(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			ref bool needToRestartGraph, Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			if (cameraProperties.Resolution == CamRes.VGA_640x480.GetShortDescription())
			{
				Size resolution = CamRes.VGA_640x480.GetResolution();
				// Both width and height are compared, so a stored size that differs in only one
				// dimension is still rewritten.
				if (cameraPropertyStructure.u16ImageResH != resolution.Width || cameraPropertyStructure.u16ImageResV != resolution.Height)
				{
					settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, Resolution: Old={1}x{2}, New={3}x{4}", camera.s8CameraNumber, cameraPropertyStructure.u16ImageResH,
						cameraPropertyStructure.u16ImageResV, resolution.Width, resolution.Height));

					// Have to stop the stream and start a new one to set the resolution
					cameraPropertyStructure.u16ImageResH = (UInt16)resolution.Width;
					cameraPropertyStructure.u16ImageResV = (UInt16)resolution.Height;
					needToUpdateStructure = true;
					needToRestartGraph = true;
				}
			}
			else if (cameraProperties.Resolution == CamRes.QVGA_320x240.GetShortDescription())
			{
				Size resolution = CamRes.QVGA_320x240.GetResolution();
				if (cameraPropertyStructure.u16ImageResH != resolution.Width || cameraPropertyStructure.u16ImageResV != resolution.Height)
				{
					settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, Resolution: Old={1}x{2}, New={3}x{4}", camera.s8CameraNumber, cameraPropertyStructure.u16ImageResH,
						cameraPropertyStructure.u16ImageResV, resolution.Width, resolution.Height));

					// Have to stop the stream and start a new one to set the resolution
					cameraPropertyStructure.u16ImageResH = (UInt16)resolution.Width;
					cameraPropertyStructure.u16ImageResV = (UInt16)resolution.Height;
					needToUpdateStructure = true;
					needToRestartGraph = true;
				}
			}
			else
			{
				// An unknown resolution string is logged and ignored, and the current size stays
				// as it is.
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.SetResolution: Attempted to update camera '{1}' ({2}) with invalid resolution: {3}",
					camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.Resolution));
			}
		}

		/// <summary>
		/// Sets the frame rate.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetFrameRate(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// Only the three preset rates, stored as FPS x 10, are accepted. Any other value is
			// logged and the camera keeps its current rate.
			if (cameraProperties.FrameRate == 150 || // 15 FPS
				cameraProperties.FrameRate == 100 || // 10 FPS
				cameraProperties.FrameRate == 50)    // 5 FPS
			{
				if (cameraPropertyStructure.u16FrameRateX10 != cameraProperties.FrameRate)
				{
					settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, Frame Rate: Old={1} FPS, New={2} FPS", camera.s8CameraNumber,
						cameraPropertyStructure.u16FrameRateX10 / 10, cameraProperties.FrameRate / 10));
					cameraPropertyStructure.u16FrameRateX10 = (UInt16)cameraProperties.FrameRate;
					needToUpdateStructure = true;
				}
			}
			else
			{
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Set: Attempted to update camera '{1}' ({2}) with invalid frame rate: {3}",
					camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.FrameRate));
			}
		}

		/// <summary>
		/// Sets the bit rate.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetBitRate(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// 640x480 can be 400, 600, 800 kbps
			if (cameraPropertyStructure.u16ImageResH == C.Res_VGA_640_480.Width)
			{
				// The allowed list is chosen by the structure's current width. SetResolution runs
				// before this in Set and may already have written the new width, so a bit rate
				// sent with a resolution change is checked against the new resolution. For
				// example, switching to 320x240 with 300 kbps passes, but switching with 800 kbps
				// is rejected.
				if (cameraProperties.BitRate == 400 || cameraProperties.BitRate == 600 || cameraProperties.BitRate == 800)
				{
					if (cameraPropertyStructure.u16BitRate != cameraProperties.BitRate)
					{
						settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, Bit Rate: Old={1} kbps, New={2} kbps", camera.s8CameraNumber,
							cameraPropertyStructure.u16BitRate, cameraProperties.BitRate));
						cameraPropertyStructure.u16BitRate = (UInt16)cameraProperties.BitRate;
						needToUpdateStructure = true;
					}
				}
				else
				{
					G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, CameraSettingsHandler.Set: Attempted to update camera '{1}' ({2}) with invalid bit rate: {3}",
						camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.BitRate));
				}
			}
			// 320x240 can be 150, 300, 450, 600 kbps
			else if (cameraPropertyStructure.u16ImageResH == C.Res_QVGA_320_240.Width)
			{
				if (cameraProperties.BitRate == 150 || cameraProperties.BitRate == 300 ||
					cameraProperties.BitRate == 450 || cameraProperties.BitRate == 600)
				{
					if (cameraPropertyStructure.u16BitRate != cameraProperties.BitRate)
					{
						settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, Bit Rate: Old={1} kbps, New={2} kbps", camera.s8CameraNumber,
							cameraPropertyStructure.u16BitRate, cameraProperties.BitRate));
						cameraPropertyStructure.u16BitRate = (UInt16)cameraProperties.BitRate;
						needToUpdateStructure = true;
					}
				}
				else
				{
					G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, CameraSettingsHandler.Set: Attempted to update camera '{1}' ({2}) with invalid bit rate: {3}",
						camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.BitRate));
				}
			}
			else
			{
				// A width that matches neither known resolution means no bit rate list applies, so
				// any requested bit rate is logged and ignored.
				G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, CameraSettingsHandler.Set: Attempted to update camera '{1}' ({2}) with invalid bit rate: {3}",
					camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.BitRate));
			}
		}

		/// <summary>
		/// Sets the LEDs.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetLEDs(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// Changing the LED requires firmware 1.98+
			Version fwVersion = camera.GetFwVersion();

			switch (camera.DeviceType)
			{
				case FirmwareDeviceType.SyriRenStandardCamera:
				case FirmwareDeviceType.SyriRenStandardPoECamera:
					// Firmware 1.54 introduced bEnableStatusLEDs
					if (fwVersion >= new Version(1, 54))
					{
						// A null value means the client did not send this setting, and the
						// camera's current value is left as it is.
						if (cameraProperties.EnableStatusLed != null)
						{
							// The null test is never true at this point because the outer check
							// already excludes null.
							if (camera.bEnableStatusLEDs != cameraProperties.EnableStatusLed ||
								cameraProperties.EnableStatusLed == null)
							{
								settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
									"Cam {0}, Enable Status Led: Old={1}, New={2}", camera.s8CameraNumber,
									camera.bEnableStatusLEDs, cameraProperties.EnableStatusLed));
								// The status LED is written to the CCamera property, but
								// needToUpdateStructure is still set, so Set also sends the
								// structure.
								camera.bEnableStatusLEDs = (bool)cameraProperties.EnableStatusLed;
								needToUpdateStructure = true;
							}
						}
					}

					if (cameraProperties.EnableMotionLed != null)
					{
						if (cameraPropertyStructure.bEnableMotionLED != (cameraProperties.EnableMotionLed == true ? byte1 : byte0))
						{
							settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
								"Cam {0}, Enable Motion Led: Old={1}, New={2}", camera.s8CameraNumber,
								cameraPropertyStructure.bEnableMotionLED != 0, cameraProperties.EnableMotionLed));

							// Change in the camera property structure if FW 1.98+ since we need to Stop/Start
							if (fwVersion >= new Version(1, 98))
							{
								// From firmware 1.98 the motion LED goes through the structure.
								// Older firmware takes the change through the CCamera property.
								cameraPropertyStructure.bEnableMotionLED = (bool)cameraProperties.EnableMotionLed ? byte1 : byte0;
								needToUpdateStructure = true;
							}
							else
							{
								camera.bEnableMotionLED = (bool)cameraProperties.EnableMotionLed;
							}
						}
					}

					break;
				case FirmwareDeviceType.SyriRenOutdoorCamera:
				case FirmwareDeviceType.SyriRenDayNightCamera:
				case FirmwareDeviceType.SyriRenDayNightPoECamera:
					if (cameraProperties.EnableMotionLed != null)
					{
						if (cameraPropertyStructure.bEnableMotionLED != (cameraProperties.EnableMotionLed == true? byte1 : byte0))
						{
							settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
								"Cam {0}, Enable Motion Led: Old={1}, New={2}", camera.s8CameraNumber,
								cameraPropertyStructure.bEnableMotionLED != 0, cameraProperties.EnableMotionLed));

							// Change in the camera property structure if FW 1.98+ since we need to Stop/Start
							if (fwVersion >= new Version(1, 98))
							{
								cameraPropertyStructure.bEnableMotionLED = (bool)cameraProperties.EnableMotionLed ? byte1 : byte0;
								needToUpdateStructure = true;
							}
							else
							{
								camera.bEnableMotionLED = (bool)cameraProperties.EnableMotionLed;
							}
						}
					}
					break;
				case FirmwareDeviceType.SyriRenSpyCamera:
					// Displayed as "Enable Backlight" in UI instead of "Enable Motion LED"
					if (cameraProperties.EnableBacklight != null)
					{
						// The spy camera keeps its backlight in the motion LED flag. Changes are
						// written to the CCamera property and do not mark the structure dirty.
						if (cameraPropertyStructure.bEnableMotionLED != (cameraProperties.EnableBacklight == true? byte1 : byte0))
						{
							settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
								"Cam {0}, Enable Backlight: Old={1}, New={2}",
								camera.s8CameraNumber, cameraPropertyStructure.bEnableMotionLED != 0, cameraProperties.EnableBacklight));
							camera.bEnableMotionLED = (bool)cameraProperties.EnableBacklight;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Sets the motion detection sensitivity.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraPropertyStructure">NVR's copy of the CamCtrl structure which is what ultimately gets set.</param>
		/// <param name="needToUpdateStructure">Set to true if the structure needs to be updated for the camera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetMotionDetection(CCamera camera, strCamCtrl cameraPropertyStructure, ref bool needToUpdateStructure,
			Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// The sensitivity is taken as sent and cast to UInt16. The constraints tell clients to
			// use 0 to 100.
			if (cameraPropertyStructure.u16MotDetThresh != cameraProperties.MotionSensitivity)
			{
				settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"Cam {0}, Enable Motion Sensitivity: Old={1}, New={2}", camera.s8CameraNumber,
					cameraPropertyStructure.u16MotDetThresh, cameraProperties.MotionSensitivity));
				cameraPropertyStructure.u16MotDetThresh = (UInt16)cameraProperties.MotionSensitivity;
				needToUpdateStructure = true;
			}
		}

		/// <summary>
		/// Sets the alerts.
		/// </summary>
		/// <param name="camera">NVR's copy of the CCamera.</param>
		/// <param name="cameraProperties">ICamera from the XMPP client.</param>
		/// <param name="settingsChanged">List of settings that have changed, to add our settings to.</param>
		private static void SetAlerts(CCamera camera, Syriren.Core.Interfaces.ICamera cameraProperties, List<string> settingsChanged)
		{
			// The alert settings are not settable if the sender email validation fails
			if (cameraProperties.AlertsEnabled != null)
			{
				// For now we only touch the manual alert settings, and only allow enabling of motion alerts.
				CCamera.AlertActions alertAction = CCamera.AlertActions.SendTextMsg;
				// If parsing fails, alertAction keeps SendTextMsg and that value is still compared
				// and applied below. Enum.Parse also accepts a numeric string. A null string
				// raises ArgumentNullException, which derives from ArgumentException and is caught
				// here too.
				try
				{
					alertAction = (CCamera.AlertActions)Enum.Parse(typeof(CCamera.AlertActions), cameraProperties.AlertAction);
				}
				catch (ArgumentException)
				{
					G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"{0} System.ArgumentException, argument was {1}",
						System.Reflection.MethodBase.GetCurrentMethod().Name, cameraProperties.AlertAction));
				}

				if (camera.u16MinMotionForEmail_Manual != cameraProperties.MinAlertMotion)
				{
					// This range matches MinAlertMotionMin and MinAlertMotionMax advertised in
					// Get. Values outside it are logged and the current value is kept.
					if (cameraProperties.MinAlertMotion >= 0 && cameraProperties.MinAlertMotion <= 99)
					{
						settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, Min Alert Motion: Old={1}, New={2}", camera.s8CameraNumber,
							camera.u16MinMotionForEmail_Manual, cameraProperties.MinAlertMotion));
						camera.u16MinMotionForEmail_Manual = (UInt16)cameraProperties.MinAlertMotion;
					}
					else
					{
						G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, CameraSettingsHandler.SetAlerts: Attempted to update camera '{1}' ({2}) with invalid min alert motion: {3}",
							camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera, cameraProperties.MinAlertMotion));
					}
				}

				// Camera's alert frequency values are seconds.
				UInt16 maxFrequencyForEmailManual = (UInt16)(cameraProperties.MaxAlertFrequency * 60);
				// The client sends minutes and the camera keeps seconds, so the value is
				// multiplied by 60. The advertised maximum of 99 minutes gives 99 * 60 = 5940
				// seconds, which is the upper bound checked below.
				if (camera.u16MaxFrequencyForEmail_Manual != maxFrequencyForEmailManual)
				{
					if (maxFrequencyForEmailManual >= 0 && maxFrequencyForEmailManual <= 5940)
					{
						settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, Max Alert Frequency: Old={1}, New={2}", camera.s8CameraNumber,
							camera.u16MaxFrequencyForEmail_Manual, maxFrequencyForEmailManual));
						camera.u16MaxFrequencyForEmail_Manual = maxFrequencyForEmailManual;
					}
					else
					{
						G.WerksEventLog.Write(LogLevel.Warning, string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, CameraSettingsHandler.SetAlerts: Attempted to update camera '{1}' ({2}) with invalid max alert frequency: {3} {4}",
							camera.s8CameraNumber, camera.strAssignedName, camera.strMacAddress_Camera,
							cameraProperties.MaxAlertFrequency, "minutes"));
					}
				}

				// The alert action is applied last, after both thresholds, and is listed as
				// changed before it is assigned. If the setter throws, the log still shows it as
				// changed.
				if (camera.AlertAction_Manual != alertAction)
				{
					settingsChanged.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Cam {0}, Alert Action: Old={1}, New={2}", camera.s8CameraNumber, camera.AlertAction_Manual, alertAction));
					
					// Will throw if mail setup incomplete (should never happen, already checked)
					try
					{
						// The setter may throw when mail setup is incomplete. The error is written
						// to the event log and the old action stays in place.
						camera.AlertAction_Manual = alertAction;
					}
					catch
					{
						G.MsgToEventLog(string.Format(System.Globalization.CultureInfo.InvariantCulture,
							"Cam {0}, attempt to set AlertAction to {1}, but email setup incomplete, /H{2}",
							camera.s8CameraNumber, alertAction, camera.s8Index), true);
					}
				}
			}
		}

		/// <summary>
		/// Updates the setup controls if visible.
		/// </summary>
		private static void UpdateSetupControlsIfVisible()
		{
		}

		#endregion
	}
}
