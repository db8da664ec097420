using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Device facts read straight from a Wasatch camera.
    /// </summary>
    public static class DeviceInfoExtensions
    {
        public static FirmwareDeviceType LookupFirmwareDeviceType(this IMeldeToCamera wasatchCamera)
        {
            return FirmwareDeviceTypeUtil.LookupFirmwareDeviceType(wasatchCamera);
        }
    }
}
