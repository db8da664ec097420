/*
 * COM list of media formats, used by live stream parameters to expose the formats of a stream. Its
 * members map to IUnknown vtable slots in declaration order, so that order is fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToMediaFormat
    {
        Int32 Count { get; }
        IMeldeToMediaFormat this[Int32 index] { get; set; }
        void Add(IMeldeToMediaFormat interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToMediaFormat list);
        void Insert(Int32 index, IMeldeToMediaFormat interfacePointer);
        void Remove(IMeldeToMediaFormat interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
