using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// One entry per camera returned by ProduceMediaRecordingSummary, reachable by position or by
    /// device id.
    /// </summary>
    [ComImport, ComVisible(false), Guid("31A883BF-89B6-423a-A4B5-B6B88945E206"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchCameraCollection
    {
        // The count is always the item count.
        Int32 Count { get;}

        // Index translates to an item in the collection
        IMeldeToMediaRecordingSearchCamera this[Int32 index] { get; set;}
        
        // Add specified interface into the collection at the end.
        void Add(IMeldeToMediaRecordingSearchCamera interfacePointer);
        // Add the specified collection to this collection at the end.
        void AddList(IMeldeToMediaRecordingSearchCameraCollection list);
        
        // Insert a new interface at the specified index.
        void Insert(Int32 index, IMeldeToMediaRecordingSearchCamera interfacePointer);

        // Delete the item with the given interface from the list.
        void Remove(IMeldeToMediaRecordingSearchCamera interfacePointer);

        // Delete the item at the given index
        void RemoveAt(Int32 index);
        
        /// <summary>
        /// Removes every camera entry from the collection.
        /// </summary>
        void Clear();

        /// <summary>
        /// Check this before using the string indexer with a device id.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]bool ContainsCamera(string deviceId);

        /// <summary>
        /// Looks a camera up by its DeviceUniqueId instead of by position.
        /// </summary>
        IMeldeToMediaRecordingSearchCamera this[string deviceId] { get; }
    }
}
