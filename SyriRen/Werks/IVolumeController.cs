namespace SyriRen.Werks
{
    using System;

    /// <summary>
    /// The playback volume control.
    /// </summary>
    public interface IVolumeController
    {
        event EventHandler VolumeChanged;

        float Volume { get; set; }
    }
}
