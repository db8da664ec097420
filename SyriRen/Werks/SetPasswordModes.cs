namespace SyriRen.Werks
{
    /// <summary>
    /// What CPassword does with a new password: send it to the devices still on the default
    /// password, or open or close the search for such devices.
    /// </summary>
    public enum SetPasswordModes
    {
        SetOnlyDefaultPasswordDevices,
        BeginDefaultPasswordDeviceSearch,
        EndDefaultPasswordDeviceSearch
    }
}
