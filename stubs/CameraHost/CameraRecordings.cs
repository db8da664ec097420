// Stand-in for the vendor device host: a DormeRa camera's recordings. Every motionSeconds (CameraHost.xml) the
// camera sees motion and records recordSeconds of video onto its SD card (sdCardMB, oldest unprotected
// recordings make room), raising the recorder events as it goes; the NVR client part finds, transfers, protects
// and deletes the recordings. Media ids are the camera id and the local start time, as the program writes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;
using Calbelia.Brarenia.MeldeTo;

namespace CameraHost
{
    internal sealed class Recording
    {
        public readonly DateTime StartUtc;
        public readonly TimeSpan Length;
        public readonly byte[] Data;
        public readonly string MediaId;
        public readonly object Com;

        public Recording(string cameraId, DateTime startUtc, TimeSpan length, byte[] data, bool triggeredEmailAlert)
        {
            StartUtc = startUtc;
            Length = length;
            Data = data;
            TriggeredEmailAlert = triggeredEmailAlert;
            DateTime local = startUtc.ToLocalTime();
            string zone = local.ToString("zzz", CultureInfo.InvariantCulture);
            MediaId = cameraId + "\\" + local.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + (zone == "+00:00" ? "Z" : zone);
            Com = Stand.For(this, "IMeldeToMediaRecording");
        }

        public bool IsProtected { get; set; }

        public bool TriggeredEmailAlert { get; private set; }

        public CALENDAR_TIME StartTimeUtc { get { return CALENDAR_TIME.FromDateTimeUtc(StartUtc); } }
        public CALENDAR_TIME EndTimeUtc { get { return CALENDAR_TIME.FromDateTimeUtc(StartUtc + Length); } }
        public REFERENCE_TIME Duration { get { return REFERENCE_TIME.FromTimeSpan(Length); } }
        public REFERENCE_TIME AmountOfMotion { get { return Duration; } }
        public long FileSize { get { return Data.Length; } }
        public MediaRecordingType MediaRecordingType { get { return MediaRecordingType.MJPEGRaw; } }
        public string FileExtension { get { return "mjpeg"; } }
        public bool HasThumbnail { get { return false; } }
        public bool IsStartTimeTrusted { get { return true; } }
        public bool PendingDownload { get { return false; } }
    }

    internal sealed partial class Camera
    {
        private readonly List<Recording> m_recordings = new List<Recording>();
        private REFERENCE_TIME m_alertMinimumMotion, m_alertMaximumFrequency;
        private DateTime m_lastAlert = DateTime.MinValue;

        private List<Recording> Recordings
        {
            get
            {
                lock (m_lock)
                {
                    return m_recordings.OrderBy(r => r.StartUtc).ToList();
                }
            }
        }

        public void SetMotionDetectedAlertOptions(REFERENCE_TIME minimumMotion, REFERENCE_TIME maximumFrequency)
        {
            m_alertMinimumMotion = minimumMotion;
            m_alertMaximumFrequency = maximumFrequency;
        }

        /// <summary>
        /// Records one motion event: starting, started (with snapshots), a motion alert when the alert options
        /// allow one, and recordSeconds later the recording ends and lies on the SD card.
        /// </summary>
        private void Record()
        {
            if (Entry.SdCardBytes <= 0)
            {
                return;
            }
            DateTime start = DateTime.UtcNow;
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
            TimeSpan length = TimeSpan.FromSeconds(Math.Max(1, Entry.RecordSeconds));
            CALENDAR_TIME startTime = CALENDAR_TIME.FromDateTimeUtc(start);
            const MediaRecordingReason reason = MediaRecordingReason.VideoMotion;
            ISample full = (ISample)new Sample(Frames.Jpeg(Name, start.ToLocalTime(), Sensor, 85)).Com;
            ISample thumbnail = (ISample)new Sample(Frames.Jpeg(Name, start.ToLocalTime(), new System.Drawing.Size(80, 60), 75)).Com;
            IMeldeToCamera camera = (IMeldeToCamera)Com;
            Host.Log(string.Format(CultureInfo.InvariantCulture, "Camera {0} ({1}) sees motion and records {2} s", Name, Entry.Id, length.TotalSeconds));
            Raise<IMeldeToMediaRecorderEventHandler>(h => h.MediaRecordingStarting(camera, startTime, reason));
            Raise<IMeldeToMediaRecorderEventHandler>(h => h.MediaRecordingStarted(camera, startTime, reason, full, thumbnail));
            bool alert = length.Ticks >= m_alertMinimumMotion.ReferenceTime && start - m_lastAlert >= TimeSpan.FromTicks(m_alertMaximumFrequency.ReferenceTime);
            if (alert)
            {
                m_lastAlert = start;
                Raise<IMeldeToMediaRecorderEventHandler>(h => h.MediaRecordingMotionDetectedAlert(camera, startTime, REFERENCE_TIME.FromTimeSpan(length), reason, full, thumbnail));
            }
            Task.Delay(length).ContinueWith(task => Host.Guard(() =>
            {
                byte[] data = Enumerable.Range(0, (int)length.TotalSeconds).SelectMany(i => Frames.Jpeg(Name, start.AddSeconds(i).ToLocalTime(), Sensor, 70)).ToArray();
                Recording recording = new Recording(Entry.Id, start, length, data, alert);
                lock (m_lock)
                {
                    m_recordings.Add(recording);
                    while (m_recordings.Sum(r => r.FileSize) > Entry.SdCardBytes && m_recordings.Any(r => !r.IsProtected))
                    {
                        m_recordings.Remove(m_recordings.Where(r => !r.IsProtected).OrderBy(r => r.StartUtc).First());
                    }
                }
                Raise<IMeldeToMediaRecorderEventHandler>(h => h.MediaRecordingEnded(camera, (IMeldeToMediaRecording)recording.Com, recording.MediaId, reason, full, thumbnail, LNRESULT.LNR_S_OK));
            }));
        }

