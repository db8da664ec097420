using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	/// <summary>
	/// Minimal search field view, holding only the name and type.
	/// </summary>
	[ComImport, ComVisible(false), Guid("8F649F85-C66C-4934-BAC1-7EF9BCD64E68"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchField
	{
		// Name of the search field
		string Name { get; set; }

		// Type of the search field
		MediaRecordingSearchFieldType Type { get; set; }
    }
}
