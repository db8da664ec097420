/*
 * Answers three remote video-search requests against the recorded segments of locally configured
 * cameras: a cameras request, a fields request and a query request. Each public entry point checks
 * its arguments for null, logs the request and how long it took, and fills collections the caller
 * supplies instead of returning new ones. A query first echoes the requested fields with their
 * criteria. It then gathers matching segments from each requested camera by turning range and flag
 * criteria into bounds for VideoSegments.Find, sorts them by the requested sort orders, and pages
 * the sorted list into result items. Both the cameras and the query paths build items through one
 * extraction method, which opens the video file only when a title or thumbnail is wanted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Syriren.Core.Interfaces.VideoSearch;
using Syriren.Core.Types;
using Syriren.Core.Types.VideoSearch;
using SyriRen.Logging;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Site;
using SyriRen.Werks.XMPP;
using SyriRen.WindowsMedia.Common;
using SyriRen.WindowsMedia.MetaData;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Holds only static members; its only shared state is CameraNameFromNumber plus the global
    /// camera manager, video file manager and event log it calls into.
    /// </summary>
    internal class VideoSearchHandler
    {
        /// <summary>
        /// Format string that takes camera.s8CameraNumber as its single argument and gives a
        /// display name for a camera with no assigned name. It is public, static and not readonly,
        /// so any assignment changes the names and titles produced by every later call.
        /// </summary>
        public static string CameraNameFromNumber = Properties.Resources.LongCameraNameFromCameraNumber;

        /// <summary>
        /// Fills cameraResults with the cameras asked for, or with every configured camera when
        /// none are named, then adds status, storage use and the latest clips for each. Returns
        /// NoSearchableCamerasFound when nothing is configured and CameraWithMacAddressNotFound when none of the named MACs
        /// resolve.
        /// </summary>
        public static VideoSearchCamerasResult CamerasGet(int latestVideoRequestCount, List<MacAddress> requestedCameras, ref VideoSearchCameraCollection cameraResults)
        {
            // Of the three entry points, only this one sets the thread culture; FieldsGet and
            // QueryGet do not call SetThreadCulture.
            SyriRenCultureManager.SetThreadCulture();
            // Only the output collection is checked. A null requestedCameras is valid and means
            // every configured camera, as handled below.
            if (cameraResults == null)
            {
                G.WerksEventLog.Write(LogLevel.WARN, "Video Search Cameras Request: null argument passed in.  Returning UnexpectedError.");
                return VideoSearchCamerasResult.UnexpectedError;
            }

            // The log text is built before any lookups, so it records exactly what was asked,
            // including MACs that later turn out to be unknown.
            string requestString = FormatCamerasRequestForLog(latestVideoRequestCount, requestedCameras);
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search Cameras Request received, begin processing:\r\n{0}", requestString));
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            VideoSearchCamerasResult result = VideoSearchCamerasResult.Success;

            int numMatchingCameras = 0;
            // A null list and an empty list are treated the same way: every configured camera is
            // returned.
            if (requestedCameras == null || requestedCameras.Count == 0)
            {
                // Add all cameras to the results.
                for (sbyte cameraNum = 1; cameraNum <= C.s8MaxSyriRenCams; cameraNum++)
                {
                    CCamera camera = G.CameraMgr.CameraNumber2Camera(cameraNum);
                    // A number with no camera returns null and is skipped, so gaps in the
                    // numbering are allowed.
                    if (camera != null)
                    {
                        numMatchingCameras++;
                        cameraResults.AddNew(camera.strMacAddress_Camera);
                    }
                }

                // With no camera configured, cameraResults is left as it was passed in and the
                // result is NoSearchableCamerasFound.
                if (numMatchingCameras == 0)
                {
                    result = VideoSearchCamerasResult.NoSearchableCamerasFound;
                }
            }
            else
            {
                // Look up each camera and add it to the results if it can be found.
                foreach (MacAddress camMac in requestedCameras)
                {
                    CCamera camera = G.CameraMgr.MacAddress2Camera(camMac.ToString());
                    // Unknown MACs are logged and skipped, so a request in which only some MACs
                    // resolve still reports Success and lists only the cameras that were found.
                    if (camera == null)
                    {
                        G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Video Search Cameras Request: No camera found for requested mac address: {0}.", camMac));
                        continue;
                    }

                    numMatchingCameras++;
                    cameraResults.AddNew(camMac);
                }

                // CameraWithMacAddressNotFound is returned only when none of the requested MACs
                // resolves to a camera.
                if (numMatchingCameras == 0)
                {
                    result = VideoSearchCamerasResult.CameraWithMacAddressNotFound;
                }
            }

            // Details are gathered only when at least one camera matched. Otherwise the result
            // chosen above is returned with no further lookups.
            if (numMatchingCameras > 0)
            {
                // Gather up additional information for each camera.
                SyriRen.Werks.Site.ISite activeSite = G.RemoteViewing.SiteManager.ActiveSite;
                // When there is no active site, every camera result gets Guid.Empty as its
                // SiteGuid.
                Guid siteGuid = activeSite != null ? activeSite.SiteId : Guid.Empty;

                // This path passes true so that each returned clip is marked as having a
                // thumbnail. The query path passes false.
                bool ensureVideoFileHasThumbnail = true;
                // Every field name is requested, so the latest clips carry all fields, including
                // Title and Thumbnail, which makes the extraction open each clip's file.
                VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest = AllRequestFields();

                // The loop covers every entry in cameraResults, including any that were there
                // before this call. Each camera is looked up again by MAC, and an entry whose
                // camera is no longer found keeps only its MAC.
                foreach (VideoSearchCamera cameraResult in cameraResults)
                {
                    CCamera camera = G.CameraMgr.MacAddress2Camera(cameraResult.Mac.ToString());
                    if (camera != null)
                    {
                        cameraResult.Name = camera.strCamNameNotNullOrEmpty;
                        cameraResult.ProductId = camera.ProductId;
                        cameraResult.Firmware = camera.GetFwVersion().ToString();
                        cameraResult.Online = camera.IsDetected;
                        cameraResult.SiteGuid = siteGuid;
                        // The count and the two byte totals are read from the camera's segment
                        // store at this moment; they are not computed from the clips returned
                        // below.
                        cameraResult.VideoCount = camera.VideoSegments.Count;
                        cameraResult.VideoBytesTotal = camera.VideoSegments.DiskSpaceUsed.UsedBytes;
                        cameraResult.VideoBytesProtected = camera.VideoSegments.DiskSpaceUsed.ProtectedBytes;

                        // Clips are fetched only when the camera has segments and the requested
                        // count is positive. A count of 0 or below gives camera details with no
                        // clips.
                        if (cameraResult.VideoCount > 0 && latestVideoRequestCount > 0)
                        {
                            List<RecordedVideo.VideoSegment> returnedVideos = camera.VideoSegments.FindLatest(latestVideoRequestCount);
                            if (returnedVideos != null && returnedVideos.Count > 0)
                            {
                                // The camera result's own item collection is passed by ref, so
                                // each extracted clip is appended directly under that camera.
                                VideoSearchResultItemCollection items = cameraResult.RequestedVideos;
                                foreach (RecordedVideo.VideoSegment segment in returnedVideos)
                                {
                                    VideoSegmentWithCamera segmentWithCamera = new VideoSegmentWithCamera(camera, segment);
                                    if (segmentWithCamera != null)
                                    {
                                        ExtractVideoResultItemFromSegmentWithCamera(resultFieldsRequest, segmentWithCamera, ensureVideoFileHasThumbnail, ref items);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The log records the result, the number of camera entries in the collection and the
            // elapsed time.
            sw.Stop();
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search Cameras finished processing. Result: {0}. {1} cameras returned.  {2}.", result, cameraResults.Count, sw.Elapsed));
            return result;
        }

        /// <summary>
        /// Describes every FieldName value, adding one VideoSearchDataField per enum value to the
        /// caller's collection with its Required flag, sort defaults and, for Camera, the list of
        /// available cameras. Unlike the other entry points, it takes no request to log.
        /// </summary>
        public static VideoSearchFieldsResult FieldsGet(ref VideoSearchFieldCollection<VideoSearchDataField> resultFieldsResponse)
        {
            if (resultFieldsResponse == null)
            {
                G.WerksEventLog.Write(LogLevel.WARN, "Video Search Fields Request: null argument passed in.  Returning UnexpectedError.");
                return VideoSearchFieldsResult.UnexpectedError;
            }
            
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search Fields Request received, begin processing."));
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            VideoSearchFieldsResult result = VideoSearchFieldsResult.Success;

            // Enum.GetValues returns the values sorted by their underlying numbers, so the fields
            // appear in that order rather than in declaration order.
            foreach (FieldName fieldName in Enum.GetValues(typeof(FieldName)))
            {
                CreateResultFieldInfo(fieldName, ref resultFieldsResponse);
            }

            sw.Stop();
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search Fields finished processing. Result: {0}. {1} fields returned.  {2}.", result, resultFieldsResponse.Count, sw.Elapsed));
            return result;
        }

        /// <summary>
        /// Runs a search: it echoes the requested fields, collects the segments that match the
        /// criteria from every requested camera, sorts them and copies one page into
        /// resultItemsResponse. resultSetResponse.Count receives the total number of matches before
        /// paging.
        /// </summary>
        public static VideoSearchQueryResult QueryGet(VideoSearchResultSet resultSetRequest, VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest, VideoSearchFieldCollection<VideoSearchDataField> criteriaFieldsRequest,
            ref VideoSearchResultSet resultSetResponse, ref VideoSearchFieldCollection<VideoSearchDataField> resultFieldsResponse, ref VideoSearchResultItemCollection resultItemsResponse)
        {
            // All six collections must already exist. The three response objects are filled in
            // place, and their references are never replaced.
            if (resultSetRequest == null || resultFieldsRequest == null || criteriaFieldsRequest == null 
             || resultSetResponse == null || resultFieldsResponse == null || resultItemsResponse == null)
            {
                G.WerksEventLog.Write(LogLevel.WARN, "Video Search Query Request: null argument passed in.  Returning UnexpectedError.");
                return VideoSearchQueryResult.UnexpectedError;
            }

            string requestString = FormatQueryRequestForLog(resultSetRequest, resultFieldsRequest, criteriaFieldsRequest);
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search Query Request received, begin processing.\r\n{0}", requestString));
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

            VideoSearchQueryResult result = VideoSearchQueryResult.Success;
            // Count is reset first, so a query that ends without any matching camera reports zero
            // rather than a value left in the object from earlier.
            resultSetResponse.Count = 0;

            // Only requested names that GetFieldNameFromName recognizes are echoed; an
            // unrecognized name is skipped without a log entry.
            foreach (VideoSearchField requestedResultField in resultFieldsRequest)
            {
                FieldName? fieldName = VideoSearchEnumHelpers.GetFieldNameFromName(requestedResultField.Name);
                if (!fieldName.HasValue)
                {
                    continue;
                }

                VideoSearchDataField responseInfoField = CreateResultFieldInfo(fieldName.Value, ref resultFieldsResponse);
                // When no criterion exists for this field, the indexer's null makes
                // UpdateResultFieldWithCriteriaInfo return at once, and the echoed field keeps
                // only its defaults.
                UpdateResultFieldWithCriteriaInfo(responseInfoField, criteriaFieldsRequest[fieldName.Value]);
            }

            List<VideoSegmentWithCamera> allMatchingSegments = new List<VideoSegmentWithCamera>();
            int numMatchingCameras = 0;
            // Camera is the only Required field; without it no segments are gathered and the query
            // returns CameraWithMacAddressNotFound.
            VideoSearchDataField cameraCriteria = criteriaFieldsRequest[FieldName.Camera];
            // Without a Camera criterion no segments are searched, numMatchingCameras stays 0, and
            // the result becomes CameraWithMacAddressNotFound.
            if (cameraCriteria == null)
            {
                G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Video Search Request: No cameras specified for search."));
            }
            else
            {
                // Each value is expected to be a MAC string, matching the option values that
                // CreateResultFieldInfo offers for Camera. A MAC that appears twice starts a
                // second search of the same camera.
                foreach (string camMac in cameraCriteria.Values)
                {
                    CCamera camera = G.CameraMgr.MacAddress2Camera(camMac);
                    if (camera == null)
                    {
                        G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Video Search Request: No camera found for requested mac address: {0}.", camMac));
                        continue;
                    }

                    numMatchingCameras++;
                    G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search finding results for camera {0} ({1}). {2}.", camMac, camera.strAssignedName, sw.Elapsed));
                    // Segments from every camera go into one shared list. The returned status is
                    // not inspected.
                    FindVideoSegmentsForCamera(camera, criteriaFieldsRequest, ref allMatchingSegments);
                }
            }

            // The camera count, not the segment count, decides the result: cameras that matched
            // but yielded no segments still give Success with an empty page.
            if (numMatchingCameras == 0)
            {
                result = VideoSearchQueryResult.CameraWithMacAddressNotFound;
            }
            else
            {
                // Sort the matching segments
                G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search sorting results. {0}.", sw.Elapsed));
                // Sorting may write default sort directions back into criteriaFieldsRequest; see
                // SortVideoSegments.
                SortVideoSegments(criteriaFieldsRequest, ref allMatchingSegments);

                G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search extracting result set. {0}.", sw.Elapsed));
                ExtractResultItemSetFromVideoSegmentList(resultSetRequest, resultFieldsRequest, allMatchingSegments, ref resultSetResponse, ref resultItemsResponse);

                result = VideoSearchQueryResult.Success;
            }

            sw.Stop();
            // allMatchingSegments.Count here is the total before paging, while
            // resultItemsResponse.Count is the size of the collection after paging.
            G.WerksEventLog.Write(LogLevel.DEBG, string.Format(CultureInfo.InvariantCulture, "Video Search finished processing. Result: {0}. {1} items matched criteria.  Returned {2} items. {3}.", result, allMatchingSegments.Count, resultItemsResponse.Count, sw.Elapsed));
            return result;
        }

        #region Request Helpers

        /// <summary>
        /// Builds a tab-indented description for the debug log. For MACs A and B with a count of 5
        /// it produces "Requesting information for the following cameras: A, B" followed by
        /// "Requesting the latest 5 videos for each camera.", each on its own line.
        /// </summary>
        private static string FormatCamerasRequestForLog(int latestVideoRequestCount, List<MacAddress> requestedCameras)
        {
            StringBuilder sb = new StringBuilder();
            if (requestedCameras == null || requestedCameras.Count == 0)
            {
                sb.Append("\tRequesting all searchable cameras\r\n");
            }
            else
            {
                sb.Append("\tRequesting information for the following cameras: ");
                for (int i = 0; i < requestedCameras.Count; ++i)
                {
                    if (i > 0)
                    {
                        sb.AppendFormat(", {0}", requestedCameras[i]);
                    }
                    else
                    {
                        sb.Append(requestedCameras[i].ToString());
                    }
                }

                sb.Append("\r\n");
            }

            sb.AppendFormat("\tRequesting the latest {0} videos for each camera.", latestVideoRequestCount);

            return sb.ToString();
        }

        /// <summary>
        /// Builds a three-section log text covering paging options, requested field names and
        /// criteria. Paging values appear only when the result set is enabled, and each criterion
        /// lists its values, then its sort order and direction, then any range bounds.
        /// </summary>
        private static string FormatQueryRequestForLog(VideoSearchResultSet resultSetRequest, VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest, VideoSearchFieldCollection<VideoSearchDataField> criteriaFieldsRequest)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Result Set Request: \r\n\t");
            // Only options that are set are printed, so an enabled result set that has no values
            // produces an empty line.
            if (resultSetRequest.Enabled)
            {
                if (!string.IsNullOrEmpty(resultSetRequest.After))          sb.AppendFormat("After: {0}. ", resultSetRequest.After);
                if (!string.IsNullOrEmpty(resultSetRequest.Before))         sb.AppendFormat("Before: {0}. ", resultSetRequest.Before);
                if (resultSetRequest.Count.HasValue)                        sb.AppendFormat("Count: {0}. ", resultSetRequest.Count);
                if (!string.IsNullOrEmpty(resultSetRequest.First))          sb.AppendFormat("First: {0}. ", resultSetRequest.First);
                if (resultSetRequest.FirstIndex.HasValue)                   sb.AppendFormat("FirstIndex: {0}. ", resultSetRequest.FirstIndex);
                if (resultSetRequest.Index.HasValue)                        sb.AppendFormat("Index: {0}. ", resultSetRequest.Index);
                if (!string.IsNullOrEmpty(resultSetRequest.Last))           sb.AppendFormat("Last: {0}. ", resultSetRequest.Last);
                if (resultSetRequest.Max.HasValue)                          sb.AppendFormat("Max: {0}. ", resultSetRequest.Max);
            }
            else
            {
                sb.Append("\tMissing. ");
            }
            sb.Append("\r\n");

            sb.Append("Fields Requested: \r\n\t");
            // needsComma is shared by both loops below and is reset at the start of each
            // criterion, so separators never carry over from one field to the next.
            bool needsComma = false;
            foreach (VideoSearchField requestedResultField in resultFieldsRequest)
            {
                sb.AppendFormat("{0}{1}", needsComma ? ", " : "", requestedResultField.Name);
                needsComma = true;
            }
            sb.Append("\r\n");

            sb.Append("Criteria Requested: ");
            foreach (VideoSearchDataField requestedCriteriaField in criteriaFieldsRequest)
            {
                sb.AppendFormat("\r\n\t{0}: ", requestedCriteriaField.Name);
                needsComma = false;

                // Criteria options
                foreach (string cameraMac in requestedCriteriaField.Values)
                {
                    sb.AppendFormat("{0}{1}", needsComma ? ", " : "", cameraMac);
                    needsComma = true;
                }

                // Sorting
                if (requestedCriteriaField.Sort.Allowed)
                {
                    // The direction is printed only together with an order. A direction without an
                    // order is left out of the log text.
                    if (requestedCriteriaField.Sort.Order.HasValue)
                    {
                        sb.AppendFormat("{0}Sort Order: {1}", needsComma ? ", " : "", requestedCriteriaField.Sort.Order.Value);
                        needsComma = true;

                        if (requestedCriteriaField.Sort.Direction.HasValue)
                        {
                            sb.AppendFormat(", Sort Direction: {0}", requestedCriteriaField.Sort.Direction);
                        }
                    }
                }

                // Range options
                if (requestedCriteriaField is IVideoSearchDataRangeField)
                {
                    IVideoSearchDataRangeField requestedRangeCriteriaField = requestedCriteriaField as IVideoSearchDataRangeField;
                    string minInclusiveString = requestedRangeCriteriaField.MinInclusiveToString();
                    if (minInclusiveString != null)
                    {
                        sb.AppendFormat("{0}MinInclusive: {1}", needsComma ? ", " : "", minInclusiveString);
                        needsComma = true;
                    }
                    string maxInclusiveString = requestedRangeCriteriaField.MaxInclusiveToString();
                    if (maxInclusiveString != null)
                    {
                        sb.AppendFormat("{0}MaxInclusive: {1}", needsComma ? ", " : "", maxInclusiveString);
                        needsComma = true;
                    }
                }
            }
           
            return sb.ToString();
        }

        #endregion  // Request Helpers

        #region Metadata Field Helpers

        /// <summary>
        /// Builds a name-only request containing every field. CamerasGet uses it so that every
        /// field check in ExtractVideoResultItemFromSegmentWithCamera finds an entry.
        /// </summary>
        private static VideoSearchFieldCollection<VideoSearchField> AllRequestFields()
        {
            VideoSearchFieldCollection<VideoSearchField> result = new VideoSearchFieldCollection<VideoSearchField>();

            foreach (FieldName fieldName in Enum.GetValues(typeof(FieldName)))
            {
                result.AddNewNameOnlyField(fieldName);
            }

            return result;
        }

        /// <summary>
        /// Builds the same full field descriptions that FieldsGet produces, but into a new
        /// collection.
        /// </summary>
        private static VideoSearchFieldCollection<VideoSearchDataField> AllResultFields()
        {
            VideoSearchFieldCollection<VideoSearchDataField> result = new VideoSearchFieldCollection<VideoSearchDataField>();

            foreach (FieldName fieldName in Enum.GetValues(typeof(FieldName)))
            {
                CreateResultFieldInfo(fieldName, ref result);
            }

            return result;
        }

        /// <summary>
        /// Adds the field to the collection and applies its fixed settings. Camera is required and
        /// lists the cameras. Every sortable field defaults to Descending except CameraName, which
        /// defaults to Ascending. Fields with no case, such as Title and Thumbnail, are left as
        /// AddNew created them. If AddNew returns null, nothing is set and null is returned.
        /// </summary>
        private static VideoSearchDataField CreateResultFieldInfo(FieldName fieldName, ref VideoSearchFieldCollection<VideoSearchDataField> resultFieldsResponse)
        {
            VideoSearchDataField newField = resultFieldsResponse.AddNew(fieldName);
            if (newField != null)
            {
                switch (fieldName)
                {
                    case FieldName.Camera:
                        newField.Required = true;
                        // Each option pairs the camera's display name, as the key, with its MAC
                        // string, as the value. Clients send those values back as the Camera
                        // criterion that QueryGet resolves with MacAddress2Camera.
                        for (sbyte cameraIndex = 0; cameraIndex < C.s8MaxSyriRenCams; cameraIndex++)
                        {
                            CCamera camera = G.CameraMgr.CameraIndex2Camera(cameraIndex);
                            if (camera != null)
                            {
                                newField.Options.Add(new KeyValuePair<string, string>(camera.strCamNameNotNullOrEmpty, camera.strMacAddress_Camera));
                            }
                        }
                        break;
                    case FieldName.StartTime:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.Duration:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.AmountOfMotion:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.AmountOfMotionRatio:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.FileSize:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.BytesPerSecond:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.Protected:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.TriggeredAlert:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.PendingDownload:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Descending;
                        break;
                    case FieldName.CameraName:
                        newField.Sort.Allowed = true;
                        newField.Sort.DefaultDirection = FieldSortDirection.Ascending;
                        break;
                }
            }
            return newField;
        }

        /// <summary>
        /// Copies the client's filter values and sort choice onto the echoed field, so the response
        /// shows the criteria that were applied. Either argument being null leaves the field
        /// unchanged.
        /// </summary>
        private static void UpdateResultFieldWithCriteriaInfo(VideoSearchDataField resultField, VideoSearchDataField criteriaField)
        {
            if (resultField == null || criteriaField == null)
            {
                return;
            }

            foreach (string valueString in criteriaField.Values)
            {
                resultField.Values.Add(valueString);
            }

            // The direction is copied only when an order is present, and it may be null. In that
            // case SortVideoSegments later fills in the default for sorting.
            if (criteriaField.Sort.Order.HasValue)
            {
                resultField.Sort.Order     = criteriaField.Sort.Order;
                resultField.Sort.Direction = criteriaField.Sort.Direction;
            }
        }

        #endregion  // Metadata Field Helpers

        #region Find Methods

        /// <summary>
        /// Converts this camera's criteria into the bounds that VideoSegments.Find takes and lets
        /// Find add the matches to the shared list. The starting values leave every bound open, so
        /// any criterion that is missing or has the wrong type filters nothing. The method always
        /// returns Success.
        /// </summary>
        private static VideoSearchQueryResult FindVideoSegmentsForCamera(CCamera camera, VideoSearchFieldCollection<VideoSearchDataField> criteriaFieldsRequest, ref List<VideoSegmentWithCamera> allMatchingSegments)
        {
            VideoSearchQueryResult result = VideoSearchQueryResult.Success;

            // File times are never negative, so 0 sets no lower bound on start time.
            long lowestAllowedFilenameDateTimeHexTicks = 0;
            // The default upper bound on start time is 100 years from now, converted by ToFileTime
            // from local time to a UTC file time.
            long    earliestAllowedStartTimeTicks = DateTime.Now.AddYears(100).ToFileTime();
            // TimeSpan.MinValue.Ticks and TimeSpan.MaxValue.Ticks equal long.MinValue and
            // long.MaxValue, so the default duration and motion bounds exclude nothing.
            long    shortestAllowedDurationTicks = TimeSpan.MinValue.Ticks;
            long    longestAllowedDurationTicks = TimeSpan.MaxValue.Ticks;
            long    shortestAllowedAmountOfMotionTicks = TimeSpan.MinValue.Ticks;
            long    longestAllowedAmountOfMotionTicks = TimeSpan.MaxValue.Ticks;
            long    smallestAllowedFileSizeBytes = long.MinValue;
            long    largestAllowedFileSizeBytes = long.MaxValue;
            // For the nullable ratio, rate and flag bounds, null means no filter on that side;
            // they are passed to Find as they are.
            float?  leastAllowedAmountOfMotionRatio = null;
            float?  mostAllowedAmountOfMotionRatio = null;
            float?  leastAllowedBytesPerSecond = null;
            float?  mostAllowedBytesPerSecond = null;
            bool?   requiredProtectedFlag = null;
            bool?   requiredTriggeredAlertFlag = null;
            bool?   requiredPendingDownloadFlag = null;

            // Get the segment filter options.
            VideoSearchDataRangeField<DateTime?> startTimeCriteria = criteriaFieldsRequest[FieldName.StartTime] as VideoSearchDataRangeField<DateTime?>;
            if (startTimeCriteria != null)
            {
                if (startTimeCriteria.MinInclusive != null)
                {
                    if (startTimeCriteria.MinInclusive != null)
                    {
                        // ToFileTime throws for times before the year 1601. A MinInclusive of
                        // 1500-01-01, for example, is logged and ignored, and the lower bound
                        // stays 0.
                        try
                        {
                            lowestAllowedFilenameDateTimeHexTicks = ((DateTime)startTimeCriteria.MinInclusive).ToFileTime();
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Video Search Request: Invalid MinInclusive value for StartTime. Ignoring MinInclusive. Error: {0}", ex.Message));
                        }
                    }
                }

                if (startTimeCriteria.MaxInclusive != null)
                {
                    if (startTimeCriteria.MaxInclusive != null)
                    {
                        try
                        {
                            // Both start-time bounds are compared as file times. A MaxInclusive of
                            // 2020-01-01 local time becomes its UTC file-time value, and that
                            // value is the upper bound.
                            earliestAllowedStartTimeTicks =  ((DateTime)startTimeCriteria.MaxInclusive).ToFileTime();
                        }
                        catch (Exception ex)
                        {
                            G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Video Search Request: Invalid MaxInclusive value for StartTime. Ignoring MaxInclusive. Error: {0}", ex.Message));
                        }
                    }
                }
            }

            VideoSearchDataRangeField<TimeSpan?> durationCriteria = criteriaFieldsRequest[FieldName.Duration] as VideoSearchDataRangeField<TimeSpan?>;
            if (durationCriteria != null)
            {
                if (durationCriteria.MinInclusive != null)
                {
                    // Durations are compared in ticks; for example, a MinInclusive of 30 seconds
                    // becomes 300,000,000 ticks.
                    shortestAllowedDurationTicks = ((TimeSpan)durationCriteria.MinInclusive).Ticks;
                }

                if (durationCriteria.MaxInclusive != null)
                {
                    longestAllowedDurationTicks = ((TimeSpan)durationCriteria.MaxInclusive).Ticks;
                }
            }

            VideoSearchDataRangeField<TimeSpan?> amountOfMotionCriteria = criteriaFieldsRequest[FieldName.AmountOfMotion] as VideoSearchDataRangeField<TimeSpan?>;
            if (amountOfMotionCriteria != null)
            {
                if (amountOfMotionCriteria.MinInclusive != null)
                {
                    // The motion amount is a TimeSpan range and, like duration, is compared in
                    // ticks.
                    shortestAllowedAmountOfMotionTicks = ((TimeSpan)amountOfMotionCriteria.MinInclusive).Ticks;
                }

                if (amountOfMotionCriteria.MaxInclusive != null)
                {
                    longestAllowedAmountOfMotionTicks = ((TimeSpan)amountOfMotionCriteria.MaxInclusive).Ticks;
                }
            }

            VideoSearchDataRangeField<float?> amotRatioCriteria = criteriaFieldsRequest[FieldName.AmountOfMotionRatio] as VideoSearchDataRangeField<float?>;
            if (amotRatioCriteria != null)
            {
                // Either ratio bound may be null, which leaves that side open.
                leastAllowedAmountOfMotionRatio = amotRatioCriteria.MinInclusive;
                mostAllowedAmountOfMotionRatio = amotRatioCriteria.MaxInclusive;
            }

            VideoSearchDataRangeField<long?> fileSizeCriteria = criteriaFieldsRequest[FieldName.FileSize] as VideoSearchDataRangeField<long?>;
            if (fileSizeCriteria != null)
            {
                if (fileSizeCriteria.MinInclusive != null)
                {
                    smallestAllowedFileSizeBytes = (long)fileSizeCriteria.MinInclusive;
                }

                if (fileSizeCriteria.MaxInclusive != null)
                {
                    largestAllowedFileSizeBytes = (long)fileSizeCriteria.MaxInclusive;
                }
            }

            VideoSearchDataRangeField<float?> bpsCriteria = criteriaFieldsRequest[FieldName.BytesPerSecond] as VideoSearchDataRangeField<float?>;
            if (bpsCriteria != null)
            {
                leastAllowedBytesPerSecond = bpsCriteria.MinInclusive;
                mostAllowedBytesPerSecond = bpsCriteria.MaxInclusive;
            }

            VideoSearchDataField protectedCriteria = criteriaFieldsRequest[FieldName.Protected];
            if (protectedCriteria != null)
            {
                // Flag criteria are parsed from their string values. Only one value, or two values
                // that agree, narrows the search; see ParseBoolCriteria.
                requiredProtectedFlag = ParseBoolCriteria(protectedCriteria.Values);
            }

            VideoSearchDataField triggeredAlertCriteria = criteriaFieldsRequest[FieldName.TriggeredAlert];
            if (triggeredAlertCriteria != null)
            {
                requiredTriggeredAlertFlag = ParseBoolCriteria(triggeredAlertCriteria.Values);
            }

            VideoSearchDataField pendingDownloadCriteria = criteriaFieldsRequest[FieldName.PendingDownload];
            if (pendingDownloadCriteria != null)
            {
                requiredPendingDownloadFlag = ParseBoolCriteria(pendingDownloadCriteria.Values);
            }

            // The bounds are passed by position, so any change to Find's parameter order must be
            // mirrored here. The shared list is passed by ref, so the matches from every camera
            // end up in the same list.
            camera.VideoSegments.Find(lowestAllowedFilenameDateTimeHexTicks, earliestAllowedStartTimeTicks, shortestAllowedDurationTicks, longestAllowedDurationTicks, shortestAllowedAmountOfMotionTicks, longestAllowedAmountOfMotionTicks,
                smallestAllowedFileSizeBytes, largestAllowedFileSizeBytes, leastAllowedAmountOfMotionRatio, mostAllowedAmountOfMotionRatio, leastAllowedBytesPerSecond, mostAllowedBytesPerSecond,
                requiredProtectedFlag, requiredTriggeredAlertFlag, requiredPendingDownloadFlag, ref allMatchingSegments);

            return result;
        }

        /// <summary>
        /// Turns flag values into a single filter, ignoring case. "0", "false" and "no" mean false;
        /// "1", "true" and "yes" mean true; anything else is ignored. ["TRUE", "maybe"] gives true,
        /// ["No", "yes"] gives null, and an empty list or unrecognized values alone also give null,
        /// meaning no filter.
        /// </summary>
        private static bool? ParseBoolCriteria(IList<string> values)
        {
            bool? result = null;

            bool foundFalseValue = false;
            bool foundTrueValue = false;
            foreach (string val in values)
            {
                if (val == "0"     ||
                    string.Compare(val, bool.FalseString,   true, CultureInfo.InvariantCulture) == 0 ||
                    string.Compare(val, "false",            true, CultureInfo.InvariantCulture) == 0 ||
                    string.Compare(val, "no",               true, CultureInfo.InvariantCulture) == 0)
                {
                    foundFalseValue = true;
                }
                else if (val == "1"     ||
                    string.Compare(val, bool.TrueString,    true, CultureInfo.InvariantCulture) == 0 ||
                    string.Compare(val, "true",             true, CultureInfo.InvariantCulture) == 0 ||
                    string.Compare(val, "yes",              true, CultureInfo.InvariantCulture) == 0)
                {
                    foundTrueValue = true;
                }
            }

            if (foundTrueValue && foundFalseValue)
            {
                // They want all possible values( true, false).  That's same as no filtering.
                result = null;
            }
            else if (foundFalseValue)
            {
                result = false;     // They only want values set to false.
            }
            else if (foundTrueValue)
            {
                result = true;      // They only want values set to true.
            }

            return result;
        }

        private static void SortVideoSegments(VideoSearchFieldCollection<VideoSearchDataField> criteriaFieldsRequest, ref List<VideoSegmentWithCamera> allMatchingSegments)
        {
            // Sort the matching segments
            SortedList<int, System.Collections.Generic.IComparer<VideoSegmentWithCamera>> sortLevels = new SortedList<int, System.Collections.Generic.IComparer<VideoSegmentWithCamera>>(5);

            VideoSearchDataField startTimeCriteria = criteriaFieldsRequest[FieldName.StartTime];
            // A field becomes a sort level only when it has a sort order. A missing direction is
            // written back from DefaultDirection into the caller's criteria object. For example,
            // StartTime with order 1 and no direction sorts Descending.
            if (startTimeCriteria != null && startTimeCriteria.Sort.Order.HasValue) { if (startTimeCriteria.Sort.Direction == null) { startTimeCriteria.Sort.Direction = startTimeCriteria.Sort.DefaultDirection; } sortLevels.Add((int)startTimeCriteria.Sort.Order, new VideoSegmentComparer_StartTime(startTimeCriteria.Sort.Direction)); }

            VideoSearchDataField durationCriteria = criteriaFieldsRequest[FieldName.Duration];
            if (durationCriteria != null && durationCriteria.Sort.Order.HasValue) { if (durationCriteria.Sort.Direction == null) { durationCriteria.Sort.Direction = durationCriteria.Sort.DefaultDirection; } sortLevels.Add((int)durationCriteria.Sort.Order, new VideoSegmentComparer_Duration(durationCriteria.Sort.Direction)); }

            VideoSearchDataField amountOfMotionCriteria = criteriaFieldsRequest[FieldName.AmountOfMotion];
            if (amountOfMotionCriteria != null && amountOfMotionCriteria.Sort.Order.HasValue) { if (amountOfMotionCriteria.Sort.Direction == null) { amountOfMotionCriteria.Sort.Direction = amountOfMotionCriteria.Sort.DefaultDirection; } sortLevels.Add((int)amountOfMotionCriteria.Sort.Order, new VideoSegmentComparer_AmountOfMotion(amountOfMotionCriteria.Sort.Direction)); }

            VideoSearchDataField amountOfMotionRatioCriteria = criteriaFieldsRequest[FieldName.AmountOfMotionRatio];
            if (amountOfMotionRatioCriteria != null && amountOfMotionRatioCriteria.Sort.Order.HasValue) { if (amountOfMotionRatioCriteria.Sort.Direction == null) { amountOfMotionRatioCriteria.Sort.Direction = amountOfMotionRatioCriteria.Sort.DefaultDirection; } sortLevels.Add((int)amountOfMotionRatioCriteria.Sort.Order, new VideoSegmentComparer_AmountOfMotionRatio(amountOfMotionRatioCriteria.Sort.Direction)); }

            VideoSearchDataField fileSizeCriteria = criteriaFieldsRequest[FieldName.FileSize];
            if (fileSizeCriteria != null && fileSizeCriteria.Sort.Order.HasValue) { if (fileSizeCriteria.Sort.Direction == null) { fileSizeCriteria.Sort.Direction = fileSizeCriteria.Sort.DefaultDirection; } sortLevels.Add((int)fileSizeCriteria.Sort.Order, new VideoSegmentComparer_FileSize(fileSizeCriteria.Sort.Direction)); }

            VideoSearchDataField bytesPerSecondCriteria = criteriaFieldsRequest[FieldName.BytesPerSecond];
            if (bytesPerSecondCriteria != null && bytesPerSecondCriteria.Sort.Order.HasValue) { if (bytesPerSecondCriteria.Sort.Direction == null) { bytesPerSecondCriteria.Sort.Direction = bytesPerSecondCriteria.Sort.DefaultDirection; } sortLevels.Add((int)bytesPerSecondCriteria.Sort.Order, new VideoSegmentComparer_BytesPerSecond(bytesPerSecondCriteria.Sort.Direction)); }

            VideoSearchDataField protectedCriteria = criteriaFieldsRequest[FieldName.Protected];
            if (protectedCriteria != null && protectedCriteria.Sort.Order.HasValue) { if (protectedCriteria.Sort.Direction == null) { protectedCriteria.Sort.Direction = protectedCriteria.Sort.DefaultDirection; } sortLevels.Add((int)protectedCriteria.Sort.Order, new VideoSegmentComparer_Protected(protectedCriteria.Sort.Direction)); }

            VideoSearchDataField triggeredAlertCriteria = criteriaFieldsRequest[FieldName.TriggeredAlert];
            if (triggeredAlertCriteria != null && triggeredAlertCriteria.Sort.Order.HasValue) { if (triggeredAlertCriteria.Sort.Direction == null) { triggeredAlertCriteria.Sort.Direction = triggeredAlertCriteria.Sort.DefaultDirection; } sortLevels.Add((int)triggeredAlertCriteria.Sort.Order, new VideoSegmentComparer_TriggeredAlert(triggeredAlertCriteria.Sort.Direction)); }

            VideoSearchDataField pendingDownloadCriteria = criteriaFieldsRequest[FieldName.PendingDownload];
            if (pendingDownloadCriteria != null && pendingDownloadCriteria.Sort.Order.HasValue) { if (pendingDownloadCriteria.Sort.Direction == null) { pendingDownloadCriteria.Sort.Direction = pendingDownloadCriteria.Sort.DefaultDirection; } sortLevels.Add((int)pendingDownloadCriteria.Sort.Order, new VideoSegmentComparer_PendingDownload(pendingDownloadCriteria.Sort.Direction)); }

            VideoSearchDataField cameraNameCriteria = criteriaFieldsRequest[FieldName.CameraName];
            if (cameraNameCriteria != null && cameraNameCriteria.Sort.Order.HasValue) { if (cameraNameCriteria.Sort.Direction == null) { cameraNameCriteria.Sort.Direction = cameraNameCriteria.Sort.DefaultDirection; } sortLevels.Add((int)cameraNameCriteria.Sort.Order, new VideoSegmentComparer_CameraName(cameraNameCriteria.Sort.Direction)); }

            // With no sort levels, the list keeps the order in which the per-camera searches added
            // segments, camera by camera as requested.
            if (sortLevels.Count == 0)
            {
                // No sorting requested.
                return;
            }
            else if (sortLevels.Count == 1)
            {
                // Single sort level, no need for complex sorting
                allMatchingSegments.Sort(sortLevels.Values[0]);
            }
            else
            {
                // Multiple sort levels requires more complex sorting.
                allMatchingSegments.Sort(new MultiLevelVideoSegmentComparer(sortLevels));
            }
        }
        #endregion // Find Methods

        #region Extract Methods

        /// <summary>
        /// Copies one page of the sorted list into resultItemsResponse. The page starts at the
        /// first matching position chosen from Index, After or Before, in that order of precedence,
        /// and holds at most Max items. With 10 matches, Max 3 and an empty Before, it returns the
        /// items at positions 7, 8 and 9.
        /// </summary>
        private static void ExtractResultItemSetFromVideoSegmentList(VideoSearchResultSet resultSetRequest, VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest,
            List<VideoSegmentWithCamera> sortedVideoSegments, ref VideoSearchResultSet resultSetResponse, ref VideoSearchResultItemCollection resultItemsResponse)
        {
            int count = sortedVideoSegments.Count;
            // The total is the number of matches before paging, not the size of the page.
            resultSetResponse.Count = count;

            // Range of records they want.
            int maxReturned = int.MaxValue;
            if (resultSetRequest.Max.HasValue)
            {
                // Without Max the page is unbounded. A Max of 0 or below returns no items.
                maxReturned = (int)resultSetRequest.Max;
            }

            // What in our sorted results is the first item they want?
            int indexOfFirstResultItem = 0;   // Default, 0
            if (resultSetRequest.Index.HasValue)
            {
                // An explicit Index wins over After and Before. Its value is used as it is, with
                // only negative values raised to 0 below.
                indexOfFirstResultItem = (int)resultSetRequest.Index;
            }
            else if(!string.IsNullOrEmpty(resultSetRequest.After))
            {
                // The page starts at the position of the item whose id equals After, so that item
                // is included. An id that is not found gives -1, which is clamped to 0.
                indexOfFirstResultItem = FindIndexForVideoId(resultSetRequest.After, sortedVideoSegments);
            }
            else if(resultSetRequest.Before != null)
            {
                if (resultSetRequest.Before.Length > 0)
                {
                    indexOfFirstResultItem = FindIndexForVideoId(resultSetRequest.Before, sortedVideoSegments);
                }
                else
                {
                    // An empty but non-null Before asks for the last Max items. With no Max, count
                    // minus int.MaxValue is negative and clamps to 0, giving the whole list.
                    indexOfFirstResultItem = count - maxReturned;    // Return records at the end of the list
                }
            }
            // This clamp covers a missing id, a negative Index and the empty-Before case above.
            if (indexOfFirstResultItem < 0)
            {
                indexOfFirstResultItem = 0;
            }

            // Extract the result item set
            if (indexOfFirstResultItem < count)
            {
                // Comparing the offset with maxReturned, rather than comparing the index with
                // first plus maxReturned, keeps the default of int.MaxValue from overflowing.
                for (int resultIndex = indexOfFirstResultItem; resultIndex - indexOfFirstResultItem < maxReturned && resultIndex < count; ++resultIndex)
                {
                    VideoSegmentWithCamera segmentWithCamera = sortedVideoSegments[resultIndex];
                    // Query results never mark a segment as having a thumbnail; only CamerasGet
                    // passes true.
                    bool ensureVideoFileHasThumbnail = false;
                    ExtractVideoResultItemFromSegmentWithCamera(resultFieldsRequest, segmentWithCamera, ensureVideoFileHasThumbnail, ref resultItemsResponse);
                }

                // First and Last come from the whole collection, so they match this page only when
                // resultItemsResponse was empty on entry. An empty page leaves First, FirstIndex
                // and Last untouched.
                if (resultItemsResponse.Count > 0)
                {
                    resultSetResponse.First = resultItemsResponse[0].Id;
                    // FirstIndex is the page's starting position in the sorted list of all
                    // matches, after clamping.
                    resultSetResponse.FirstIndex = indexOfFirstResultItem;
                    resultSetResponse.Last = resultItemsResponse[resultItemsResponse.Count - 1].Id;
                }
            }
        }

        /// <summary>
        /// Appends one item for the segment and fills only the fields that have an entry in
        /// resultFieldsRequest. The item is added before any file access, so if reading the title
        /// or thumbnail fails, the item stays in the collection with the plain fields already set.
        /// </summary>
        private static void ExtractVideoResultItemFromSegmentWithCamera(VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest,
            VideoSegmentWithCamera segmentWithCamera, bool ensureVideoFileHasThumbnail, ref VideoSearchResultItemCollection resultItemsResponse)
        {
            CCamera camera = segmentWithCamera.Camera;
            RecordedVideo.VideoSegment segment = segmentWithCamera.Segment;
            // Ids come from the same VideoIdFromVideoSegment call that FindIndexForVideoId uses,
            // so the First and Last ids returned to a client can be sent back as After or Before.
            string videoId = camera.VideoSegments.VideoIdFromVideoSegment(segment);

            VideoSearchResultItem resultItem = resultItemsResponse.AddNew(videoId);

            // The camera's MAC string is cast to MacAddress for the item.
            if (resultFieldsRequest[FieldName.Camera] != null)         resultItem.Mac = (MacAddress)camera.strMacAddress_Camera;
            if (resultFieldsRequest[FieldName.CameraName] != null)
            {
                resultItem.CameraName = camera.strAssignedName;
                // An empty assigned name falls back to the number-based name built from
                // CameraNameFromNumber and s8CameraNumber.
                if (string.IsNullOrEmpty(resultItem.CameraName))
                {
                    resultItem.CameraName = string.Format(CultureInfo.CurrentCulture, CameraNameFromNumber, camera.s8CameraNumber);
                }
            }
            if (resultFieldsRequest[FieldName.StartTime] != null)      resultItem.StartTime = segment.StartTime;
            if (resultFieldsRequest[FieldName.Duration] != null)       resultItem.Duration = segment.Duration;
            if (resultFieldsRequest[FieldName.AmountOfMotion] != null) resultItem.AmountOfMotion = segment.AmountOfMotion;
            if (resultFieldsRequest[FieldName.AmountOfMotionRatio] != null) resultItem.AmountOfMotionRatio = segment.AmountOfMotionRatio;
            if (resultFieldsRequest[FieldName.FileSize] != null)       resultItem.FileSize = segment.FileSizeBytes;
            if (resultFieldsRequest[FieldName.BytesPerSecond] != null) resultItem.BytesPerSecond = segment.BytesPerSecond;
            if (resultFieldsRequest[FieldName.Protected] != null)      resultItem.Protected = segment.IsProtected;
            if (resultFieldsRequest[FieldName.TriggeredAlert] != null) resultItem.TriggeredAlert = segment.TriggeredEmailAlert;
            if (resultFieldsRequest[FieldName.PendingDownload] != null) resultItem.PendingDownload = segment.PendingDownload;
            
            bool needTitle = resultFieldsRequest[FieldName.Title] != null;
            bool needThumbnail = resultFieldsRequest[FieldName.Thumbnail] != null;
            // The video file is opened only for Title or Thumbnail; every other field comes from
            // the in-memory segment.
            if (needTitle || needThumbnail)
            {
                try
                {
                    string fileName = G.VideoFileManager.GetFullFilePathForVideoSegment(camera, segment);

                    // The thumbnail flag is set only on the CamerasGet path and only when a
                    // thumbnail is wanted. It is set inside an AllowVideoFileWrite scope that is
                    // disposed before the file is opened for reading below.
                    if (ensureVideoFileHasThumbnail)
                    {
                        if (needThumbnail)
                        {
                            using (var accessScope = new AllowVideoFileWrite(camera, segment))
                            {
                                camera.VideoSegments.SetVideoSegmentHasThumbnail(segment, true);
                            }
                        }
                    }

                    // The using block disposes the editor even when OpenFileForRead fails. In that
                    // case neither Title nor Thumbnail is set.
                    using (WMFSDKMetadataEditor editor = new WMFSDKMetadataEditor(G.WerksEventLog))
                    {
                        if (editor.OpenFileForRead(fileName))
                        {
                            if (needTitle)
                            {
                                string title;
                                // The title is read from the "Title" attribute on stream 0. When
                                // that read fails, the title is built from the resource format,
                                // using the camera name or its number-based fallback together with
                                // the segment's start time.
                                if (editor.GetAttribute("Title", 0, out title))
                                {
                                    resultItem.Title = title;
                                }
                                else if (string.IsNullOrEmpty(camera.strAssignedName))
                                {
                                    resultItem.Title = string.Format(CultureInfo.CurrentCulture, global::SyriRen.Werks.Properties.Resources.VideoSegment_CameraNameAndStartTime, string.Format(CultureInfo.CurrentCulture, CameraNameFromNumber, camera.s8CameraNumber), segment.StartTime);
                                }
                                else
                                {
                                    resultItem.Title = string.Format(CultureInfo.CurrentCulture, global::SyriRen.Werks.Properties.Resources.VideoSegment_CameraNameAndStartTime, camera.strAssignedName, segment.StartTime);
                                }
                            }

                            if (needThumbnail)
                            {
                                WM_PICTURE image;
                                // A missing picture gives an empty array rather than null, so an
                                // item whose thumbnail was requested always has a non-null
                                // thumbnail once the file opened.
                                if (editor.GetAttribute(0, out image))
                                {
                                    resultItem.Thumbnail = image.data;
                                }
                                else
                                {
                                    resultItem.Thumbnail = new byte[]{};
                                }
                            }

                            // The file is only read here, so it is closed without saving. If an
                            // exception skips this call, disposing the editor still runs.
                            editor.CloseFileWithoutSavingChanges();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during file access is logged as a warning and not rethrown, so
                    // one unreadable file does not fail the whole request.
                    G.WerksEventLog.Write(LogLevel.WARN, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                }
            }
        }

        /// <summary>
        /// Scans the sorted list from the start and returns the position of the first segment whose
        /// id matches, or -1 when none does. Each segment's id is computed again during the scan,
        /// so the cost grows with the number of matches.
        /// </summary>
        private static int FindIndexForVideoId(string videoIdToFind, List<VideoSegmentWithCamera> sortedVideoSegments)
        {
            int count = sortedVideoSegments.Count;
            for (int resultIndex = 0; resultIndex < count; ++resultIndex)
            {
                VideoSegmentWithCamera segmentWithCamera = sortedVideoSegments[resultIndex];
                CCamera camera = segmentWithCamera.Camera;
                RecordedVideo.VideoSegment segment = segmentWithCamera.Segment;
                string videoId = camera.VideoSegments.VideoIdFromVideoSegment(segment);

                if (videoId == videoIdToFind)
                {
                    return resultIndex;
                }
            }

            return -1;
        }

        #endregion // Extract Methods
    }
}
