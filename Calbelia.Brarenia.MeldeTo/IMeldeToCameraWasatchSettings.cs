/*
 * Declares two camera LEDs over COM, each with a read-only availability flag declared just before
 * it. The LED switches can be read and written and the flags only read. All four cross as one-byte
 * booleans, and reordering them would shift their vtable slots.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// An LED setting means something only where its Is...Available reads true.
    /// </summary>
    [ComImport, ComVisible(false), Guid("AA1EE02B-D537-4b9c-8EF9-37B3722E92A1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraWasatchSettings
    {
        Boolean IsMotionLedAvailable { [return: MarshalAs(UnmanagedType.U1)] get; }
        Boolean MotionLedEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        Boolean IsStatusLedAvailable { [return: MarshalAs(UnmanagedType.U1)] get; }
        Boolean StatusLedEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
    }
}
