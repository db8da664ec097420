/*
 * Numeric device type identifiers; the values are sparse and out of declaration order, so an int
 * cast from outside data may match no member.
 */
namespace SyriRen.Werks
{
    public enum FirmwareDeviceType
    {
        HomePlugAv6x00 = 0x1770,
        UnknownDevice = 0,
        WasatchIndoorCamera = 0x10,
        WasatchIndoorNightVisionCamera = 0x12,
        WasatchOutdoorCamera = 0x11,
        WasatchUnknown = 14,
        Wasatch700x = 15,
        SyriRenDayNightCamera = 5,
        SyriRenDayNightPoECamera = 6,
        SyriRenOutdoorCamera = 2,
        SyriRenSpyCamera = 3,
        SyriRenStandardCamera = 1,
        SyriRenStandardPoECamera = 4
    }
}
