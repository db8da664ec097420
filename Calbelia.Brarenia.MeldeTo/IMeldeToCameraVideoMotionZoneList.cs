using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// The first members repeat IMeldeToInterfaceList_IMeldeToCameraVideoMotionZone in the same
    /// order; the zone factory follows.
    /// </summary>
    [ComImport, ComVisible(false), Guid("15D5CD7A-44BA-491d-89F4-00AA7670828B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToCameraVideoMotionZoneList
    {
        Int32 Count { get; }
        IMeldeToCameraVideoMotionZone this[Int32 index] { get; set; }
        void Add(IMeldeToCameraVideoMotionZone interfacePointer);
        void AddList(IMeldeToInterfaceList_IMeldeToCameraVideoMotionZone list);
        void Insert(Int32 index, IMeldeToCameraVideoMotionZone interfacePointer);
        void Remove(IMeldeToCameraVideoMotionZone interfacePointer);
        void RemoveAt(Int32 index);
        void Clear();

        /// <summary>
        /// Makes a zone but does not add it to the list.
        /// </summary>
        IMeldeToCameraVideoMotionZone CreateNewRectangleMotionZone(MeldeToRectangle rectangle);
    }
}
