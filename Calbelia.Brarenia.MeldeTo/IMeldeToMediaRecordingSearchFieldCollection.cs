using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	// Collection of IMeldeToMediaRecordingSearchField object pointer.
	[ComImport, ComVisible(false), Guid("5ABBCD4D-E3F2-4af5-B004-468124D43F4E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchFieldCollection
	{
		// The count is always the item count.
		Int32 Count { get;}

		// Index translates to an item in the collection
		IMeldeToMediaRecordingSearchField this[Int32 index] { get; set;}
		
		// Add specified interface into the collection at the end.
		void Add(IMeldeToMediaRecordingSearchField interfacePointer);
		// Add the specified collection to this collection at the end.
		void AddList(IMeldeToMediaRecordingSearchFieldCollection list);
		
		// Insert a new interface at the specified index.
		void Insert(Int32 index, IMeldeToMediaRecordingSearchField interfacePointer);

		// Delete the item with the given interface from the list.
		void Remove(IMeldeToMediaRecordingSearchField interfacePointer);

		// Delete the item at the given index
		void RemoveAt(Int32 index);
		
		/// <summary>
		/// Removes every field from the collection.
		/// </summary>
		void Clear();

		// Helper to create new search field with specified parameters, and add it to the collection object
		IMeldeToMediaRecordingSearchField AddNewByFieldType(string fieldName, MediaRecordingSearchFieldType fieldType);
		// Helper to create new search field with specified parameters, and add it to the collection object
		IMeldeToMediaRecordingSearchField AddNewByXmlType(string fieldName, string xmlType);
		/// <summary>
		/// Check this before using the string indexer with a field name.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]bool ContainsField(string fieldName);

		IMeldeToMediaRecordingSearchField this[string fieldName] { get;}
		
		/// <summary>
		/// FindIndexForFieldName and FindFieldNameForIndex map between a field's name and its
		/// position.
		/// </summary>
		Int32 FindIndexForFieldName(string fieldName);

		string FindFieldNameForIndex(Int32 index);
	}
}
