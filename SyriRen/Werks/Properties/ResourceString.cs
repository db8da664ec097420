/*
 * Exposes localized strings and two bitmaps as static read-only properties of the partial
 * Resources class. Each getter passes a fixed key literal and resourceCulture to ResourceManager
 * and returns what the lookup yields. Nothing is cached, so every read performs a fresh lookup.
 * String properties call GetString, while WarningHS and WizardLeft call GetObject and cast the
 * result to Bitmap. Only the key literal is matched against the stored resources; the property
 * name plays no part in the lookup.
 */
using System.Resources;
using SyriRen.Logging;

namespace SyriRen.Werks.Properties
{
    /// <summary>
    /// Wraps ResourceManager to get localized resource strings
    /// </summary>
    ///
    internal partial class Resources
    {
        /// VideoFileOperationDialog_PreparingToRebuildSegmentChain
        internal static string VideoFileOperationDialog_PreparingToRebuildSegmentChain
        {
            // Like every string property here, this returns null rather than throwing when the key
            // is absent from both the culture-specific and neutral resources. Callers that format
            // or display the value would then receive null.
            get { return ResourceManager.GetString("VideoFileOperationDialog_PreparingToRebuildSegmentChain", resourceCulture); }
        }

        /// VideoFileOperationDialog_PreparingToRestoreIndexFile
        internal static string VideoFileOperationDialog_PreparingToRestoreIndexFile
        {
            // PreparingToRestoreIndexFile and PreparingToRestoreIndexFiles are two separate keys.
            // The trailing s is part of the lookup name, so each entry must exist in the resource
            // file on its own.
            get { return ResourceManager.GetString("VideoFileOperationDialog_PreparingToRestoreIndexFile", resourceCulture); }
        }

        /// VideoFileOperationDialog_PreparingToRestoreIndexFiles
        internal static string VideoFileOperationDialog_PreparingToRestoreIndexFiles
        {
            // A null resourceCulture makes ResourceManager use the current thread's UI culture.
            // The text returned can therefore differ between reads if that culture changes in
            // between.
            get { return ResourceManager.GetString("VideoFileOperationDialog_PreparingToRestoreIndexFiles", resourceCulture); }
        }

        /// VideoFileOperationDialog_RebuiltVideoForDay
        internal static string VideoFileOperationDialog_RebuiltVideoForDay
        {
            // Each read calls GetString again, and the property keeps no copy of the result. Two
            // reads of the same property always perform two lookups.
            get { return ResourceManager.GetString("VideoFileOperationDialog_RebuiltVideoForDay", resourceCulture); }
        }

        /// VideoFileOperationDialog_RewritingIndexFiles
        internal static string VideoFileOperationDialog_RewritingIndexFiles
        {
            // When the active culture lacks this key, ResourceManager falls back through the
            // parent cultures to the neutral resources. A partly translated resource set still
            // yields text this way.
            get { return ResourceManager.GetString("VideoFileOperationDialog_RewritingIndexFiles", resourceCulture); }
        }

        /// VideoFileOperationsCompleted
        internal static string VideoFileOperationsCompleted
        {
            // This key lacks the Dialog_ segment carried by the neighbouring keys. The literal as
            // written is what must exist in the resource file.
            get { return ResourceManager.GetString("VideoFileOperationsCompleted", resourceCulture); }
        }

        /// VideoSegment_CameraNameAndStartTime
        internal static string VideoSegment_CameraNameAndStartTime
        {
            // The VideoSegment_ properties form a group by name only. Each getter is independent
            // and can be read in any order.
            get { return ResourceManager.GetString("VideoSegment_CameraNameAndStartTime", resourceCulture); }
        }

        /// VideoSegment_FrameRate_0_FramesPerSecond
        internal static string VideoSegment_FrameRate_0_FramesPerSecond
        {
            // The stored text is returned unchanged, and any formatting of the result is left to
            // the caller.
            get { return ResourceManager.GetString("VideoSegment_FrameRate_0_FramesPerSecond", resourceCulture); }
        }

        /// VideoSegment_PendingDownload_DotDotDot
        internal static string VideoSegment_PendingDownload_DotDotDot
        {
            get { return ResourceManager.GetString("VideoSegment_PendingDownload_DotDotDot", resourceCulture); }
        }

        /// VideoSegment_Resolution
        internal static string VideoSegment_Resolution
        {
            get { return ResourceManager.GetString("VideoSegment_Resolution", resourceCulture); }
        }

