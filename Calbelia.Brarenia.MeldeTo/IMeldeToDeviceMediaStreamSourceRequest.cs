/*
 * Describes requests for stream sources taken from devices. Each entry names one device by unique
 * ID and carries its own interval. The batch request adds a stream function, a shared interval and
 * the list of entries.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("7F885DCC-6D65-4c24-AD42-5F66A28EC831"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToDeviceMediaStreamSourceRequest
    {
        string DeviceUniqueId { get; }
        int Interval { get; }
    }

    [ComVisible(false)]
    [ComImport, Guid("9818FC86-041E-4e81-B7E2-EA9C3E1ACB8A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToDeviceMediaStreamSourcesRequest
    {
        MediaStreamFunction StreamFunction { get; }
        int Interval { get; }
        IMeldeToInterfaceList_IMeldeToDeviceMediaStreamSourceRequest Devices { get; }
    }
}
