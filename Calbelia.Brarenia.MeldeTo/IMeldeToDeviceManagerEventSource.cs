/*
 * Lets a device-event handler subscribe to and unsubscribe from add and remove notifications
 * through two calls on an IUnknown-based interface.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("9F3B0B4C-E8C9-4653-B866-1C548A1BCDB8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToDeviceManagerEventSource
    {
        void AddEventHandler(IMeldeToDeviceManagerEventHandler eventHandler);
        void RemoveEventHandler(IMeldeToDeviceManagerEventHandler eventHandler);
    }
}
