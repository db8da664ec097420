/*
 * Holds one label and value pair that a search field offers as a choice in its option collection.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("925D4858-1A36-4ec2-9CF9-47EFB07C3DCC")]
    public interface IMeldeToMediaRecordingSearchFieldOption
	{
		string Label { get; set; }
		string Value { get; set; }
    }
}
