/*
 * COM list of device interfaces that can be read and written by index, grown by single items or
 * whole lists, and emptied. Declaration order fixes the vtable slots, so members must not be
 * reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToDevice
    {
        Int32 Count { get; }
        IMeldeToDevice this[Int32 index] { get; set; }
        void Add(IMeldeToDevice interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToDevice list);
        void Insert(Int32 index, IMeldeToDevice interfacePointer);
        void Remove(IMeldeToDevice interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
