/*
 * Declares a COM interface for camera sound detection that has no members.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("D58FAC3B-A460-4121-9BE4-71B5DD71A14F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraAudioSoundDetection
    {
    }
}
