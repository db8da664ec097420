using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	/// <summary>
	/// This interface is used to keep track of media recordings. 
	/// </summary>
    [ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E22992AA-0A3D-4223-9CD6-42C38E29BD11")]
    public interface IMeldeToMediaRecordingIndex
	{
		/// <summary>
		/// Get count of all media in this media index.
		/// </summary>
		Int32 Count { get; }

		/// <summary>
		/// Add a media recording to this index (metadata for a file of actual media bytes stored somewhere on a filesystem).
		/// </summary>
		/// <param name="mediaRecording">Media recording info to add to this index.</param>
		void Add(IMeldeToMediaRecording mediaRecording);
		
		/// <summary>
		/// Add a range of media recordings to this index. Performance improvement of AddRange over repeated calls to
		/// Add may be as much as 100 times faster with a large data index (invest up to 20,000 media objects).
		/// </summary>
		/// <param name="mediaRecordingList">List of media recordings to be added, already sorted by starttime.</param>
		void AddSortedRange(IMeldeToInterfaceList_IMeldeToMediaRecording mediaRecordingList);
		
		/// <summary>
		/// Remove a media recording from this index.
		/// </summary>
		/// <param name="mediaRecording">Media recording to remove.</param>
		void Remove(IMeldeToMediaRecording mediaRecording);
		
		/// <summary>
		/// Removes all media recordings from this index that have a start within the specified range (inclusive).
		/// </summary>
		/// <param name="startTimeMinInclusiveUtc">Earliest starttime of any media object that will be removed from this index (inclusive).</param>
		/// <param name="startTimeMaxInclusiveUtc">Latest starttime of any media object that will be removed from this index (inclusive).</param>
		/// <returns>List of media objects removed from this index.</returns>
		IMeldeToInterfaceList_IMeldeToMediaRecording RemoveInDateRange(CALENDAR_TIME startTimeMinInclusiveUtc, CALENDAR_TIME startTimeMaxInclusiveUtc);
		
		/// <summary>
		/// Delete's this media recording from this index and attempts to delete the mediarecording from the filesystem.
		/// </summary>
		/// <param name="mediaRecording">Media recording to delete.</param>
		/// <param name="reason">Reason for deleting.</param>
		void Delete(IMeldeToMediaRecording mediaRecording, MediaRecordingDeleteReason reason);

		/// <summary>
		/// Deletes all media recordings from this index that have a start within the specified range (inclusive)
		/// and attempts to delete them from the filesystem.
		/// </summary>
		/// <param name="startTimeMinInclusiveUtc">Earliest starttime of any media object that will be deleted (inclusive).</param>
		/// <param name="startTimeMaxInclusiveUtc">Latest starttime of any media object that will be deleted (inclusive).</param>
		/// <param name="reason">Reason for deleting.</param>
		/// <returns>List of media objects deleted.</returns>
		IMeldeToInterfaceList_IMeldeToMediaRecording DeleteInDateRange(CALENDAR_TIME startTimeMinInclusiveUtc, CALENDAR_TIME startTimeMaxInclusiveUtc, MediaRecordingDeleteReason reason);

		/// <summary>
		/// Clears all media recordings from this index.
		/// </summary>
		void Clear();

		/// <summary>
		/// Returns a thumbnail for the given media.
		/// </summary>
		/// <param name="mediaRecording">Media object for which to request a thumbnail image.</param>
		ISample GetMediaRecordingThumbnail(IMeldeToMediaRecording mediaRecording);
		
		/// <summary>
		/// Protects or unprotects the given media object from future deletion.
		/// </summary>
		/// <param name="mediaRecording">Media object to protect or unprotect from future deletion.</param>
		/// <param name="isProtected"></param>
		void SetMediaRecordingIsProtected(IMeldeToMediaRecording mediaRecording, [MarshalAs (UnmanagedType.U1)]bool isProtected);
		
		/// <summary>
		/// Updates the TriggeredEmailAlert flag on this media object.
		/// </summary>
		/// <param name="mediaRecording">Media object to update.</param>
		/// <param name="triggeredEmailAlert"></param>
		void SetMediaRecordingTriggeredEmailAlert(IMeldeToMediaRecording mediaRecording, [MarshalAs (UnmanagedType.U1)]bool triggeredEmailAlert);
		
		/// <summary>
		/// Updates the IsUploadedOnline flag on this media object.
		/// </summary>
		/// <param name="mediaRecording">Media object to update.</param>
		/// <param name="isUploadedOnline"></param>
		void SetMediaRecordingIsUploadedOnline(IMeldeToMediaRecording mediaRecording, [MarshalAs (UnmanagedType.U1)]bool isUploadedOnline);
		
		/// <summary>
		/// Updates the IsStartTimeTrusted flag on this media object.
		/// </summary>
		/// <param name="mediaRecording">Media object to update.</param>
		/// <param name="isStartTimeTrusted"></param>
		void SetMediaRecordingIsStartTimeTrusted(IMeldeToMediaRecording mediaRecording, [MarshalAs (UnmanagedType.U1)]bool isStartTimeTrusted);
		
		/// <summary>
		/// Updates the PendingDownload flag on this media object.
		/// </summary>
		/// <param name="mediaRecording">Media object to update.</param>
		/// <param name="pendingDownload"></param>
		void SetMediaRecordingPendingDownload(IMeldeToMediaRecording mediaRecording, [MarshalAs (UnmanagedType.U1)]bool pendingDownload);

		/// <summary>
		/// Get the camera associated with this index.
		/// </summary>
		IMeldeToCamera Camera { get; }
	
		/// <summary>
		/// This is a custom string, e.g. a device product ID.
		/// </summary>
		string DeviceProductId { get; }
		/// <summary>
		/// Storage consumed by every recording in this index.
		/// </summary>
		MeldeToStorageSpace DiskSpaceUsed { get; }

		/// <summary>
		/// Get total duration of all recordings.
		/// </summary>
		/// <param name="protectedDuration">Receives total duration for all videos marked as protected.</param>
		/// <param name="unprotectedDuration">Receives total duration for all videos marked as not protected.</param>
		void GetTotalDuration(out REFERENCE_TIME protectedDuration, out REFERENCE_TIME unprotectedDuration);

		/// <summary>
		/// Searches the index for a media recording that has the given starttime.
		/// </summary>
		/// <param name="startTimeExactUtc">Starttime of the media object being searched for.</param>
		/// <returns>Media object having the given starttime, or NULL if not found.</returns>
		IMeldeToMediaRecording Find(CALENDAR_TIME startTimeExactUtc);

		/// <summary>
		/// Finds all media recordings in this index that fall within the start time range requested.
		/// This is fully inclusive of the start time minimum and maximum.
		/// </summary>
		/// <param name="startTimeMinInclusiveUtc">Earliest starttime of any media object to be returned (inclusive).</param>
		/// <param name="startTimeMaxInclusiveUtc">Latest starttime of any media object to be returned (inclusive).</param>
		/// <returns>List of media objects in the given starttime range, could be an empty list.</returns>
		IMeldeToInterfaceList_IMeldeToMediaRecording FindInDateRange(
			CALENDAR_TIME startTimeMinInclusiveUtc, 
			CALENDAR_TIME startTimeMaxInclusiveUtc,
			[MarshalAs (UnmanagedType.U1)]bool includePartiallyContainedSegmentBefore
			);
		
		/// <summary>
		/// Finds media recording with a starttime greater than (after) the given time, but earliest such that no other media 
		/// displaying fits this criteria.
		/// </summary>
		/// <param name="startTimeMinExclusiveUtc">Earliest starttime of a media recording to be returned (exclusive).</param>
		/// <returns>Earliest media recording with a starttime greater than the given start time (after), or NULL if no such media recording found.</returns>
		IMeldeToMediaRecording FindEarliestAfterTime(CALENDAR_TIME startTimeMinExclusiveUtc);
		/// <summary>
		/// Same search as FindEarliestAfterTime, using the reference recording's start time as the
		/// exclusive bound.
		/// </summary>
		IMeldeToMediaRecording FindEarliestAfterMediaRecording(IMeldeToMediaRecording mediaRecordingReference);
		
		/// <summary>
		/// Finds the earliest media in this index.
		/// </summary>
		IMeldeToMediaRecording FindEarliest();
		
		/// <summary>
		/// Finds the candidate earliest media objects in this index, returns up to count objects.
		/// </summary>
		IMeldeToInterfaceList_IMeldeToMediaRecording FindEarliestList(Int32 count);

		/// <summary>
		/// Find the earliest media that is not protected.
		/// </summary>
		IMeldeToMediaRecording FindEarliestUnprotected();
		
		/// <summary>
		/// Finds media recording with a starttime less than (before) the given time, but latest such that no other media 
		/// displaying fits this criteria.
		/// </summary>
		IMeldeToMediaRecording FindLatestBeforeTime(CALENDAR_TIME startTimeMaxExclusiveUtc);
		/// <summary>
		/// Same search as FindLatestBeforeTime, using the reference recording's start time as the
		/// exclusive bound.
		/// </summary>
		IMeldeToMediaRecording FindLatestBeforeMediaRecording(IMeldeToMediaRecording mediaRecordingReference);
		
		/// <summary>
		/// Finds the latest media in this index.
		/// </summary>
		IMeldeToMediaRecording FindLatest();
		
		/// <summary>
		/// Finds the candidate latest media objects in this index, returns up to count objects.
		/// </summary>
		IMeldeToInterfaceList_IMeldeToMediaRecording FindLatestList(Int32 count);

		/// <summary>
		/// Find the latest media that is not protected.
		/// </summary>
		IMeldeToMediaRecording FindLatestUnprotected();
		
		/// <summary>
		/// Perform a criteria search against the index
		/// </summary>
		/// <param name="criteriaFieldsRequest"></param>
		/// <param name="results"></param>
		void FindByCriteria(IMeldeToMediaRecordingSearchFieldCollection criteriaFieldsRequest, IMeldeToMediaRecordingSearchSortableResults results);

		// A way to convert between mediaRecording and the corresponding mediaId.
		string MediaIdFromMediaRecording(IMeldeToMediaRecording mediaRecording);
		
		// Get the full path to the media file.
		string FullFilePathFromMediaRecording(IMeldeToMediaRecording mediaRecording);

		// A way to convert between a mediaId and the corresponding media recording.
		IMeldeToMediaRecording MediaRecordingFromMediaId(string mediaId);
	}
}
