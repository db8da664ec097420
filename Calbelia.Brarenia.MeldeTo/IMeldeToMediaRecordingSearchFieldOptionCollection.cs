using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	// Collection of IMeldeToMediaRecordingSearchFieldOption object pointer.
	[ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("51F21339-16E9-4abc-B59C-DE9B7CB7573D")]
    public interface IMeldeToMediaRecordingSearchFieldOptionCollection
	{
		// The count is always the item count.
		Int32 Count { get;}

		// Index translates to an item in the collection
		IMeldeToMediaRecordingSearchFieldOption this[Int32 index] { get; set;}
		
		// Add specified interface into the collection at the end.
		void Add(IMeldeToMediaRecordingSearchFieldOption interfacePointer);
		// Add the specified collection to this collection at the end.
		void AddList(IMeldeToMediaRecordingSearchFieldOptionCollection list);
		
		// Insert a new interface at the specified index.
		void Insert(Int32 index, IMeldeToMediaRecordingSearchFieldOption interfacePointer);

		// Delete the item with the given interface from the list.
		void Remove(IMeldeToMediaRecordingSearchFieldOption interfacePointer);

		// Delete the item at the given index
		void RemoveAt(Int32 index);
		
		/// <summary>
		/// Removes every option from the collection.
		/// </summary>
		void Clear();

		// Helper to create new option with specified parameters, and add it to the collection object
		IMeldeToMediaRecordingSearchFieldOption AddNew(string label, string value);
	}
}
