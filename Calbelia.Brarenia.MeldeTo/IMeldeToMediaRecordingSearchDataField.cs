/*
 * Describes one search field with its display text, required flag, single or multiple values,
 * selectable options and sort settings.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	/// <summary>
	/// Full search field shape. The first members repeat IMeldeToMediaRecordingSearchField in
	/// the same order.
	/// </summary>
	[ComImport, ComVisible(false), Guid("888ADB1B-0C49-4b5b-AA90-8285A4C12B10"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchDataField
	{
		/// <summary>
		/// Slots of an IUnknown interface follow declaration order, so Name and Type must stay
		/// first for the shared layout to hold. Adding a member anywhere but the end shifts every
		/// later slot.
		/// </summary>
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
	}
}
