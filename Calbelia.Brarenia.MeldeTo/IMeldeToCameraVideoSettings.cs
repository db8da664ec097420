using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// The values are read one by one and written together through Set.
    /// </summary>
    [ComImport, ComVisible(false), Guid("0005E576-F0C6-4ba1-9E4B-AEB72DF738D8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoSettings
    {
        Boolean Flip { [return: MarshalAs(UnmanagedType.U1)] get; }
        Boolean Mirror { [return: MarshalAs(UnmanagedType.U1)] get; }
        Boolean AutoLevelsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        Int32 Brightness { get; }
        Int32 Contrast { get; }
        MeldeToSize SensorSize { get; }
        Boolean IsNightVisionAvailable { [return: MarshalAs(UnmanagedType.U1)] get; }
        TriStateBoolean NightVisionEnabled { get; }
        /// <summary>
        /// 0 to 100, or -1 where the camera has no such setting.
        /// </summary>
        Int32 LowLightPreference { get; }

        void Set([MarshalAs(UnmanagedType.U1)] Boolean flip, [MarshalAs(UnmanagedType.U1)] Boolean mirror, [MarshalAs(UnmanagedType.U1)] Boolean autoLevelsEnabled, Int32 brightness, Int32 contrast, TriStateBoolean nightVisionEnabled, Int32 lowLightPreference);
    }
}
