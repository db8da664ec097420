/*
 * Declares a COM view of one motion detection zone, whose area is read back as a polygon.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("A4CD45D7-03ED-4c18-9F7A-38E670D69F34"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoMotionZone
    {
        IMeldeToPolygon Polygon { get; }
    }
}
