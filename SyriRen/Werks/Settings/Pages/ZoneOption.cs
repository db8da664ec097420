/*
 * Zone choice: the full sensor or a user-defined area.
 */
namespace SyriRen.Werks.Settings.Pages
{
    internal enum ZoneOption
    {
        FullSensor,
        UserDefined
    }
}
