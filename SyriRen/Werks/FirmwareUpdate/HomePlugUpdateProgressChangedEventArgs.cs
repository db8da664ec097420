/*
 * Progress data for one HomePlug update run: the base class carries the percentage and user state,
 * and the two added properties give the one-based number of the device being updated and the total
 * device count.
 */
using System.ComponentModel;

namespace SyriRen.Werks.FirmwareUpdate
{
    public class HomePlugUpdateProgressChangedEventArgs : ProgressChangedEventArgs
    {
        #region Constructors

        public HomePlugUpdateProgressChangedEventArgs(int deviceUpdating, int devicesToUpdate, int progressPercentage, 
                                                      object userState)
            : base (progressPercentage, userState)
        {
            DeviceUpdating = deviceUpdating;
            DevicesToUpdate = devicesToUpdate;
        }
        #endregion Constructors

        #region Properties
        public int DeviceUpdating { get; set; }
        public int DevicesToUpdate { get; set; }

        #endregion Properties
    }
}
