/*
 * Exposes a camera's microphone settings over COM. AudioEnabled can be set on its own. Gain and
 * the noise filter, which has no getter here, change only through Set, together with the enabled
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("26D9E17B-D298-451b-84EB-7A27561C7F02"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraAudioSettings
    {
        Boolean AudioEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Microphone gain, 0 to 100.
        /// </summary>
        Int32 Gain { get; }

        void Set([MarshalAs(UnmanagedType.U1)] Boolean audioEnabled, [MarshalAs(UnmanagedType.U1)] Boolean noiseFilterEnabled, Int32 gain);
    }
}
