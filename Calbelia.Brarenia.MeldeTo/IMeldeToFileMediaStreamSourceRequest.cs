/*
 * File-based counterpart of the device stream-source request. Each entry identifies stored media
 * by ID, and the batch request carries a stream function, an interval and the list of those
 * entries.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("FB7DCB95-6A94-461d-B1C4-C06C23AB3AEF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToFileMediaStreamSourceRequest
    {
        string MediaId { get; }
    }

    [ComVisible(false)]
    [ComImport, Guid("947ACDA2-C058-4ad9-990E-C8513BBB8B4D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToFileMediaStreamSourcesRequest
    {
        MediaStreamFunction StreamFunction { get; }
        int Interval { get; }
        IMeldeToInterfaceList_IMeldeToFileMediaStreamSourceRequest Files { get; }
    }
}
