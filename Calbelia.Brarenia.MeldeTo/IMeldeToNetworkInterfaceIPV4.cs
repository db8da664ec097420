using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for logic networking interface, IPV4.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("8773B59F-ABBA-4393-AC72-0D903C83EEB4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToNetworkInterfaceIPV4
    {
        /// <summary>
        /// NetworkInterfaceName
        /// </summary>
        string NetworkInterfaceName
        {
            // The base interface getters come first and must keep their order.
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
        /// IpAddressMode.
        /// </summary>
        IpAddressMode IpAddressMode
        {
            // Settable, unlike the address lists obtained through IpAddresses.
            get;
            set;
        }

        /// <summary>
        /// IpAddresses
        /// </summary>
        IMeldeToInterfaceList_IMeldeToNetworkInterfaceIPV4Address IpAddresses
        {
            // There is no setter. Addresses are read as a list of address objects, not strings.
            get ;
        }

        /// <summary>
        /// GatewayAddresses
        /// </summary>
        IMeldeToStringList GatewayAddresses
        {
            // This is a string list that can be replaced as a whole through the setter.
            get;
            set;
        }

        /// <summary>
        /// DnsServerAddresses
        /// </summary>
        IMeldeToStringList DnsServerAddresses
        {
            get;
            set;
        }

        /// <summary>
        /// DhcpServerAddress
        /// </summary>
        string DhcpServerAddress
        {
            get;
        }

        /// <summary>
        /// DhcpLeaseObtained
        /// </summary>
        CALENDAR_TIME DhcpLeaseObtained
        {
            // A CALENDAR_TIME struct is returned by value. Its layout must match the native
            // struct.
            get;
        }

        /// <summary>
        /// DhcpLeaseExpired
        /// </summary>
        CALENDAR_TIME DhcpLeaseExpired
        {
            get;
        }
    }
}
