using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The model of the page that names the cameras found and turns their audio on or off.
    /// </summary>
    public interface ICameraNames : ITaskRunner
    {
        BindingList<CameraNames.CameraData> Cameras { get; }

        bool TryCommit();
        bool IsAudioEnabled();
        void ResetAudio();
    }
}
