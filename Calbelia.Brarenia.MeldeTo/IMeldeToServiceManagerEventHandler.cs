using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToServiceManager's event handler.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("5C632D08-AEDC-4c34-83A8-CD12CC13E69D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToServiceManagerEventHandler
    {
        /// <summary>
        /// Supports ServiceAdded event.
        /// </summary>
        void ServiceAdded(
            IMeldeToService service);

        /// <summary>
        /// Supports ServiceRemoved event.
        /// </summary>
        void ServiceRemoved(
            String serviceId);
    }
}
