using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for data member MeldeToService.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("38C25521-1657-47ea-863F-C4C856B15DD3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToService
	{
        /// <summary>
        /// ServiceId
        /// </summary>
        string ServiceId
        {
            // ServiceId is the key used with IMeldeToServiceManager.
            get;
        }

        /// <summary>
        /// ServiceName
        /// </summary>
        string ServiceName
        {
            get;
        }
	}
}
