using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToMediaRecordingSearchResultItemCollection.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("AE2B69B1-86AA-4be9-80E8-8FCC62E8211C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchResultItemCollection
    {
        /// <summary>
        /// Number of items in the collection.
        /// </summary>
        int Count
        {
            // Members are listed in vtable order because the interface derives from IUnknown only.
            // Reordering, inserting or removing a member shifts every later slot, and calls then
            // reach the wrong native method.
            get;
        }

        /// <summary>
        /// indexer for the collection.
        /// </summary>
        /// <param name="index">index to retrieve.</param>
        /// <returns></returns>
        IMeldeToMediaRecordingSearchResultItem this[int index]
        {
            // The getter and setter each take their own vtable slot, in declaration order. A
            // failing HRESULT from either one surfaces as a COMException rather than a return
            // value.
            get;
            set;
        }

        /// <summary>
        /// Add an item to the collection.
        /// </summary>
        /// <param name="interfacePointer">IMeldeToMediaRecordingSearchResultItem instance.</param>
        void Add(IMeldeToMediaRecordingSearchResultItem interfacePointer);

        /// <summary>
        /// Add an entire collection to this collection.
        /// </summary>
        /// <param name="list">IMeldeToMediaRecordingSearchResultItemCollection instance to add.</param>
        void AddList(IMeldeToMediaRecordingSearchResultItemCollection list);

        /// <summary>
        /// Insert an element to collection at index.
        /// </summary>
        /// <param name="index">Index position in the collection.</param>
        /// <param name="interfacePointer">IMeldeToMediaRecordingSearchResultItem instance.</param>
        void Insert(int index, IMeldeToMediaRecordingSearchResultItem interfacePointer);

        /// <summary>
        /// Remove item from collection.
        /// </summary>
        /// <param name="interfacePointer">IMeldeToMediaRecordingSearchResultItem instance.</param>
        void Remove(IMeldeToMediaRecordingSearchResultItem interfacePointer);

        /// <summary>
        /// Remove item from collection at index.
        /// </summary>
        /// <param name="index">Index position in the collection.</param>
        void RemoveAt(int index);

        /// <summary>
        /// Remove all items in the collection.
        /// </summary>
        void Clear();
        
        /// <summary>
        /// Get the collection of search fields for the collection.
        /// </summary>
        IMeldeToMediaRecordingSearchFieldCollection SearchFields
        {
            // The fields returned here are the ones the items in this collection were extracted
            // with. Each item carries data only for these fields.
            get;
        }

        /// <summary>
        /// Add a new item, constructed from a list of source data.
        /// </summary>
        /// <param name="itemValues">IMeldeToStringList instance, containing the source data to construct new item with.</param>
        IMeldeToMediaRecordingSearchResultItem AddNewItemFromList(
            IMeldeToStringList itemValues);

        /// <summary>
        /// Add a new item, constructed from a list of source data.
        /// </summary>
        /// <param name="itemValues">IMeldeToStringMap instance, containing the source data to construct new item with.</param>
        IMeldeToMediaRecordingSearchResultItem AddNewItemFromMap(
            IMeldeToStringMap itemValues);

        /// <summary>
        /// Check whether an item is in the collecton.
        /// </summary>
        /// <param name="id">Item identifier.</param>
        /// <returns>True if found, false otherwise.</returns>
        [return : MarshalAs(UnmanagedType.U1)]
        bool ContainsItem(
            String id);

        /// <summary>
        /// indexer for the collection.
        /// </summary>
        /// <param name="id">Unique identifier to retrieve.</param>
        /// <returns></returns>
        IMeldeToMediaRecordingSearchResultItem this[String id]
        {
            // This lookup is by item identifier, not by position. ContainsItem gives the same test
            // without fetching the item.
            get;
        }
    }
}
