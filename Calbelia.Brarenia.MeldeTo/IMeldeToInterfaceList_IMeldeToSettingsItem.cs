/*
 * COM list of settings items with indexed access and list editing. Because it declares the shared
 * list IID, its members must keep the exact vtable order used by the other list interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToSettingsItem
    {
        Int32 Count { get; }
        IMeldeToSettingsItem this[Int32 index] { get; set; }
        void Add(IMeldeToSettingsItem interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToSettingsItem list);
        void Insert(Int32 index, IMeldeToSettingsItem interfacePointer);
        void Remove(IMeldeToSettingsItem interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
