namespace SyriRen.Werks
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The camera image windows as the image windows, the tray and the PTZ panel see them.
    /// </summary>
    public interface IWindowManager
    {
        WindowLayoutMode ActiveWindowLayoutMode { get; set; }
        ImageLayoutStyle ActiveLayoutStyleEnum { get; set; }
        bool IsVideoWindowAreaVisible { get; }
        Control ContainerWindow { get; }
        IImageWindow FullViewWindow { get; set; }
        sbyte SelectedCameraNumber { get; }

        bool IsFullViewActivated();
        bool IsFullViewWindow(IImageWindow window);
        bool IsLayoutFrozen();
        Rectangle CalculateFullViewWindowBounds();
        void ToggleFullView(IImageWindow window);
        void SelectWindow(sbyte cameraNumber);
        void SelectWindow(sbyte cameraNumber, bool changeLayoutIfNecessary);
        IImageWindow WindowIndex2Window(int s8WinIndex);
    }
}
