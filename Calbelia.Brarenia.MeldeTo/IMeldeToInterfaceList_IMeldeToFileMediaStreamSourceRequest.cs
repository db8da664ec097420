/*
 * COM list that holds the per-file entries of a batch stream-source request, as returned by the
 * Files property. It reuses the common list IID, so its member order has to match the other list
 * interfaces slot for slot.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToFileMediaStreamSourceRequest
    {
        Int32 Count { get; }
        IMeldeToFileMediaStreamSourceRequest this[Int32 index] { get; set; }
        void Add(IMeldeToFileMediaStreamSourceRequest interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToFileMediaStreamSourceRequest list);
        void Insert(Int32 index, IMeldeToFileMediaStreamSourceRequest interfacePointer);
        void Remove(IMeldeToFileMediaStreamSourceRequest interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
