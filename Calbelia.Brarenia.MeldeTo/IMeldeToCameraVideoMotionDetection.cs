using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Zones are read and written as a whole list; a list from CreateNewMotionZoneList takes effect
    /// only when it is assigned to MotionZones.
    /// </summary>
    [ComImport, ComVisible(false), Guid("CB014F2D-2C2A-4cea-94A6-7DFA06C8EF56"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoMotionDetection
    {
        Int32 OverallMotionSensitivity { get; set; }
        Int32 MotionZoneMaxCount { get; }
        MeldeToRectangle MotionZoneFullExtent { get; }
        IMeldeToCameraVideoMotionZoneList MotionZones { get; set; }

        IMeldeToCameraVideoMotionZoneList CreateNewMotionZoneList();
        /// <summary>
        /// Goes back to a single zone covering MotionZoneFullExtent.
        /// </summary>
        void ResetMotionZones();
    }
}
