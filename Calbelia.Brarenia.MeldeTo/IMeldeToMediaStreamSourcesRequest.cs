using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToMediaStreamSourcesRequest.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("7688A2E6-0FB8-4fb2-B3D2-04C72B6C2F92")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaStreamSourcesRequest
    {
        /// <summary>
        /// The getter is the first slot after the IUnknown methods, so it must stay ahead of
        /// Interval.
        /// </summary>
        MediaStreamFunction StreamFunction
        {
            get;
        }

        /// <summary>
        /// Get the interval to use, if any (applies to StreamFunction.Ingest).
        /// </summary>
        int Interval
        {
            // Interval is only meaningful when StreamFunction is Ingest.
            get;
        }
    }
}
