/*
 * A window showing one camera image. It links to its camera, keeps a tiled size and position, can
 * freeze the image, toggle full view and be selected or force-hidden, and exposes its Control and
 * a native handle.
 */
namespace SyriRen.Werks
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using SyriRen.Logging;

    public interface IImageWindow : IPersistentStateController
    {
        void ClearWindowState();
        void UpdateWindowState();
        void FreezeImage(bool value);
        void ToggleFullView();

        ICamera MyCamera { get; set; }
        Size TiledSize { get; set; }
        Point TiledLocation { get; set; }
        sbyte s8WindowIndex { get; }
        bool bIsFullViewWindow { get; set; }
        bool IsSelected { get; set; }
        bool ForceHidden { get; set; }
        Size WindowSize { get; }
        Control Control { get; }
        object Tag { get; set; }
        IntPtr Handle_FromAnyThread { get; }
    }
}
