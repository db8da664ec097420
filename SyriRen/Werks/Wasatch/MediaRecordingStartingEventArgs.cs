using System;

using GarlanixInteractive = Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Wasatch
{
	/// <summary>
	/// Event arguments for NotifyHostEvents interface's MediaRecordingStarting method.
	/// </summary>
	public class MediaRecordingStartingEventArgs
		:EventArgs
	{
		/// <summary>
		/// The fields are set only in the constructor and exposed read-only, so every handler of
		/// one event sees the same values.
		/// </summary>
		GarlanixInteractive.IMeldeToCamera m_wasatchCamera; // Wasatch operations, e.g. to get full frame and thumbnail frame.
		GarlanixInteractive.CALENDAR_TIME m_startTimeUtc; // The alarm recording should be done to this new Wasatch start time.
		GarlanixInteractive.MediaRecordingReason m_reason;

		/// <summary>
		/// Values are stored as passed, with no null or range checks, so a handler must expect
		/// whatever the raiser supplied.
		/// </summary>
		public MediaRecordingStartingEventArgs(
			GarlanixInteractive.IMeldeToCamera wasatchCamera,
			GarlanixInteractive.CALENDAR_TIME startTimeUtc,
			GarlanixInteractive.MediaRecordingReason reason)
		{
			m_wasatchCamera = wasatchCamera;
			m_startTimeUtc = startTimeUtc;
			m_reason = reason;
		}

		/// <summary>
		/// The wasatch camera for Wasatch_GetDailyCommittedRecordingFullFrameSampleForAlarm
		/// </summary>
		public GarlanixInteractive.IMeldeToCamera WasatchCamera { get { return m_wasatchCamera; } }

		/// <summary>
		/// The start time can be used to call Wasatch_GetDailyCommittedRecordingFullFrameSampleForAlarm
		/// </summary>
		public GarlanixInteractive.CALENDAR_TIME StartTimeUtc { get { return m_startTimeUtc; } }
		/// <summary>
		/// Tells handlers why the recording is starting.
		/// </summary>
		public GarlanixInteractive.MediaRecordingReason Reason { get { return m_reason; } }
	}
}
