/*
 * Declares a camera's pan, tilt and zoom view over COM. CurrentPosition is the one settable
 * member; the others are read-only extents, the home position and zoom limits given as sizes.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Positions are rectangles in sensor coordinates, inside FullExtent.
    /// </summary>
    [ComImport, ComVisible(false), Guid("3AE44E37-E5B9-425e-820C-CC80AAF4B148"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoPtz
    {
        Boolean ControlEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        MeldeToRectangle FullExtent { get; }
        MeldeToRectangle HomePosition { get; }
        MeldeToRectangle CurrentPosition { get; set; }
        MeldeToSize MaxZoomIn { get; }
        MeldeToSize MaxZoomOut { get; }
    }
}
