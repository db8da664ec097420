/*
 * Sequential layout with 4-byte packing, passed as an array to HandleInComingCall to describe the
 * interface and method being called.
 */
namespace SyriRen.Interop
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct INTERFACEINFO
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object punk;
        public Guid iid;
        public ushort wMethod;
    }
}
