using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for service for sd card control.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("EAC913C1-A138-46f3-A384-0C2962673D81")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSdCardControlService
    {
        /// <summary>
        /// ServiceId
        /// </summary>
        string ServiceId
        {
            // The first two slots mirror IMeldeToService.
            get;
        }

        /// <summary>
        /// ServiceName
        /// </summary>
        string ServiceName
        {
            get;
        }


        /// <summary>
        /// Is there a SD Card supported.
        /// </summary>
        bool IsSdCardSupported
        {
            // Supported and ready are separate tests. A card can be supported yet not ready.
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// Is the SD Card ready for use.
        /// </summary>
        bool IsSdCardReady
        {
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// Return whether or not there is a SD card initialized.
        /// </summary>
        bool IsSdCardStartupCheckComplete
        {
            // Check this before trusting IsSdCardReady.
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// Get the current free space on the SD card.
        /// </summary>
        /// <param name="totalSpaceInBytes">totalSpaceInBytes</param>
        /// <param name="freeSpaceInBytes">freeSpaceInBytes</param>
        void GetSdCardFreeSpace(
            out long totalSpaceInBytes,
            out long freeSpaceInBytes);

        /// <summary>
        /// Get the SD card volume information
        /// </summary>
        /// <param name="fileSystemFormatName">fileSystemFormatName</param>
        /// <param name="volumeLabel">volumeLabel</param>
        /// <param name="volumeSerialNumber">volumeSerialNumber</param>
        void GetSdCardVolumeInformation(
            [MarshalAs(UnmanagedType.BStr)]
            out string fileSystemFormatName,
            [MarshalAs(UnmanagedType.BStr)]
            out string volumeLabel,
            [MarshalAs(UnmanagedType.BStr)]
            out string volumeSerialNumber);

        /// <summary>
        /// Format the SD card.
        /// </summary>
        /// <param name="formatParameters">formatParameters</param>
	    void FormatSdCard(
            IMeldeToStringMap formatParameters);
    }
}
