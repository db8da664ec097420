/*
 * Index-based COM list of media delivery methods with add, insert, remove and clear. Because it
 * declares the shared list IID, the order of these members must stay identical to the other list
 * interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToMediaDeliveryMethod
    {
        Int32 Count { get; }
        IMeldeToMediaDeliveryMethod this[Int32 index] { get; set; }
        void Add(IMeldeToMediaDeliveryMethod interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToMediaDeliveryMethod list);
        void Insert(Int32 index, IMeldeToMediaDeliveryMethod interfacePointer);
        void Remove(IMeldeToMediaDeliveryMethod interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
