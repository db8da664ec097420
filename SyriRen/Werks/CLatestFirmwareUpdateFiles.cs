/*
 * Keeps at most one firmware update file per device type, holding the highest version offered
 * through AddIfNewer. Files are stored in a ListDictionary keyed by each file's own DeviceType.
 * The indexer and Contains first pass the requested type through
 * FirmwareUpdateFile.MapDeviceTypeToUpdateDeviceType, so a Wasatch indoor, outdoor or night-vision
 * camera is looked up under Wasatch700x.
 */
using System;
using System.Collections.Specialized;

namespace SyriRen.Werks
{
	/// <devdoc>
    ///    <para>
    ///       Manages a collection of the firmware update files (most likely one for each known device type)
    ///    </para>
    /// </devdoc>        
	public class CLatestFirmwareUpdateFiles
	{
        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.this"]/*' />
        public FirmwareUpdateFile this[FirmwareDeviceType deviceType] {
            // Returns null when no file is held under the mapped type, because the ListDictionary
            // indexer yields null for a missing key.
            get { return (FirmwareUpdateFile)m_list[FirmwareUpdateFile.MapDeviceTypeToUpdateDeviceType(deviceType)];  }
        }
        
        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.AddIfNewer"]/*' />
        public bool AddIfNewer(FirmwareUpdateFile updateFile) {
            // Returns true only when the file was stored: either its type was new, or its version
            // is strictly greater. For example, 2.1 replaces a held 2.0, but a second 2.0 keeps
            // the prior file and returns false.
            if (FirmwareDeviceType.UnknownDevice != updateFile.DeviceType) { // Unknown devices are ignored!
                if (m_list.Contains(updateFile.DeviceType)) {
                    FirmwareUpdateFile priorFileInfo = (FirmwareUpdateFile)m_list[updateFile.DeviceType];
                    if (updateFile.FirmwareVersion > priorFileInfo.FirmwareVersion) {
                        m_list[updateFile.DeviceType] = updateFile;
                        return true;
                    }
                } else {
                    m_list[updateFile.DeviceType] = updateFile;
                    return true;
                }
            }
            return false;
        }

        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.Contains"]/*' />
        public bool Contains(FirmwareDeviceType deviceType) {
            return m_list.Contains(FirmwareUpdateFile.MapDeviceTypeToUpdateDeviceType(deviceType));
        }
        
        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.Clear"]/*' />
        public void Clear() {
            m_list.Clear();
        }
        
        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.Count"]/*' />
        public int Count {
            get { return m_list.Count;  }
        }
        
        /// <include file='doc\CLatestFirmwareUpdateFiles.uex' path='docs/doc[@for="CLatestFirmwareUpdateFiles.FirmwareDeviceTypes"]/*' />
        public FirmwareDeviceType[] FirmwareDeviceTypes {
            get 
            {
                // The array is a fresh copy in the dictionary's insertion order, and replacing a
                // file keeps its type's position.
                FirmwareDeviceType[] deviceTypes = new FirmwareDeviceType[m_list.Keys.Count];
                m_list.Keys.CopyTo(deviceTypes,0);
                return deviceTypes ; 
            }
        }

        protected System.Collections.Specialized.ListDictionary m_list = new ListDictionary();
    }
}