        /// VideoSegmentPropertiesForm_PropertyNotSet
        internal static string VideoSegmentPropertiesForm_PropertyNotSet
        {
            // Renaming this property would not rename the resource. The string literal passed to
            // GetString is the only link to the stored entry.
            get { return ResourceManager.GetString("VideoSegmentPropertiesForm_PropertyNotSet", resourceCulture); }
        }

        /// VideoSegmentPropertiesForm_SaveError_Title
        internal static string VideoSegmentPropertiesForm_SaveError_Title
        {
            get { return ResourceManager.GetString("VideoSegmentPropertiesForm_SaveError_Title", resourceCulture); }
        }

        /// VideoSegmentPropertiesForm_SaveError_Unexpected
        internal static string VideoSegmentPropertiesForm_SaveError_Unexpected
        {
            get { return ResourceManager.GetString("VideoSegmentPropertiesForm_SaveError_Unexpected", resourceCulture); }
        }

        /// VideoSegmentPropertiesForm_SaveError_WriteToFile
        internal static string VideoSegmentPropertiesForm_SaveError_WriteToFile
        {
            get { return ResourceManager.GetString("VideoSegmentPropertiesForm_SaveError_WriteToFile", resourceCulture); }
        }

        /// VideoUpload_EmptyResponseFromServer
        internal static string VideoUpload_EmptyResponseFromServer
        {
            // VideoUpload_ and VideoUploadResult_ keys are separate entries, and a shared prefix
            // does not share text between them.
            get { return ResourceManager.GetString("VideoUpload_EmptyResponseFromServer", resourceCulture); }
        }

        /// VideoUpload_UnexpectedResponseFromServer
        internal static string VideoUpload_UnexpectedResponseFromServer
        {
            get { return ResourceManager.GetString("VideoUpload_UnexpectedResponseFromServer", resourceCulture); }
        }

