/*
 * Declares a read-only COM view of a camera's alert settings; its one flag crosses as a single
 * byte.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("13D9C829-4D65-4daa-B3BF-7F6AFE1B5A2F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraAlertSettings
    {
        Boolean EmailAlertsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
    }
}
