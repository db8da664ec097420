namespace SyriRen.Werks.Properties {
    internal partial class Resources {
        
        internal static string ResponseType_ServiceResponseAccountNotVerified_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAccountNotVerified_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseAccountUnknown_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAccountUnknown_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseAccountUnknown_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAccountUnknown_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseAlreadyExists_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAlreadyExists_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseAlreadyExists_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseAlreadyExists_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseCameraNotRegistered_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseCameraNotRegistered_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseCameraNotRegistered_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseCameraNotRegistered_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseCommError_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseCommError_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseCommError_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseCommError_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseConnectTestFail_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseConnectTestFail_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseConnectTestFail_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseConnectTestFail_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseDataError_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseDataError_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseDataError_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseDataError_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseDiskFull_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseDiskFull_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseDiskFull_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseDiskFull_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseExpired_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseExpired_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseExpired_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseExpired_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseInvalidSerial_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseInvalidSerial_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseInvalidSerial_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseInvalidSerial_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseLimitReached_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseLimitReached_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseLimitReached_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseLimitReached_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNoRegisteredProduct_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNoRegisteredProduct_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNoRegisteredProduct_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNoRegisteredProduct_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNotAuthorized_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNotAuthorized_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNotAuthorized_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNotAuthorized_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNotImplemented_Description {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNotImplemented_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseNotImplemented_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseNotImplemented_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_ServiceResponseOK_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_ServiceResponseOK_ShortDescription", resourceCulture);
            }
        }
        
        internal static string ResponseType_UnknownError_Description {
            get {
                return ResourceManager.GetString("ResponseType_UnknownError_Description", resourceCulture);
            }
        }
        
        internal static string ResponseType_UnknownError_ShortDescription {
            get {
                return ResourceManager.GetString("ResponseType_UnknownError_ShortDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Right {
            get {
                object obj = ResourceManager.GetObject("Right", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap RightFast {
            get {
                object obj = ResourceManager.GetObject("RightFast", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string RVAdv_EndLessThanStart {
            get {
                return ResourceManager.GetString("RVAdv_EndLessThanStart", resourceCulture);
            }
        }
        
        internal static string RVAdv_VideoPort {
            get {
                return ResourceManager.GetString("RVAdv_VideoPort", resourceCulture);
            }
        }
        
        internal static string RVAdv_VideoPortError {
            get {
                return ResourceManager.GetString("RVAdv_VideoPortError", resourceCulture);
            }
        }
        
        internal static string RVAdv_VideoPortRange {
            get {
                return ResourceManager.GetString("RVAdv_VideoPortRange", resourceCulture);
            }
        }
        
        internal static string RVAdv_VideoPortStart {
            get {
                return ResourceManager.GetString("RVAdv_VideoPortStart", resourceCulture);
            }
        }
        
        internal static string RVAdvanced_LocalIPForIntenet {
            get {
                return ResourceManager.GetString("RVAdvanced_LocalIPForIntenet", resourceCulture);
            }
        }
        
        internal static string RVAdvanced_NoInternet {
            get {
                return ResourceManager.GetString("RVAdvanced_NoInternet", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_ConfigError {
            get {
                return ResourceManager.GetString("RVRouterTest_ConfigError", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_Detected {
            get {
                return ResourceManager.GetString("RVRouterTest_Detected", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_Failed {
            get {
                return ResourceManager.GetString("RVRouterTest_Failed", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_MappedPort {
            get {
                return ResourceManager.GetString("RVRouterTest_MappedPort", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_NoInternetConnection {
            get {
                return ResourceManager.GetString("RVRouterTest_NoInternetConnection", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_NotDetected {
            get {
                return ResourceManager.GetString("RVRouterTest_NotDetected", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_NotFound {
            get {
                return ResourceManager.GetString("RVRouterTest_NotFound", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_NotUsedForInternet {
            get {
                return ResourceManager.GetString("RVRouterTest_NotUsedForInternet", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_Passed {
            get {
                return ResourceManager.GetString("RVRouterTest_Passed", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_RouterDetecting {
            get {
                return ResourceManager.GetString("RVRouterTest_RouterDetecting", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_RouterInformation {
            get {
                return ResourceManager.GetString("RVRouterTest_RouterInformation", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_Succeeded {
            get {
                return ResourceManager.GetString("RVRouterTest_Succeeded", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_TestResult {
            get {
                return ResourceManager.GetString("RVRouterTest_TestResult", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_Unknown {
            get {
                return ResourceManager.GetString("RVRouterTest_Unknown", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_UnknownInformation {
            get {
                return ResourceManager.GetString("RVRouterTest_UnknownInformation", resourceCulture);
            }
        }
        
        internal static string RVRouterTest_UPnPPortMapping {
            get {
                return ResourceManager.GetString("RVRouterTest_UPnPPortMapping", resourceCulture);
            }
        }
        
        internal static string SaveImage_FileType_JPEG {
            get {
                return ResourceManager.GetString("SaveImage_FileType_JPEG", resourceCulture);
            }
        }
        
        internal static string SaveImage_FileType_PNG {
            get {
                return ResourceManager.GetString("SaveImage_FileType_PNG", resourceCulture);
            }
        }
        
        internal static string SaveImage_FileType_TIFF {
            get {
                return ResourceManager.GetString("SaveImage_FileType_TIFF", resourceCulture);
            }
        }
        
        internal static string SaveImage_FileType_WindowsBitmap {
            get {
                return ResourceManager.GetString("SaveImage_FileType_WindowsBitmap", resourceCulture);
            }
        }
        
        internal static string SaveImage_FindEncoder_CouldntFindEncoder {
            get {
                return ResourceManager.GetString("SaveImage_FindEncoder_CouldntFindEncoder", resourceCulture);
            }
        }
        
        internal static string SaveImage_ShowDialog_BufferTooSmall {
            get {
                return ResourceManager.GetString("SaveImage_ShowDialog_BufferTooSmall", resourceCulture);
            }
        }
        
        internal static string SaveImage_ShowDialog_CantShowFileOpenDialog {
            get {
                return ResourceManager.GetString("SaveImage_ShowDialog_CantShowFileOpenDialog", resourceCulture);
            }
        }
        
        internal static string SaveImage_ShowDialog_InvalidFileName {
            get {
                return ResourceManager.GetString("SaveImage_ShowDialog_InvalidFileName", resourceCulture);
            }
        }
        
        internal static string SaveImage_ShowDialog_SubclassFailure {
            get {
                return ResourceManager.GetString("SaveImage_ShowDialog_SubclassFailure", resourceCulture);
            }
        }
        
        internal static string ScheduledAlerts_FwVersionTooLow {
            get {
                return ResourceManager.GetString("ScheduledAlerts_FwVersionTooLow", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Description_ArmAlerts {
            get {
                return ResourceManager.GetString("ScheduleEvents_Description_ArmAlerts", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Description_ForceContinuousRecording {
            get {
                return ResourceManager.GetString("ScheduleEvents_Description_ForceContinuousRecording", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Description_ReportNoMotion {
            get {
                return ResourceManager.GetString("ScheduleEvents_Description_ReportNoMotion", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Description_TurnRecordingAndAlertsOff {
            get {
                return ResourceManager.GetString("ScheduleEvents_Description_TurnRecordingAndAlertsOff", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Everyday {
            get {
                return ResourceManager.GetString("ScheduleEvents_Everyday", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Weekdays {
            get {
                return ResourceManager.GetString("ScheduleEvents_Weekdays", resourceCulture);
            }
        }
        
        internal static string ScheduleEvents_Weekends {
            get {
                return ResourceManager.GetString("ScheduleEvents_Weekends", resourceCulture);
            }
        }
        
        internal static string ScheduleInfo_ScheduleDescription {
            get {
                return ResourceManager.GetString("ScheduleInfo_ScheduleDescription", resourceCulture);
            }
        }
        
        internal static string ScheduleInfo_ScheduleToolTip_NoCameras {
            get {
                return ResourceManager.GetString("ScheduleInfo_ScheduleToolTip_NoCameras", resourceCulture);
            }
        }
        
        internal static string ScheduleInfo_ScheduleToolTip_UsedBy {
            get {
                return ResourceManager.GetString("ScheduleInfo_ScheduleToolTip_UsedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ScheduleViewEditDisabled_24x24 {
            get {
                object obj = ResourceManager.GetObject("ScheduleViewEditDisabled_24x24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ScheduleViewEditEnabled_24x24 {
            get {
                object obj = ResourceManager.GetObject("ScheduleViewEditEnabled_24x24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SDError {
            get {
                object obj = ResourceManager.GetObject("SDError", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SDError_Main {
            get {
                object obj = ResourceManager.GetObject("SDError_Main", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SDOK {
            get {
                object obj = ResourceManager.GetObject("SDOK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SDUnknown {
            get {
                object obj = ResourceManager.GetObject("SDUnknown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SendVideoToRecipientForm_DurationValue {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_DurationValue", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_DurationValueLong {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_DurationValueLong", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_EmailSubjectLine {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_EmailSubjectLine", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_Error_Caption {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_Error_Caption", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_ErrorSendingVideoFrame {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_ErrorSendingVideoFrame", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_ImageNotSent_Caption {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_ImageNotSent_Caption", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_InvalidEmailAddress {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_InvalidEmailAddress", resourceCulture);
            }
        }
        
        internal static string SendVideoToRecipientForm_InvalidEmailAddress_Caption {
            get {
                return ResourceManager.GetString("SendVideoToRecipientForm_InvalidEmailAddress_Caption", resourceCulture);
            }
        }
        
        internal static string Settings_AccountSettings_SecurityKeyError {
            get {
                return ResourceManager.GetString("Settings_AccountSettings_SecurityKeyError", resourceCulture);
            }
        }
        
        internal static string Settings_AccountSettings_SecurityKeyInvalid {
            get {
                return ResourceManager.GetString("Settings_AccountSettings_SecurityKeyInvalid", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Camera_Is_Not_Online {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Camera_Is_Not_Online", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Description {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Description", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Desktop {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Desktop", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Desktop_Description {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Desktop_Description", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Email {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Email", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_New_Schedule_Feature {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_New_Schedule_Feature", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Schedule {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Schedule", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Schedule_Description {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Schedule_Description", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Schedule_Editable {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Schedule_Editable", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Schedule_Help_Info {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Schedule_Help_Info", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Schedule_Not_Editable {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Schedule_Not_Editable", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Test {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Test", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_TestFail {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_TestFail", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_TestSuccessFormat {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_TestSuccessFormat", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_TestValidation {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_TestValidation", resourceCulture);
            }
        }
        
        internal static string Settings_AlertSettings_Title {
            get {
                return ResourceManager.GetString("Settings_AlertSettings_Title", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_CameraNotFound {
            get {
                return ResourceManager.GetString("Settings_CameraReset_CameraNotFound", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_RebootCameraConfirm {
            get {
                return ResourceManager.GetString("Settings_CameraReset_RebootCameraConfirm", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_RebootConfirmTitle {
            get {
                return ResourceManager.GetString("Settings_CameraReset_RebootConfirmTitle", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_ResetCameraConfirm_DefaultSecurityKey {
            get {
                return ResourceManager.GetString("Settings_CameraReset_ResetCameraConfirm_DefaultSecurityKey", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_ResetCameraConfirm_NonDefaultSecurityKey {
            get {
                return ResourceManager.GetString("Settings_CameraReset_ResetCameraConfirm_NonDefaultSecurityKey", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_ResetCameraConfirm_NonDefaultSecurityKeyDisabledByCommander {
            get {
                return ResourceManager.GetString("Settings_CameraReset_ResetCameraConfirm_NonDefaultSecurityKeyDisabledByCommander", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_ResetConfirmTitle {
            get {
                return ResourceManager.GetString("Settings_CameraReset_ResetConfirmTitle", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_SectionTitle {
            get {
                return ResourceManager.GetString("Settings_CameraReset_SectionTitle", resourceCulture);
            }
        }
        
        internal static string Settings_CameraReset_UnexpectedError {
            get {
                return ResourceManager.GetString("Settings_CameraReset_UnexpectedError", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_AddFind {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_AddFind", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_Description {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_Description", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_EnableAudioCaption {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_EnableAudioCaption", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_EnableAudioMessage {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_EnableAudioMessage", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_NightVisionAuto {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_NightVisionAuto", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_NightVisionOff {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_NightVisionOff", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_NightVisionOn {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_NightVisionOn", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_Title {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_Title", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_TitleAlt {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_TitleAlt", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_TitlePosBL {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_TitlePosBL", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_TitlePosBR {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_TitlePosBR", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_TitlePosTL {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_TitlePosTL", resourceCulture);
            }
        }
        
        internal static string Settings_CameraSettings_TitlePosTR {
            get {
                return ResourceManager.GetString("Settings_CameraSettings_TitlePosTR", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_FormatConfirm {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_FormatConfirm", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_FormatTitle {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_FormatTitle", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_NoRecordings {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_NoRecordings", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_SDError {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_SDError", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_SDError_Verbose {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_SDError_Verbose", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_SDOK {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_SDOK", resourceCulture);
            }
        }
        
        internal static string Settings_CameraStorage_Unknown {
            get {
                return ResourceManager.GetString("Settings_CameraStorage_Unknown", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Bandwidth {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Bandwidth", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Bandwidth_FailedTest {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Bandwidth_FailedTest", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Bandwidth_LowStrengthWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Bandwidth_LowStrengthWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Bandwidth_NoCameraWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Bandwidth_NoCameraWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_BandwidthTest_Result_SucceededValue {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_BandwidthTest_Result_SucceededValue", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_CancelTest {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_CancelTest", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Description {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Description", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_General {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_General", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_LowStrengthWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_LowStrengthWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_NoCameraAndLowStrengthWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_NoCameraAndLowStrengthWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_NoCameraPowerlineWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_NoCameraPowerlineWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_NoCameraWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_NoCameraWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_NoLocalPowerlineWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_NoLocalPowerlineWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Powerline_NoRemotePowerlineWarning {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Powerline_NoRemotePowerlineWarning", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_RunTest {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_RunTest", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_RunTestAgain {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_RunTestAgain", resourceCulture);
            }
        }
        
        internal static string Settings_Diagnostics_Title {
            get {
                return ResourceManager.GetString("Settings_Diagnostics_Title", resourceCulture);
            }
        }
        
        internal static string Settings_Error_Connect {
            get {
                return ResourceManager.GetString("Settings_Error_Connect", resourceCulture);
            }
        }
        
        internal static string Settings_Error_Load {
            get {
                return ResourceManager.GetString("Settings_Error_Load", resourceCulture);
            }
        }
        
        internal static string Settings_Error_Save {
            get {
                return ResourceManager.GetString("Settings_Error_Save", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_About {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_About", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_Description {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_Description", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_Language {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_Language", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_Startup {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_Startup", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_Title {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_Title", resourceCulture);
            }
        }
        
        internal static string Settings_GeneralSettings_Updates {
            get {
                return ResourceManager.GetString("Settings_GeneralSettings_Updates", resourceCulture);
            }
        }
        
        internal static string Settings_Legal {
            get {
                return ResourceManager.GetString("Settings_Legal", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_AlwaysRecord {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_AlwaysRecord", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_Description {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_Description", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_NeverRecord {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_NeverRecord", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_Title {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_Title", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_TitleAlt {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_TitleAlt", resourceCulture);
            }
        }
        
        internal static string Settings_MotionSettings_ZonesFullFormat {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_ZonesFullFormat", resourceCulture);
            }
        }
    }
}
