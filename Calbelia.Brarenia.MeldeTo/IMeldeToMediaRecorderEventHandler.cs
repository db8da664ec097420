/*
 * Callbacks a recorder raises over one camera recording: it is about to start, it has started with
 * snapshots, motion has been detected, and it has ended with its media ID and a result. None of
 * these methods use PreserveSig, so an exception thrown by a managed handler reaches the native
 * caller as a failure HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("D0011E02-E8C3-4c32-9678-3ECD144D18CB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecorderEventHandler
    {
        void MediaRecordingStarting(
            IMeldeToCamera camera,
            CALENDAR_TIME startTimeUtc,
            MediaRecordingReason reason);

        void MediaRecordingStarted(
            IMeldeToCamera camera,
            CALENDAR_TIME startTimeUtc,
            MediaRecordingReason reason,
            [MarshalAs(UnmanagedType.Interface)] ISample fullFrameSnapshot,
            [MarshalAs(UnmanagedType.Interface)] ISample thumbnailSnapshot);

        /// <summary>
        /// Carries the same start time and reason as the start events, plus the snapshots and the
        /// amount of motion so far.
        /// </summary>
        void MediaRecordingMotionDetectedAlert(
            IMeldeToCamera camera,
            CALENDAR_TIME startTimeUtc,
            REFERENCE_TIME amountOfMotionSoFar,
            MediaRecordingReason reason,
            [MarshalAs(UnmanagedType.Interface)] ISample fullFrameSnapshot,
            [MarshalAs(UnmanagedType.Interface)] ISample thumbnailSnapshot);

        /// <summary>
        /// Delivers both the recording interface and its media ID, marshaled as a UTF-16 string,
        /// along with the final snapshots and the LNRESULT value.
        /// </summary>
        void MediaRecordingEnded(
            IMeldeToCamera camera,
            [MarshalAs(UnmanagedType.Interface)] IMeldeToMediaRecording mediaRecording,
            [MarshalAs(UnmanagedType.LPWStr)] String mediaId,
            MediaRecordingReason reason,
            [MarshalAs(UnmanagedType.Interface)] ISample fullFrameSnapshot,
            [MarshalAs(UnmanagedType.Interface)] ISample thumbnailSnapshot,
            LNRESULT integrateResult);
    }
}
