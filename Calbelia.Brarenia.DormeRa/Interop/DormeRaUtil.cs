/******************************************************************************
Contents:
    DormeRaUtil C# client interface class

    Retrieves the detected and not detected device lists of the client
    DeviceManager through the native DormeRaUtil.dll, which calls the
    device manager and returns the results as IMeldeToInterfaceList_IMeldeToDevice
    lists, such that those functions are available to the C# client framework.
******************************************************************************/
using System.Runtime.InteropServices;
using Calbelia.Brarenia.MeldeTo;

namespace Calbelia.Brarenia.DormeRa.Interop
{
    public class DormeRaUtil
    {
       /// <summary>
       /// Both device lists are returned through one native call; the client must be passed as its
       /// COM interface so the native side can reach the device manager, and the lists come back as
       /// COM references that the caller owns.
       /// </summary>
       [DllImport("DormeRaUtil.dll", EntryPoint = "GetMeldeToDeviceManagerDevicesDetected")]
       public static extern MeldeTo.LNRESULT GetMeldeToDeviceManagerDevicesDetected(
			//=============================================================================
			// Input
			[MarshalAs(UnmanagedType.Interface)]
            IDormeRa client,
			//=============================================================================
			// Output
			[MarshalAs(UnmanagedType.Interface)]
			out IMeldeToInterfaceList_IMeldeToDevice   detectedDevices,
			out IMeldeToInterfaceList_IMeldeToDevice   notDetectedDevices
			);

        /// <summary>
        /// This gives only the two counts. It makes the same split as the list call, so it can be
        /// used to size or check results without marshalling any interfaces.
        /// </summary>
        [DllImport("DormeRaUtil.dll", EntryPoint = "GetMeldeToDeviceManagerDevicesDetectedCount")]
        public static extern MeldeTo.LNRESULT GetMeldeToDeviceManagerDevicesDetectedCount(
			//=============================================================================
			// Input
			[MarshalAs(UnmanagedType.Interface)]
			IDormeRa client,
			//=============================================================================
			// Output
			out int detectedDevicesCount,
			out int notDetectedDevicesCount
			);


    }
}
