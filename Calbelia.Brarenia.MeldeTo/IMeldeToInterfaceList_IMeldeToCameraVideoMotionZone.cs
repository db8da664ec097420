/*
 * Index-based COM list of camera video motion zones. Its members sit in IUnknown vtable slots in
 * declaration order, and the interface shares its IID with the other lists, so the order must
 * match theirs exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToInterfaceList_IMeldeToCameraVideoMotionZone
    {
        Int32 Count { get; }
        IMeldeToCameraVideoMotionZone this[Int32 index] { get; set; }
        void Add(IMeldeToCameraVideoMotionZone interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToCameraVideoMotionZone list);
        void Insert(Int32 index, IMeldeToCameraVideoMotionZone interfacePointer);
        void Remove(IMeldeToCameraVideoMotionZone interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();
    }
}
