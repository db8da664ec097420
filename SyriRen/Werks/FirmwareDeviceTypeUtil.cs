/*
 * Translates the three ways a device identifies itself into FirmwareDeviceType values: a model
 * string, a numeric product id, and the product id string a MeldeTo camera reports. It also turns
 * those values into display names. The string and int DeviceTypeFriendlyName overloads run the
 * matching lookup and then share the enum overload, so a new device needs a case in its lookup and
 * in the name switch before it gets a name. Unmatched input falls back to UnknownDevice, except in
 * the camera overload, which gives WasatchUnknown for any non-null camera whose id it does not
 * list.
 */
#region

using System.Globalization;
using Calbelia.Brarenia.MeldeTo;
using SyriRen.Werks.Properties;

#endregion

namespace SyriRen.Werks {
    /// <devdoc>
    ///    <para>
    ///       Maps strings and ints to FirmwareDeviceTypes
    ///    </para>
    /// </devdoc>        
	public class FirmwareDeviceTypeUtil
	{
        public static FirmwareDeviceType LookupFirmwareDeviceType(string deviceTypeString) {
            // Starts as UnknownDevice, so null, empty or unlisted strings all return it; no string
            // here yields WasatchUnknown.
            FirmwareDeviceType deviceType = FirmwareDeviceType.UnknownDevice;
            if( null != deviceTypeString && 0 < deviceTypeString.Length ) {
                // Each comparison ignores case under the invariant culture, so "frm-clc-110i"
                // matches the same as "FRM-CLC-110i".
                if (0 == string.Compare(deviceTypeString, "FRM-CLC-110i", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenStandardCamera;
                } else if (0 == string.Compare(deviceTypeString, "FRM-CLC-110e", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenOutdoorCamera;
                } else if (0 == string.Compare(deviceTypeString, "FRM-CLC-110c", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenSpyCamera;
                } else if (0 == string.Compare(deviceTypeString, "FRM-CLC-110p", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenStandardPoECamera;
                } else if (0 == string.Compare(deviceTypeString, "FRM-CLC-510e", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenDayNightCamera;
                } else if (0 == string.Compare(deviceTypeString, "FRM-CLC-910e", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.SyriRenDayNightPoECamera;
                } else if (0 == string.Compare(deviceTypeString, "ESU-700x", true, CultureInfo.InvariantCulture)) {
                    // The ESU strings map one-to-one onto the Wasatch types; the update-file
                    // lookups later fold the 700i, 700e and 700n types into Wasatch700x.
                    deviceType = FirmwareDeviceType.Wasatch700x;
                } else if (0 == string.Compare(deviceTypeString, "ESU-700i", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.WasatchIndoorCamera;
                } else if (0 == string.Compare(deviceTypeString, "ESU-700e", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.WasatchOutdoorCamera;
                } else if (0 == string.Compare(deviceTypeString, "ESU-700n", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.WasatchIndoorNightVisionCamera;
                } else if (0 == string.Compare(deviceTypeString, "HPU-int6000", true, CultureInfo.InvariantCulture)) {
                    deviceType = FirmwareDeviceType.HomePlugAv6x00;
                }
            }
            return deviceType;
        }
        
        public static FirmwareDeviceType LookupFirmwareDeviceType(int productId) {
            // Ids without a case, such as 0, 7 through 13, or 19, leave UnknownDevice in place.
            FirmwareDeviceType deviceType = FirmwareDeviceType.UnknownDevice;
            switch (productId) {
                case 1:
                    deviceType = FirmwareDeviceType.SyriRenStandardCamera;
                    break;
                case 2:
                    deviceType = FirmwareDeviceType.SyriRenOutdoorCamera;
                    break;
                case 3:
                    deviceType = FirmwareDeviceType.SyriRenSpyCamera;
                    break;
                case 4:
                    deviceType = FirmwareDeviceType.SyriRenStandardPoECamera;
                    break;
                case 5:
                    deviceType = FirmwareDeviceType.SyriRenDayNightCamera;
                    break;
                case 6:
                    deviceType = FirmwareDeviceType.SyriRenDayNightPoECamera;
                    break;
                // Unlike the string lookup, this id gives WasatchUnknown, a type that still has a
                // friendly name.
                case 14:
                    deviceType = FirmwareDeviceType.WasatchUnknown;
                    break;
                case 15:
                    deviceType = FirmwareDeviceType.Wasatch700x;
                    break;
                case 16:
                    deviceType = FirmwareDeviceType.WasatchIndoorCamera;
                    break;
                case 17:
                    deviceType = FirmwareDeviceType.WasatchOutdoorCamera;
                    break;
                case 18:
                    deviceType = FirmwareDeviceType.WasatchIndoorNightVisionCamera;
                    break;
                case 6000:
                    deviceType = FirmwareDeviceType.HomePlugAv6x00;
                    break;
            }
            return deviceType;
        }
        
        public static FirmwareDeviceType LookupFirmwareDeviceType(IMeldeToCamera wasatchCamera) {
            // A null camera returns UnknownDevice, while a camera with an unlisted id returns
            // WasatchUnknown, so callers can tell no camera from an unrecognized one.
            FirmwareDeviceType deviceType = FirmwareDeviceType.UnknownDevice;
            if (null != wasatchCamera) {
                // A switch on a string is an exact, case-sensitive match, unlike the
                // case-insensitive string lookup above.
                switch (wasatchCamera.DeviceProductId) {
                    case "CalbeliaAlertCamera-700e":
                        deviceType = FirmwareDeviceType.WasatchOutdoorCamera;
                        break;
                    case "CalbeliaAlertCamera-700n":
                        deviceType = FirmwareDeviceType.WasatchIndoorNightVisionCamera;
                        break;
                    // The test id is handled exactly like the 700e id, so it gets the outdoor name
                    // and the same update-file mapping.
                    case "CalbeliaAlertCamera-Test":
                        deviceType = FirmwareDeviceType.WasatchOutdoorCamera;
                        break;
                    case "CalbeliaAlertCamera-700i":
                        deviceType = FirmwareDeviceType.WasatchIndoorCamera;
                        break;
                    default:
                        deviceType = FirmwareDeviceType.WasatchUnknown;
                        break;
                }
            }
            return deviceType;
        }

        public static string DeviceTypeFriendlyName(string deviceTypeString) {
            return DeviceTypeFriendlyName(LookupFirmwareDeviceType(deviceTypeString));
        }
        
        public static string DeviceTypeFriendlyName(int productId) {
            return DeviceTypeFriendlyName(LookupFirmwareDeviceType(productId));
        }
        
        public static string DeviceTypeFriendlyName(FirmwareDeviceType deviceType) {
            // Stays null for UnknownDevice and any type without a case, so callers receive null
            // rather than a placeholder name.
            string typeName = null;
            switch (deviceType) {
                case FirmwareDeviceType.SyriRenStandardCamera:
                    typeName = Resources.CameraFriendlyName_Indoor;
                    break;
                   
                case FirmwareDeviceType.SyriRenOutdoorCamera:
                    typeName = Resources.CameraFriendlyName_Outdoor;
                    break;
                    
                case FirmwareDeviceType.SyriRenSpyCamera:
                    typeName = Resources.CameraFriendlyName_Spy;
                    break;
                   
                case FirmwareDeviceType.SyriRenStandardPoECamera:
                    typeName = Resources.CameraFriendlyName_IndoorPoE;
                    break;
                    
                case FirmwareDeviceType.SyriRenDayNightCamera:
                    typeName = Resources.CameraFriendlyName_DayNight;
                    break;

                case FirmwareDeviceType.SyriRenDayNightPoECamera:
                    typeName = Resources.CameraFriendlyName_DayNightPoE;
                    break;
                    
                case FirmwareDeviceType.WasatchUnknown:
                    typeName = Resources.CameraFriendlyName_WasatchUnknown;
                    break;

                // Wasatch700x shares the indoor name with WasatchIndoorCamera, so the two cannot
                // be told apart once displayed.
                case FirmwareDeviceType.Wasatch700x:
                    typeName = Resources.CameraFriendlyName_WasatchIndoor;
                    break;

                case FirmwareDeviceType.WasatchIndoorCamera:
                    typeName = Resources.CameraFriendlyName_WasatchIndoor;
                    break;

                case FirmwareDeviceType.WasatchOutdoorCamera:
                    typeName = Resources.CameraFriendlyName_WasatchOutdoor;
                    break;

                case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
                    typeName = Resources.CameraFriendlyName_WasatchIndoorNightVision;
                    break;
                    
                case FirmwareDeviceType.HomePlugAv6x00:
                    // This is the only name not taken from Resources.
                    typeName = "HomePlug AV";
                    break;
            }
            return typeName;
        }
      }
}
