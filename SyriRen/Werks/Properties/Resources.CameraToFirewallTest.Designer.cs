namespace SyriRen.Werks.Properties {
    internal partial class Resources {
        
        internal static string CameraFriendlyName_Indoor {
            get {
                return ResourceManager.GetString("CameraFriendlyName_Indoor", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_IndoorPoE {
            get {
                return ResourceManager.GetString("CameraFriendlyName_IndoorPoE", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_Outdoor {
            get {
                return ResourceManager.GetString("CameraFriendlyName_Outdoor", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_Spy {
            get {
                return ResourceManager.GetString("CameraFriendlyName_Spy", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_WasatchIndoor {
            get {
                return ResourceManager.GetString("CameraFriendlyName_WasatchIndoor", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_WasatchIndoorNightVision {
            get {
                return ResourceManager.GetString("CameraFriendlyName_WasatchIndoorNightVision", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_WasatchOutdoor {
            get {
                return ResourceManager.GetString("CameraFriendlyName_WasatchOutdoor", resourceCulture);
            }
        }
        
        internal static string CameraFriendlyName_WasatchUnknown {
            get {
                return ResourceManager.GetString("CameraFriendlyName_WasatchUnknown", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap CameraIndoor {
            get {
                object obj = ResourceManager.GetObject("CameraIndoor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CameraNetworkIinfoForm_NA_NotApplicable {
            get {
                return ResourceManager.GetString("CameraNetworkIinfoForm_NA_NotApplicable", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap CameraOffline {
            get {
                object obj = ResourceManager.GetObject("CameraOffline", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CameraOutdoor {
            get {
                object obj = ResourceManager.GetObject("CameraOutdoor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CannotHideCommandCenter {
            get {
                return ResourceManager.GetString("CannotHideCommandCenter", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Check {
            get {
                object obj = ResourceManager.GetObject("Check", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CheckSuccess {
            get {
                object obj = ResourceManager.GetObject("CheckSuccess", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        internal static string CommandCenterCaption {
            get {
                return ResourceManager.GetString("CommandCenterCaption", resourceCulture);
            }
        }
        
        internal static string CommandCenterExitWarningTitle {
            get {
                return ResourceManager.GetString("CommandCenterExitWarningTitle", resourceCulture);
            }
        }
        
        internal static string Converter_FinishedMigrating {
            get {
                return ResourceManager.GetString("Converter_FinishedMigrating", resourceCulture);
            }
        }
        
        internal static string Converter_MigratingActiveCameras {
            get {
                return ResourceManager.GetString("Converter_MigratingActiveCameras", resourceCulture);
            }
        }
        
        internal static string Converter_MigratingInactiveCameras {
            get {
                return ResourceManager.GetString("Converter_MigratingInactiveCameras", resourceCulture);
            }
        }
        
        internal static string Converter_MigratingPreparing {
            get {
                return ResourceManager.GetString("Converter_MigratingPreparing", resourceCulture);
            }
        }
        
        internal static string Converter_ProcessingVideoFiles {
            get {
                return ResourceManager.GetString("Converter_ProcessingVideoFiles", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Copy_16x16 {
            get {
                object obj = ResourceManager.GetObject("Copy_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string CreateEventLog {
            get {
                return ResourceManager.GetString("CreateEventLog", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Delete_16x16 {
            get {
                object obj = ResourceManager.GetObject("Delete_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DisableCamerasForm_Cam01_Format {
            get {
                return ResourceManager.GetString("DisableCamerasForm_Cam01_Format", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap DiskErrorOverlay {
            get {
                object obj = ResourceManager.GetObject("DiskErrorOverlay", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap DiskErrorOverlayForSettingsButton {
            get {
                object obj = ResourceManager.GetObject("DiskErrorOverlayForSettingsButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DiskUsageForm_ALargeNumberOfYourOldestVideoFilesMustBeDeleted {
            get {
                return ResourceManager.GetString("DiskUsageForm_ALargeNumberOfYourOldestVideoFilesMustBeDeleted", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Activate {
            get {
                return ResourceManager.GetString("DiskUsageForm_Activate", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_ActivateToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_ActivateToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_ActiveCameras {
            get {
                return ResourceManager.GetString("DiskUsageForm_ActiveCameras", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_AmountToDelete_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_AmountToDelete_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_CamerasOverlapUnableToMerge {
            get {
                return ResourceManager.GetString("DiskUsageForm_CamerasOverlapUnableToMerge", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_CurrentUsage_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_CurrentUsage_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Delete {
            get {
                return ResourceManager.GetString("DiskUsageForm_Delete", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_DeleteToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_DeleteToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Delete_All {
            get {
                return ResourceManager.GetString("DiskUsageForm_Delete_All", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Delete_All_ToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_Delete_All_ToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Delete_OnlyUnprotected {
            get {
                return ResourceManager.GetString("DiskUsageForm_Delete_OnlyUnprotected", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Delete_OnlyUnprotected_ToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_Delete_OnlyUnprotected_ToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_DeletingOldestVideoFilesToMeetYourNewQuota {
            get {
                return ResourceManager.GetString("DiskUsageForm_DeletingOldestVideoFilesToMeetYourNewQuota", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_DiskQuota_MinAllowed {
            get {
                return ResourceManager.GetString("DiskUsageForm_DiskQuota_MinAllowed", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_DiskUsage {
            get {
                return ResourceManager.GetString("DiskUsageForm_DiskUsage", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_DoYouWantCommandCenterToImmediatelyDeleteYourOldestVideoFiles {
            get {
                return ResourceManager.GetString("DiskUsageForm_DoYouWantCommandCenterToImmediatelyDeleteYourOldestVideoFiles", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_InactiveCameras {
            get {
                return ResourceManager.GetString("DiskUsageForm_InactiveCameras", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_InsufficientFreeSpaceOnDrive0_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_InsufficientFreeSpaceOnDrive0_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_InvalidVideoPath {
            get {
                return ResourceManager.GetString("DiskUsageForm_InvalidVideoPath", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Merge {
            get {
                return ResourceManager.GetString("DiskUsageForm_Merge", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_MergeToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_MergeToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_MoveExistingFilesQuestion {
            get {
                return ResourceManager.GetString("DiskUsageForm_MoveExistingFilesQuestion", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_NewQuota_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_NewQuota_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_NoVideoSegments {
            get {
                return ResourceManager.GetString("DiskUsageForm_NoVideoSegments", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_NotEnoughFreeSpaceOnNewDriveToMoveFiles {
            get {
                return ResourceManager.GetString("DiskUsageForm_NotEnoughFreeSpaceOnNewDriveToMoveFiles", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_OfferToSetQuotaToMaxValue {
            get {
                return ResourceManager.GetString("DiskUsageForm_OfferToSetQuotaToMaxValue", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_OfferToSetQuotaToMinValue {
            get {
                return ResourceManager.GetString("DiskUsageForm_OfferToSetQuotaToMinValue", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_OperationCancelled {
            get {
                return ResourceManager.GetString("DiskUsageForm_OperationCancelled", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_PctOfTotalDiskSpace_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_PctOfTotalDiskSpace_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_PercentOfMax_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_PercentOfMax_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Rebuild {
            get {
                return ResourceManager.GetString("DiskUsageForm_Rebuild", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Rebuild_ToolTip {
            get {
                return ResourceManager.GetString("DiskUsageForm_Rebuild_ToolTip", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_RebuildingVideoLists {
            get {
                return ResourceManager.GetString("DiskUsageForm_RebuildingVideoLists", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_TheValueYouEnteredForTheDiskQuotaWasNotValid {
            get {
                return ResourceManager.GetString("DiskUsageForm_TheValueYouEnteredForTheDiskQuotaWasNotValid", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_TheValueYouEnteredIsNotValidPleaseEnterAValidValue {
            get {
                return ResourceManager.GetString("DiskUsageForm_TheValueYouEnteredIsNotValidPleaseEnterAValidValue", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Totals {
            get {
                return ResourceManager.GetString("DiskUsageForm_Totals", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_Unknown {
            get {
                return ResourceManager.GetString("DiskUsageForm_Unknown", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_ValueMB_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_ValueMB_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_XofYMBFreeSpace_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_XofYMBFreeSpace_Format", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_YouHaveCancelledMovingYourVideoFilesBeforeTheOperationWasCompleted {
            get {
                return ResourceManager.GetString("DiskUsageForm_YouHaveCancelledMovingYourVideoFilesBeforeTheOperationWasCompleted", resourceCulture);
            }
        }
        
        internal static string DiskUsageForm_YourSyriRenVideoPathOf0CouldNotBeFound_Format {
            get {
                return ResourceManager.GetString("DiskUsageForm_YourSyriRenVideoPathOf0CouldNotBeFound_Format", resourceCulture);
            }
        }
        
        internal static string DoNotShowAgainDialog_AutoCloseIn0Sec {
            get {
                return ResourceManager.GetString("DoNotShowAgainDialog_AutoCloseIn0Sec", resourceCulture);
            }
        }
        
        internal static string EditAccountConfirmation_User_Name_Details {
            get {
                return ResourceManager.GetString("EditAccountConfirmation_User_Name_Details", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Edit_16x16 {
            get {
                object obj = ResourceManager.GetObject("Edit_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string EmailAlerts_ErrorNoAccount {
            get {
                return ResourceManager.GetString("EmailAlerts_ErrorNoAccount", resourceCulture);
            }
        }
        
        internal static string EmailAlerts_ErrorNoInternet {
            get {
                return ResourceManager.GetString("EmailAlerts_ErrorNoInternet", resourceCulture);
            }
        }
        
        internal static string EmailConfiguration_AddressIsAlreadyEntered {
            get {
                return ResourceManager.GetString("EmailConfiguration_AddressIsAlreadyEntered", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Error_16x16 {
            get {
                object obj = ResourceManager.GetObject("Error_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string EventArmEarlyCountdown {
            get {
                return ResourceManager.GetString("EventArmEarlyCountdown", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Expander_Collapsed {
            get {
                object obj = ResourceManager.GetObject("Expander_Collapsed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Expander_Expanded {
            get {
                object obj = ResourceManager.GetObject("Expander_Expanded", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string FirewallTest_DisplayResult_ListHeading1 {
            get {
                return ResourceManager.GetString("FirewallTest_DisplayResult_ListHeading1", resourceCulture);
            }
        }
        
        internal static string FirewallTest_DisplayResult_ListHeading2 {
            get {
                return ResourceManager.GetString("FirewallTest_DisplayResult_ListHeading2", resourceCulture);
            }
        }
        
        internal static string FirewallTest_DisplayResult_ListHeading3 {
            get {
                return ResourceManager.GetString("FirewallTest_DisplayResult_ListHeading3", resourceCulture);
            }
        }
    }
}
