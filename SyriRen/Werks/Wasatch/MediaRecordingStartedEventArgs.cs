using System;

using GarlanixInteractive = Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Wasatch
{
	/// <summary>
	/// Event arguments for NotifyHostEvents interface's MediaRecordingStarted method.
	/// </summary>
	public class MediaRecordingStartedEventArgs
		:EventArgs
	{
		/// <summary>
		/// Set only in the constructor; no setter exists, so these values cannot be changed after
		/// the event is raised.
		/// </summary>
		GarlanixInteractive.IMeldeToCamera m_wasatchCamera; // Wasatch operations, e.g. to get full frame and thumbnail frame.
		GarlanixInteractive.CALENDAR_TIME m_startTimeUtc; // The alarm recording should be done to this new Wasatch start time.
		GarlanixInteractive.MediaRecordingReason m_reason; // Indicates why the recording was done.
		GarlanixInteractive.ISample m_fullFrameSnapshot;
		GarlanixInteractive.ISample m_thumbnailSnapshot;

		/// <summary>
		/// Same data as the starting event plus two snapshot frames; the raiser supplies the
		/// frames, and nothing here checks them for null.
		/// </summary>
		public MediaRecordingStartedEventArgs(
			GarlanixInteractive.IMeldeToCamera wasatchCamera,
			GarlanixInteractive.CALENDAR_TIME startTimeUtc,
			GarlanixInteractive.MediaRecordingReason reason,
			GarlanixInteractive.ISample fullFrameSnapshot,
			GarlanixInteractive.ISample thumbnailSnapshot)
		{
			m_wasatchCamera = wasatchCamera;
			m_startTimeUtc = startTimeUtc;
			m_reason = reason;
			m_fullFrameSnapshot = fullFrameSnapshot;
			m_thumbnailSnapshot = thumbnailSnapshot;
		}

		/// <summary>
		/// The wasatch camera for Wasatch_GetDailyCommittedRecordingFullFrameSampleForAlarm
		/// </summary>
		public GarlanixInteractive.IMeldeToCamera WasatchCamera { get { return m_wasatchCamera; } }

		/// <summary>
		/// The start time can be used to call Wasatch_GetDailyCommittedRecordingFullFrameSampleForAlarm
		/// </summary>
		public GarlanixInteractive.CALENDAR_TIME StartTimeUtc { get { return m_startTimeUtc; } }
		public GarlanixInteractive.MediaRecordingReason Reason { get { return m_reason; } }
		/// <summary>
		/// The full-size frame captured when the recording started.
		/// </summary>
		public GarlanixInteractive.ISample FullFrameSnapshot { get { return m_fullFrameSnapshot; } }
		/// <summary>
		/// The thumbnail frame for the same moment; it is a separate sample from FullFrameSnapshot.
		/// </summary>
		public GarlanixInteractive.ISample ThumbnailSnapshot { get { return m_thumbnailSnapshot; } }
	}
}
