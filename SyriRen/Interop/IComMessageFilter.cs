/*
 * Managed declaration of the COM IMessageFilter interface under its standard IID. Through it, COM
 * asks the apartment how to treat incoming calls, rejected outgoing calls and messages that arrive
 * while a call is waiting. PreserveSig makes each method hand its raw return value straight back
 * to COM, with no HRESULT or exception mapping, so implementations must return the enum or int
 * value directly.
 */
namespace SyriRen.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    public interface IComMessageFilter
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        SERVERCALL HandleInComingCall([In] CALLTYPE callType, [In] IntPtr htaskCaller, [In] uint dwTickCount, [In, MarshalAs(UnmanagedType.LPArray)] INTERFACEINFO[] lpInterfaceInfo);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RetryRejectedCall([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] SERVERCALL rejectType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        PENDINGMSG MessagePending([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] PENDINGTYPE pendingType);
    }
}
