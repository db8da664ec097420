namespace SyriRen.Werks
{
    /// <summary>
    /// Defines the members of a class that can provide a User Interface for the user
    /// to selet the current operating mode of the DVSS
    /// </summary>
    public interface IDvssController : IDvssUIController
    {
        /// <summary>
        /// Occurs prior to the mode being changed that allows for
        /// any appropriate work to be done to prepare for the mode
        /// change and allows for the operation to be canceled
        /// </summary>
        event CMainForm.ModeChangeEvent_Phase1 OnDvssModeChanged_Phase1;

        /// <summary>
        /// Occurs after the mode has been changed, so that state
        /// dependent work can be done.
        /// </summary>
        event CMainForm.ModeChangeEvent_Phase2 OnDvssModeChanged_Phase2;

        /// <summary>
        /// Gets or sets a value indicating whether DVSS is to request that the camera stream resolution
        /// is adjusted to match the window size.
        /// </summary>
        /// <value>
        /// <c>true</c> if the camera stream resolution 
        /// can be adjusted to match the shown window size; otherwise, <c>false</c>.
        /// </value>
        bool AdjustStreamResolution { get; set; }
    }
}
