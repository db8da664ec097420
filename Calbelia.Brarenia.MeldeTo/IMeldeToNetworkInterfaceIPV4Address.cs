/*
 * Exposes one IPv4 address entry of a network interface, as found in the IpAddresses list of
 * IMeldeToNetworkInterfaceIPV4, as read-only address, subnet mask and broadcast strings; member
 * order fixes the native slots.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToNetworkInterfaceIPV4Address.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("381E23A0-E684-441a-894D-18EF71697AE1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToNetworkInterfaceIPV4Address
    {
        /// <summary>
        /// IpAddress.
        /// </summary>
        string IpAddress
        {
            get;
        }

        /// <summary>
        /// SubnetMask.
        /// </summary>
        string SubnetMask
        {
            get;
        }

        /// <summary>
        /// BroadcastAddress.
        /// </summary>
        string BroadcastAddress
        {
            get;
        }
    }
}
