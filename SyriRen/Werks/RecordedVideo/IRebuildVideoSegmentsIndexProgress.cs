/*
 * Progress callbacks for rebuilding the segments index from files: one begin/end pair for the
 * whole run, one pair per camera, and per-day file counts between them.
 */
using System;

using SyriRen.Werks.Settings;

namespace SyriRen.Werks.RecordedVideo
{
    public interface IRebuildVideoSegmentsIndexProgress
    {
        void OnBeginRebuild(ref bool cancel);
        void OnDiscoveredCamerasToRebuild(int activeCameraCount, int inactiveCameraCount, ref bool cancel);
        void OnEndRebuild();
        void OnBeginCameraRebuild(CCamera camera, DateTime startTimeMinInclusive, DateTime startTimeMaxInclusive, ref bool cancel);
        void OnCameraFilesForDayProcessed(CCamera camera, DateTime dayDate, int filesForDay);
        void OnEndCameraRebuild(CCamera camera);
    }
}
