using System;

namespace SyriRen.Werks
{
    /// <summary>
    /// Selects the grid layout of the camera images.
    /// </summary>
    public interface IImagesLayoutController
    {
        /// <summary>Occurs when the grid type has changed.</summary>
        event EventHandler<WindowsLayoutChangedEventArgs> ImageLayoutChanged;

        /// <summary>Type of image grid layout to use when drawing each camera image.</summary>
        ImageLayoutStyle ImageLayout { get; set; }
    }
}