        #region Media recording management
        /// <summary>
        /// This camera's recordings and its SD card, or no camera when the include and exclude lists leave it out.
        /// A camera without an SD card has no media directory.
        /// </summary>
        public object ProduceMediaRecordingSummary(bool includeFileSystemInformation, int latestMediaRecordingsCount, int earliestMediaRecordingsCount, object camerasToIncludeIdList, object camerasToExcludeIdList, out object fileSystemInformation)
        {
            if (Entry.SdCardBytes <= 0)
            {
                throw new DirectoryNotFoundException("The camera has no SD card.");
            }
            List<string> include = ItemList.Strings(camerasToIncludeIdList), exclude = ItemList.Strings(camerasToExcludeIdList);
            bool listed = (camerasToIncludeIdList == null || include.Contains(Entry.Id, StringComparer.OrdinalIgnoreCase)) && !exclude.Contains(Entry.Id, StringComparer.OrdinalIgnoreCase);
            Summary summary = new Summary(this, listed ? Recordings : new List<Recording>(), listed);
            fileSystemInformation = includeFileSystemInformation ? Stand.For(summary, "IMeldeToMediaRecordingFileSystemInformation") : null;
            return Stand.For(summary, "IMeldeToMediaRecordingSearchCameraCollection");
        }

        /// <summary>
        /// The recordings that meet the criteria (DeviceId values, StartTime range and sort order), one page of
        /// them as the result set asks.
        /// </summary>
        public void SearchMediaRecordings(object resultSetRequest, object searchFieldsRequest, object criteriaFieldsRequest, out object resultSetResponse, out object searchFieldsResponse, out object resultItemsResponse)
        {
            ResultSet request = Stand.Of<ResultSet>(resultSetRequest) ?? new ResultSet();
            FieldCollection criteria = Stand.Of<FieldCollection>(criteriaFieldsRequest) ?? new FieldCollection();
            IEnumerable<Recording> found = Recordings;
            foreach (SearchField field in criteria.Fields)
            {
                if (field.Name == "DeviceId" && field.ValueList.Count > 0 && !ItemList.Strings(field.Values).Contains(Entry.Id, StringComparer.OrdinalIgnoreCase))
                {
                    found = Enumerable.Empty<Recording>();
                }
                else if (field.Name == "StartTime")
                {
                    if (!string.IsNullOrEmpty(field.MinInclusiveAsString))
                    {
                        DateTime min = XmlConvert.ToDateTime(field.MinInclusiveAsString, XmlDateTimeSerializationMode.Utc);
                        found = found.Where(r => r.StartUtc >= min);
                    }
                    if (!string.IsNullOrEmpty(field.MaxInclusiveAsString))
                    {
                        DateTime max = XmlConvert.ToDateTime(field.MaxInclusiveAsString, XmlDateTimeSerializationMode.Utc);
                        found = found.Where(r => r.StartUtc <= max);
                    }
                    if (field.SortDirection == MediaRecordingSearchSortDirection.Descending)
                    {
                        found = found.Reverse();
                    }
                }
            }
            List<Recording> all = found.ToList();
            FieldCollection fields = Stand.Of<FieldCollection>(searchFieldsRequest) ?? new FieldCollection();
            ResultItems items = new ResultItems(fields.Com);
            foreach (Recording recording in all.Skip(request.Index).Take(request.Max > 0 ? request.Max : int.MaxValue))
            {
                items.Add(new ResultItem(this, fields, recording).Com);
            }
            resultSetResponse = new ResultSet { Index = request.Index, Max = request.Max, Count = all.Count }.Com;
            searchFieldsResponse = fields.Com;
            resultItemsResponse = items.Com;
        }

