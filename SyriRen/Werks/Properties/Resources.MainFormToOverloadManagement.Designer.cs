namespace SyriRen.Werks.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        internal static string MainForm_Alerts_ArmManualAlertsNow {
            get {
                return ResourceManager.GetString("MainForm_Alerts_ArmManualAlertsNow", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_DisarmActiveEvent {
            get {
                return ResourceManager.GetString("MainForm_Alerts_DisarmActiveEvent", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_DisarmEventEarly_Format {
            get {
                return ResourceManager.GetString("MainForm_Alerts_DisarmEventEarly_Format", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_DisarmManualAlerts {
            get {
                return ResourceManager.GetString("MainForm_Alerts_DisarmManualAlerts", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_EarlyEventArmingCountdownActive {
            get {
                return ResourceManager.GetString("MainForm_Alerts_EarlyEventArmingCountdownActive", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_Event0AlreadyArmed_Format {
            get {
                return ResourceManager.GetString("MainForm_Alerts_Event0AlreadyArmed_Format", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_ManualArmingCountdownActive {
            get {
                return ResourceManager.GetString("MainForm_Alerts_ManualArmingCountdownActive", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_NoActiveAlertsToDisarm {
            get {
                return ResourceManager.GetString("MainForm_Alerts_NoActiveAlertsToDisarm", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_NoAlertsWillBeSent {
            get {
                return ResourceManager.GetString("MainForm_Alerts_NoAlertsWillBeSent", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_NoScheduledAlertEvents {
            get {
                return ResourceManager.GetString("MainForm_Alerts_NoScheduledAlertEvents", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_QualifyingAlertsWillBeSent {
            get {
                return ResourceManager.GetString("MainForm_Alerts_QualifyingAlertsWillBeSent", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_StopAllActiveAlertEvents {
            get {
                return ResourceManager.GetString("MainForm_Alerts_StopAllActiveAlertEvents", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_StopEarlyEventArmingCountdown {
            get {
                return ResourceManager.GetString("MainForm_Alerts_StopEarlyEventArmingCountdown", resourceCulture);
            }
        }
        
        internal static string MainForm_Alerts_StopManualArmingCountdown {
            get {
                return ResourceManager.GetString("MainForm_Alerts_StopManualArmingCountdown", resourceCulture);
            }
        }
        
        internal static string MainForm_ApplicationExitingPleaseWait {
            get {
                return ResourceManager.GetString("MainForm_ApplicationExitingPleaseWait", resourceCulture);
            }
        }
        
        internal static string MainForm_CalendarTooltip_SelectDateBoldDatesHaveVideo {
            get {
                return ResourceManager.GetString("MainForm_CalendarTooltip_SelectDateBoldDatesHaveVideo", resourceCulture);
            }
        }
        
        internal static string MainForm_CamEnabledButtonTooltip_Camera0HasBeenDisabledForLiveView_Format {
            get {
                return ResourceManager.GetString("MainForm_CamEnabledButtonTooltip_Camera0HasBeenDisabledForLiveView_Format", resourceCulture);
            }
        }
        
        internal static string MainForm_CamEnabledButtonTooltip_OffCameraNotDetected {
            get {
                return ResourceManager.GetString("MainForm_CamEnabledButtonTooltip_OffCameraNotDetected", resourceCulture);
            }
        }
        
        internal static string MainForm_CamEnabledButtonTooltip_OffClickToTurnOn {
            get {
                return ResourceManager.GetString("MainForm_CamEnabledButtonTooltip_OffClickToTurnOn", resourceCulture);
            }
        }
        
        internal static string MainForm_CamEnabledButtonTooltip_OnCameraNotDetected {
            get {
                return ResourceManager.GetString("MainForm_CamEnabledButtonTooltip_OnCameraNotDetected", resourceCulture);
            }
        }
        
        internal static string MainForm_CamEnabledButtonTooltip_OnClickToTurnOff {
            get {
                return ResourceManager.GetString("MainForm_CamEnabledButtonTooltip_OnClickToTurnOff", resourceCulture);
            }
        }
        
        internal static string MainForm_CheckForNewerVersionOfCommandCenter {
            get {
                return ResourceManager.GetString("MainForm_CheckForNewerVersionOfCommandCenter", resourceCulture);
            }
        }
        
        internal static string MainForm_CloseButtonTooltip {
            get {
                return ResourceManager.GetString("MainForm_CloseButtonTooltip", resourceCulture);
            }
        }
        
        internal static string MainForm_CollapseButtonTooltip {
            get {
                return ResourceManager.GetString("MainForm_CollapseButtonTooltip", resourceCulture);
            }
        }
        
        internal static string MainForm_DateTimePanelTooltip_CurrentTime {
            get {
                return ResourceManager.GetString("MainForm_DateTimePanelTooltip_CurrentTime", resourceCulture);
            }
        }
        
        internal static string MainForm_DHCPWarningAfterFirmwareUpdateMessage {
            get {
                return ResourceManager.GetString("MainForm_DHCPWarningAfterFirmwareUpdateMessage", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_ChangeTo1CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_ChangeTo1CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_ChangeTo4CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_ChangeTo4CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_ChangeTo6CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_ChangeTo6CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_Using1CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_Using1CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_Using4CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_Using4CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DisplayFormat_Using6CameraFormat {
            get {
                return ResourceManager.GetString("MainForm_DisplayFormat_Using6CameraFormat", resourceCulture);
            }
        }
        
        internal static string MainForm_DoYouWantToExitTheSyriRenProductionTestProgram {
            get {
                return ResourceManager.GetString("MainForm_DoYouWantToExitTheSyriRenProductionTestProgram", resourceCulture);
            }
        }
        
        internal static string MainForm_FullscreenButtonTooltip {
            get {
                return ResourceManager.GetString("MainForm_FullscreenButtonTooltip", resourceCulture);
            }
        }
        
        internal static string MainForm_InfoButtonContextMenuItem_CommandCenterHelp {
            get {
                return ResourceManager.GetString("MainForm_InfoButtonContextMenuItem_CommandCenterHelp", resourceCulture);
            }
        }
        
        internal static string MainForm_InfoButtonContextMenuItem_ShowTipsOfTheDay {
            get {
                return ResourceManager.GetString("MainForm_InfoButtonContextMenuItem_ShowTipsOfTheDay", resourceCulture);
            }
        }
        
        internal static string MainForm_InfoButtonContextMenuItem_SyriRenWebSupport {
            get {
                return ResourceManager.GetString("MainForm_InfoButtonContextMenuItem_SyriRenWebSupport", resourceCulture);
            }
        }
        
        internal static string MainForm_InfoButtonText {
            get {
                return ResourceManager.GetString("MainForm_InfoButtonText", resourceCulture);
            }
        }
        
        internal static string MainForm_InfoButtonTooltip {
            get {
                return ResourceManager.GetString("MainForm_InfoButtonTooltip", resourceCulture);
            }
        }
        
        internal static string MainForm_LiveButtonTooltip_EnterLiveViewMode {
            get {
                return ResourceManager.GetString("MainForm_LiveButtonTooltip_EnterLiveViewMode", resourceCulture);
            }
        }
        
        internal static string MainForm_LiveButtonTooltip_LiveViewMode {
            get {
                return ResourceManager.GetString("MainForm_LiveButtonTooltip_LiveViewMode", resourceCulture);
            }
        }
        
        internal static string MainForm_NeedToCheckForUpdates {
            get {
                return ResourceManager.GetString("MainForm_NeedToCheckForUpdates", resourceCulture);
            }
        }
        
        internal static string MainForm_NoCamera {
            get {
                return ResourceManager.GetString("MainForm_NoCamera", resourceCulture);
            }
        }
        
        internal static string MainForm_NotRecording {
            get {
                return ResourceManager.GetString("MainForm_NotRecording", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackButtonTooltip_EnterPlaybackMode {
            get {
                return ResourceManager.GetString("MainForm_PlaybackButtonTooltip_EnterPlaybackMode", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackButtonTooltip_PlaybackMode {
            get {
                return ResourceManager.GetString("MainForm_PlaybackButtonTooltip_PlaybackMode", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackMode {
            get {
                return ResourceManager.GetString("MainForm_PlaybackMode", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackModeWarning {
            get {
                return ResourceManager.GetString("MainForm_PlaybackModeWarning", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackOverloadRendererActionTypes {
            get {
                return ResourceManager.GetString("MainForm_PlaybackOverloadRendererActionTypes", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackSpeedTooltip_High_Format {
            get {
                return ResourceManager.GetString("MainForm_PlaybackSpeedTooltip_High_Format", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackSpeedTooltip_Low_Format {
            get {
                return ResourceManager.GetString("MainForm_PlaybackSpeedTooltip_Low_Format", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackTimeDaytime {
            get {
                return ResourceManager.GetString("MainForm_PlaybackTimeDaytime", resourceCulture);
            }
        }
        
        internal static string MainForm_PlaybackTimeNighttime {
            get {
                return ResourceManager.GetString("MainForm_PlaybackTimeNighttime", resourceCulture);
            }
        }
        
        internal static string MainForm_PreferredRendererTypes {
            get {
                return ResourceManager.GetString("MainForm_PreferredRendererTypes", resourceCulture);
            }
        }
        
        internal static string MainForm_ProdTestMode {
            get {
                return ResourceManager.GetString("MainForm_ProdTestMode", resourceCulture);
            }
        }
        
        internal static string MainForm_QAMode {
            get {
                return ResourceManager.GetString("MainForm_QAMode", resourceCulture);
            }
        }
        
        internal static string MainForm_Recording {
            get {
                return ResourceManager.GetString("MainForm_Recording", resourceCulture);
            }
        }
        
        internal static string MainForm_ResynchronizedAllCameraClocks {
            get {
                return ResourceManager.GetString("MainForm_ResynchronizedAllCameraClocks", resourceCulture);
            }
        }
        
        internal static string MainForm_SetupButtonTooltip_CloseSetup {
            get {
                return ResourceManager.GetString("MainForm_SetupButtonTooltip_CloseSetup", resourceCulture);
            }
        }
        
        internal static string MainForm_SetupButtonTooltip_OpenSetup {
            get {
                return ResourceManager.GetString("MainForm_SetupButtonTooltip_OpenSetup", resourceCulture);
            }
        }
        
        internal static string MainForm_StoppingAnyCurrentRecording {
            get {
                return ResourceManager.GetString("MainForm_StoppingAnyCurrentRecording", resourceCulture);
            }
        }
        
        internal static string MainForm_Tooltip_Pause {
            get {
                return ResourceManager.GetString("MainForm_Tooltip_Pause", resourceCulture);
            }
        }
        
        internal static string MainForm_Tooltip_Play {
            get {
                return ResourceManager.GetString("MainForm_Tooltip_Play", resourceCulture);
            }
        }
        
        internal static string MainForm_VerifyingSavingRecordedSegments {
            get {
                return ResourceManager.GetString("MainForm_VerifyingSavingRecordedSegments", resourceCulture);
            }
        }
        
        internal static string MainForm_VideoActive {
            get {
                return ResourceManager.GetString("MainForm_VideoActive", resourceCulture);
            }
        }
        
        internal static string MainForm_VideoInactive {
            get {
                return ResourceManager.GetString("MainForm_VideoInactive", resourceCulture);
            }
        }
        
        internal static string MainForm_SyriRenCameraTest {
            get {
                return ResourceManager.GetString("MainForm_SyriRenCameraTest", resourceCulture);
            }
        }
        
        internal static string MainForm_SyriRenCommandCenterCanNotBeShownAgainUntilYourResolutionIsIncreased {
            get {
                return ResourceManager.GetString("MainForm_SyriRenCommandCenterCanNotBeShownAgainUntilYourResolutionIsIncrease" +
                        "d", resourceCulture);
            }
        }
        
        internal static string MainForm_SyriRenProductionTestProgram {
            get {
                return ResourceManager.GetString("MainForm_SyriRenProductionTestProgram", resourceCulture);
            }
        }
        
        internal static string MainForm_YourPlaybackSpeedSettingHasBeenReducedToMatchYourComputerSProcessingSpeed {
            get {
                return ResourceManager.GetString("MainForm_YourPlaybackSpeedSettingHasBeenReducedToMatchYourComputerSProcessi" +
                        "ngSpeed", resourceCulture);
            }
        }
        
        internal static string MainStartup_AnotherInstanceRunningInOtherSession_Message {
            get {
                return ResourceManager.GetString("MainStartup_AnotherInstanceRunningInOtherSession_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_AnotherInstanceRunningInOtherSession_Title {
            get {
                return ResourceManager.GetString("MainStartup_AnotherInstanceRunningInOtherSession_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_ErrorCausingRestart_Message {
            get {
                return ResourceManager.GetString("MainStartup_ErrorCausingRestart_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_ErrorCausingRestart_Title {
            get {
                return ResourceManager.GetString("MainStartup_ErrorCausingRestart_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_MultipleDisplays_Message {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_MultipleDisplays_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_MultipleDisplaysSingleWarning_Message {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_MultipleDisplaysSingleWarning_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_OneDisplay_Message {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_OneDisplay_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_ResolutionSeparator {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_ResolutionSeparator", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_SingleDisplayResolution {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_SingleDisplayResolution", resourceCulture);
            }
        }
        
        internal static string MainStartup_ScreenResolutionWarning_Title {
            get {
                return ResourceManager.GetString("MainStartup_ScreenResolutionWarning_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_StartupException_Title {
            get {
                return ResourceManager.GetString("MainStartup_StartupException_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedAccountType_Title {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedAccountType_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedGuestAccount {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedGuestAccount", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedOperatingSystem_Message {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedOperatingSystem_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedOperatingSystem_Title {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedOperatingSystem_Title", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedOperatingSystem_XPWithoutSP2 {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedOperatingSystem_XPWithoutSP2", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedPlatform_Message {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedPlatform_Message", resourceCulture);
            }
        }
        
        internal static string MainStartup_UnsupportedPlatform_Title {
            get {
                return ResourceManager.GetString("MainStartup_UnsupportedPlatform_Title", resourceCulture);
            }
        }
        
        internal static string Menu_EMailSetupIncomplete_Msg {
            get {
                return ResourceManager.GetString("Menu_EMailSetupIncomplete_Msg", resourceCulture);
            }
        }
        
        internal static string Menu_EMailSetupIncomplete_Title {
            get {
                return ResourceManager.GetString("Menu_EMailSetupIncomplete_Title", resourceCulture);
            }
        }
        
        internal static string Menu_NotImplemented {
            get {
                return ResourceManager.GetString("Menu_NotImplemented", resourceCulture);
            }
        }
        
        internal static string Menu_OpenContainingFolder {
            get {
                return ResourceManager.GetString("Menu_OpenContainingFolder", resourceCulture);
            }
        }
        
        internal static string Menu_OpenWithASFView {
            get {
                return ResourceManager.GetString("Menu_OpenWithASFView", resourceCulture);
            }
        }
        
        internal static string Menu_PlayUsingExternalPlayer {
            get {
                return ResourceManager.GetString("Menu_PlayUsingExternalPlayer", resourceCulture);
            }
        }
        
        internal static string Menu_RightCilck_CameraImage_ChangeCameraOrder {
            get {
                return ResourceManager.GetString("Menu_RightCilck_CameraImage_ChangeCameraOrder", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_CameraSettings {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_CameraSettings", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_CheckOnlineStorage {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_CheckOnlineStorage", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_DeleteVideoSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_DeleteVideoSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_EmailSetup {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_EmailSetup", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_FindCamera {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_FindCamera", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_MotionDetectionSetup {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_MotionDetectionSetup", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_PrintCurrentFrame {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_PrintCurrentFrame", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_Properties {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_Properties", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_ProtectAndUploadVideoSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_ProtectAndUploadVideoSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_ProtectVideoSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_ProtectVideoSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_RemoveCamera {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_RemoveCamera", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_SaveCurrentFrame {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_SaveCurrentFrame", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_SaveCurrentSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_SaveCurrentSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_SendEmail {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_SendEmail", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_TestCameraBandwidth {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_TestCameraBandwidth", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_TestPowerlineStrength {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_TestPowerlineStrength", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_ToggleFull {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_ToggleFull", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_UnprotectVideoSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_UnprotectVideoSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraImage_ViewRecordingSchedule {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraImage_ViewRecordingSchedule", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_CameraStatusIndicator_ChangeAlertSettings {
            get {
                return ResourceManager.GetString("Menu_RightClick_CameraStatusIndicator_ChangeAlertSettings", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_ConfirmRemoveCamera {
            get {
                return ResourceManager.GetString("Menu_RightClick_ConfirmRemoveCamera", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_ConfirmRemoveCameras {
            get {
                return ResourceManager.GetString("Menu_RightClick_ConfirmRemoveCameras", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_RemoveCamera_Tooltip {
            get {
                return ResourceManager.GetString("Menu_RightClick_RemoveCamera_Tooltip", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_UploadVideoSegment {
            get {
                return ResourceManager.GetString("Menu_RightClick_UploadVideoSegment", resourceCulture);
            }
        }
        
        internal static string Menu_RightClick_WarnRemoveActiveCamera {
            get {
                return ResourceManager.GetString("Menu_RightClick_WarnRemoveActiveCamera", resourceCulture);
            }
        }
        
        internal static string Menu_SyriRenOnlineSetup {
            get {
                return ResourceManager.GetString("Menu_SyriRenOnlineSetup", resourceCulture);
            }
        }
        
        internal static string Message_InvalidPassword {
            get {
                return ResourceManager.GetString("Message_InvalidPassword", resourceCulture);
            }
        }
        
        internal static string Message_NoPassword {
            get {
                return ResourceManager.GetString("Message_NoPassword", resourceCulture);
            }
        }
        
        internal static string min {
            get {
                return ResourceManager.GetString("min", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Mirror_16x16 {
            get {
                object obj = ResourceManager.GetObject("Mirror_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NewDocument_16x16 {
            get {
                object obj = ResourceManager.GetObject("NewDocument_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NewFeature_3dot4 {
            get {
                return ResourceManager.GetString("NewFeature_3dot4", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string NoRemoteDesktopSupport {
            get {
                return ResourceManager.GetString("NoRemoteDesktopSupport", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_AbortQuestion {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_AbortQuestion", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_CameraFirmwareUpdate {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_CameraFirmwareUpdate", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_Cancel {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_Cancel", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyStatusMultipleCameras {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyStatusMultipleCameras", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyStatusOneCamera {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyStatusOneCamera", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_CalculatingTimeRemaining {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_CalculatingTimeRemaining" +
                        "", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minute {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minute", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minutes {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hour_Minutes", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minute {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minute", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minutes {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Hours_Minutes", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_LessThanOneMinute {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_LessThanOneMinute", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Minutes {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_RecordingCopyTimeRemaining_Minutes", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_Title {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_Title", resourceCulture);
            }
        }
        
        internal static string NTFSFirmwareUpdateDialog_UpdateChoices {
            get {
                return ResourceManager.GetString("NTFSFirmwareUpdateDialog_UpdateChoices", resourceCulture);
            }
        }
        
        internal static string NTPTimeChecker_NotCalibrated {
            get {
                return ResourceManager.GetString("NTPTimeChecker_NotCalibrated", resourceCulture);
            }
        }
        
        internal static string NTPTimeChecker_TimeServerUsed {
            get {
                return ResourceManager.GetString("NTPTimeChecker_TimeServerUsed", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string OtherFilesFolder {
            get {
                return ResourceManager.GetString("OtherFilesFolder", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_0_ChangeCameraResolution {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_0_ChangeCameraResolution", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_1_UseBackgroundMode {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_1_UseBackgroundMode", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_2_ReduceTheFrameRate {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_2_ReduceTheFrameRate", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_3_ChangeViewLayout {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_3_ChangeViewLayout", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_4_Disable {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_4_Disable", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ClickableLink_5_Ignore {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ClickableLink_5_Ignore", resourceCulture);
            }
        }
        
        internal static string OverloadManagementForm_ExplanationAndInstructionsMessage {
            get {
                return ResourceManager.GetString("OverloadManagementForm_ExplanationAndInstructionsMessage", resourceCulture);
            }
        }
    }
}
