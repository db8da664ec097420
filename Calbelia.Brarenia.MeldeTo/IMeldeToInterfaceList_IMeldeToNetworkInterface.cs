/*
 * COM list of network interface objects, read and written by index and extendable with another
 * list of the same type. Declaration order sets the vtable slots, which must line up with the
 * other lists.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToNetworkInterface
    {
        Int32 Count { get; }
        IMeldeToNetworkInterface this[Int32 index] { get; set; }
        void Add(IMeldeToNetworkInterface interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToNetworkInterface list);
        void Insert(Int32 index, IMeldeToNetworkInterface interfacePointer);
        void Remove(IMeldeToNetworkInterface interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
