/*
 * Declares a COM interface for camera face detection that has no members.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("784A2C62-886B-4ba4-93A9-F54510ED73A7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoFaceDetection
    {
    }
}
