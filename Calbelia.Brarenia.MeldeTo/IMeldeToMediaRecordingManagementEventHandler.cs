/*
 * Receives progress callbacks during a media file transfer, with the bytes transferred so far and
 * the total, then a completion call carrying its LNRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, ComVisible(false), Guid("2FF73B82-AC6F-406c-8777-11CADA0CECCC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingManagementEventHandler
    {
        void MediaRecordingFileTransferProgress(Int64 bytesTransferred, Int64 totalBytes);
        void MediaRecordingFileTransferComplete(LNRESULT transferResult);
    }
}
