/*
 * Tracks audio disclaimer acceptance and whether audio may be enabled.
 */
namespace SyriRen.Werks.Settings
{
    public interface IAudioDisclaimer
    {
        bool Accepted { get; set; }
        bool CanEnableAudio();
    }
}
