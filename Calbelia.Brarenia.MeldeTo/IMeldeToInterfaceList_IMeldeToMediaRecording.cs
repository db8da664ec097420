/*
 * Index-based COM list of media recordings with add, insert, remove and clear. It declares the
 * shared list IID, so its members must keep the same order as every other list interface here.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToMediaRecording
    {
        Int32 Count { get; }
        IMeldeToMediaRecording this[Int32 index] { get; set; }
        void Add(IMeldeToMediaRecording interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToMediaRecording list);
        void Insert(Int32 index, IMeldeToMediaRecording interfacePointer);
        void Remove(IMeldeToMediaRecording interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
