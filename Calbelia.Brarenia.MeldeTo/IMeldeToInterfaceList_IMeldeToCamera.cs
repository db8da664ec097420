/*
 * Index-based COM list of camera interfaces, supporting appending another list, inserting and
 * removing by value or position. Members are laid out as IUnknown vtable slots, so their
 * declaration order must not change.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToCamera
    {
        Int32 Count { get; }
        IMeldeToCamera this[Int32 index] { get; set; }
        void Add(IMeldeToCamera interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToCamera list);
        void Insert(Int32 index, IMeldeToCamera interfacePointer);
        void Remove(IMeldeToCamera interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
