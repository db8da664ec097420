using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    // Defines a device with the 'name' value pairs of implemented fields that do exist on the device.
    // Name/value pairs for implemented fields that do not exist on the device are not supported.
    // Generally getter returns NULL if req'd value is not supported.
    // A device is generally implemented if DeviceUniqueId != NULL.
    [ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6F63DE78-8260-49c3-AFD1-4BE4E0F621EA")]
    public interface IMeldeToMediaRecordingSearchCamera
    {
        // Field values
        string DeviceUniqueId { get; }								            // The associated deviceId, e.g. usb identifier
        /// <summary>
        /// Each getter returns null when the device does not support that value, so test for null
        /// before use.
        /// </summary>
        string DeviceName { get; }											    // The display name for the device
        string DeviceProductId { get; }									        // The associated deviceProductId, e.g. {2135FA29-98A1-4C70-8844-8CFF670DD2C8}
        /// <summary>
        /// MediaRecordingCount and DiskSpaceUsed cover only the recordings that matched the summary
        /// request.
        /// </summary>
        Int32 MediaRecordingCount { get; }				                        // The total count of media recordings available
        /// <summary>
        /// The total is in the library's storage-space type, not in raw bytes.
        /// </summary>
        MeldeToStorageSpace DiskSpaceUsed { get; }                              // The total storage space consumed by all available media recordings
        /// <summary>
        /// Durations come back split by protection state. Add the two to get the overall total.
        /// </summary>
        void GetTotalDuration(out REFERENCE_TIME protectedDuration, out REFERENCE_TIME unprotectedDuration); // The total duration of all media recordings (protected and unprotected)
        /// <summary>
        /// Each mediaId/object pair names the same recording. Use the Id form with the manager
        /// calls and the object form with the index.
        /// </summary>
        string EarliestMediaRecordingMediaId { get; }		                    // The mediaId of the earliest mediaRecording available
        IMeldeToMediaRecording EarliestMediaRecording { get; }		            // The earliest media recording available
        /// <summary>
        /// The unprotected variants skip protected recordings, so they can point to a later
        /// recording than EarliestMediaRecording.
        /// </summary>
        string EarliestUnprotectedMediaRecordingMediaId { get; }				// The mediaId of the earliest unprotected mediaRecording available
        IMeldeToMediaRecording EarliestUnprotectedMediaRecording { get; }		// The earliest unprotected media recording available
        string LatestMediaRecordingMediaId { get; }		                        // The mediaId of the latest mediaRecording available
        IMeldeToMediaRecording LatestMediaRecording { get; }		            // The latest mediaRecording available
        string LatestUnprotectedMediaRecordingMediaId { get; }					// The mediaId of the latest unprotected mediaRecording available
        IMeldeToMediaRecording LatestUnprotectedMediaRecording { get; }			// The latest unprotected mediaRecording available
        /// <summary>
        /// Holds only the results the caller asked for; expect it to be empty or null otherwise.
        /// </summary>
        IMeldeToMediaRecordingSearchResultItemCollection RequestedSearchResults { get; } // Any additional results requested
    }
}
