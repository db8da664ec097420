/*
 * Lets IMeldeToServiceManagerEventHandler instances subscribe to and unsubscribe from the service
 * manager's ServiceAdded and ServiceRemoved notifications, with adding and removing taking the
 * same handler reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport]
    [ComVisible(false)]
    [Guid("C4F96BA0-A33D-440a-9D43-4E0055E0563B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToServiceManagerEventSource
    {
        /// <summary>
        /// AddEventHandler.
        /// </summary>
        void AddEventHandler(
            IMeldeToServiceManagerEventHandler eventHandler);

        /// <summary>
        /// RemoveEventHandler.
        /// </summary>
        void RemoveEventHandler(
            IMeldeToServiceManagerEventHandler eventHandler);
    }
}
