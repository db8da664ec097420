using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using SyriRen.Logging;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Helper functions for using c# in an unsafe world
    /// </summary>
    internal class InteropHelpers
    {
        ///<summary>converts an unmanaged byte array to an instance of the type passed in.
        /// Not pretty but it works.
        ///Raw data (array of bytes) -> unsafe pointer -> unmanaged type.
        ///</summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public static object RawDataToObject(ILog log, ref byte[] rawData, Type overlayType)
        {
            // A null array or type gives null rather than an exception, so callers must treat null
            // as "could not convert" in every case.
            if (rawData == null || overlayType == null) return null;

            object returnValue = null;

            //create a pinned handle to our byte array
            var pinnedHandle
                = GCHandle.Alloc(rawData, GCHandleType.Pinned);
            // Pinning keeps the garbage collector from moving the array while PtrToStructure reads
            // from its address.
            try
            {
                //get the address of the pinned array
                IntPtr unmanagedBytes = pinnedHandle.AddrOfPinnedObject();
                returnValue = Marshal.PtrToStructure
                    (unmanagedBytes,
                        overlayType);
            }
            catch (Exception e)
            {
                // Conversion failures are swallowed; the result stays null and is only logged when
                // a log is supplied.
                if (log != null)
                {
                    log.Write(LogLevel.Alert,
                        string.Format(CultureInfo.InvariantCulture,
                        "{0}, exception occured trying to convert to {1}: {2}",
                        MethodBase.GetCurrentMethod().Name,
                        overlayType.FullName, e));
                }
            }
            finally
            {
                // The handle is freed on every path, otherwise the array would stay pinned for the
                // life of the process.
                pinnedHandle.Free();
            }
            return returnValue;
        }
    }
}
