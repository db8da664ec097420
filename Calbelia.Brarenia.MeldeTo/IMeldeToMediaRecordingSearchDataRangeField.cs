/*
 * Describes a search field limited to an inclusive range. It repeats the twelve general field
 * properties in the same order, then adds minimum and maximum bounds carried as strings.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	[ComImport, ComVisible(false), Guid("F803BD89-7073-4a73-8D8A-B622078D358F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchDataRangeField
	{
		string Name { get; set; }
		MediaRecordingSearchFieldType Type { get; set; }
		string Label { get; set; }
		string Description { get; set; }
		bool Required { [return: MarshalAs (UnmanagedType.U1)]get; [param: MarshalAs (UnmanagedType.U1)] set; }
		IMeldeToStringList Values { get; set; }
		string Value { get; set; }
		IMeldeToMediaRecordingSearchFieldOptionCollection Options { get; }
		bool SortAllowed { [return: MarshalAs (UnmanagedType.U1)]get; [param: MarshalAs (UnmanagedType.U1)] set; }
		Int32 SortOrder { get; set; }
		MediaRecordingSearchSortDirection SortDirection { get; set; }
		MediaRecordingSearchSortDirection SortDefaultDirection { get; set; }

		// Range bounds of the search field as strings (inclusive).
		string MinInclusiveAsString { get; set; }
		/// <summary>
		/// The bounds are strings, so callers convert numeric or date bounds to text before setting
		/// them.
		/// </summary>
		string MaxInclusiveAsString { get; set; }
	}
}
