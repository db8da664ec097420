/*
 * Creates ISettingsView instances, so consumers need not depend on a concrete form.
 */
namespace SyriRen.Werks.Settings
{
    public interface ISettingsViewFactory
    {
        ISettingsView CreateView();
    }
}
