namespace SyriRen.Werks.Diagnostics {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DiagnosticsResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DiagnosticsResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyriRen.Werks.Diagnostics.DiagnosticsResources", typeof(DiagnosticsResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DiagnosticSummary_DiskUsage_Days {
            get {
                return ResourceManager.GetString("DiagnosticSummary_DiskUsage_Days", resourceCulture);
            }
        }
        
        internal static string DiagnosticSummary_FileFilterDescription_XMLFiles {
            get {
                return ResourceManager.GetString("DiagnosticSummary_FileFilterDescription_XMLFiles", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_MessageBoxTitle {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_MessageBoxTitle", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_Status_Cancelled {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_Status_Cancelled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_Status_Cancelling {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_Status_Cancelling", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_Status_Closing {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_Status_Closing", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_Status_Complete {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_Status_Complete", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_Status_Initializing {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_Status_Initializing", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummaryForm_VideoDisabledTemporarilyWarning {
            get {
                return ResourceManager.GetString("DiagnosticsSummaryForm_VideoDisabledTemporarilyWarning", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Alerts_AlertFrequency {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Alerts_AlertFrequency", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Alerts_Motion_Filter {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Alerts_Motion_Filter", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_AsymmetricalView {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_AsymmetricalView", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_GridView {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_GridView", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_Live {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_Live", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_LiveSearch_Layout {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_LiveSearch_Layout", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_OneImageView {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_OneImageView", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_CurrentMode_Search {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_CurrentMode_Search", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_InstallDirectory {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_InstallDirectory", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_CurrentTime {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_CurrentTime", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_LastCalibration {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_LastCalibration", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_Name {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_Name", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_Offset {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_Offset", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_Offset_Value {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_Offset_Value", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_TimeError {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_TimeError", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_TimeZone_TimeServer {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_TimeZone_TimeServer", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Application_Version {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Application_Version", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Audio_Settings {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Audio_Settings", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Audio_Settings_Enabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Audio_Settings_Enabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Audio_Settings_Microphone_Level {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Audio_Settings_Microphone_Level", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_CategoryDescription {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_CategoryDescription", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_CategoryName {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_CategoryName", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_InvalidIpAddress {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_InvalidIpAddress", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Result_FailedValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Result_FailedValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Result_SucceededValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Result_SucceededValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Status_Cancelled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Status_Cancelled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Status_Complete {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Status_Complete", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Status_Error {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Status_Error", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Status_Running {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Status_Running", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_BandwidthTest_Status_Start {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_BandwidthTest_Status_Start", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDetected {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDetected", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDiskUsage {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDiskUsage", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsed {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsed", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsedProtected {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDiskUsage_CameraValue_FilesUsedProtected", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDiskUsage_CameraValue_Used {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDiskUsage_CameraValue_Used", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraDiskUsage_CameraValue_UsedProtected {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraDiskUsage_CameraValue_UsedProtected", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_CameraNotDetected {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_CameraNotDetected", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_AutoLevels {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_AutoLevels", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_AutoLevels_Enabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_AutoLevels_Enabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Brightness {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Brightness", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_CameraIpAddress {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_CameraIpAddress", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_CameraMacAddress {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_CameraMacAddress", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Contrast {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Contrast", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_DeviceType {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_DeviceType", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_DeviceTypeUnknown {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_DeviceTypeUnknown", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Enabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Enabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Enabled_LiveNo_SearchNo {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Enabled_LiveNo_SearchNo", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Enabled_LiveNo_SearchYes {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Enabled_LiveNo_SearchYes", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Enabled_LiveYes_SearchNo {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Enabled_LiveYes_SearchNo", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Enabled_LiveYes_SearchYes {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Enabled_LiveYes_SearchYes", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_FirmwareVersion {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_FirmwareVersion", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_FlipImage {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_FlipImage", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_LastDetected {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_LastDetected", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_MirrorImage {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_MirrorImage", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_MotionDetectionSensitivity {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_MotionDetectionSensitivity", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Name {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Name", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Camera_Resolution {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Camera_Resolution", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Cameras {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Cameras", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_ArchivingDisabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_ArchivingDisabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_DayQuota {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_DayQuota", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_DayQuota_Unlimited {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_DayQuota_Unlimited", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_DiscardingFrom {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_DiscardingFrom", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_FileSystem {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_FileSystem", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_FileSystem_FreeSpace", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_FileSystem_TotalSpace", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Format {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Format", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_LatestRecording {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_LatestRecording", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Local {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Local", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_MaxVideoAllocation {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_MaxVideoAllocation", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_NoVideoPathValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_NoVideoPathValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Remote {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Remote", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_SerialNumber {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_SerialNumber", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Status {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Status", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Status_NotReady {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Status_NotReady", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Status_Ready {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Status_Ready", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_TotalDuration {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_TotalDuration", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_TotalDuration_Value {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_TotalDuration_Value", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_TotalDuration_WithProtected_Value {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_TotalDuration_WithProtected_Value", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_TotalVideoSize {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_TotalVideoSize", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_TotalVideoSizeOtherCameras {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_TotalVideoSizeOtherCameras", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_Type {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_Type", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_DiskUsage_VideoPath {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_DiskUsage_VideoPath", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_CameraAlertSchedules {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_CameraAlertSchedules", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_CameraNotifications {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_CameraNotifications", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_Recipient_Name {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_Recipient_Name", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_To {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_To", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_To_Address {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_To_Address", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_EmailNotifications_TypeOfMessage {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_EmailNotifications_TypeOfMessage", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ErrorTests {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ErrorTests", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ErrorTests_FirewallTest {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ErrorTests_FirewallTest", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ErrorTests_LatestSoftware {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ErrorTests_LatestSoftware", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ErrorTests_TestFailed {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ErrorTests_TestFailed", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ErrorTests_TestPassed {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ErrorTests_TestPassed", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Generic_Minutes {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Generic_Minutes", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Generic_Seconds {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Generic_Seconds", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Custom {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Custom", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Default {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_No_Default", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Skipped {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Skipped", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Custom {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Custom", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Default {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVBridge_PasswordMatch_Yes_Default", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAVPowerSupply {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAVPowerSupply", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAV_DeviceTypeInfo {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAV_DeviceTypeInfo", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAV_MacAddress {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAV_MacAddress", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAV_ManufacturerInfo {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAV_ManufacturerInfo", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_HomePlugAV_Version {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_HomePlugAV_Version", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ItemResultPending_Testing {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ItemResultPending_Testing", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_ItemResultPending_Updating {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_ItemResultPending_Updating", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_MotionDetection {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_MotionDetection", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_MotionDetection_CameraZonesByCameraNumber {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_MotionDetection_CameraZonesByCameraNumber", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_MotionDetection_ZoneCoordinates {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_MotionDetection_ZoneCoordinates", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_MotionDetection_ZoneId {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_MotionDetection_ZoneId", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_MotionDetection_ZoneIsEntireImage {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_MotionDetection_ZoneIsEntireImage", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_OffValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_OffValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_OnValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_OnValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online_Disabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online_Disabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online_Enabled {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online_Enabled", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online_SiteName {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online_SiteName", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online_Status {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online_Status", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Online_Username {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Online_Username", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_PowerlinePerformance {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_PowerlinePerformance", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_PowerlinePerformance_Values {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_PowerlinePerformance_Values", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_UnknownValue {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_UnknownValue", resourceCulture);
            }
        }
        
        internal static string DiagnosticsSummary_Video_Settings {
            get {
                return ResourceManager.GetString("DiagnosticsSummary_Video_Settings", resourceCulture);
            }
        }
        
        internal static string NA_NotApplicable {
            get {
                return ResourceManager.GetString("NA_NotApplicable", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_ConfirmCancelMessage {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_ConfirmCancelMessage", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_DiagnosticsFileSuccessfullyCreated {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_DiagnosticsFileSuccessfullyCreated", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_MessageBoxTitle {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_MessageBoxTitle", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddAdapterInfoFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddAdapterInfoFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddArpReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddArpReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddDxDiagReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddDxDiagReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddFirstRunWizardSettingsFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddFirstRunWizardSettingsFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddHomePlugAVFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddHomePlugAVFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddIPConfigReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddIPConfigReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddInstallLogs {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddInstallLogs", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddInstalledProgramsReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddInstalledProgramsReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddMiniDumpFiles {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddMiniDumpFiles", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddNetworkEndpointReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddNetworkEndpointReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddNetworkRegistryKeysFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddNetworkRegistryKeysFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddPrimaryEventLog {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddPrimaryEventLog", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddRecordingIndexFiles {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddRecordingIndexFiles", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddSecondaryEventLog {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddSecondaryEventLog", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddSummaryFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddSummaryFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddSystemInfoFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddSystemInfoFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_AddUserSettingsFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_AddUserSettingsFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateAdapterInfoFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateAdapterInfoFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateArpReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateArpReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateCameraDiagnosticsReports {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateCameraDiagnosticsReports", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateDxDiagReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateDxDiagReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateHomePlugAVFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateHomePlugAVFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateIPConfigReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateIPConfigReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateInstalledProgramsReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateInstalledProgramsReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateNetworkEndpointReportFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateNetworkEndpointReportFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreateSystemInfoFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreateSystemInfoFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_CreatingDiagnosticsFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_CreatingDiagnosticsFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_SavedDiagnosticsFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_SavedDiagnosticsFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_SavingDiagnosticsFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_SavingDiagnosticsFile", resourceCulture);
            }
        }
        
        internal static string SendDiagnosticsWizard_Progress_SavingSummaryFile {
            get {
                return ResourceManager.GetString("SendDiagnosticsWizard_Progress_SavingSummaryFile", resourceCulture);
            }
        }
    }
}
