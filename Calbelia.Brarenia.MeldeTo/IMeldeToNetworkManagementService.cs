using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToNetworkManagementService.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("E2A599BE-A391-43e0-B82B-D52FE826B7AD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToNetworkManagementService
    {
        /// <summary>
        /// ServiceId
        /// </summary>
        string ServiceId
        {
            // ServiceId and ServiceName come first, in the same order as in IMeldeToService.
            get;
        }

        /// <summary>
        /// ServiceName
        /// </summary>
        string ServiceName
        {
            get;
        }

        /// <summary>
        /// Refreshes network information.
        /// </summary>
        void RefreshNetworkInformation();

        /// <summary>
        /// Primary Network Address.
        /// </summary>
        string PrimaryNetworkAddress
        {
            // Returned as a string. Which adapter counts as primary is decided by the native
            // service.
            get;
        }

        /// <summary>
        /// Primary Network Interface's Mac Address.
        /// </summary>
        string PrimaryNetworkInterfaceMacAddress
        {
            get;
        }

        /// <summary>
        /// Network interfaces for the local host.
        /// </summary>
        IMeldeToInterfaceList_IMeldeToNetworkInterface NetworkInterfaces
        {
            // Elements are IMeldeToNetworkInterface. Query them for the HomePlug or IPV4
            // interfaces to get the extra detail.
            get;
        }
    }
}