        /// <summary>
        /// Copies a recording from the SD card to a file of this computer.
        /// </summary>
        public void TransferMediaRecordingFile(string mediaId, string localFileFullPath, out object mediaRecording)
        {
            if (!Present)
            {
                throw new COMException("The camera does not answer.", unchecked((int)LNRESULT.LNR_E_DISCONNECTED));
            }
            Recording recording = Recordings.FirstOrDefault(r => r.MediaId == mediaId);
            if (recording == null)
            {
                throw new COMException("No such media recording: " + mediaId, unchecked((int)LNRESULT.LNR_E_ITEM_NOT_FOUND));
            }
            File.WriteAllBytes(localFileFullPath, recording.Data);
            mediaRecording = recording.Com;
        }

        public object ProtectMediaRecordings(bool isProtected, object mediaIdsToUpdate)
        {
            List<string> ids = ItemList.Strings(mediaIdsToUpdate);
            List<Recording> updated = Recordings.Where(r => ids.Contains(r.MediaId)).ToList();
            updated.ForEach(r => r.IsProtected = isProtected);
            return new ItemList(updated.Select(r => r.MediaId), "IMeldeToStringList").Com;
        }

        public object DeleteMediaRecordings(object mediaIdsToDelete, MediaRecordingDeleteReason reason)
        {
            List<string> ids = ItemList.Strings(mediaIdsToDelete);
            lock (m_lock)
            {
                List<Recording> deleted = m_recordings.Where(r => ids.Contains(r.MediaId)).ToList();
                m_recordings.RemoveAll(deleted.Contains);
                return new ItemList(deleted.Select(r => r.MediaId), "IMeldeToStringList").Com;
            }
        }
        #endregion

        #region Recording search objects
        /// <summary>
        /// The summary of one camera: as a camera collection, as the camera in it and as its SD card.
        /// </summary>
        private sealed class Summary
        {
            private readonly Camera m_camera;
            private readonly List<Recording> m_recordings;
            private readonly bool m_listed;

            public Summary(Camera camera, List<Recording> recordings, bool listed)
            {
                m_camera = camera;
                m_recordings = recordings;
                m_listed = listed;
            }

            public int Count { get { return m_listed ? 1 : 0; } }

            public object this[int index]
            {
                get { return index < Count ? Stand.For(this, "IMeldeToMediaRecordingSearchCamera") : null; }
            }

            public object this[string deviceId]
            {
                get { return ContainsCamera(deviceId) ? this[0] : null; }
            }

            public bool ContainsCamera(string deviceId)
            {
                return m_listed && string.Equals(deviceId, m_camera.Entry.Id, StringComparison.OrdinalIgnoreCase);
            }

            public string DeviceUniqueId { get { return m_camera.Entry.Id; } }
            public string DeviceName { get { return m_camera.Name; } }
            public string DeviceProductId { get { return m_camera.Entry.ProductId; } }
            public int MediaRecordingCount { get { return m_recordings.Count; } }

            public MeldeToStorageSpace DiskSpaceUsed
            {
                get { return new MeldeToStorageSpace { UsedBytes = m_recordings.Sum(r => r.FileSize), ProtectedBytes = m_recordings.Where(r => r.IsProtected).Sum(r => r.FileSize) }; }
            }

            public void GetTotalDuration(out REFERENCE_TIME protectedDuration, out REFERENCE_TIME unprotectedDuration)
            {
                protectedDuration = REFERENCE_TIME.FromTimeSpan(TimeSpan.FromTicks(m_recordings.Where(r => r.IsProtected).Sum(r => r.Length.Ticks)));
                unprotectedDuration = REFERENCE_TIME.FromTimeSpan(TimeSpan.FromTicks(m_recordings.Where(r => !r.IsProtected).Sum(r => r.Length.Ticks)));
            }

            public object EarliestMediaRecording { get { return m_recordings.Select(r => r.Com).FirstOrDefault(); } }
            public object EarliestUnprotectedMediaRecording { get { return m_recordings.Where(r => !r.IsProtected).Select(r => r.Com).FirstOrDefault(); } }
            public object LatestMediaRecording { get { return m_recordings.Select(r => r.Com).LastOrDefault(); } }

