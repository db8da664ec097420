using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// SD Card control service event handler.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("8179F793-82FD-4ff7-984E-C7D57EA53792")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSdCardControlServiceEventHandler
    {
        /// <summary>
        /// Handler user method for SdCardReadyChanged.
        /// </summary>
        /// <param name="camera">camera</param>
        /// <param name="ready">ready</param>
        void SdCardReadyChanged(
            IMeldeToCamera camera,
            [MarshalAs(UnmanagedType.U1)]
            bool ready);

        /// <summary>
        /// Handler user method for SdCardStartupCheckComplete.
        /// </summary>
        /// <param name="camera">camera</param>
        /// <param name="ready">ready</param>
        void SdCardStartupCheckComplete(
            IMeldeToCamera camera,
            [MarshalAs(UnmanagedType.U1)]
            bool ready);

        /// <summary>
        /// Handler user method for SdCardFormatting.
        /// </summary>
        /// <param name="camera">camera</param>
        /// <param name="formatParameters">formatParameters</param>
        void SdCardFormatting(
            IMeldeToCamera camera,
            IMeldeToStringMap formatParameters);

        /// <summary>
        /// Handler user method for SdCardFormatted.
        /// </summary>
        /// <param name="camera">camera</param>
        /// <param name="formatResult">formatResult</param>
        /// <param name="formatParameters">formatParameters</param>
        void SdCardFormatted(
            IMeldeToCamera camera,
            LNRESULT formatResult,
            IMeldeToStringMap formatParameters);
    }
}
