/*
 * Receives device notifications over COM: an added device arrives as an interface pointer, a
 * removed one only as its unique ID string.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("CD010148-2C74-44af-A0CD-E862C3951083"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToDeviceManagerEventHandler
    {
        void DeviceAdded(IMeldeToDevice device);
        void DeviceRemoved(string deviceUniqueId);
    }
}