            public bool IsReady { get { return true; } }
            public long TotalSpaceInBytes { get { return m_camera.Entry.SdCardBytes; } }
            public long FreeSpaceInBytes { get { return TotalSpaceInBytes - m_camera.Recordings.Sum(r => r.FileSize); } }
            public VolumeType VolumeType { get { return VolumeType.SDHC; } }
            public string FileSystemFormatName { get { return "FAT32"; } }
            public string VolumeSerialNumber { get { return m_camera.Entry.Id.Replace("-", "").Substring(4); } }
        }

        internal sealed class ResultSet
        {
            public readonly object Com;

            public ResultSet()
            {
                Com = Stand.For(this, "IMeldeToMediaRecordingSearchResultSet");
            }

            public int Index { get; set; }
            public int Max { get; set; }
            public int Count { get; set; }
        }

        private sealed class ResultItems : ItemList
        {
            public ResultItems(object searchFields)
                : base(null, "IMeldeToMediaRecordingSearchResultItemCollection")
            {
                SearchFields = searchFields;
            }

            public object SearchFields { get; private set; }
        }

        /// <summary>
        /// One found recording, its values named by the search fields.
        /// </summary>
        private sealed class ResultItem
        {
            private readonly Camera m_camera;
            private readonly FieldCollection m_fields;
            private readonly Recording m_recording;
            public readonly object Com;

            public ResultItem(Camera camera, FieldCollection fields, Recording recording)
            {
                m_camera = camera;
                m_fields = fields;
                m_recording = recording;
                Com = Stand.For(this, "IMeldeToMediaRecordingSearchResultItem");
            }

            public object SearchFields { get { return m_fields.Com; } }
            public string this[int fieldIndex] { get { return this[m_fields.Fields[fieldIndex].Name]; } }

            public string this[string fieldName]
            {
                get
                {
                    switch (fieldName)
                    {
                        case "Id": return m_recording.MediaId;
                        case "DeviceId": return m_camera.Entry.Id;
                        case "StartTime": return XmlConvert.ToString(m_recording.StartUtc, XmlDateTimeSerializationMode.Utc);
                        case "Duration": return XmlConvert.ToString(m_recording.Length);
                        case "FileSize": return XmlConvert.ToString(m_recording.FileSize);
                        case "IsProtected": return XmlConvert.ToString(m_recording.IsProtected);
                    }
                    return null;
                }
            }

            public CALENDAR_TIME GetUtcDateTimeValueByIndex(int fieldIndex)
            {
                return GetUtcDateTimeValueByName(m_fields.Fields[fieldIndex].Name);
            }

            public CALENDAR_TIME GetUtcDateTimeValueByName(string fieldName)
            {
                return CALENDAR_TIME.FromDateTimeUtc(XmlConvert.ToDateTime(this[fieldName], XmlDateTimeSerializationMode.Utc));
            }

            public REFERENCE_TIME GetDurationValueByIndex(int fieldIndex)
            {
                return REFERENCE_TIME.FromTimeSpan(XmlConvert.ToTimeSpan(this[fieldIndex]));
            }
        }
        #endregion
    }

    internal sealed class FieldCollection : ItemList
    {
        public FieldCollection()
            : base(null, "IMeldeToMediaRecordingSearchFieldCollection")
        {
        }

        public List<SearchField> Fields
        {
            get
            {
                lock (Items)
                {
                    return Items.Select(Stand.Of<SearchField>).ToList();
                }
            }
        }

        public object AddNewByFieldType(string fieldName, MediaRecordingSearchFieldType fieldType)
        {
            SearchField field = new SearchField(fieldName, fieldType);
            Add(field.Com);
            return field.Com;
        }

        public int FindIndexForFieldName(string fieldName)
        {
            return Fields.FindIndex(f => f.Name == fieldName);
        }
    }

    internal sealed class SearchField
    {
        public readonly ItemList ValueList = new ItemList(null, "IMeldeToStringList");
        public readonly object Com;

        public SearchField(string name, MediaRecordingSearchFieldType type)
        {
            Name = name;
            Type = type;
            Com = Stand.For(this, "IMeldeToMediaRecordingSearchField", "IMeldeToMediaRecordingSearchDataField", "IMeldeToMediaRecordingSearchDataRangeField");
        }

        public string Name { get; set; }
        public MediaRecordingSearchFieldType Type { get; set; }
        public object Values { get { return ValueList.Com; } }
        public int SortOrder { get; set; }
        public MediaRecordingSearchSortDirection SortDirection { get; set; }
        public string MinInclusiveAsString { get; set; }
        public string MaxInclusiveAsString { get; set; }
    }
}
