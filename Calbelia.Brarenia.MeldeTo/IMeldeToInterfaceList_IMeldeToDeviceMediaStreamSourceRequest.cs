/*
 * COM list that holds the per-device entries of a batch stream-source request, as returned by the
 * Devices property. It reuses the common list IID, so its member order has to match the other list
 * interfaces slot for slot.
 */
using System;
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToDeviceMediaStreamSourceRequest
    {
        Int32 Count { get; }
        IMeldeToDeviceMediaStreamSourceRequest this[Int32 index] { get; set; }
        void Add(IMeldeToDeviceMediaStreamSourceRequest interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToDeviceMediaStreamSourceRequest list);
        void Insert(Int32 index, IMeldeToDeviceMediaStreamSourceRequest interfacePointer);
        void Remove(IMeldeToDeviceMediaStreamSourceRequest interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
