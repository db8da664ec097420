namespace SyriRen.Werks.Properties {
    internal partial class Resources {
        
        internal static string TamperLog_CameraMgr_Added {
            get {
                return ResourceManager.GetString("TamperLog_CameraMgr_Added", resourceCulture);
            }
        }

        internal static string TamperLog_CameraMgr_Deleted {
            get {
                return ResourceManager.GetString("TamperLog_CameraMgr_Deleted", resourceCulture);
            }
        }
        
        internal static string TamperLog_Changed {
            get {
                return ResourceManager.GetString("TamperLog_Changed", resourceCulture);
            }
        }
        
        internal static string TamperLog_Created {
            get {
                return ResourceManager.GetString("TamperLog_Created", resourceCulture);
            }
        }
        
        internal static string TamperLog_Deleted {
            get {
                return ResourceManager.GetString("TamperLog_Deleted", resourceCulture);
            }
        }
        
        internal static string TamperLog_FileSystemDisabled {
            get {
                return ResourceManager.GetString("TamperLog_FileSystemDisabled", resourceCulture);
            }
        }
        
        internal static string TamperLog_FileSystemEnabled {
            get {
                return ResourceManager.GetString("TamperLog_FileSystemEnabled", resourceCulture);
            }
        }
        
        internal static string TamperLog_Reason_DayQuota {
            get {
                return ResourceManager.GetString("TamperLog_Reason_DayQuota", resourceCulture);
            }
        }
        
        internal static string TamperLog_Reason_DiskQuota {
            get {
                return ResourceManager.GetString("TamperLog_Reason_DiskQuota", resourceCulture);
            }
        }

        internal static string TamperLog_Reason_LowFreeSpace {
            get {
                return ResourceManager.GetString("TamperLog_Reason_LowFreeSpace", resourceCulture);
            }
        }
        
        internal static string TamperLog_Reason_Unknown {
            get {
                return ResourceManager.GetString("TamperLog_Reason_Unknown", resourceCulture);
            }
        }
        
        internal static string TamperLog_Reason_User {
            get {
                return ResourceManager.GetString("TamperLog_Reason_User", resourceCulture);
            }
        }
        
        internal static string TamperLog_Renamed {
            get {
                return ResourceManager.GetString("TamperLog_Renamed", resourceCulture);
            }
        }
        
        internal static string TamperLog_RootVideoDirectoryChanged {
            get {
                return ResourceManager.GetString("TamperLog_RootVideoDirectoryChanged", resourceCulture);
            }
        }
        
        internal static string TamperLog_RootVideoDirectoryNotValid {
            get {
                return ResourceManager.GetString("TamperLog_RootVideoDirectoryNotValid", resourceCulture);
            }
        }
        
        internal static string TamperLog_Starting {
            get {
                return ResourceManager.GetString("TamperLog_Starting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tick {
            get {
                object obj = ResourceManager.GetObject("tick", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TimeLine__Tooltip_SelectTime0_Format {
            get {
                return ResourceManager.GetString("TimeLine__Tooltip_SelectTime0_Format", resourceCulture);
            }
        }
        
        internal static string TimeLine_DeleteCurrentSegments_Caption {
            get {
                return ResourceManager.GetString("TimeLine_DeleteCurrentSegments_Caption", resourceCulture);
            }
        }

        internal static string TimeLine_DeleteCurrentSegments_Multiple {
            get {
                return ResourceManager.GetString("TimeLine_DeleteCurrentSegments_Multiple", resourceCulture);
            }
        }
        
        internal static string TimeLine_DeleteCurrentSegments_Single {
            get {
                return ResourceManager.GetString("TimeLine_DeleteCurrentSegments_Single", resourceCulture);
            }
        }
        
        internal static string TimeLine_HoverTooltipForSegment_Dir0File1Length2_Format {
            get {
                return ResourceManager.GetString("TimeLine_HoverTooltipForSegment_Dir0File1Length2_Format", resourceCulture);
            }
        }
        
        internal static string TimeLine_ProtectCurrentSegments_Caption {
            get {
                return ResourceManager.GetString("TimeLine_ProtectCurrentSegments_Caption", resourceCulture);
            }
        }
        
        internal static string TimeLine_ProtectCurrentSegments_Multiple {
            get {
                return ResourceManager.GetString("TimeLine_ProtectCurrentSegments_Multiple", resourceCulture);
            }
        }
        
        internal static string TimeLine_ProtectCurrentSegments_Single {
            get {
                return ResourceManager.GetString("TimeLine_ProtectCurrentSegments_Single", resourceCulture);
            }
        }
        
        internal static string TimeLine_SegmentListProblemTitle_SegmentListsFileProblems {
            get {
                return ResourceManager.GetString("TimeLine_SegmentListProblemTitle_SegmentListsFileProblems", resourceCulture);
            }
        }
        
        internal static string TimeLine_SelectTime0_SecondsPerDivision_Format {
            get {
                return ResourceManager.GetString("TimeLine_SelectTime0_SecondsPerDivision_Format", resourceCulture);
            }
        }
        
        internal static string TimeLine_TimeScale0_Format {
            get {
                return ResourceManager.GetString("TimeLine_TimeScale0_Format", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_BlueBall_TimeScale0_Format {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_BlueBall_TimeScale0_Format", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_ClickForHelp {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_ClickForHelp", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_DisabledButProblemsExist {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_DisabledButProblemsExist", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_DisablePlayback {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_DisablePlayback", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_EnabledButProblemsExist {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_EnabledButProblemsExist", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_EnablePlayback {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_EnablePlayback", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_TimePerDivision_0_HoursPerDivision {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_TimePerDivision_0_HoursPerDivision", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_TimePerDivision_0_MinutesPerDivision {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_TimePerDivision_0_MinutesPerDivision", resourceCulture);
            }
        }
        
        internal static string TimeLine_Tooltip_TimePerDivision_0_SecondsPerDivison {
            get {
                return ResourceManager.GetString("TimeLine_Tooltip_TimePerDivision_0_SecondsPerDivison", resourceCulture);
            }
        }
        
        internal static string TimeLine_UnprotectCurrentSegments_Caption {
            get {
                return ResourceManager.GetString("TimeLine_UnprotectCurrentSegments_Caption", resourceCulture);
            }
        }
        
        internal static string TimeLine_UnprotectCurrentSegments_Multiple {
            get {
                return ResourceManager.GetString("TimeLine_UnprotectCurrentSegments_Multiple", resourceCulture);
            }
        }
        
        internal static string TimeLine_UnprotectCurrentSegments_Single {
            get {
                return ResourceManager.GetString("TimeLine_UnprotectCurrentSegments_Single", resourceCulture);
            }
        }
        
        internal static string TimeLine_VideoDirectoryError {
            get {
                return ResourceManager.GetString("TimeLine_VideoDirectoryError", resourceCulture);
            }
        }
        
        internal static string TimeLine_VideoFileManagerDisabled {
            get {
                return ResourceManager.GetString("TimeLine_VideoFileManagerDisabled", resourceCulture);
            }
        }
        
        internal static string TipOfTheDayForm_ClickHereToLearnMore {
            get {
                return ResourceManager.GetString("TipOfTheDayForm_ClickHereToLearnMore", resourceCulture);
            }
        }
        
        internal static string TipOfTheDayForm_NextTip {
            get {
                return ResourceManager.GetString("TipOfTheDayForm_NextTip", resourceCulture);
            }
        }

        internal static string TipOfTheDayForm_PrevTip {
            get {
                return ResourceManager.GetString("TipOfTheDayForm_PrevTip", resourceCulture);
            }
        }

        internal static string TipOfTheDayForm_ViewHelpSystemNow {
            get {
                return ResourceManager.GetString("TipOfTheDayForm_ViewHelpSystemNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap TitleLogo {
            get {
                object obj = ResourceManager.GetObject("TitleLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ToolTipTitle_CameraEnabledButtonDisabled {
            get {
                return ResourceManager.GetString("ToolTipTitle_CameraEnabledButtonDisabled", resourceCulture);
            }
        }
        
        internal static string ToolTipTitle_PlaybackSpeedReduced {
            get {
                return ResourceManager.GetString("ToolTipTitle_PlaybackSpeedReduced", resourceCulture);
            }
        }

        internal static string UnexpectedStartupError_PleaseContactTechnicalSupport {
            get {
                return ResourceManager.GetString("UnexpectedStartupError_PleaseContactTechnicalSupport", resourceCulture);
            }
        }
        
        internal static string UnknownCameraName {
            get {
                return ResourceManager.GetString("UnknownCameraName", resourceCulture);
            }
        }
        
        internal static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Upload {
            get {
                object obj = ResourceManager.GetObject("Upload", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string UploadVideoFile_302Redirect {
            get {
                return ResourceManager.GetString("UploadVideoFile_302Redirect", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_ExtractingMetadata {
            get {
                return ResourceManager.GetString("UploadVideoFile_ExtractingMetadata", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_LoggingInToServer {
            get {
                return ResourceManager.GetString("UploadVideoFile_LoggingInToServer", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_LoginFailed {
            get {
                return ResourceManager.GetString("UploadVideoFile_LoginFailed", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_LoginFailed2 {
            get {
                return ResourceManager.GetString("UploadVideoFile_LoginFailed2", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_PreparingToUpload {
            get {
                return ResourceManager.GetString("UploadVideoFile_PreparingToUpload", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_ProgressString {
            get {
                return ResourceManager.GetString("UploadVideoFile_ProgressString", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_ReceivedResponseFromServer {
            get {
                return ResourceManager.GetString("UploadVideoFile_ReceivedResponseFromServer", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_UploadingVideoAndThumb {
            get {
                return ResourceManager.GetString("UploadVideoFile_UploadingVideoAndThumb", resourceCulture);
            }
        }
        
        internal static string UploadVideoFile_WaitingForResponse {
            get {
                return ResourceManager.GetString("UploadVideoFile_WaitingForResponse", resourceCulture);
            }
        }
        
        internal static string UPnP_DuplicateIPAddressError_Msg {
            get {
                return ResourceManager.GetString("UPnP_DuplicateIPAddressError_Msg", resourceCulture);
            }
        }
        
        internal static string UPnP_DuplicateIPAddressError_Title {
            get {
                return ResourceManager.GetString("UPnP_DuplicateIPAddressError_Title", resourceCulture);
            }
        }
        
        internal static string UPnP_FoundCam {
            get {
                return ResourceManager.GetString("UPnP_FoundCam", resourceCulture);
            }
        }
        
        internal static string UPnP_TooManyCameras_Msg {
            get {
                return ResourceManager.GetString("UPnP_TooManyCameras_Msg", resourceCulture);
            }
        }
        
        internal static string UPnP_TooManyCameras_Title {
            get {
                return ResourceManager.GetString("UPnP_TooManyCameras_Title", resourceCulture);
            }
        }
        
        internal static string UrlInvalidTitle {
            get {
                return ResourceManager.GetString("UrlInvalidTitle", resourceCulture);
            }
        }
        
        internal static string UrlManager_LaunchUrlInWebBrowser_Error_Message {
            get {
                return ResourceManager.GetString("UrlManager_LaunchUrlInWebBrowser_Error_Message", resourceCulture);
            }
        }

        internal static string UrlManager_LaunchUrlInWebBrowser_Error_Title {
            get {
                return ResourceManager.GetString("UrlManager_LaunchUrlInWebBrowser_Error_Title", resourceCulture);
            }
        }
        
        internal static string UrlSeemsToBeInvalidWarning {
            get {
                return ResourceManager.GetString("UrlSeemsToBeInvalidWarning", resourceCulture);
            }
        }
        
        internal static string Used {
            get {
                return ResourceManager.GetString("Used", resourceCulture);
            }
        }
        
        internal static string UserAssignedAlertsMode_ManuallyArmed_Description {
            get {
                return ResourceManager.GetString("UserAssignedAlertsMode_ManuallyArmed_Description", resourceCulture);
            }
        }
        
        internal static string UserAssignedAlertsMode_ManuallyDisabled_Description {
            get {
                return ResourceManager.GetString("UserAssignedAlertsMode_ManuallyDisabled_Description", resourceCulture);
            }
        }
        
        internal static string UserAssignedAlertsMode_UsingSchedule_Description {
            get {
                return ResourceManager.GetString("UserAssignedAlertsMode_UsingSchedule_Description", resourceCulture);
            }
        }
        
        internal static string VeryShortCameraNameFromCameraNumber {
            get {
                return ResourceManager.GetString("VeryShortCameraNameFromCameraNumber", resourceCulture);
            }
        }

        internal static string VideoFileManager_0_IsNotAValidDirectoryToStoreVideoFiles_Format {
            get {
                return ResourceManager.GetString("VideoFileManager_0_IsNotAValidDirectoryToStoreVideoFiles_Format", resourceCulture);
            }
        }

        internal static string VideoFileManager_Cam01SegmentsSaved_Format {
            get {
                return ResourceManager.GetString("VideoFileManager_Cam01SegmentsSaved_Format", resourceCulture);
            }
        }

        internal static string VideoFileManager_CDRomDrivesNotSupported {
            get {
                return ResourceManager.GetString("VideoFileManager_CDRomDrivesNotSupported", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ChangeLocationOfVideoFiles {
            get {
                return ResourceManager.GetString("VideoFileManager_ChangeLocationOfVideoFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_CheckYourEntryForErrorsAndTryAgain {
            get {
                return ResourceManager.GetString("VideoFileManager_CheckYourEntryForErrorsAndTryAgain", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ConfirmCreateDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_ConfirmCreateDirectory", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_CreateDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_CreateDirectory", resourceCulture);
            }
        }

        internal static string VideoFileManager_CurrentlyCommandCenterDoesNotSupportUNCPathsForTheVideoDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_CurrentlyCommandCenterDoesNotSupportUNCPathsForTheVideoDirectory", resourceCulture);
            }
        }

        internal static string VideoFileManager_DefaultVideoFolderName {
            get {
                return ResourceManager.GetString("VideoFileManager_DefaultVideoFolderName", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_DeleteTheSelectedVideoFile {
            get {
                return ResourceManager.GetString("VideoFileManager_DeleteTheSelectedVideoFile", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_DeleteThisFile {
            get {
                return ResourceManager.GetString("VideoFileManager_DeleteThisFile", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_DeleteVideoFiles {
            get {
                return ResourceManager.GetString("VideoFileManager_DeleteVideoFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_Deleting {
            get {
                return ResourceManager.GetString("VideoFileManager_Deleting", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_DriveNotFound {
            get {
                return ResourceManager.GetString("VideoFileManager_DriveNotFound", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ErrorCreatingDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_ErrorCreatingDirectory", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ErrorDelete {
            get {
                return ResourceManager.GetString("VideoFileManager_ErrorDelete", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ErrorMovingOneOrMoreVideoFilesOrDirectories {
            get {
                return ResourceManager.GetString("VideoFileManager_ErrorMovingOneOrMoreVideoFilesOrDirectories", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ErrorProtect {
            get {
                return ResourceManager.GetString("VideoFileManager_ErrorProtect", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ErrorUnprotect {
            get {
                return ResourceManager.GetString("VideoFileManager_ErrorUnprotect", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_FailedToMoveVideoDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_FailedToMoveVideoDirectory", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_FileIsReadOnly_MustMakeItWriteable {
            get {
                return ResourceManager.GetString("VideoFileManager_FileIsReadOnly_MustMakeItWriteable", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_IsDirectorySupportedForVideoDirectory_AbsolutePathRequired {
            get {
                return ResourceManager.GetString("VideoFileManager_IsDirectorySupportedForVideoDirectory_AbsolutePathRequired", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_IsNotAValidEntry_Format {
            get {
                return ResourceManager.GetString("VideoFileManager_IsNotAValidEntry_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_LowDiskSpaceWarning {
            get {
                return ResourceManager.GetString("VideoFileManager_LowDiskSpaceWarning", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_MoveExistingVideoFiles {
            get {
                return ResourceManager.GetString("VideoFileManager_MoveExistingVideoFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_MovingVideoDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_MovingVideoDirectory", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_MustUnprotectSegmentBeforeItCanBeDeleted {
            get {
                return ResourceManager.GetString("VideoFileManager_MustUnprotectSegmentBeforeItCanBeDeleted", resourceCulture);
            }
        }

        internal static string VideoFileManager_NetworkedDrivesNotSupported {
            get {
                return ResourceManager.GetString("VideoFileManager_NetworkedDrivesNotSupported", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_OKToDelete {
            get {
                return ResourceManager.GetString("VideoFileManager_OKToDelete", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_OKToDeleteExcessVideoFiles {
            get {
                return ResourceManager.GetString("VideoFileManager_OKToDeleteExcessVideoFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_PleaseEnterADirectoryToStoreVideoSegments {
            get {
                return ResourceManager.GetString("VideoFileManager_PleaseEnterADirectoryToStoreVideoSegments", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_RAMDrivesNotSupported {
            get {
                return ResourceManager.GetString("VideoFileManager_RAMDrivesNotSupported", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_RebuildingSegmentList {
            get {
                return ResourceManager.GetString("VideoFileManager_RebuildingSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_RemovableDrivesNotSupported {
            get {
                return ResourceManager.GetString("VideoFileManager_RemovableDrivesNotSupported", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_TheDirectory0CouldNotBeCreated_Format {
            get {
                return ResourceManager.GetString("VideoFileManager_TheDirectory0CouldNotBeCreated_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_ThePathIsTooLong_PleaseTryAgainWithAShorterPath {
            get {
                return ResourceManager.GetString("VideoFileManager_ThePathIsTooLong_PleaseTryAgainWithAShorterPath", resourceCulture);
            }
        }

        internal static string VideoFileManager_TimeZoneChangedRequiringRebuild_Message {
            get {
                return ResourceManager.GetString("VideoFileManager_TimeZoneChangedRequiringRebuild_Message", resourceCulture);
            }
        }

        internal static string VideoFileManager_TimeZoneChangedRequiringRebuild_Title {
            get {
                return ResourceManager.GetString("VideoFileManager_TimeZoneChangedRequiringRebuild_Title", resourceCulture);
            }
        }

        internal static string VideoFileManager_TimeZoneChangedRequiringRebuildCancel_Message {
            get {
                return ResourceManager.GetString("VideoFileManager_TimeZoneChangedRequiringRebuildCancel_Message", resourceCulture);
            }
        }

        internal static string VideoFileManager_UnableToAddCamera {
            get {
                return ResourceManager.GetString("VideoFileManager_UnableToAddCamera", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_UnknownDriveTypeNotSupported {
            get {
                return ResourceManager.GetString("VideoFileManager_UnknownDriveTypeNotSupported", resourceCulture);
            }
        }

        internal static string VideoFileManager_VideoDirectoryNotValid_Long {
            get {
                return ResourceManager.GetString("VideoFileManager_VideoDirectoryNotValid_Long", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_VideoDriveRunningLowOnFreeDiskSpace {
            get {
                return ResourceManager.GetString("VideoFileManager_VideoDriveRunningLowOnFreeDiskSpace", resourceCulture);
            }
        }
        
        internal static string VideoFileManager_VideoFilesExceedQuota {
            get {
                return ResourceManager.GetString("VideoFileManager_VideoFilesExceedQuota", resourceCulture);
            }
        }

        internal static string VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory {
            get {
                return ResourceManager.GetString("VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_0of1Deleted2PctComplete_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_0of1Deleted2PctComplete_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_0of1FilesForCamera234FilesTotalProcessed_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_0of1FilesForCamera234FilesTotalProcessed_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_0of1FilesProcessed_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_0of1FilesProcessed_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToDeleteOldVideoFiles {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToDeleteOldVideoFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheSegmentIndexFile0_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheSegmentIndexFile0_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheVideoSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToLoadTheVideoSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRebuildTheVideoSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRebuildTheVideoSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRestoreTheSegmentIndexFile0_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRestoreTheSegmentIndexFile0_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRestoreTheVideoSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToRestoreTheVideoSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToSaveTheSegmentIndexFile {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredAttemptingToSaveTheSegmentIndexFile", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_AnUnexpectedErrorOccurredWhileAttemptingToResolveFilenameConflicts {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_AnUnexpectedErrorOccurredWhileAttemptingToResolveFilenameConflicts", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_BeginningCameraSegmentListRebuild {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_BeginningCameraSegmentListRebuild", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_BeginningIndexFileProcessing {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_BeginningIndexFileProcessing", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_BeginningSegmentIndexFileRestore {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_BeginningSegmentIndexFileRestore", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_BeginningSegmentIndexFileSave {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_BeginningSegmentIndexFileSave", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_CameraProgress {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_CameraProgress", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_CheckingFile_0_of_1_2_ConflictsResolved_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_CheckingFile_0_of_1_2_ConflictsResolved_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_Deleted0Dated1D1T_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_Deleted0Dated1D1T_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_Discovered0FilesToProcessFor1Cameras_Format", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorDeletingFiles {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorDeletingFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorLoadingSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorLoadingSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorRebuildingSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorRebuildingSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorRestoringSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorRestoringSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorSavingOrLoadingSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorSavingOrLoadingSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorSavingOrRestoringSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorSavingOrRestoringSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_ErrorSavingSegmentList {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_ErrorSavingSegmentList", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_FinishedRebuildingSegmentListsForCurrentCameras {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_FinishedRebuildingSegmentListsForCurrentCameras", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_FinishedRewritingIndexFiles {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_FinishedRewritingIndexFiles", resourceCulture);
            }
        }

        internal static string VideoFileOperationDialog_FinishedSavingIndexFilesForCurrentCameras {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_FinishedSavingIndexFilesForCurrentCameras", resourceCulture);
            }
        }

        internal static string VideoFileOperationDialog_PreparingToDeleteFiles {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_PreparingToDeleteFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_PreparingToLoadIndexFiles {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_PreparingToLoadIndexFiles", resourceCulture);
            }
        }
        
        internal static string VideoFileOperationDialog_PreparingToProcessIndexFile {
            get {
                return ResourceManager.GetString("VideoFileOperationDialog_PreparingToProcessIndexFile", resourceCulture);
            }
        }
    }
}
