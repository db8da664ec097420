/*
 * Declares the COM members every device exposes: identity, network address, product and version
 * data with release dates, the editable name, description and location, and the enabled and
 * detected flags. Only those three texts and DeviceEnabled have setters. Slots follow declaration
 * order, so a change here must be made at the same place in each interface that repeats the list.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// The members every device has. IMeldeToCamera and the camera interfaces repeat them first, in
    /// this order.
    /// </summary>
    [ComImport, ComVisible(false), Guid("30EB53CD-0E19-43cf-811C-89979F8A86EE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToDevice
    {
        String DeviceUniqueId { get; }
        String DevicePrimaryNetworkAddress { get; }
        String DeviceName { get; set; }
        String DeviceType { get; }
        String DeviceProductId { get; }
        String DeviceProductName(String uiCulture);
        String DeviceSoftwareVersion { get; }
        CALENDAR_TIME DeviceSoftwareVersionReleaseDate { get; }
        String DeviceHardwareVersion { get; }
        CALENDAR_TIME DeviceHardwareVersionReleaseDate { get; }
        String DeviceDescription { get; set; }
        String DeviceLocation { get; set; }
        Boolean DeviceEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        Boolean DeviceDetected { [return: MarshalAs(UnmanagedType.U1)] get; }
    }
}