        /// VideoUploadResult_ErrorAuthentication_Description
        internal static string VideoUploadResult_ErrorAuthentication_Description
        {
            // Each VideoUploadResult_ getter maps one key to one property. If a specific
            // description is missing, this code does not fall back to the general description; it
            // returns null.
            get { return ResourceManager.GetString("VideoUploadResult_ErrorAuthentication_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorDBFailure_Description
        internal static string VideoUploadResult_ErrorDBFailure_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorDBFailure_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorDuplicateClip_Description
        internal static string VideoUploadResult_ErrorDuplicateClip_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorDuplicateClip_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorFileIO_Description
        internal static string VideoUploadResult_ErrorFileIO_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorFileIO_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorGeneral_Description
        internal static string VideoUploadResult_ErrorGeneral_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorGeneral_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorMissingFileComponent_Description
        internal static string VideoUploadResult_ErrorMissingFileComponent_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorMissingFileComponent_Description", resourceCulture); }
        }

        /// VideoUploadResult_ErrorNoAvailableSpace_Description
        internal static string VideoUploadResult_ErrorNoAvailableSpace_Description
        {
            get
            {
                // The call only wraps over two lines; its arguments and behaviour match the
                // single-line getters.
                return ResourceManager.GetString("VideoUploadResult_ErrorNoAvailableSpace_Description",
                    resourceCulture);
            }
        }

        /// VideoUploadResult_ErrorQuotaExceeded_Description
        internal static string VideoUploadResult_ErrorQuotaExceeded_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_ErrorQuotaExceeded_Description", resourceCulture); }
        }

        /// VideoUploadResult_Success_Description
        internal static string VideoUploadResult_Success_Description
        {
            get { return ResourceManager.GetString("VideoUploadResult_Success_Description", resourceCulture); }
        }

        /// WantToCancelChanges
        internal static string WantToCancelChanges
        {
            get { return ResourceManager.GetString("WantToCancelChanges", resourceCulture); }
        }

        /// Warning
        internal static string Warning
        {
            // ResourceManager matches keys exactly, so this short key returns only the entry named
            // precisely Warning.
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }

        /// System.Drawing.Bitmap similar to (Bitmap).
        internal static System.Drawing.Bitmap WarningHS
        {
            get
            {
                // GetObject searches the same culture chain as GetString and returns null when no
                // object is stored under the key.
                object obj = ResourceManager.GetObject("WarningHS", resourceCulture);
                // This is a direct cast: a null result passes through as a null Bitmap, while a
                // stored object of any other type throws InvalidCastException here.
                return (System.Drawing.Bitmap)(obj);
            }
        }

        /// WerksMessageNotifyForm_NextDisplayTime_NotAgain
        internal static string WerksMessageNotifyForm_NextDisplayTime_NotAgain
        {
            get
            {
                // The five NextDisplayTime getters are independent text lookups, and nothing in
                // them links a caption to an actual time span.
                return ResourceManager.GetString("WerksMessageNotifyForm_NextDisplayTime_NotAgain", resourceCulture);
            }
        }

        /// WerksMessageNotifyForm_NextDisplayTime_OneMonth
        internal static string WerksMessageNotifyForm_NextDisplayTime_OneMonth
        {
            get { return ResourceManager.GetString("WerksMessageNotifyForm_NextDisplayTime_OneMonth", resourceCulture); }
        }

        /// WerksMessageNotifyForm_NextDisplayTime_OneWeek
        internal static string WerksMessageNotifyForm_NextDisplayTime_OneWeek
        {
            get { return ResourceManager.GetString("WerksMessageNotifyForm_NextDisplayTime_OneWeek", resourceCulture); }
        }

        /// WerksMessageNotifyForm_NextDisplayTime_Tomorrow
        internal static string WerksMessageNotifyForm_NextDisplayTime_Tomorrow
        {
            get { return ResourceManager.GetString("WerksMessageNotifyForm_NextDisplayTime_Tomorrow", resourceCulture); }
        }

        /// WerksMessageNotifyForm_NextDisplayTime_TwoWeeks
        internal static string WerksMessageNotifyForm_NextDisplayTime_TwoWeeks
        {
            get { return ResourceManager.GetString("WerksMessageNotifyForm_NextDisplayTime_TwoWeeks", resourceCulture); }
        }

        /// WerksUpdates_NoUpdatesAvailable_Message
        internal static string WerksUpdates_NoUpdatesAvailable_Message
        {
            // Message and Title are separate keys. If one is missing it returns null, while the
            // other still resolves.
            get { return ResourceManager.GetString("WerksUpdates_NoUpdatesAvailable_Message", resourceCulture); }
        }

        /// WerksUpdates_NoUpdatesAvailable_Title
        internal static string WerksUpdates_NoUpdatesAvailable_Title
        {
            get { return ResourceManager.GetString("WerksUpdates_NoUpdatesAvailable_Title", resourceCulture); }
        }

        /// What_New_Feature_In_This_Version
        internal static string What_New_Feature_In_This_Version
        {
            get { return ResourceManager.GetString("What_New_Feature_In_This_Version", resourceCulture); }
        }

        /// What_New_Feature_In_This_Version_Cancel_Button
        internal static string What_New_Feature_In_This_Version_Cancel_Button
        {
            get { return ResourceManager.GetString("What_New_Feature_In_This_Version_Cancel_Button", resourceCulture); }
        }

        /// What_New_Feature_In_This_Version_Ok_Button
        internal static string What_New_Feature_In_This_Version_Ok_Button
        {
            // Button captions are looked up like any other string, and the getter neither adds nor
            // trims characters.
            get { return ResourceManager.GetString("What_New_Feature_In_This_Version_Ok_Button", resourceCulture); }
        }

        /// SyriRen
        internal static string SyriRen
        {
            // SyriRen is a plain resource key; its match with the namespace name has no effect on
            // the lookup.
            get { return ResourceManager.GetString("SyriRen", resourceCulture); }
        }

        /// SyriRenFirewallWarning
        internal static string SyriRenFirewallWarning
        {
            get
            {
                return ResourceManager.GetString("SyriRenFirewallWarning", resourceCulture);
            }
        }

        /// SyriRenOnlineChangeAccountParametersLinkText
        internal static string SyriRenOnlineChangeAccountParametersLinkText
        {
            get
            {
                // The key ends in LinkText, but the getter returns a plain string like the rest.
                return ResourceManager.GetString("SyriRenOnlineChangeAccountParametersLinkText",
                    resourceCulture);
            }
        }

        /// SyriRenOnlineCreateAccountText
        internal static string SyriRenOnlineCreateAccountText
        {
            get { return ResourceManager.GetString("SyriRenOnlineCreateAccountText", resourceCulture); }
        }

        /// SyrirenSetupWizard
        internal static string SyrirenSetupWizard
        {
            // The key's casing differs from the SyriRen keys above; lookups are by exact key, so
            // keep it as written.
            get { return ResourceManager.GetString("SyrirenSetupWizard", resourceCulture); }
        }

        /// Window_CameraHasFullImageZone_DeleteZone_Message
        internal static string Window_CameraHasFullImageZone_DeleteZone_Message
        {
            get
            {
                return ResourceManager.GetString("Window_CameraHasFullImageZone_DeleteZone_Message",
                    resourceCulture);
            }
        }

        /// Window_CameraMode_Live
        internal static string Window_CameraMode_Live
        {
            get { return ResourceManager.GetString("Window_CameraMode_Live", resourceCulture); }
        }

        /// Window_CameraMode_LiveRec
        internal static string Window_CameraMode_LiveRec
        {
            get { return ResourceManager.GetString("Window_CameraMode_LiveRec", resourceCulture); }
        }

        /// Window_CameraMode_Playback
        internal static string Window_CameraMode_Playback
        {
            get { return ResourceManager.GetString("Window_CameraMode_Playback", resourceCulture); }
        }

        /// Window_CameraOfflineLabel
        internal static string Window_CameraOfflineLabel
        {
            get { return ResourceManager.GetString("Window_CameraOfflineLabel", resourceCulture); }
        }

        /// Window_CameraOfflineUnknown
        internal static string Window_CameraOfflineUnknown
        {
            get { return ResourceManager.GetString("Window_CameraOfflineUnknown", resourceCulture); }
        }

        /// Window_CamNumAndName_C01_Format
        internal static string Window_CamNumAndName_C01_Format
        {
            // The getter passes no camera number or name into the lookup, so any substitution into
            // this text happens in the caller.
            get { return ResourceManager.GetString("Window_CamNumAndName_C01_Format", resourceCulture); }
        }

        /// Window_CurrentlyTheMaximumNumberOfMotionZonesAllowedIs_0
        internal static string Window_CurrentlyTheMaximumNumberOfMotionZonesAllowedIs_0
        {
            get
            {
                // Like the other keys ending in a digit, the raw stored text is returned with no
                // arguments applied.
                return ResourceManager.GetString("Window_CurrentlyTheMaximumNumberOfMotionZonesAllowedIs_0",
                    resourceCulture);
            }
        }

        /// Window_FindingCamera
        internal static string Window_FindingCamera
        {
            get { return ResourceManager.GetString("Window_FindingCamera", resourceCulture); }
        }

        /// Window_MaximumMotionZones
        internal static string Window_MaximumMotionZones
        {
            get { return ResourceManager.GetString("Window_MaximumMotionZones", resourceCulture); }
        }

        /// Window_NoRecording
        internal static string Window_NoRecording
        {
            get { return ResourceManager.GetString("Window_NoRecording", resourceCulture); }
        }

        /// Window_PendingDownload
        internal static string Window_PendingDownload
        {
            get { return ResourceManager.GetString("Window_PendingDownload", resourceCulture); }
        }

        /// Window_PlaybackDisabled
        internal static string Window_PlaybackDisabled
        {
            get { return ResourceManager.GetString("Window_PlaybackDisabled", resourceCulture); }
        }

        /// Window_Tooltip_ToggleFullView
        internal static string Window_Tooltip_ToggleFullView
        {
            get { return ResourceManager.GetString("Window_Tooltip_ToggleFullView", resourceCulture); }
        }

        /// WizardBack
        internal static string WizardBack
        {
            get { return ResourceManager.GetString("WizardBack", resourceCulture); }
        }

        /// WizardFinish
        internal static string WizardFinish
        {
            get { return ResourceManager.GetString("WizardFinish", resourceCulture); }
        }

        /// System.Drawing.Bitmap similar to (Bitmap).
        internal static System.Drawing.Bitmap WizardLeft
        {
            get
            {
                // This follows the same pattern as WarningHS: a null result comes back as null,
                // and a non-Bitmap resource throws on the cast below.
                object obj = ResourceManager.GetObject("WizardLeft", resourceCulture);
                return (System.Drawing.Bitmap)(obj);
            }
        }

        /// WizardNext
        internal static string WizardNext
        {
            get { return ResourceManager.GetString("WizardNext", resourceCulture); }
        }

        /// WouldYouLikeToContinue
        internal static string WouldYouLikeToContinue
        {
            // This is looked up per read like every other property, so a resource-file edit shows
            // up only through the key literal used here.
            get { return ResourceManager.GetString("WouldYouLikeToContinue", resourceCulture); }
        }
    }
}
