using System.Collections.Generic;
using System.ComponentModel;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// Camera collection interface used on settings pages with list-based camera data.
    /// </summary>
    /// <typeparam name="T">Template parameter for specific CamereInfo derived type.</typeparam>
    public interface ICameraCollection<T> : ICollection<T> where T : CameraInfo
    {
        /// <summary>
        /// Raised so bound settings pages can refresh when items change.
        /// </summary>
        event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Indexed access on top of ICollection, which has none of its own.
        /// </summary>
        T this[int index] { get; set; }
    }
}
