/*
 * Holds the values of one found video, one property per FieldName. GetValue and SetValue map each
 * FieldName to its property so other code can walk all fields generically:
 * VideoSearchResultItemXmpp writes each non-null value as a field element and stores each parsed
 * one. Camera maps to the Mac property, the only name that differs from its property.
 */
using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// One video found by a search, known by its video id. Only the fields the search asked for
    /// are set; the others stay null.
    /// </summary>
    public class VideoSearchResultItem
    {
        /// <summary>
        /// Every item has its id from the start, because VideoSearchResultItemCollection.AddNew
        /// creates it from the item element's id attribute.
        /// </summary>
        public VideoSearchResultItem(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        /// <summary>
        /// Holds the Camera field. When that field's type has no converter,
        /// VideoSearchResultItemXmpp writes it with ToString and reads it back through the
        /// MacAddress constructor.
        /// </summary>
        public MacAddress Mac { get; set; }

        public string CameraName { get; set; }

        public DateTime? StartTime { get; set; }

        public TimeSpan? Duration { get; set; }

        public TimeSpan? AmountOfMotion { get; set; }

        public float? AmountOfMotionRatio { get; set; }

        public long? FileSize { get; set; }

        public float? BytesPerSecond { get; set; }

        public bool? Protected { get; set; }

        public bool? TriggeredAlert { get; set; }

        public bool? PendingDownload { get; set; }

        public string Title { get; set; }

        public byte[] Thumbnail { get; set; }

        /// <summary>
        /// The value of the named field, null when not set.
        /// </summary>
        public object GetValue(FieldName fieldName)
        {
            // An unset nullable property boxes to null, so a caller can test the result against
            // null to skip fields the search did not ask for. For example, an unset FileSize
            // returns null and a FileSize of 2048 returns a boxed long.
            switch (fieldName)
            {
                case FieldName.Camera: return Mac;
                case FieldName.CameraName: return CameraName;
                case FieldName.Id: return Id;
                case FieldName.StartTime: return StartTime;
                case FieldName.Duration: return Duration;
                case FieldName.AmountOfMotion: return AmountOfMotion;
                case FieldName.AmountOfMotionRatio: return AmountOfMotionRatio;
                case FieldName.FileSize: return FileSize;
                case FieldName.BytesPerSecond: return BytesPerSecond;
                case FieldName.Protected: return Protected;
                case FieldName.TriggeredAlert: return TriggeredAlert;
                case FieldName.PendingDownload: return PendingDownload;
                case FieldName.Title: return Title;
                case FieldName.Thumbnail: return Thumbnail;
                // A FieldName not listed yields null, the same as an unset value.
                default: return null;
            }
        }

        /// <summary>
        /// Sets the named field; value is of the field's type (a MacAddress for Camera).
        /// </summary>
        public void SetValue(FieldName fieldName, object value)
        {
            // Each cast needs the exact boxed type: a boxed long 2048 sets FileSize, but a boxed
            // int 2048 throws InvalidCastException. A null value clears any of these fields. A
            // name with no case is ignored.
            switch (fieldName)
            {
                case FieldName.Camera: Mac = (MacAddress)value; break;
                case FieldName.CameraName: CameraName = (string)value; break;
                case FieldName.Id: Id = (string)value; break;
                case FieldName.StartTime: StartTime = (DateTime?)value; break;
                case FieldName.Duration: Duration = (TimeSpan?)value; break;
                case FieldName.AmountOfMotion: AmountOfMotion = (TimeSpan?)value; break;
                case FieldName.AmountOfMotionRatio: AmountOfMotionRatio = (float?)value; break;
                case FieldName.FileSize: FileSize = (long?)value; break;
                case FieldName.BytesPerSecond: BytesPerSecond = (float?)value; break;
                case FieldName.Protected: Protected = (bool?)value; break;
                case FieldName.TriggeredAlert: TriggeredAlert = (bool?)value; break;
                case FieldName.PendingDownload: PendingDownload = (bool?)value; break;
                case FieldName.Title: Title = (string)value; break;
                case FieldName.Thumbnail: Thumbnail = (byte[])value; break;
            }
        }
    }
}
