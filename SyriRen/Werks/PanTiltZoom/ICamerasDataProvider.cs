namespace SyriRen.Werks.PanTiltZoom
{
    using System.ComponentModel;
    using SyriRen.Werks.Settings;

    /// <summary>
    /// Supplies the list of cameras a view binds to.
    /// </summary>
    public interface ICamerasDataProvider<T> where T : CameraInfo
    {
        BindingList<T> Cameras { get; }
    }
}
