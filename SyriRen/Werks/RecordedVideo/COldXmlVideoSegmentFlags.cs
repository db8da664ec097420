/*
 * Holds a raw uint of recorded-segment flags and exposes single bits as bool properties that set
 * or clear them in place. The constructor casts the value to the private SegmentFlags enum without
 * validation. Bits outside the accessed ones, including the low four state bits, are preserved by
 * every setter.
 */
using System;
using System.Xml.Serialization;

namespace SyriRen.Werks.RecordedVideo
{
    internal class COldXmlVideoSegmentFlags
    {
        /// <summary>
        /// This is the only storage for the flags, and no member returns the whole value.
        /// </summary>
        private SegmentFlags m_flags;

        [Flags]
        private enum SegmentFlags : uint
        {
            /// <summary>
            /// The low four bits hold one state value (1, 2 or 3 under StateMask) rather than
            /// independent flags. No property reads or writes them.
            /// </summary>
            StateMask = 0xF, // Total of 4 possible states
            StateOffset = 0,
            StateIdle = 1,
            StateRecording = 2,
            StateCompleted = 3,
            Active = 0x10, // Not currently used
            RemoveFromListView = 0x20, // Remove from listview if display selected
            Protected = 0x40, // Must be flag 0x40 for BRARENIA compatibility
            DisplayAltSegmentColor = 0x80,
            TriggeredEmailAlert = 0x100,
            HasThumbnail = 0x200,
            UploadedOnline = 0x400, // Whether this segment has been previously uploaded online.
        }

        public COldXmlVideoSegmentFlags(uint flags)
        {
            // Undefined bits survive the cast unchanged.
            m_flags = (SegmentFlags) flags;
        }

        public bool bProtected
        {
            // For example, flags 0x41 give true, because 0x41 & 0x40 equals 0x40.
            get { return (m_flags & SegmentFlags.Protected) == SegmentFlags.Protected; }
            set
            {
                // Setting ORs the bit in. Clearing ANDs with its complement, so clearing Protected
                // on 0x41 leaves 0x01.
                if (value)
                    m_flags |= SegmentFlags.Protected;
                else
                    m_flags &= unchecked((SegmentFlags) ~SegmentFlags.Protected);
            }
        }

        public bool bDisplayAltSegmentColor
        {
            get { return (m_flags & SegmentFlags.DisplayAltSegmentColor) == SegmentFlags.DisplayAltSegmentColor; }
            set
            {
                if (value)
                    m_flags |= SegmentFlags.DisplayAltSegmentColor;
                else
                    m_flags &= unchecked((SegmentFlags) ~SegmentFlags.DisplayAltSegmentColor);
            }
        }

        public bool bTriggeredEmailAlert
        {
            get { return (m_flags & SegmentFlags.TriggeredEmailAlert) == SegmentFlags.TriggeredEmailAlert; }
            set
            {
                if (value)
                    m_flags |= SegmentFlags.TriggeredEmailAlert;
                else
                    m_flags &= unchecked((SegmentFlags) ~SegmentFlags.TriggeredEmailAlert);
            }
        }

        public bool bHasThumbnail
        {
            get { return (m_flags & SegmentFlags.HasThumbnail) == SegmentFlags.HasThumbnail; }
            set
            {
                if (value)
                    m_flags |= SegmentFlags.HasThumbnail;
                else
                    m_flags &= unchecked((SegmentFlags) ~SegmentFlags.HasThumbnail);
            }
        }

        public bool bUploadedOnline
        {
            get { return (m_flags & SegmentFlags.UploadedOnline) == SegmentFlags.UploadedOnline; }
            set
            {
                if (value)
                    m_flags |= SegmentFlags.UploadedOnline;
                else
                    m_flags &= unchecked((SegmentFlags) ~SegmentFlags.UploadedOnline);
            }
        }
    }
}
