using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	/// <summary>
	/// Defines a media recording that has already been recorded. These are identified by a mediaId, which is a
	/// reference to a media file and may or may not have a corresponding thumbnail. The media file itself 
	/// exists somwehere on a filesystem. The record holds the file size and the expected filename of the media. 
	/// From the mediaId you can get the mediaRecording, Date/time range (calendar or utc), filename, filesize, and a flag 
	/// indicating if the media recording has a thumbnail or not (if it supports the concept of a thumbnail).
	/// </summary>
    [ComImport, ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B0A435D7-0109-4af7-BAE8-80253F04D446")]
	public interface IMeldeToMediaRecording
	{
		/// <summary>
		/// Times without "Local" in the name are UTC. The Local variants also return the offset in
		/// minutes that was applied.
		/// </summary>
		CALENDAR_TIME StartTimeUtc { get; }
		void GetStartTimeLocal(out CALENDAR_TIME startTime, out Int32 timeZoneOffsetInMinutes);
		CALENDAR_TIME EndTimeUtc { get; }
		void GetEndTimeLocal(out CALENDAR_TIME endTime, out Int32 timeZoneOffsetInMinutes);
		/// <summary>
		/// Duration and AmountOfMotion are REFERENCE_TIME spans, not calendar times.
		/// </summary>
		REFERENCE_TIME Duration { get; }
		REFERENCE_TIME AmountOfMotion { get; }


		string FileName { get; }
		string FileExtension { get; }
		Int64 FileSize { get; }
		/// <summary>
		/// Returns the recording's flags packed into one value. The argument selects whether the
		/// time zone offset is folded into the result.
		/// </summary>
		UInt32 GetPersistedFlags([MarshalAs(UnmanagedType.U1)] bool includeTimeZoneOffset);

		MediaRecordingType MediaRecordingType { get; }

		/// <summary>
		/// Booleans cross the boundary as one byte (U1), not the four-byte default, so every bool
		/// here must keep its MarshalAs.
		/// </summary>
		bool HasThumbnail { [return: MarshalAs(UnmanagedType.U1)]get; }
		bool IsProtected { [return: MarshalAs(UnmanagedType.U1)]get; }
		bool TriggeredEmailAlert { [return: MarshalAs(UnmanagedType.U1)]get; }
		bool IsUploadedOnline { [return: MarshalAs(UnmanagedType.U1)]get; }
		bool IsStartTimeTrusted { [return: MarshalAs(UnmanagedType.U1)]get; }
		bool PendingDownload { [return: MarshalAs(UnmanagedType.U1)]get; }

		/// <summary>
		/// The time passed in must be UTC, to match StartTimeUtc and EndTimeUtc.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]bool ContainsTime(CALENDAR_TIME timeUtc);
		/// <summary>
		/// Returns a signed ordering result comparing this start with the other recording's start.
		/// </summary>
		Int32 CompareStart(IMeldeToMediaRecording otherMediaRecording);
		Int32 CompareEnd(IMeldeToMediaRecording otherMediaRecording);

		/// <summary>
		/// Use this rather than reference equality, because two interface pointers may describe the
		/// same recording.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]bool IsEquivalent(IMeldeToMediaRecording otherMediaRecording);

		// This function makes a copy of the interface but note that the original interface
		// may point to an entry in memory, so the interface that you have may be updated later.
		// You can call this function to make an actual copy of the data.
		IMeldeToMediaRecording Clone();	
	}
}
