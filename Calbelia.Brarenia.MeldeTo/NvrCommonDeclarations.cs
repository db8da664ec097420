/*
 * Declares COM-imported views of native, indexable lists of TimeZoneInformation and
 * TimeAdjustmentInformation structures. Each list is reached through IUnknown, so member order
 * fixes the native vtable slot each call uses, and reordering members would send calls to the
 * wrong native method.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    //-------------------------    
    [ComImport, ComVisible(false), Guid("CB0C061D-807D-4a9e-9022-BF68C0C96EBD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStructList_TimeZoneInformation
    {
        int Count { get; }
        TimeZoneInformation this[int index] { get; set; }
        void Add(TimeZoneInformation structure);
        /// <summary>
        /// Takes another list of the same interface, not an array, as the source of the entries to
        /// append.
        /// </summary>
        void AddList(IMeldeToStructList_TimeZoneInformation list);
        void Insert(int index, TimeZoneInformation structure);
        void RemoveAt(int index);
        void Clear();
    }

    //-------------------------    
    [ComImport, ComVisible(false), Guid("CB0C061D-807D-4a9e-9022-BF68C0C96EBD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStructList_TimeAdjustmentInformation
    {
        int Count { get; }
        /// <summary>
        /// Reads and writes TimeAdjustmentInformation by value, copying the whole structure on each
        /// access.
        /// </summary>
        TimeAdjustmentInformation this[int index] { get; set; }
        void Add(TimeAdjustmentInformation structure);
        void AddList(IMeldeToStructList_TimeAdjustmentInformation list);
        void Insert(int index, TimeAdjustmentInformation structure);
        void RemoveAt(int index);
        void Clear();
    }
}
