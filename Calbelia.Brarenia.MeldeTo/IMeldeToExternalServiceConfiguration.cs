/*
 * Read-only COM view of a service's name, type and port, plus an opaque block of service data.
 */
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo.Util;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("2F47517E-F8A9-45fb-B76F-8FE532C90B6F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToExternalServiceConfiguration
    {
        string ServiceName { get; }
        string ServiceType { get; }
        int ServicePort { get; }
        /// <summary>
        /// The marshaler sizes the returned byte array from serviceDataLength (SizeParamIndex = 1),
        /// so the native side must set both values consistently.
        /// </summary>
        void GetServiceDataPointer([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] out byte[] serviceData, out int serviceDataLength);
    }
}
