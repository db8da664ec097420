/*
 * Identifiers of settings pages, with a delegate type that picks the start page together with an
 * sbyte camera number.
 */
namespace SyriRen.Werks.Settings
{
    public delegate void SetStartPageType(SettingsPageId page, sbyte cameraNumber);

    public enum SettingsPageId
    {
        Current,
        AddFind,
        Alerts,
        Camera,
        ComputerStorage,
        CameraStorage,
        Online,
        Motion,
        PowerlineDiagnostics,
        BandwidthDiagnostics,
        Updates,
    }
}
