/*
 * Index-based COM list of IMediaSource pointers with add, insert, remove and clear operations. It
 * declares the same IID as the other list interfaces, so members must keep this order to match the
 * vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMediaSource
    {
        Int32 Count { get; }
        IMediaSource this[Int32 index] { get; set; }
        void Add(IMediaSource interfacePointer);
        void AddList(IMeldeToInterfaceList_IMediaSource list);
        void Insert(Int32 index, IMediaSource interfacePointer);
        void Remove(IMediaSource interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
