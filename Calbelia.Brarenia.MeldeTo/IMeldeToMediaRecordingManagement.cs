using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Manager-level API that works on mediaId strings across cameras, while the index works on
    /// recording objects for one camera. Member order fixes the vtable layout.
    /// </summary>
    [ComImport, ComVisible(false), Guid("C5DBB719-CADC-4e9a-A909-F3603F3A020B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingManagement
    {
        // Query or update media recordings.
        // Given a mask of what media properties the caller is interested in, and what properties the caller would
        // like to use to further narrow results, produce a media summary index for what media recordings match the
        // given criteria. The mediaSummary object resulting can be used to query things like a list of media recordings
        // that matched the criteria, a count of media recordings that match this criteria, a total duration of all
        // media recordings that match this criteria, a pagination count, a start time range in which media recordings
        // of this criteria exist, a per-camera breakdown of media recordings of this criteria, etc.

		/// <summary>
		/// It could take a while to generate media recording summary information. If you want to refresh the disk usage
		/// information then that involves iterating the entire volume for all videos, so we call that fileSystemInformation.
		/// </summary>
		/// <param name="includeFileSystemInformation">This involves volume calls on some operating systems so it's relatively slow.</param>
		/// <param name="latestMediaRecordingsCount">Get the latest ?? media recordings on all selected cameras.</param>
		/// <param name="earliestMediaRecordingsCount">Get the earliest ?? media recordings on all selected cameras.</param>
		/// <param name="camerasToIncludeIdList">Cameras to include in the search. If set to NULL or an empty list, all cameras will be included in the search.</param>
		/// <param name="camerasToExcludeIdList">Cameras to exclude from the search, if set to NULL or an empty list, no cameras will be excluded from the search.</param>
		/// <param name="fileSystemInformation"></param>
		[return: MarshalAs (UnmanagedType.Interface)]IMeldeToMediaRecordingSearchCameraCollection ProduceMediaRecordingSummary(
			[MarshalAs (UnmanagedType.U1)]bool 	includeFileSystemInformation,
			Int32 latestMediaRecordingsCount,
			Int32 earliestMediaRecordingsCount,
			[MarshalAs (UnmanagedType.Interface)]IMeldeToStringList camerasToIncludeIdList,
			[MarshalAs (UnmanagedType.Interface)]IMeldeToStringList camerasToExcludeIdList,
			[MarshalAs (UnmanagedType.Interface)]out IMeldeToMediaRecordingFileSystemInformation fileSystemInformation
			);

		/// <summary>
		/// Generates a copy of all media recording fields supported by this media record interface.
		/// </summary>
		IMeldeToMediaRecordingSearchFieldCollection MediaRecordingSearchFields { [return: MarshalAs (UnmanagedType.Interface)]get;}

		/// <summary>
		/// Perform a criteria search against the media recordings
		/// </summary>
		/// <param name="resultSetRequest"></param>
		/// <param name="searchFieldsRequest"></param>
		/// <param name="criteriaFieldsRequest"></param>
		/// <param name="resultSetResponse"></param>
		/// <param name="searchFieldsResponse"></param>
		/// <param name="resultItemsResponse"></param>
		void SearchMediaRecordings(
			[MarshalAs (UnmanagedType.Interface)]IMeldeToMediaRecordingSearchResultSet resultSetRequest,
			[MarshalAs (UnmanagedType.Interface)]IMeldeToMediaRecordingSearchFieldCollection searchFieldsRequest,
			[MarshalAs (UnmanagedType.Interface)]IMeldeToMediaRecordingSearchFieldCollection criteriaFieldsRequest,
			[MarshalAs (UnmanagedType.Interface)]out IMeldeToMediaRecordingSearchResultSet resultSetResponse,
			[MarshalAs (UnmanagedType.Interface)]out IMeldeToMediaRecordingSearchFieldCollection searchFieldsResponse,
			[MarshalAs (UnmanagedType.Interface)]out IMeldeToMediaRecordingSearchResultItemCollection resultItemsResponse
			);

		/// <summary>
		/// All media recordings management are handled using a mediaId. This media id uniquely identifies a specific media
		/// recording to allow for updates and retrievals. This function will transfer a local media recording from system
		/// memory to the local file system after a file transfer is completed. 
		/// </summary>
		/// <param name="mediaId"></param>
		/// <param name="localFileFullPath"></param>
		/// <param name="mediaRecording"></param>
		void TransferMediaRecordingFile(
			[MarshalAs (UnmanagedType.LPWStr)]string mediaId,
			[MarshalAs (UnmanagedType.LPWStr)]string localFileFullPath,
			[MarshalAs (UnmanagedType.Interface)]out IMeldeToMediaRecording mediaRecording
			);
		
		/// <summary>
		/// All media recordings management are handled using a mediaRecordingId. This mediarecording id uniquely identifies a specific media
		/// recording to allow for updates and retrievals. This function will check which of these media recordings are unprotected and protect them.
		/// </summary>
		/// <param name="isProtected"></param>
		/// <param name="mediaIdsToUpdate"></param>
		/// <returns>List of mediaId's in the mediaIdsToUpdate list that no longer exists (deleted already).</returns>
		[return: MarshalAs (UnmanagedType.Interface)]IMeldeToStringList ProtectMediaRecordings(
			[MarshalAs (UnmanagedType.U1)]bool isProtected,
			[MarshalAs (UnmanagedType.Interface)]IMeldeToStringList mediaIdsToUpdate
			);
		
		/// <summary>
		/// Deletes the given media recordings.
		/// </summary>
		/// <param name="mediaIdsToDelete"></param>
		/// <param name="reason"></param>
		/// <returns>List of mediaId's in the mediaIdsToDelete list that no longer exists (deleted already).</returns>
		[return: MarshalAs (UnmanagedType.Interface)]IMeldeToStringList DeleteMediaRecordings(
			[MarshalAs (UnmanagedType.Interface)]IMeldeToStringList mediaIdsToDelete,
			MediaRecordingDeleteReason reason
			);
	}
}
