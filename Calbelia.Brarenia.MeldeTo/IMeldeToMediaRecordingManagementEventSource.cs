/*
 * Pairs AddEventHandler and RemoveEventHandler for the management event handler interface, which
 * carries the file transfer progress and completion callbacks.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, Guid("F62DD40D-F766-41c7-B256-2659920EB904"), ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingManagementEventSource
    {
        void AddEventHandler(IMeldeToMediaRecordingManagementEventHandler eventHandler);
        void RemoveEventHandler(IMeldeToMediaRecordingManagementEventHandler eventHandler);
    }
}
