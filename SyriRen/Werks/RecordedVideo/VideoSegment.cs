/*
 * Describes one recorded video segment: a start time stored as a Windows file time, a duration and
 * an amount of motion in 100ns units, a file size, and one 32-bit word that packs boolean flags, a
 * 5-bit media type code and further bit fields. A segment is built in one of three ways: from the
 * constructors, from the attributes of an XML index element through CreateFromXmlReader, or from a
 * file name through CreateFromFileInfo. WriteToXml and FileName produce the forms those two
 * readers parse back. Both writers store PersistedFlags, not the raw word, so the display-only
 * colour bit is never saved. The event-argument classes that follow carry segments, lists of
 * segments, a camera, a delete reason, directory paths or a rebuilt start-time range to event
 * handlers.
 */
using System;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using MeldeTo = Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.RecordedVideo
{
	/// ----------------------------------------------------------------------------------
/// <summary>Represents one video segment of one video source hosted by
/// 	the SyriRen Server.
/// </summary>
/// ----------------------------------------------------------------------------------
public class VideoSegment
{
	/// <summary>
	/// Packed flag word with the layout defined by VideoSegmentFlags. The boolean properties and
	/// SegmentType each read or change only their own bits.
	/// </summary>
	private VideoSegmentFlags m_flags;
	/// <summary>
	/// Start of the segment as a file time. -1 means the value was never set (see the private
	/// constructor).
	/// </summary>
	private Int64 m_startFileTime;
	/// <summary>
	/// Length of the segment in 100ns units, which are the same unit as TimeSpan ticks.
	/// </summary>
	private Int64 m_duration100ns;
	/// <summary>
	/// Time within the segment during which motion was seen, in 100ns units. Nothing here limits it
	/// to the duration.
	/// </summary>
	private Int64 m_amountOfMotion100ns;
	/// <summary>
	/// Size of the segment's file in bytes. It stays 0 when the size is unknown.
	/// </summary>
	private Int64 m_fileSizeBytes;

	/// <summary>
	/// Used only by CreateFromXmlReader. The -1 start remains if the XML element has no "start"
	/// attribute, and m_flags stays 0, which reads as type Unknown with a trusted start time.
	/// </summary>
	private VideoSegment()
	{
		m_startFileTime = - 1;
		m_duration100ns = 0;
		m_amountOfMotion100ns = 0;
		m_fileSizeBytes = 0;
	}

	/// <summary>
	/// Sets only the start. Duration, motion and size stay 0, and the flags stay 0, so the type is
	/// Unknown and the start time is trusted.
	/// </summary>
	public VideoSegment(Int64 startFileTime)
	{
		this.StartFileTime = startFileTime;
	}

	/// <summary>
	/// Each boolean setter and the SegmentType setter change separate bits of m_flags, which starts
	/// at 0, so the order of the assignments below does not change the result.
	/// </summary>
	public VideoSegment(
		  Int64 startFileTime,
		  Int64 durationIn100ns,
		  Int64 amountOfMotionIn100ns,
		  Int64 fileSizeInBytes,
		  bool isProtected,
		  bool hasThumbnail,
		  bool triggeredEmailAlert,
		  bool isUploadedOnline,
		  bool startTimeTrusted,
		  bool pendingDownload,
		  VideoSegmentType segmentType)
	{
		m_startFileTime = startFileTime;
		m_duration100ns = durationIn100ns;
		m_amountOfMotion100ns = amountOfMotionIn100ns;
		m_fileSizeBytes = fileSizeInBytes;
		IsProtected = isProtected;
		HasThumbnail = hasThumbnail;
		TriggeredEmailAlert = triggeredEmailAlert;
		IsUploadedOnline = isUploadedOnline;
		IsStartTimeTrusted = startTimeTrusted;
		PendingDownload = pendingDownload;
		SegmentType = segmentType;
		}

		/// <summary>
		/// Every field is a value type, so the shallow MemberwiseClone copy is fully independent of
		/// the original.
		/// </summary>
		public VideoSegment Clone()
		{
			return (VideoSegment)this.MemberwiseClone();
		}

		/// <summary>
		/// The reader must already be positioned on the segment's element. ReadFromXml only reads
		/// attributes and does not move the reader.
		/// </summary>
		public static VideoSegment CreateFromXmlReader(XmlReader reader)
		{
			VideoSegment newSegment = new VideoSegment();

			newSegment.ReadFromXml(reader);

			return newSegment;
		}

		/// <summary>
		/// Rebuilds a segment from a name in the form written by FileName. It returns null if the
		/// file is null, the name is not recognised, or any field fails to parse. The name only
		/// holds the time of day, so dayLocalTime supplies the date.
		/// </summary>
		public static VideoSegment CreateFromFileInfo(FileInfo file, DateTime dayLocalTime)
		{
			if (file != null)
			{
				string fileNoExtension = Path.GetFileNameWithoutExtension(file.Name);
				// For "LMR S143005.0000000-0500 D60000 A1500 F32 E.mp4", removing the extension
				// leaves six space-separated parts: "LMR", "S143005.0000000-0500", "D60000",
				// "A1500", "F32" and "E". RemoveEmptyEntries means doubled spaces do not create
				// empty parts.
				string[] nameParts = fileNoExtension.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				// At least six parts are required, although only parts 1 to 4 are read below. The
				// trailing "E" part is not checked.
				if (nameParts != null && nameParts.Length >= 6 && nameParts[0] == "LMR")
				{
					// parse the parts of the filename
					DateTime startTime = DateTime.FromFileTime(0);
					Int64 durationMilliseconds = 0;
					Int64 amountOfMotionMilliseconds = 0;
					UInt32 flags = 0;
					bool parsedOk = true;

					// time of the segment, file will be in local time
					if (parsedOk)
						parsedOk = TryParseStartTimeFromFileNamePart(nameParts[1], dayLocalTime, out startTime);

					// duration of the segment
					if (parsedOk)
						parsedOk = TryParseDurationFromFileNamePart(nameParts[2], out durationMilliseconds);

					// amount of motion within the segment
					if (parsedOk)
						parsedOk = TryParseAmountOfMotionFromFileNamePart(nameParts[3], out amountOfMotionMilliseconds);

					// persisted flags
					// this is the one field that could change after the segment is created and
					// be out dated if we use the saved information in the file name instead of
					// the information in the index
					if (parsedOk)
						parsedOk = TryParseFlagsFromFileNamePart(nameParts[4], out flags);

					// Each parse step runs only if every earlier one succeeded, so the first bad
					// part stops parsing and the method returns null.
					if (parsedOk)
					{
						// The parsed local time is converted back into the file time that the
						// StartFileTime field stores.
						VideoSegment newSegment = new VideoSegment(startTime.ToFileTime());
						// Milliseconds times 10000 gives 100ns units. For example, D60000 becomes
						// 600,000,000 units, which is 60 seconds.
						newSegment.m_duration100ns = durationMilliseconds * 10000;
						newSegment.m_amountOfMotion100ns = amountOfMotionMilliseconds * 10000;
						// The flags are restored as raw bits, so this step also recovers
						// SegmentType and every other packed field.
						newSegment.m_flags = (VideoSegmentFlags)flags;
						// If the file does not exist, the size stays 0.
						if (file.Exists)
							newSegment.m_fileSizeBytes = file.Length;

						return newSegment;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The part must start with 'S' and be at least 12 characters long. Otherwise the method
		/// returns false and startTime is set to the file-time epoch.
		/// </summary>
		private static bool TryParseStartTimeFromFileNamePart(string startTimePart, DateTime dayLocalTime, out DateTime startTime)
		{
			startTime = DateTime.FromFileTime(0);
			if (startTimePart != null && startTimePart.Length >= 12 && startTimePart[0] == 'S')
			{
				// Builds "yyyy-MM-dd " plus the text after 'S'. For day 2020-03-01 and part
				// "S143005.0000000-0500", this gives "2020-03-01 143005.0000000-0500".
				string startTimeString = String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd} {1}", dayLocalTime, startTimePart.Substring(1));
				// F in the format makes trailing fractional digits optional. AssumeLocal applies
				// only if the text has no offset.
				return DateTime.TryParseExact(startTimeString, "yyyy-MM-dd HHmmss.FFFFFFFzzzz", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.NoCurrentDateDefault, out startTime);
			}
			return false;
		}

		/// <summary>
		/// The part must be 'D' followed by an integer. A bare "D", or a value that does not fit in
		/// Int64, returns false.
		/// </summary>
		private static bool TryParseDurationFromFileNamePart(string durationPart, out Int64 durationMs)
		{
			durationMs = 0;
			return (durationPart != null && durationPart.Length > 1 && durationPart[0] == 'D') &&
				Int64.TryParse(durationPart.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out durationMs);
		}

		/// <summary>
		/// Same rule as the duration part, but with the prefix 'A'.
		/// </summary>
		private static bool TryParseAmountOfMotionFromFileNamePart(string amountOfMotionPart, out Int64 amountOfMotionMs)
		{
			amountOfMotionMs = 0;
			return (amountOfMotionPart != null && amountOfMotionPart.Length > 1 && amountOfMotionPart[0] == 'A') &&
				Int64.TryParse(amountOfMotionPart.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out amountOfMotionMs);
		}

		/// <summary>
		/// The part must be 'F' followed by an unsigned decimal integer. A negative value, or one
		/// above UInt32.MaxValue, returns false.
		/// </summary>
		private static bool TryParseFlagsFromFileNamePart(string flagsPart, out UInt32 flags)
		{
			flags = 0;
			return (flagsPart != null && flagsPart.Length > 1 && flagsPart[0] == 'F') &&
				UInt32.TryParse(flagsPart.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out flags);
		}

		/// <summary>
		/// A missing attribute leaves the field at its constructor default. A present but malformed
		/// value makes XmlConvert throw, which leaves the fields read so far already assigned.
		/// </summary>
		private void ReadFromXml(XmlReader reader)
		{
			string start = reader.GetAttribute("start");
			string duration = reader.GetAttribute("duration");
			string amountOfMotion = reader.GetAttribute("amountOfMotion");
			string size = reader.GetAttribute("size");
			string flags = reader.GetAttribute("flags");

			if (null != start)
				m_startFileTime = XmlConvert.ToInt64(start);
			if (null != duration)
				m_duration100ns = XmlConvert.ToInt64(duration);
			if (null != amountOfMotion)
				m_amountOfMotion100ns = XmlConvert.ToInt64(amountOfMotion);
			if (null != size)
				m_fileSizeBytes = XmlConvert.ToInt64(size);
			if (null != flags)
				m_flags = (VideoSegmentFlags)XmlConvert.ToUInt32(flags);
		}

		/// <summary>
		/// Writes one empty element in the index namespace, with every value as an invariant XML
		/// integer string. This is the format ReadFromXml expects.
		/// </summary>
		public void WriteToXml(XmlWriter writer)
		{
			writer.WriteStartElement("MediaRecording", "urn:calbelia-com:calbelia-alert:media:recording:index");

			// Uses PersistedFlags, so the DisplayAltSegmentColor bit is dropped. A segment read
			// back from this XML has that bit clear.
			UInt32 flags = this.PersistedFlags;

			writer.WriteAttributeString("start", XmlConvert.ToString(m_startFileTime));
			writer.WriteAttributeString("duration", XmlConvert.ToString(m_duration100ns));
			writer.WriteAttributeString("amountOfMotion", XmlConvert.ToString(m_amountOfMotion100ns));
			writer.WriteAttributeString("size", XmlConvert.ToString(m_fileSizeBytes));
			writer.WriteAttributeString("flags", XmlConvert.ToString(flags));

			writer.WriteEndElement();
		}

		/// <summary>
		/// Builds the name that CreateFromFileInfo parses. The time part holds only the time of day
		/// and the offset, so the date has to come from elsewhere, such as the folder being
		/// scanned.
		/// </summary>
		public string FileName
		{
			get
			{
				string startTime;
				startTime = StartTime.ToString("HHmmss.fffffffzzzz", CultureInfo.InvariantCulture);
				// Removes the colon from the offset so the name holds no colon, a character
				// Windows file names do not allow.
				startTime = startTime.Replace(":", "");
				// The space-separated parts are, in order: "LMR", then S plus the time, D plus
				// whole milliseconds, A plus motion milliseconds, F plus the persisted flags, and
				// finally "E." plus the extension. This gives the six parts that the parser
				// requires.
				return string.Format(CultureInfo.InvariantCulture, "LMR S{0} D{1} A{2} F{3} E.{4}"
					, startTime
					, DurationInMilliseconds
					, AmountOfMotionInMilliseconds
					, PersistedFlags
					, FileExtension);
			}
		}

		/// <summary>
		/// The mapping only goes one way. H264InMP4 and MPEG4 both give "mp4", and QuickTime and
		/// MJPEGInMOV both give "mov". The type itself is recovered from the F part of the name,
		/// not from the extension.
		/// </summary>
		public string FileExtension
		{
			get
			{
				switch (this.SegmentType)
				{
					case VideoSegmentType.H264InMP4:
					case VideoSegmentType.MPEG4:
						return "mp4";
					case VideoSegmentType.WMV:
						return "wmv";
					case VideoSegmentType.QuickTime:
					case VideoSegmentType.MJPEGInMOV:
						return "mov";
					case VideoSegmentType.MPEG2:
						return "mp2";
					case VideoSegmentType.MJPEGInAVI:
						return "avi";
					case VideoSegmentType.H264Raw:
						return "h264";
					case VideoSegmentType.MJPEGRaw:
						return "mjpeg";
					case VideoSegmentType.TestOutput:
						return "txt";
					case VideoSegmentType.TS:
						return "ts";
				}
				// Reached for Unknown and for any code with no case above, for example codes 12 to
				// 31 that fit in the 5-bit type field.
				return "media";
			}
		}

		public bool HasThumbnail
		{
			get
			{
				return (m_flags & VideoSegmentFlags.HasThumbnail) == VideoSegmentFlags.HasThumbnail;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.HasThumbnail;
				else
					m_flags &= ~VideoSegmentFlags.HasThumbnail;
			}
		}

		public bool IsProtected
		{
			get
			{
				return (m_flags & VideoSegmentFlags.Protected) == VideoSegmentFlags.Protected;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.Protected;
				else
					m_flags &= ~VideoSegmentFlags.Protected;
			}
		}

		public bool TriggeredEmailAlert
		{
			get
			{
				return (m_flags & VideoSegmentFlags.TriggeredEmailAlert) == VideoSegmentFlags.TriggeredEmailAlert;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.TriggeredEmailAlert;
				else
					m_flags &= ~VideoSegmentFlags.TriggeredEmailAlert;
			}
		}

		public bool IsUploadedOnline
		{
			get
			{
				return (m_flags & VideoSegmentFlags.UploadedOnline) == VideoSegmentFlags.UploadedOnline;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.UploadedOnline;
				else
					m_flags &= ~VideoSegmentFlags.UploadedOnline;
			}
		}

		/// <summary>
		/// Stored inverted, as the UntrustedTime bit, so a flag word of 0 reads as trusted. Setting
		/// the property to true clears that bit.
		/// </summary>
		public bool IsStartTimeTrusted
		{
			get
			{
				return (m_flags & VideoSegmentFlags.UntrustedTime) != VideoSegmentFlags.UntrustedTime;
			}
			set
			{
				if (value)
					m_flags &= ~VideoSegmentFlags.UntrustedTime;
				else
					m_flags |= VideoSegmentFlags.UntrustedTime;
			}
		}

		public bool PendingDownload
		{
			get
			{
				return (m_flags & VideoSegmentFlags.PendingDownload) == VideoSegmentFlags.PendingDownload;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.PendingDownload;
				else
					m_flags &= ~VideoSegmentFlags.PendingDownload;
			}
		}

		/// <summary>
		/// The type lives in bits 4 to 8 of m_flags. The setter is private, so the type can only be
		/// set through the full constructor or come back with the restored flags.
		/// </summary>
		public VideoSegmentType SegmentType
		{
			get
			{
				// For example, flags of 0x2B are masked to 0x20 and shifted right by 4, giving 2,
				// which is H264InMP4. The boolean bits 0 to 3 do not affect the result.
				return (VideoSegmentType)((int)(m_flags & VideoSegmentFlags.TypeMask) >> (int)VideoSegmentFlags.TypeOffset);
			}
			private set
			{
				m_flags &= ~VideoSegmentFlags.TypeMask;
				// The type bits are cleared first, then the shifted value is masked, so an
				// out-of-range value cannot spill into other flags. For example, 33 shifted
				// becomes 0x210, and masking keeps only 0x10, which is WMV.
				m_flags |= (VideoSegmentFlags)((uint)value << (int)VideoSegmentFlags.TypeOffset) & VideoSegmentFlags.TypeMask;
			}
		}

		/// <summary>
		/// This bit is kept in memory only. PersistedFlags strips it, so it never reaches the file
		/// name or the XML index.
		/// </summary>
		public bool DisplayAltSegmentColor
		{
			get
			{
				return (m_flags & VideoSegmentFlags.DisplayAltSegmentColor) == VideoSegmentFlags.DisplayAltSegmentColor;
			}
			set
			{
				if (value)
					m_flags |= VideoSegmentFlags.DisplayAltSegmentColor;
				else
					m_flags &= ~VideoSegmentFlags.DisplayAltSegmentColor;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Determins if a time is inside the segment.</summary>
		/// <param name="fileTime">The file time to check.</param>
		/// <returns>True if the time is inside the segment, false if it is before or after
		/// 	the segment.</returns>
		/// ----------------------------------------------------------------------------------
		public bool ContainsTime(Int64 fileTime)
		{
			// The range is half-open. With a start of 1000 and a duration of 500, times 1000 to
			// 1499 are inside and 1500 is not. A segment with zero duration contains no time at
			// all.
			if (fileTime < m_startFileTime)
				return false;
			if (fileTime >= EndFileTime)
				return false;

			return true;
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets or sets the local start time in file format.</summary>
		/// <value>The local time of the first frame in the segment</value>
		/// ----------------------------------------------------------------------------------
		public Int64 StartFileTime
		{
			get
			{
				return m_startFileTime;
			}
			set
			{
				m_startFileTime = value;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets or sets the local start time as a DateTime.</summary>
		/// <value>The local time of the first frame in the segment</value>
		/// ----------------------------------------------------------------------------------
		public DateTime StartTime
		{
			get
			{
				// DateTime.FromFileTime returns a local DateTime and throws for a negative value,
				// so this getter throws while the start is still the -1 "unset" value.
				return DateTime.FromFileTime(m_startFileTime);
			}
			set
			{
				// ToFileTime converts the given DateTime to the stored file time, so a local value
				// and its UTC equivalent store the same number.
				this.StartFileTime = value.ToFileTime();
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets the local end time in file format.</summary>
		/// <value>
		/// The time that would be on the first frame of the next segment if
		/// segments were contiguous.
		/// </value>
		/// ----------------------------------------------------------------------------------
		public Int64 EndFileTime
		{
			get
			{
				// The sum is in file-time units because the duration is stored in 100ns units, the
				// same unit as a file time.
				return m_startFileTime + m_duration100ns;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets the local end time as a DateTime.</summary>
		/// <value>
		/// The time that would be on the first frame of the next segment if
		/// segments were contiguous.
		/// </value>
		/// ----------------------------------------------------------------------------------
		public DateTime EndTime
		{
			get
			{
				return DateTime.FromFileTime(this.EndFileTime);
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets or sets the duration as the total number of 100ns intervals.</summary>
		/// <value>Number of 100ns intervals in the segment.</value>
		/// ----------------------------------------------------------------------------------
		public Int64 Duration100ns
		{
			get
			{
				return m_duration100ns;
			}
			set
			{
				m_duration100ns = value;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>The segment duration.</summary>
		/// <value>The segment duration.</value>
		/// ----------------------------------------------------------------------------------
		public TimeSpan Duration
		{
			get
			{
				// TimeSpan ticks are 100ns units, so the stored value maps directly, with no
				// conversion.
				return new TimeSpan(m_duration100ns);
			}
			set
			{
				this.Duration100ns = value.Ticks;
			}
		}

		public Int64 DurationInMilliseconds
		{
			get
			{
				// Integer division drops any part of a millisecond. FileName writes this truncated
				// value.
				return m_duration100ns / C.s64_100NS_Per_Millisecond;
			}
		}

		public Int64 AmountOfMotion100ns
		{
			get
			{
				return m_amountOfMotion100ns;
			}
			set
			{
				m_amountOfMotion100ns = value;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>The estimated amount of time that the video source viewed motion.
		/// </summary>
		/// <value>The amount of motion.</value>
		/// ----------------------------------------------------------------------------------
		public TimeSpan AmountOfMotion
		{
			get
			{
				return new TimeSpan(m_amountOfMotion100ns);
			}
			set
			{
				m_amountOfMotion100ns = value.Ticks;
			}
		}

		public Int64 AmountOfMotionInMilliseconds
		{
			get
			{
				return m_amountOfMotion100ns / C.s64_100NS_Per_Millisecond;
			}
		}

		/// ----------------------------------------------------------------------------------
		/// <summary>The estimated motion to duration ration [0.0, 1.0].</summary>
		/// <value>The motion to duration ration [0.0, 1.0].</value>
		/// <remarks>Returns 0 if duration is 0.
		/// </remarks>
		/// ----------------------------------------------------------------------------------
		public float AmountOfMotionRatio
		{
			get
			{
				// A zero duration returns 0 rather than dividing by zero, which in float
				// arithmetic would give infinity or NaN.
				if (0 == m_duration100ns)
					return 0;

				// For example, 30 seconds of motion in a 60 second segment gives 0.5. The result
				// can exceed 1.0 if the stored motion is longer than the duration.
				return ((float)m_amountOfMotion100ns) / ((float)m_duration100ns);
			}
		}
	

		/// ----------------------------------------------------------------------------------
		/// <summary>Gets or sets the size of the video segment file in bytes.</summary>
		/// <value>The size of the video segment file in bytes.</value>
		/// ----------------------------------------------------------------------------------
		public Int64 FileSizeBytes
		{
			get
			{
				return m_fileSizeBytes;
			}
			set
			{
				m_fileSizeBytes = value;
			}
		}

		public float BytesPerSecond
		{
			get
			{
				// A zero duration returns 0 here too. Otherwise the byte count is divided by the
				// duration after converting that duration from 100ns units to seconds.
				if (0 == m_duration100ns)
					return 0;

				return ((float)m_fileSizeBytes) * C.s64_100NS_Per_Second / ((float)m_duration100ns);
			}
		}

		public UInt32 PersistedFlags
		{
			get
			{
				// The only bit left out is DisplayAltSegmentColor. Every other bit, including the
				// audio, face and time-zone fields, is kept as stored.
				return (UInt32)(m_flags & ~VideoSegmentFlags.DisplayAltSegmentColor);
			}
		}

		/// <summary>
		/// Orders segments by start time alone and has the shape of a Comparison delegate, for
		/// example for sorting a list. A null argument throws.
		/// </summary>
		public int CompareStart(VideoSegment otherSegment)
		{
			if(this.m_startFileTime < otherSegment.StartFileTime)
				return -1;
			if(this.m_startFileTime > otherSegment.StartFileTime)
				return 1;
			return 0;
		}

		/// <summary>
		/// Orders segments by EndFileTime, so two segments with different starts compare equal if
		/// they end at the same moment.
		/// </summary>
		public int CompareEnd(VideoSegment otherSegment)
		{
			if (this.EndFileTime < otherSegment.EndFileTime)
				return -1;
			if (this.EndFileTime > otherSegment.EndFileTime)
				return 1;
			return 0;
		}

		/// <summary>
		/// Compares every stored field, including the raw flag word, so two segments that differ
		/// only in DisplayAltSegmentColor count as different. Two nulls count as equal, while one
		/// null against a non-null segment does not.
		/// </summary>
		public static bool StrongCompare(VideoSegment a, VideoSegment b)
		{
			if (Object.ReferenceEquals(a, b))
				return true;

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			return a.m_flags				== b.m_flags &&
				   a.m_startFileTime		== b.m_startFileTime &&
				   a.m_duration100ns		== b.m_duration100ns &&
				   a.m_amountOfMotion100ns	== b.m_amountOfMotion100ns &&
				   a.m_fileSizeBytes		== b.m_fileSizeBytes;
		}

	/// <summary>
	/// Bit layout of m_flags. Bits 0 to 3 are booleans, bits 4 to 8 the type code, 9 to 11 more
	/// booleans, 12 to 21 a 10-bit time-zone field, 22 its sign, 23 PendingDownload and 24 the
	/// display-only colour bit.
	/// </summary>
	[Flags]
	private enum VideoSegmentFlags : uint
	{
		HasThumbnail			= 1 << 0,
		Protected				= 1 << 1,
		TriggeredEmailAlert		= 1 << 2,
		UploadedOnline			= 1 << 3,
		/// <summary>
		/// The value 31 shifted left by 4 reserves five bits, enough for type codes 0 to 31.
		/// </summary>
		TypeMask				= 31 << 4,
		/// <summary>
		/// This is a shift count used together with TypeMask, not a bit to set in m_flags.
		/// TimeZoneOffset below works the same way.
		/// </summary>
		TypeOffset				= 4,
		TypeUnknown				= 0  << 4,
		TypeWMV					= 1  << 4,
		TypeH264InMP4			= 2  << 4,
		TypeMPEG4				= 3  << 4,
		TypeQuickTime			= 4  << 4,
		TypeMPEG2				= 5  << 4,
		TypeMJPEGInAVI			= 6  << 4,
		TypeMJPEGInMOV			= 7  << 4,
		TypeH264Raw				= 8  << 4,
		TypeMJPEGRaw			= 9  << 4,
		TypeTestOutput			= 10 << 4,
		TypeTS					= 11 << 4,
		AudioTrigger			= 1 << 9,
		FaceDetected			= 1 << 10,
		UntrustedTime			= 1 << 11,
		/// <summary>
		/// The value 1023 shifted left by 12 reserves ten bits for a magnitude, with the sign kept
		/// separately in TimeZoneNeg.
		/// </summary>
		TimeZoneMask			= 1023 << 12,
		TimeZoneOffset			= 12,
		TimeZoneNeg				= 1 << 22,
		PendingDownload			= 1 << 23,
		DisplayAltSegmentColor	= 1 << 24,
	}

	/// <summary>
	/// Each value here must equal the code in the matching Type entry of VideoSegmentFlags, shifted
	/// right by 4. SegmentType converts between the two by shifting alone.
	/// </summary>
	public enum VideoSegmentType
	{
		Unknown,
		WMV,
		H264InMP4,
		MPEG4,
		QuickTime,
		MPEG2,
		MJPEGInAVI,
		MJPEGInMOV,
		H264Raw,
		MJPEGRaw,
		TestOutput,
		TS,
	}
}

/// ----------------------------------------------------------------------------------
/// <summary>Provides information about a VideoSegment.</summary>
/// ----------------------------------------------------------------------------------
public class VideoSegmentEventArgs: EventArgs
{
	/// <summary>
	/// The segment is stored as given, not copied, so a handler sees and can change the caller's
	/// object.
	/// </summary>
	private VideoSegment m_segment;
	private CCamera m_camera;

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the <see cref="VideoSegmentEventArgs"/> class.
	/// </summary>
	/// <param name="segment">The VideoSegment.</param>
	/// <param name="camera">The CCamera.</param>
	/// ----------------------------------------------------------------------------------
	public VideoSegmentEventArgs(VideoSegment segment, CCamera camera)
	{
		m_camera = camera;
		m_segment = segment;
	}

	/// ----------------------------------------------------------------------------------
	/// <summary>Gets the VideoSegment.</summary>
	/// <value>The VideoSegment.</value>
	/// ----------------------------------------------------------------------------------
	public VideoSegment Segment
	{
		get
		{
			return m_segment;
		}
	}

	/// ----------------------------------------------------------------------------------
	/// <summary>Gets the CCamera.</summary>
	/// <value>The CCamera.</value>
	/// ----------------------------------------------------------------------------------
	public CCamera Camera
	{
		get
		{
			return m_camera;
		}
	}
}

public class VideoSegmentCancelEventArgs: CancelEventArgs
{
	private VideoSegment m_segment;

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the <see cref="VideoSegmentCancelEventArgs"/> class.
	/// </summary>
	/// <param name="segment">The VideoSegment.</param>
	/// ----------------------------------------------------------------------------------
	public VideoSegmentCancelEventArgs(VideoSegment segment)
	{
		m_segment = segment;
	}

	/// ----------------------------------------------------------------------------------
	/// <summary>Gets the VideoSegment.</summary>
	/// <value>The VideoSegment.</value>
	/// ----------------------------------------------------------------------------------
	public VideoSegment Segment
	{
		get
		{
			return m_segment;
		}
	}
}

public class VideoSegmentsEventArgs : EventArgs
{
	private List<VideoSegment> m_segments;

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the <see cref="VideoSegmentsEventArgs"/> class.
	/// </summary>
	/// <param name="segments">The VideoSegments.</param>
	/// ----------------------------------------------------------------------------------
	public VideoSegmentsEventArgs(IEnumerable<VideoSegment> segments)
	{
		// Copies the sequence into a new list when the event args are built. A null sequence
		// throws, and later changes to the source are not seen. The list itself is returned as is,
		// so handlers can modify it.
		m_segments = new List<VideoSegment>(segments);
	}

	/// ----------------------------------------------------------------------------------
	/// <summary>Gets the VideoSegments.</summary>
	/// <value>The VideoSegment.</value>
	/// ----------------------------------------------------------------------------------
	public List<VideoSegment> Segments
	{
		get
		{
			return m_segments;
		}
	}
}

public class VideoSegmentsCancelEventArgs : CancelEventArgs
{
	private List<VideoSegment> m_segments;

	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Initializes a new instance of the <see cref="VideoSegmentsCancelEventArgs"/> class.
	/// </summary>
	/// <param name="segments">The VideoSegments.</param>
	/// ----------------------------------------------------------------------------------
	public VideoSegmentsCancelEventArgs(IEnumerable<VideoSegment> segments)
	{
		// Takes a snapshot in the same way as VideoSegmentsEventArgs. A handler that sets Cancel
		// still receives the full list.
		m_segments = new List<VideoSegment>(segments);
	}

	/// ----------------------------------------------------------------------------------
	/// <summary>Gets the VideoSegments.</summary>
	/// <value>The VideoSegment.</value>
	/// ----------------------------------------------------------------------------------
	public List<VideoSegment> Segments
	{
		get
		{
			return m_segments;
		}
	}
}

/// <summary>
/// Adds a delete reason to the segment-and-camera arguments. The reason type comes from the MeldeTo
/// alias declared at the top of the file.
/// </summary>
public class VideoSegmentDeleteEventArgs : VideoSegmentEventArgs
{
	private MeldeTo.MediaRecordingDeleteReason m_reason;

	public VideoSegmentDeleteEventArgs(VideoSegment segment, CCamera camera, MeldeTo.MediaRecordingDeleteReason reason) 
		: base(segment, camera)
	{
		m_reason = reason;
	}

	public MeldeTo.MediaRecordingDeleteReason Reason
	{
		get
		{
			return m_reason;
		}
	}
}

public class VideoSegmentDeleteCancelEventArgs : VideoSegmentCancelEventArgs
{
	private MeldeTo.MediaRecordingDeleteReason m_reason;

	public VideoSegmentDeleteCancelEventArgs(VideoSegment segment, MeldeTo.MediaRecordingDeleteReason reason)
		: base(segment)
	{
		m_reason = reason;
	}

	public MeldeTo.MediaRecordingDeleteReason Reason
	{
		get
		{
			return m_reason;
		}
	}
}

public class VideoSegmentsDeleteEventArgs : VideoSegmentsEventArgs
{
	private MeldeTo.MediaRecordingDeleteReason m_reason;

	public VideoSegmentsDeleteEventArgs(IEnumerable<VideoSegment> segments, MeldeTo.MediaRecordingDeleteReason reason)
		: base(segments)
	{
		m_reason = reason;
	}

	public MeldeTo.MediaRecordingDeleteReason Reason
	{
		get
		{
			return m_reason;
		}
	}
}

public class VideoSegmentsDeleteCancelEventArgs : VideoSegmentsCancelEventArgs
{
	private MeldeTo.MediaRecordingDeleteReason m_reason;

	public VideoSegmentsDeleteCancelEventArgs(IEnumerable<VideoSegment> segments, MeldeTo.MediaRecordingDeleteReason reason)
		: base(segments)
	{
		m_reason = reason;
	}

	public MeldeTo.MediaRecordingDeleteReason Reason
	{
		get
		{
			return m_reason;
		}
	}
}

public class VideoSegmentsIndexRebuiltEventArgs : EventArgs
{
	private int m_segmentsRebuiltCount;
	/// <summary>
	/// These initial values are always overwritten by the constructor, the only one shown, so they
	/// never reach the properties.
	/// </summary>
	private DateTime m_startTimeMinInclusive = DateTime.MinValue;
	private DateTime m_startTimeMaxInclusive = DateTime.MaxValue;

	/// <summary>
	/// Both bounds are inclusive limits on segment start times. The count is stored exactly as
	/// passed in.
	/// </summary>
	public VideoSegmentsIndexRebuiltEventArgs(DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, int segmentsRebuiltCount)
	{
		m_startTimeMinInclusive = startTimeMinInclusive;
		m_startTimeMaxInclusive = startTimeMaxInclusive;

		m_segmentsRebuiltCount = segmentsRebuiltCount;
	}

	public DateTime StartTimeMinInclusive
	{
		get
		{
			return m_startTimeMinInclusive;
		}
	}

	public DateTime StartTimeMaxInclusive
	{
		get
		{
			return m_startTimeMaxInclusive;
		}
	}

	public int SegmentsRebuiltCount
	{
		get
		{
			return m_segmentsRebuiltCount;
		}
	}
}

public class VideoSegmentsIndexRebuildingCancelEventArgs : CancelEventArgs
{
	private DateTime m_startTimeMinInclusive = DateTime.MinValue;
	private DateTime m_startTimeMaxInclusive = DateTime.MaxValue;

	/// <summary>
	/// Carries the inclusive start-time range about to be rebuilt. A handler sets Cancel to stop
	/// the rebuild.
	/// </summary>
	public VideoSegmentsIndexRebuildingCancelEventArgs(DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive)
	{
		m_startTimeMinInclusive = startTimeMinInclusive;
		m_startTimeMaxInclusive = startTimeMaxInclusive;
	}

	public DateTime StartTimeMinInclusive
	{
		get
		{
			return m_startTimeMinInclusive;
		}
	}

	public DateTime StartTimeMaxInclusive
	{
		get
		{
			return m_startTimeMaxInclusive;
		}
	}
}

/// <summary>
/// Carries the old and new directory paths, unchanged. A handler can set Cancel, inherited from
/// CancelEventArgs, to veto the change.
/// </summary>
public class DirectoryChangingCancelEventArgs : CancelEventArgs
{
	private string m_oldDirectory;
	private string m_newDirectory;

	public DirectoryChangingCancelEventArgs(string oldDirectory, string newDirectory)
	{
		m_oldDirectory = oldDirectory;
		m_newDirectory = newDirectory;
	}

	public string OldDirectory
	{
		get
		{
			return m_oldDirectory;
		}
	}

	public string NewDirectory
	{
		get
		{
			return m_newDirectory;
		}
	}
}

/// <summary>
/// Carries the same two paths as the cancellable form, without a way to cancel.
/// </summary>
public class DirectoryChangedEventArgs : EventArgs
{
	private string m_oldDirectory;
	private string m_newDirectory;

	public DirectoryChangedEventArgs(string oldDirectory, string newDirectory)
	{
		m_oldDirectory = oldDirectory;
		m_newDirectory = newDirectory;
	}

	public string OldDirectory
	{
		get
		{
			return m_oldDirectory;
		}
	}

	public string NewDirectory
	{
		get
		{
			return m_newDirectory;
		}
	}
}

	
}
