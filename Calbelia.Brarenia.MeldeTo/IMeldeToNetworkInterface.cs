using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for a logic networking interface.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("5B212D6F-A0B2-48ca-AF44-5BEFDAC051A7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToNetworkInterface
    {
        /// <summary>
        /// NetworkInterfaceName
        /// </summary>
        string NetworkInterfaceName
        {
            // The three getters here sit in the same order as the first three members of the
            // HomePlug and IPV4 interfaces. Keep that order matching on both sides.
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
            // This is the managed NetworkInterfaceType enum as declared for this interop layer.
            // Its values must match the native enum exactly.
            get;
        }
    }
}
