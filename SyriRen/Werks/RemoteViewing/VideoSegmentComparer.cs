/*
 * Comparers that order VideoSegmentWithCamera items by one field each, plus a chaining comparer
 * that combines them for multi-column sorting. Each single-field comparer stores a sort direction
 * that defaults to forward and can only be set once, in its constructor; reverse flips the
 * result's sign. Equal values always give 0 before the direction is applied, so a tie stays a tie
 * either way. MultiLevelVideoSegmentComparer asks its comparers in ascending key order and returns
 * the first nonzero answer, so later comparers only break ties left by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Syriren.Core.Types.VideoSearch;
using SyriRen.Werks.RecordedVideo;

namespace SyriRen.Werks.RemoteViewing
{
    #region MultiLevelVideoSegmentComparer Class

    /// <summary>
    /// Performs multiple sorts.
    /// </summary>
    internal class MultiLevelVideoSegmentComparer : IComparer<VideoSegmentWithCamera>
    {
        /// <summary>
        /// Holds the caller's SortedList by reference, so later changes to that list affect later
        /// comparisons; the int key is the priority, and the lowest key is consulted first.
        /// </summary>
        private SortedList<int, IComparer<VideoSegmentWithCamera>> m_comparers;
        public MultiLevelVideoSegmentComparer(SortedList<int, IComparer<VideoSegmentWithCamera>> comparers)
        {
            // A null list is rejected here, but an empty one is accepted, and then every pair
            // compares as 0.
            if (comparers == null)
            {
                throw new ArgumentNullException("comparers");
            }

            m_comparers = comparers;
        }

        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            int result = 0;
            int count = m_comparers.Count;
            // Stops at the first comparer that tells the items apart. Example: keys 0 = CameraName
            // and 1 = StartTime; two segments from the same camera tie on name (0), so start time
            // decides.
            for (int i = 0; (i < count) && (result == 0); i++)
            {
                // SortedList.Values is indexed in ascending key order, so index i follows the
                // priority order set by the keys.
                result = m_comparers.Values[i].Compare(x, y);
            }
            return result;
        }
    }
    #endregion
    #region VideoSegmentComparer_StartTime Class
    /// <summary>
    /// Sorts VideoSegments by their time offset.
    /// </summary>
    internal class VideoSegmentComparer_StartTime : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        /// <summary>
        /// Stays forward unless the constructor is given a value.
        /// </summary>
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        /// <summary>
        /// A null argument keeps the forward default.
        /// </summary>
        public VideoSegmentComparer_StartTime(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // The sign of the start-time difference gives the order. Example: x = 500, y = 300
            // gives 200, which returns 1 forward and -1 reverse.
            long compareVal = x.Segment.StartFileTime - y.Segment.StartFileTime;

            // Returns 0 before the direction is applied, so equal start times let a multi-level
            // comparer move on to its next key.
            if (compareVal == 0)
            {
                return 0;
            }

            // Negating the difference turns ascending order into descending.
            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            // Collapses the long difference to -1 or 1 instead of casting it, because a difference
            // too large for int would lose its sign in a cast.
            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_Duration Class
    /// <summary>
    /// Sorts VideoSegments by their duration.
    /// </summary>
    internal class VideoSegmentComparer_Duration : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_Duration(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // Same scheme as the start-time comparer, applied to Duration100ns: equal gives 0,
            // otherwise the sign, flipped for reverse.
            long compareVal = x.Segment.Duration100ns - y.Segment.Duration100ns;

            if (compareVal == 0)
            {
                return 0;
            }

            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_AmountOfMotion Class
    /// <summary>
    /// Sorts VideoSegments by their amount of motion.
    /// </summary>
    internal class VideoSegmentComparer_AmountOfMotion : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_AmountOfMotion(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // Same scheme, applied to AmountOfMotion100ns.
            long compareVal = x.Segment.AmountOfMotion100ns - y.Segment.AmountOfMotion100ns;

            if (compareVal == 0)
            {
                return 0;
            }

            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_AmountOfMotionRatio Class
    /// <summary>
    /// Sorts VideoSegments by their amount of motion ratio.
    /// </summary>
    internal class VideoSegmentComparer_AmountOfMotionRatio : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_AmountOfMotionRatio(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // The ratio is a float, so the difference is computed in float; its sign is then
            // reduced to -1 or 1 like the long-based comparers.
            float compareVal = x.Segment.AmountOfMotionRatio - y.Segment.AmountOfMotionRatio;

            if (compareVal == 0)
            {
                return 0;
            }

            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            // Example, forward: x = 0.25, y = 0.5 gives -0.25, so x sorts first; in reverse the
            // value becomes 0.25 and x sorts after y.
            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_FileSize Class
    /// <summary>
    /// Sorts VideoSegments by size.
    /// </summary>
    internal class VideoSegmentComparer_FileSize : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_FileSize(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // Same scheme, applied to FileSizeBytes.
            long compareVal = x.Segment.FileSizeBytes - y.Segment.FileSizeBytes;

            if (compareVal == 0)
            {
                return 0;
            }

            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_BytesPerSecond Class
    /// <summary>
    /// Sorts VideoSegments by their bytes sec.
    /// </summary>
    internal class VideoSegmentComparer_BytesPerSecond : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_BytesPerSecond(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // BytesPerSecond is handled as a float difference, reduced to -1 or 1 like the ratio
            // comparer.
            float compareVal = x.Segment.BytesPerSecond - y.Segment.BytesPerSecond;

            if (compareVal == 0)
            {
                return 0;
            }

            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            if (compareVal < 0)
            {
                return -1;
            }

            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_Protected Class
    /// <summary>
    /// Sorts VideoSegments by their protected flag.
    /// </summary>
    internal class VideoSegmentComparer_Protected : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_Protected(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            //See http://msdn.microsoft.com/en-us/library/system.icomparable.compareto%28v=vs.80%29.aspx for these return values
            if (x.Segment.IsProtected == y.Segment.IsProtected)
            {
                // Both protected or both unprotected gives a tie, whatever the direction.
                return 0;
            }

            //X is positive, so return 1 or -1 depending on sort direction.
            if (m_sortDirection == FieldSortDirection.eSortForward)
            {
                // Forward puts unprotected segments before protected ones: x false and y true
                // gives -1.
                if (x.Segment.IsProtected == false)
                {
                    return -1;
                }
                return 1;
            }

            // Reverse puts protected segments first: x true and y false gives -1.
            if (x.Segment.IsProtected == true)
            {
                return -1;
            }
            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_TriggeredAlert Class
    /// <summary>
    /// Sorts VideoSegments by their email alert flag.
    /// </summary>
    internal class VideoSegmentComparer_TriggeredAlert : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_TriggeredAlert(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            //See http://msdn.microsoft.com/en-us/library/system.icomparable.compareto%28v=vs.80%29.aspx for these return values
            if (x.Segment.TriggeredEmailAlert == y.Segment.TriggeredEmailAlert)
            {
                // Matching alert flags tie in both directions.
                return 0;
            }

            //X is positive, so return 1 or -1 depending on sort direction.
            if (m_sortDirection == FieldSortDirection.eSortForward)
            {
                // Forward puts segments without a triggered alert first: x false and y true gives
                // -1.
                if (x.Segment.TriggeredEmailAlert == false)
                {
                    return -1;
                }
                return 1;
            }

            // Reverse puts segments that triggered an alert first.
            if (x.Segment.TriggeredEmailAlert == true)
            {
                return -1;
            }
            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_PendingDownload Class
    /// <summary>
    /// Sorts VideoSegments Pending Download.
    /// </summary>
    internal class VideoSegmentComparer_PendingDownload : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_PendingDownload(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }
        }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            //See http://msdn.microsoft.com/en-us/library/system.icomparable.compareto%28v=vs.80%29.aspx for these return values
            if (x.Segment.PendingDownload == y.Segment.PendingDownload)
            {
                // Matching pending-download flags tie in both directions.
                return 0;
            }

            //X is positive, so return 1 or -1 depending on sort direction.
            if (m_sortDirection == FieldSortDirection.eSortForward)
            {
                // Forward puts segments not pending download first: x false and y true gives -1.
                if (x.Segment.PendingDownload == false)
                {
                    return -1;
                }
                return 1;
            }

            // Reverse puts pending segments first: x true and y false gives -1.
            if (x.Segment.PendingDownload == true)
            {
                return -1;
            }
            return 1;
        }
        #endregion
    }
    #endregion
    #region VideoSegmentComparer_CameraName Class
    /// <summary>
    /// Sorts VideoSegments by their camera name.
    /// </summary>
    internal class VideoSegmentComparer_CameraName : System.Collections.Generic.IComparer<VideoSegmentWithCamera>
    {
        FieldSortDirection m_sortDirection = FieldSortDirection.eSortForward;

        #region Ctor
        public VideoSegmentComparer_CameraName(Nullable<FieldSortDirection> sortDirection)
        {
            if (sortDirection.HasValue)
            {
                m_sortDirection = sortDirection.Value;
            }

       }
        #endregion

        #region IComparer<VideoSegment> Members
        public int Compare(VideoSegmentWithCamera x, VideoSegmentWithCamera y)
        {
            // Stays 0 only if the two chosen display strings compare equal.
            int compareVal = 0;
            // A null or empty assigned name counts as unnamed; that camera is then compared by a
            // name built from its camera number.
            bool xNameIsEmpty = string.IsNullOrEmpty(x.Camera.strAssignedName);
            bool yNameIsEmpty = string.IsNullOrEmpty(y.Camera.strAssignedName);

            // When both cameras have assigned names, those names are compared with the
            // culture-sensitive string.Compare overload.
            if (xNameIsEmpty == false && yNameIsEmpty == false)
            {
                compareVal = string.Compare(x.Camera.strAssignedName, y.Camera.strAssignedName);
            }
            else if (xNameIsEmpty == false)
            {
                // Only y lacks a name, so y's camera number is formatted with the
                // CameraNameFromNumber pattern in the current culture and compared as text against
                // x's assigned name.
                string str = string.Format(CultureInfo.CurrentCulture, VideoSearchHandler.CameraNameFromNumber, y.Camera.s8CameraNumber);
                compareVal = string.Compare(x.Camera.strAssignedName, str);
            }
            else if (yNameIsEmpty == false)
            {
                // Only x lacks a name; this mirrors the previous branch with the roles swapped,
                // keeping x on the left of the comparison.
                string str = string.Format(CultureInfo.CurrentCulture, VideoSearchHandler.CameraNameFromNumber, x.Camera.s8CameraNumber);
                compareVal = string.Compare(str, y.Camera.strAssignedName);
            }
            else
            {
                // Neither camera has a name, so both numbers are formatted with the same pattern
                // and compared as text, not as numbers.
                string xStr = string.Format(CultureInfo.CurrentCulture, VideoSearchHandler.CameraNameFromNumber, x.Camera.s8CameraNumber);
                string yStr = string.Format(CultureInfo.CurrentCulture, VideoSearchHandler.CameraNameFromNumber, y.Camera.s8CameraNumber);
                compareVal = string.Compare(xStr, yStr);
            }

            // Unlike the other comparers, the raw string.Compare result is negated and returned as
            // is, not reduced to -1 or 1; callers should rely only on its sign.
            if (m_sortDirection == FieldSortDirection.eSortReverse)
            {
                compareVal *= -1;
            }

            return compareVal;
        }
        #endregion
    }
    #endregion
}
