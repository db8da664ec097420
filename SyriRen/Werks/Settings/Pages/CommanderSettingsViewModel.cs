/*
 * View model that declares no members beyond those of NullViewModel.
 */
namespace SyriRen.Werks.Settings.Pages {
    class CommanderSettingsViewModel : NullViewModel {
    }
}
