/*
 * Declares, as a COM contract, a network interface backed by a HomePlug powerline device: its
 * first three properties repeat those of IMeldeToNetworkInterface, then come device detection and
 * identity, plain-text or hashed passwords, remote device lookup, firmware update and diagnostics.
 * Because it is an IUnknown interface, native slots follow declaration order, so members must not
 * be reordered or inserted.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for logic networking interface, homeplug.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("2D7C520C-A0B3-4b68-B322-3360622C6BEE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToNetworkInterfaceHomePlug
    {
        /// <summary>
        /// The link quality that FindHomePlugRemoteDeviceInfo gives as remoteDeviceQuality.
        /// </summary>
        public enum PlChannelQuality : int
        {
            /// <summary>
            /// Zero means the physical link is down and values rise to 4 for excellent, so the int
            /// quality from FindHomePlugRemoteDeviceInfo can be cast directly, e.g. 3 reads as
            /// GoodQuality.
            /// </summary>
            PhysicalLinkDown = 0,
            PoorQuality = 1,
            FairQuality = 2,
            GoodQuality = 3,
            ExcellentQuality = 4,
        }

        /// <summary>
        /// NetworkInterfaceName
        /// </summary>
        string NetworkInterfaceName
        {
            get;
        }

        /// <summary>
        /// NetworkInterfaceMacAddress
        /// </summary>
        string NetworkInterfaceMacAddress
        {
            get;
        }

        /// <summary>
        /// NetworkInterfaceType.
        /// </summary>
        NetworkInterfaceType NetworkInterfaceType
        {
            get;
        }

        /// <summary>
        /// IsHomePlugDeviceFound
        /// </summary>
        bool IsHomePlugDeviceFound
        {
            // U1 marshals the result as a one-byte bool instead of the default four-byte Win32
            // BOOL.
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }


        /// <summary>
        /// HomePlugDeviceTypeInfo
        /// </summary>
        string HomePlugDeviceTypeInfo
        {
            get;
        }

        /// <summary>
        /// HomePlugDeviceManufacturerInfo
        /// </summary>
        string HomePlugDeviceManufacturerInfo
        {
            get;
        }

        /// <summary>
        /// HomePlugDeviceType.
        /// </summary>
        HomePlugAVDeviceType HomePlugDeviceType
        {
            get;
        }

        /// <summary>
        /// HomePlugDeviceVersion
        /// </summary>
        string HomePlugDeviceVersion
        {
            get;
        }

        string HomePlugDevicePlainTextPassword
        {
            get;
        }

        /// <summary>
        /// The hash comes back as a raw pointer plus a byte count rather than a managed array, so
        /// managed callers copy hashPasswordLength bytes from hashPassword, e.g. with Marshal.Copy.
        /// </summary>
        void GetHomePlugDeviceHashPassword(out IntPtr hashPassword, out int hashPasswordLength);

        void PresetHomePlugDevicePlainTextPassword(string plainTextPassword);

        void SetHomePlugDevicePlainTextPassword(string plainTextPassword);

        void SetHomePlugDeviceHashPassword(IntPtr hashPassword, int hashPasswordLength);

        void ResetHomePlugDevicePassword();

        IMeldeToStringList HomePlugRemoteDevices
        {
            get;
        }

        void FindHomePlugRemoteDeviceInfo(string remoteDeviceMac, //Mac address of remote homeplug device
                                        [MarshalAs(UnmanagedType.BStr)] out string remoteNicMac,
                                        out double remoteDeviceRate,
                                        out int remoteDeviceQuality,
                                        [MarshalAs(UnmanagedType.BStr)] out string homePlugManufacturerInfo,
                                        [MarshalAs(UnmanagedType.BStr)] out string homePlugDeviceTypeInfo,
                                        [MarshalAs(UnmanagedType.BStr)] out string homePlugVersion);

        /// <summary>
        /// PreserveSig returns the native LNRESULT as is instead of turning a failure code into an
        /// exception, so callers must inspect the returned value.
        /// </summary>
        [PreserveSig]
        LNRESULT IsHomePlugDevicePasswordMatch(string plainTextPassword);

        void RescanHomePlugDevice();

        /// <summary>
        /// SizeParamIndex counts parameters from zero, so 2 points at templatePibLength and 4 at
        /// nvmLength; each length tells the marshaler how many bytes of its array to pass, e.g. a
        /// 1024-byte array goes with 1024.
        /// </summary>
        HomePlugAVError UpdateHomePlugDeviceFirmware(string deviceMac,
                                                    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] templatePibBuffer,
                                                    uint templatePibLength,
                                                    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] nvmBuffer,
                                                    uint nvmLength);

        void GenerateHomePlugDiagnostics(string fileName);
    }
}
