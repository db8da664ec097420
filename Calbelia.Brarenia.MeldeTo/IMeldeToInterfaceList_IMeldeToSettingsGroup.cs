/*
 * Index-based COM list of settings groups. It shares the common list IID, so its add, insert,
 * remove and clear members must stay in the same order as the other lists.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToSettingsGroup
    {
        Int32 Count { get; }
        IMeldeToSettingsGroup this[Int32 index] { get; set; }
        void Add(IMeldeToSettingsGroup interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToSettingsGroup list);
        void Insert(Int32 index, IMeldeToSettingsGroup interfacePointer);
        void Remove(IMeldeToSettingsGroup interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
