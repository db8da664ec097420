namespace SyriRen.Werks.Properties {
    internal partial class Resources {
        
        internal static string OverloadManagementForm_LinkLabelText_0_ChangeCameraResolutionFromVGAToQVGA {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_0_ChangeCameraResolutionFromVGAToQVGA", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_1_UseBackgroundModeForCommandCenter {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_1_UseBackgroundModeForCommandCenter", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo10FPS {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo10FPS", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo5FPS {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo5FPS", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo1CameraView {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo1CameraView", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo4CameraView {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo4CameraView", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_4_DisableOneOrMoreCameras {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_4_DisableOneOrMoreCameras", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_LinkLabelText_5_IgnoreThisMessageNoChanges {
            get {
                return ResourceManager.GetString("OverloadManagementForm_LinkLabelText_5_IgnoreThisMessageNoChanges", resourceCulture);
            }
        }
        
        internal static string Password_AuthTextEntryDlg_CancelBtn {
            get {
                return ResourceManager.GetString("Password_AuthTextEntryDlg_CancelBtn", resourceCulture);
            }
        }
        
        internal static string Password_AuthTextEntryDlg_Msg {
            get {
                return ResourceManager.GetString("Password_AuthTextEntryDlg_Msg", resourceCulture);
            }
        }
        
        internal static string Password_AuthTextEntryDlg_OkBtn {
            get {
                return ResourceManager.GetString("Password_AuthTextEntryDlg_OkBtn", resourceCulture);
            }
        }
        
        internal static string Password_AuthTextEntryDlg_Title {
            get {
                return ResourceManager.GetString("Password_AuthTextEntryDlg_Title", resourceCulture);
            }
        }
        
        internal static string Password_RevertPrevPassword_Msg {
            get {
                return ResourceManager.GetString("Password_RevertPrevPassword_Msg", resourceCulture);
            }
        }
        
        internal static string Password_RevertPrevPassword_Title {
            get {
                return ResourceManager.GetString("Password_RevertPrevPassword_Title", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ArmAlerts {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ArmAlerts", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ArmTheAlertEvent {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ArmTheAlertEvent", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_BeginSoftwareUpdate {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_BeginSoftwareUpdate", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ChangeAccessControlOptions {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ChangeAccessControlOptions", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ChangeAlertSettings {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ChangeAlertSettings", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ControlDigitalPanTiltZoomFeatures {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ControlDigitalPanTiltZoomFeatures", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_DeleteTheSelectedVideoFiles {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_DeleteTheSelectedVideoFiles", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_DisarmTheAlertEvent {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_DisarmTheAlertEvent", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_EditEmailSettings {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_EditEmailSettings", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_EnterPlaybackMode {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_EnterPlaybackMode", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ExitCommandCenter {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ExitCommandCenter", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_RemoveCamera {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_RemoveCamera", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ShowCommandCenter {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ShowCommandCenter", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ShowTheDiskUsageForm {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ShowTheDiskUsageForm", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ShowTheSetupForm {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ShowTheSetupForm", resourceCulture);
            }
        }
        
        internal static string PasswordAuthenticationReason_ViewTheCommandCenterSchedule {
            get {
                return ResourceManager.GetString("PasswordAuthenticationReason_ViewTheCommandCenterSchedule", resourceCulture);
            }
        }
        
        internal static string PasswordChangeIsCompleted {
            get {
                return ResourceManager.GetString("PasswordChangeIsCompleted", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg1_NoCamerasDetected {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg1_NoCamerasDetected", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg2_NotAllCamerasDetected {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg2_NotAllCamerasDetected", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg3_UsingHomePlug {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg3_UsingHomePlug", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg4_NotUsingHomePlug {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg4_NotUsingHomePlug", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg5_Recommend {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg5_Recommend", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Msg6_WantToContinue {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Msg6_WantToContinue", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_CheckAllow_Title {
            get {
                return ResourceManager.GetString("PasswordEntryForm_CheckAllow_Title", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_DeviceNotReady_Msg {
            get {
                return ResourceManager.GetString("PasswordEntryForm_DeviceNotReady_Msg", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_DeviceNotReady_Title {
            get {
                return ResourceManager.GetString("PasswordEntryForm_DeviceNotReady_Title", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_InvalidPassword_Msg {
            get {
                return ResourceManager.GetString("PasswordEntryForm_InvalidPassword_Msg", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_MissingPassword_ConfirmNew {
            get {
                return ResourceManager.GetString("PasswordEntryForm_MissingPassword_ConfirmNew", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_MissingPassword_Msg {
            get {
                return ResourceManager.GetString("PasswordEntryForm_MissingPassword_Msg", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_MissingPassword_Title {
            get {
                return ResourceManager.GetString("PasswordEntryForm_MissingPassword_Title", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_NotMatch_Msg {
            get {
                return ResourceManager.GetString("PasswordEntryForm_NotMatch_Msg", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_NotMatch_Title {
            get {
                return ResourceManager.GetString("PasswordEntryForm_NotMatch_Title", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_Reset_Msg1 {
            get {
                return ResourceManager.GetString("PasswordEntryForm_Reset_Msg1", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_Reset_Msg2 {
            get {
                return ResourceManager.GetString("PasswordEntryForm_Reset_Msg2", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_Reset_Title {
            get {
                return ResourceManager.GetString("PasswordEntryForm_Reset_Title", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_UsingDefaultPassword {
            get {
                return ResourceManager.GetString("PasswordEntryForm_UsingDefaultPassword", resourceCulture);
            }
        }
        
        internal static string PasswordEntryForm_UsingPrivatePassword {
            get {
                return ResourceManager.GetString("PasswordEntryForm_UsingPrivatePassword", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Paste_16x16 {
            get {
                object obj = ResourceManager.GetObject("Paste_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PieChartTooltip_LabelAndSize {
            get {
                return ResourceManager.GetString("PieChartTooltip_LabelAndSize", resourceCulture);
            }
        }
        
        internal static string Platinum_IsASyriRenPlatinumFeature {
            get {
                return ResourceManager.GetString("Platinum_IsASyriRenPlatinumFeature", resourceCulture);
            }
        }
        
        internal static string PlatinumFeatureDescription_AccessControl {
            get {
                return ResourceManager.GetString("PlatinumFeatureDescription_AccessControl", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon PlatinumIcon_Hot {
            get {
                object obj = ResourceManager.GetObject("PlatinumIcon_Hot", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon PlatinumIcon_Normal {
            get {
                object obj = ResourceManager.GetObject("PlatinumIcon_Normal", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string Playback_NextSegment {
            get {
                return ResourceManager.GetString("Playback_NextSegment", resourceCulture);
            }
        }
        
        internal static string Playback_PreviousSegment {
            get {
                return ResourceManager.GetString("Playback_PreviousSegment", resourceCulture);
            }
        }
        
        internal static string Playback_StepBackward {
            get {
                return ResourceManager.GetString("Playback_StepBackward", resourceCulture);
            }
        }
        
        internal static string Playback_StepForward {
            get {
                return ResourceManager.GetString("Playback_StepForward", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap PlaybackControlsSkin {
            get {
                object obj = ResourceManager.GetObject("PlaybackControlsSkin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PleaseTryAgainAfter {
            get {
                return ResourceManager.GetString("PleaseTryAgainAfter", resourceCulture);
            }
        }
        
        internal static string PleaseTryLater {
            get {
                return ResourceManager.GetString("PleaseTryLater", resourceCulture);
            }
        }
        
        internal static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap PlugInCamera {
            get {
                object obj = ResourceManager.GetObject("PlugInCamera", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlugInCameras {
            get {
                object obj = ResourceManager.GetObject("PlugInCameras", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlugInUsb {
            get {
                object obj = ResourceManager.GetObject("PlugInUsb", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PowerlinePerformance_Description_0_Offline {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_0_Offline", resourceCulture);
            }
        }
        
        internal static string PowerlinePerformance_Description_1_Bad {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_1_Bad", resourceCulture);
            }
        }
        
        internal static string PowerlinePerformance_Description_2_Poor {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_2_Poor", resourceCulture);
            }
        }
        
        internal static string PowerlinePerformance_Description_3_Good {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_3_Good", resourceCulture);
            }
        }
        
        internal static string PowerlinePerformance_Description_4_Excellent {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_4_Excellent", resourceCulture);
            }
        }
        
        internal static string PowerlinePerformance_Description_Error {
            get {
                return ResourceManager.GetString("PowerlinePerformance_Description_Error", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Cam0 {
            get {
                return ResourceManager.GetString("ProductionTestControls_Cam0", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Camera0_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Camera0_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_CollectingCameraStatistics {
            get {
                return ResourceManager.GetString("ProductionTestControls_CollectingCameraStatistics", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Count0Bytes1Frames2_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Count0Bytes1Frames2_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Count0Time1F1SecBytes23F1KbpsFrames45F1Fps6StatsNG_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Count0Time1F1SecBytes23F1KbpsFrames45F1Fps6StatsNG_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Count0Time1F1SecBytes23F1KbpsFrames45F1Fps6StatsOK_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Count0Time1F1SecBytes23F1KbpsFrames45F1Fps6StatsOK_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Expected0_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Expected0_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_FWVERSIONSDIFFERENT {
            get {
                return ResourceManager.GetString("ProductionTestControls_FWVERSIONSDIFFERENT", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_MACADDRESSESDIFFERENT {
            get {
                return ResourceManager.GetString("ProductionTestControls_MACADDRESSESDIFFERENT", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_NoCamera {
            get {
                return ResourceManager.GetString("ProductionTestControls_NoCamera", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_PL0_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_PL0_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_ProgrammingMACAddress {
            get {
                return ResourceManager.GetString("ProductionTestControls_ProgrammingMACAddress", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_Scan0_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_Scan0_Format", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_TestComplete {
            get {
                return ResourceManager.GetString("ProductionTestControls_TestComplete", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_WaitingForMACAddressScan {
            get {
                return ResourceManager.GetString("ProductionTestControls_WaitingForMACAddressScan", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_WaitingForNewCamera {
            get {
                return ResourceManager.GetString("ProductionTestControls_WaitingForNewCamera", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_WaitingForOperatorResultScan {
            get {
                return ResourceManager.GetString("ProductionTestControls_WaitingForOperatorResultScan", resourceCulture);
            }
        }
        
        internal static string ProductionTestControls_SyriRenCameraTestMAC0_Format {
            get {
                return ResourceManager.GetString("ProductionTestControls_SyriRenCameraTestMAC0_Format", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_ConnectionAlerts_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_ConnectionAlerts_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_DigitalPanTiltZoom_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_DigitalPanTiltZoom_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_LocalDesktopNotifications_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_LocalDesktopNotifications_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_LocalPasswordSystemLock_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_LocalPasswordSystemLock_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_NoMotionDetectedEmailAlerts_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_NoMotionDetectedEmailAlerts_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_RemoteLiveViewing_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_RemoteLiveViewing_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_RemotePlayback_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_RemotePlayback_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_RemoteSearch_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_RemoteSearch_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_ScheduledEmailAlerts_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_ScheduledEmailAlerts_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_SimultaneousViewers_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_SimultaneousViewers_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_Site_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_Site_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_Storage_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_Storage_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_Term_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_Term_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_Time_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_Time_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_User_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_User_Description", resourceCulture);
            }
        }
        
        internal static string ProductLimitType_View_Description {
            get {
                return ResourceManager.GetString("ProductLimitType_View_Description", resourceCulture);
            }
        }
        
        internal static string PromptForNewOnlineCredentialsForm_EnterValidPassword {
            get {
                return ResourceManager.GetString("PromptForNewOnlineCredentialsForm_EnterValidPassword", resourceCulture);
            }
        }
        
        internal static string PromptForNewOnlineCredentialsForm_EnterValidUserName {
            get {
                return ResourceManager.GetString("PromptForNewOnlineCredentialsForm_EnterValidUserName", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_0of1_Pct_Format {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_0of1_Pct_Format", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_ActionToTake {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_ActionToTake", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_Cam01_CamNumAndName_Format {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_Cam01_CamNumAndName_Format", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_CameraStatusMessage_0_Segments_1_Problems {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_CameraStatusMessage_0_Segments_1_Problems", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_CameraStatusMessage_SegmentsAllOK {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_CameraStatusMessage_SegmentsAllOK", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_CancelSegmentFileRepairs {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_CancelSegmentFileRepairs", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_ClickToChange {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_ClickToChange", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_Discovered0FilesToProcessFor1Cameras_Format {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_Discovered0FilesToProcessFor1Cameras_Format", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_DoRecommendedActions {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_DoRecommendedActions", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_DoYouWishToCancel {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_DoYouWishToCancel", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_FinishedRebuildingSegmentListsForCurrentCameras {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_FinishedRebuildingSegmentListsForCurrentCameras", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_IfYouCancelThisDialogWarning {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_IfYouCancelThisDialogWarning", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_NotDefined {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_NotDefined", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_PerformActions {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_PerformActions", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_Progress {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_Progress", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_NoAction {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_NoAction", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_NoActionAll {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_NoActionAll", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_Rebuild {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_Rebuild", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_RebuildAll {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_RebuildAll", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_Repair {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_Repair", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_RepairAll {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_RepairAll", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_RightClick_RestoreAllToRecommended {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_RightClick_RestoreAllToRecommended", resourceCulture);
            }
        }
        
        internal static string RebuildSegmentListsForm_VideoSegments {
            get {
                return ResourceManager.GetString("RebuildSegmentListsForm_VideoSegments", resourceCulture);
            }
        }
        
        internal static string RemoteAlertActions_Description_ManuallyArmAlerts {
            get {
                return ResourceManager.GetString("RemoteAlertActions_Description_ManuallyArmAlerts", resourceCulture);
            }
        }
        
        internal static string RemoteAlertActions_Description_TerminateCurrentAlertEvent {
            get {
                return ResourceManager.GetString("RemoteAlertActions_Description_TerminateCurrentAlertEvent", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_Status_LowSpaceAvailable {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_Status_LowSpaceAvailable", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_StorageSpace_Available {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_StorageSpace_Available", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_StorageSpace_Tooltip_NameAndSize {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_StorageSpace_Tooltip_NameAndSize", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_StorageSpace_Unknown {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_StorageSpace_Unknown", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_StorageSpace_Updating {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_StorageSpace_Updating", resourceCulture);
            }
        }
        
        internal static string RemoteVideoStorageStatusForm_StorageSpace_Used {
            get {
                return ResourceManager.GetString("RemoteVideoStorageStatusForm_StorageSpace_Used", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Caption_UploadingFile {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Caption_UploadingFile", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadComplete {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadComplete", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadFailed {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadFailed", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadFailed_BadResponse {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadFailed_BadResponse", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadFailed_NoSpace {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadFailed_NoSpace", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadFailed_NotLoggedIn {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadFailed_NotLoggedIn", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadFailed_ServerError {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadFailed_ServerError", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadMayHaveFailed {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadMayHaveFailed", resourceCulture);
            }
        }
        
        internal static string RemoteVideoUploadProgressForm_Progress_UploadStart {
            get {
                return ResourceManager.GetString("RemoteVideoUploadProgressForm_Progress_UploadStart", resourceCulture);
            }
        }
        
        internal static string RemoteViewing_CameraSettingsHandler_FPS {
            get {
                return ResourceManager.GetString("RemoteViewing_CameraSettingsHandler_FPS", resourceCulture);
            }
        }
        
        internal static string ResponseType_SeriveResponseUnknownSite_Description {
            get {
                return ResourceManager.GetString("ResponseType_SeriveResponseUnknownSite_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_SeriveResponseUnknownSite_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_SeriveResponseUnknownSite_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseAccountNotVerified_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAccountNotVerified_Description", resourceCulture);
            }
        }
    }
}
