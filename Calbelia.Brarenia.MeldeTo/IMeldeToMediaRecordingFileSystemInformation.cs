/*
 * Reports where media is stored and the state of its volume: the root directory, quotas, total and
 * free space, readiness, volume type, format, root path, label and serial number. An open-ended
 * string map carries any further details.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79E9FAEB-2E52-471a-B03B-31CD1AF2C769")]
    public interface IMeldeToMediaRecordingFileSystemInformation
    {
        string RootMediaDirectory { get; }
        Int64 DiskQuotaInBytes { get; }
        Int32 DayQuota { get; }
        Int64 TotalSpaceInBytes { get; }
        Int64 FreeSpaceInBytes { get; }

        /// <summary>
        /// IsReady is read as a one-byte boolean because of the U1 return marshaling.
        /// </summary>
        bool IsReady { [return: MarshalAs(UnmanagedType.U1)]get; }
        VolumeType VolumeType { get; }
        string FileSystemFormatName { get; }
        string VolumeRootPath { get; }
        string VolumeLabel { get; }
        string VolumeSerialNumber { get; }

        // other filesystem specific information, always property names
        // and values as string
        IMeldeToStringMap OtherInformation { get; }
    }
}
