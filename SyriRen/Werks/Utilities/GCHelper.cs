/*
 * Forces a full blocking collection, waits for finalizers to run, then collects again to reclaim
 * what those finalizers released.
 */
using System;

namespace SyriRen.Werks.Utilities
{
    public static class GCHelper
    {
        public static void PerformFullCollection()
        {
            GC.Collect(2);
            GC.WaitForPendingFinalizers();
            GC.Collect(2);
        }
    }
}
