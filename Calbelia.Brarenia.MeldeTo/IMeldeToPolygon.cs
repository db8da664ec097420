using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for a polygon.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("2A1EBE24-281D-4e63-AF0C-1F2C9DC34F10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToPolygon
    {
        /// <summary>
        /// Points
        /// </summary>
        IMeldeToStructList_MeldeToPoint Points
        {
            // These are the vertices as a struct list. PointsString gives the same polygon as
            // text.
            get;
        }

        /// <summary>
        /// PointsString
        /// </summary>
        string PointsString
        {
            get;
        }

        /// <summary>
        /// Bounds
        /// </summary>
        MeldeToRectangle Bounds
        {
            // The bounding rectangle, which gives a quick test before IntersectsRectangle or
            // IntersectsPolygon.
            get;
        }

        /// <summary>
        /// Clone the polygon.
        /// </summary>
        /// <returns>Cloned polygon.</returns>
        IMeldeToPolygon Clone();

        /// <summary>
        /// Returns true if polygon is a rectangle.
        /// </summary>
        /// <returns>true if polygon is a rectangle.</returns>
        [PreserveSig]
        [return : MarshalAs(UnmanagedType.U1)]
        bool IsRectangle();

        /// <summary>
        /// Returns true if polygon is a rectangle equivalent to given one.
        /// </summary>
        /// <param name="rectangle">A MeldeToRectangle structure</param>
        /// <returns>true if equivalent.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        bool EquivalentToRectangle(
            MeldeToRectangle rectangle);

        /// <summary>
        /// Determine if a polygon intersects a rectangle.
        /// </summary>
        /// <param name="rectangle">Rectangle to check against for intersection.</param>
        /// <returns>true if intersects.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IntersectsRectangle(
            MeldeToRectangle rectangle);

        /// <summary>
        /// Returns true if polygon is equivalent to the given one.
        /// </summary>
        /// <param name="polygon">The other polygon to compare to.</param>
        /// <returns>true if same.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        bool EquivalentToPolygon(
            IMeldeToPolygon polygon);

        /// <summary>
        /// Determine if a polygon intersects another polygon.
        /// </summary>
        /// <param name="polygon">The other polygon to check for intersection.</param>
        /// <returns>true if polygons intersect.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IntersectsPolygon(
            IMeldeToPolygon polygon);
    }
}
