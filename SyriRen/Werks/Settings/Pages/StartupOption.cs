/*
 * Window states the application can start in: normal, fullscreen or hidden.
 */
namespace SyriRen.Werks.Settings.Pages
{
    internal enum StartupOption
    {
        Normal,
        Fullscreen,
        Hidden
    }
}
