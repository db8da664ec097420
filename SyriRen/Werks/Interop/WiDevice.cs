namespace SyriRen.Werks.Interop
{
    /// <summary>
    /// One slot of the UPnP device pool; a slot whose DeviceUDN is null is free.
    /// </summary>
    public struct WiDevice
    {
        public string DeviceUDN;
        public string DeviceFriendlyName;
        public string DeviceIP;
        public string DeviceType;
    }
}
