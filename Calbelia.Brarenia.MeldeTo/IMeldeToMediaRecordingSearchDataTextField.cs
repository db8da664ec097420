/*
 * Describes a text search field: the twelve general field properties in the same order, followed
 * by length limits and lists of strings to contain or to exclude.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	[ComImport, ComVisible(false), Guid("B74568C9-20A5-4dcb-8EEA-0BD0B438623D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchDataTextField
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

		/// <summary>
		/// MinLength and MaxLength are plain Int32 values with no range enforced in this
		/// declaration. Contains and Excludes are string lists that can be read or replaced.
		/// </summary>
		Int32 MinLength { get; set; }
		Int32 MaxLength { get; set; }
		IMeldeToStringList Contains { get; set; }
		IMeldeToStringList Excludes { get; set; }
	}
}
