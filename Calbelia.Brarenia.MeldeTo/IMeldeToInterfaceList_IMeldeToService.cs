/*
 * COM list of service interfaces with indexed access, appending, inserting, removing and clearing.
 * Members map to IUnknown vtable slots in declaration order, so their order is fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToService
    {
        Int32 Count { get; }
        IMeldeToService this[Int32 index] { get; set; }
        void Add(IMeldeToService interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToService list);
        void Insert(Int32 index, IMeldeToService interfacePointer);
        void Remove(IMeldeToService interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
