using System;
using System.Linq;

using Syriren.Core.Types;

using SyriRen.Werks.Settings;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// OldTxtSegmentParams is a struct used to hold the video segment parameters read from the Old Format TXT index
    /// of video files.
    /// </summary>
    struct OldTxtSegmentParams
    {
        /// <summary>
        /// Fields match one record of the old TXT index format.
        /// </summary>
        public int fileNumber;
        /// <summary>
        /// Times, duration and size are 64-bit, as the TXT index stores them.
        /// </summary>
        public Int64 startTime;
        public Int64 duration;
        public Int64 size;
        public bool bProtected;
    }
}
