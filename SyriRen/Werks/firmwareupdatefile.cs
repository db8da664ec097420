/*
 * Describes one firmware update file by device type, file name and version, with value equality
 * over those three fields. MapDeviceTypeToUpdateDeviceType folds the Wasatch indoor, outdoor and
 * night-vision types into Wasatch700x. AppliesToDeviceType and CLatestFirmwareUpdateFiles use that
 * mapping, so one Wasatch700x file serves all three.
 */
using System;

namespace SyriRen.Werks
{
    #region FirmwareUpdateFile
    /// <devdoc>
    ///    <para>
    ///       Basic info about a firmware update file
    ///    </para>
    /// </devdoc>        
	public class FirmwareUpdateFile
	{
        public FirmwareDeviceType  DeviceType;
        public string             FirmwareFileName;
        /// <summary>
        /// Defaults to 0.0, so a file given a real version such as 1.0 counts as newer under
        /// AddIfNewer's greater-than test.
        /// </summary>
        public Version FirmwareVersion = new Version(0,0);
        
        /// <include file='doc\FirmwareUpdateFile.uex' path='docs/doc[@for="FirmwareUpdateFile.Equals"]/*' />
        public override bool Equals(object obj) {
            FirmwareUpdateFile other = obj as FirmwareUpdateFile;
            if (null != other) {
                return ((DeviceType == other.DeviceType)
                        && (FirmwareVersion == other.FirmwareVersion)
                        && (FirmwareFileName == other.FirmwareFileName));
            }
            // A non-FirmwareUpdateFile argument, including null, falls back to reference equality
            // with this object, which is false here.
            return base.Equals(obj);
        }

        /// <include file='doc\FirmwareUpdateFile.uex' path='docs/doc[@for="FirmwareUpdateFile.GetHashCode"]/*' />
        public override int GetHashCode() {
            // The hash is built from the same fields that Equals compares, so equal files share a
            // hash code.
            unchecked {
                int hash = DeviceType.GetHashCode();
                hash = hash * 31 + (null != FirmwareVersion ? FirmwareVersion.GetHashCode() : 0);
                hash = hash * 31 + (null != FirmwareFileName ? FirmwareFileName.GetHashCode() : 0);
                return hash;
            }
        }
        
        public bool AppliesToDeviceType(FirmwareDeviceType deviceType) {
            if (DeviceType == deviceType) {
                return true;
            }
            // For example, a file typed Wasatch700x applies to WasatchOutdoorCamera because that
            // type maps to Wasatch700x. A file typed WasatchOutdoorCamera does not apply to
            // Wasatch700x.
            return DeviceType == MapDeviceTypeToUpdateDeviceType(deviceType);
        }
        
        /// <include file='doc\FirmwareUpdateFile.uex' path='docs/doc[@for="FirmwareUpdateFile.MapDeviceTypeToUpdateDeviceType"]/*' />
        public static FirmwareDeviceType MapDeviceTypeToUpdateDeviceType(FirmwareDeviceType deviceType) {
            if (FirmwareDeviceType.WasatchIndoorCamera == deviceType
                 || FirmwareDeviceType.WasatchOutdoorCamera == deviceType
                 || FirmwareDeviceType.WasatchIndoorNightVisionCamera == deviceType) 
            {
                return FirmwareDeviceType.Wasatch700x;
            }
            return deviceType;
        }        
    }
    #endregion
}
