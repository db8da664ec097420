namespace SyriRen.Werks.Properties {
    using System;
    
    
    internal partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to Zones Full.
        /// </summary>
        internal static string Settings_MotionSettings_ZonesFullTitle {
            get {
                return ResourceManager.GetString("Settings_MotionSettings_ZonesFullTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to save your changes?.
        /// </summary>
        internal static string Settings_SaveChanges {
            get {
                return ResourceManager.GetString("Settings_SaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New recipient....
        /// </summary>
        internal static string Settings_ScheduledAlerts_CreateNewRecipient {
            get {
                return ResourceManager.GetString("Settings_ScheduledAlerts_CreateNewRecipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New schedule....
        /// </summary>
        internal static string Settings_ScheduledAlerts_CreateNewSchedule {
            get {
                return ResourceManager.GetString("Settings_ScheduledAlerts_CreateNewSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New %Schedule....
        /// </summary>
        internal static string Settings_ScheduledAlerts_CreateSchedule {
            get {
                return ResourceManager.GetString("Settings_ScheduledAlerts_CreateSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit sc%hedule....
        /// </summary>
        internal static string Settings_ScheduledAlerts_EditSchedule {
            get {
                return ResourceManager.GetString("Settings_ScheduledAlerts_EditSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account.
        /// </summary>
        internal static string Settings_SecuritySettings_Account {
            get {
                return ResourceManager.GetString("Settings_SecuritySettings_Account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Commander:.
        /// </summary>
        internal static string Settings_SecuritySettings_Commander {
            get {
                return ResourceManager.GetString("Settings_SecuritySettings_Commander", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configure commander access to your cameras and web/mobile device access to your desktop computer..
        /// </summary>
        internal static string Settings_SecuritySettings_Description {
            get {
                return ResourceManager.GetString("Settings_SecuritySettings_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Security.
        /// </summary>
        internal static string Settings_SecuritySettings_Title {
            get {
                return ResourceManager.GetString("Settings_SecuritySettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web/Mobile:.
        /// </summary>
        internal static string Settings_SecuritySettings_WebMobile {
            get {
                return ResourceManager.GetString("Settings_SecuritySettings_WebMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera Storage Quota:.
        /// </summary>
        internal static string Settings_StorageSettings_Camera {
            get {
                return ResourceManager.GetString("Settings_StorageSettings_Camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computer Storage Quota:.
        /// </summary>
        internal static string Settings_StorageSettings_Computer {
            get {
                return ResourceManager.GetString("Settings_StorageSettings_Computer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configure storage locations and space allocations for Desktop and Camera..
        /// </summary>
        internal static string Settings_StorageSettings_Description {
            get {
                return ResourceManager.GetString("Settings_StorageSettings_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage.
        /// </summary>
        internal static string Settings_StorageSettings_Title {
            get {
                return ResourceManager.GetString("Settings_StorageSettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calbelia Alert Commander Settings.
        /// </summary>
        internal static string Settings_Title {
            get {
                return ResourceManager.GetString("Settings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 15 FPS.
        /// </summary>
        internal static string SetupContols_FrameRate_15FPS {
            get {
                return ResourceManager.GetString("SetupContols_FrameRate_15FPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - {1}.
        /// </summary>
        internal static string SetupControls_0Dash1_Format {
            get {
                return ResourceManager.GetString("SetupControls_0Dash1_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All {0} of the detected cameras are up to date..
        /// </summary>
        internal static string SetupControls_All0DetectedCamerasAreUpToDate {
            get {
                return ResourceManager.GetString("SetupControls_All0DetectedCamerasAreUpToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to apply your changes before changing the selected tab?.
        /// </summary>
        internal static string SetupControls_ApplyChangesBeforeChangingTheSelectedTab {
            get {
                return ResourceManager.GetString("SetupControls_ApplyChangesBeforeChangingTheSelectedTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to apply your changes before closing Setup?.
        /// </summary>
        internal static string SetupControls_ApplyChangesBeforeClosingSetup {
            get {
                return ResourceManager.GetString("SetupControls_ApplyChangesBeforeClosingSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to apply your changes before changing the selected camera?.
        /// </summary>
        internal static string SetupControls_ApplyChangesBeforeSelectingADifferentCamera {
            get {
                return ResourceManager.GetString("SetupControls_ApplyChangesBeforeSelectingADifferentCamera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking your available storage space...
        ///
        ///This may take a moment....
        /// </summary>
        internal static string SetupControls_AskingRemoteServerAboutYourAvailableStorageSpace {
            get {
                return ResourceManager.GetString("SetupControls_AskingRemoteServerAboutYourAvailableStorageSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse....
        /// </summary>
        internal static string SetupControls_Browse {
            get {
                return ResourceManager.GetString("SetupControls_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cameras, which are up to date, are shown with full color, while cameras needing an update are greyed..
        /// </summary>
        internal static string SetupControls_CamerasUpToDate {
            get {
                return ResourceManager.GetString("SetupControls_CamerasUpToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear All Zones....
        /// </summary>
        internal static string SetupControls_ClearAllZones {
            get {
                return ResourceManager.GetString("SetupControls_ClearAllZones", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This will clear all zones on camera {0}. {1} zone(s) found..
        /// </summary>
        internal static string SetupControls_ClearAllZones0Found_Format {
            get {
                return ResourceManager.GetString("SetupControls_ClearAllZones0Found_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To view or edit emailing settings for this camera, click here....
        /// </summary>
        internal static string SetupControls_ClickToViewOrEditEmailSetup {
            get {
                return ResourceManager.GetString("SetupControls_ClickToViewOrEditEmailSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Command Center is currently streaming video in Direct Mode. &lt;a&gt;Click here&lt;/a&gt; for more information..
        /// </summary>
        internal static string SetupControls_CommandCenterIsCurrentlyStreamingVideoInDirectModeClickHereForMoreInformation {
            get {
                return ResourceManager.GetString("SetupControls_CommandCenterIsCurrentlyStreamingVideoInDirectModeClickHereForMoreInform" +
                        "ation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Command Center is currently streaming video in Relay Mode. &lt;a&gt;Click here&lt;/a&gt; for more information..
        /// </summary>
        internal static string SetupControls_CommandCenterIsCurrentlyStreamingVideoInRelayModeClickHereForMoreInformation {
            get {
                return ResourceManager.GetString("SetupControls_CommandCenterIsCurrentlyStreamingVideoInRelayModeClickHereForMoreInforma" +
                        "tion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video from the cameras is being monitored by Command Center, but none of your Calbelia clients are watching or recording it..
        /// </summary>
        internal static string SetupControls_CommandCenterIsNotCurrentlyStreamingVideoToAnyClients {
            get {
                return ResourceManager.GetString("SetupControls_CommandCenterIsNotCurrentlyStreamingVideoToAnyClients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to clear all of the motion detection zones on for this camera?.
        /// </summary>
        internal static string SetupControls_ConfirmClearAllTheMotionDetectionZones {
            get {
                return ResourceManager.GetString("SetupControls_ConfirmClearAllTheMotionDetectionZones", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email setup not complete, &lt;a&gt;click to setup&lt;/a&gt; email..
        /// </summary>
        internal static string SetupControls_EmailSetupNotCompleteClickToSetup {
            get {
                return ResourceManager.GetString("SetupControls_EmailSetupNotCompleteClickToSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Backlight.
        /// </summary>
        internal static string SetupControls_EnableBacklight {
            get {
                return ResourceManager.GetString("SetupControls_EnableBacklight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Motion LED.
        /// </summary>
        internal static string SetupControls_EnableMotionLED {
            get {
                return ResourceManager.GetString("SetupControls_EnableMotionLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This feature requires firmware upgrade.
        /// </summary>
        internal static string SetupControls_FeatureRequiresNewerFirmware {
            get {
                return ResourceManager.GetString("SetupControls_FeatureRequiresNewerFirmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 10 FPS.
        /// </summary>
        internal static string SetupControls_Frame_Rate_10FPS {
            get {
                return ResourceManager.GetString("SetupControls_Frame_Rate_10FPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 5 FPS.
        /// </summary>
        internal static string SetupControls_FrameRate_5FPS {
            get {
                return ResourceManager.GetString("SetupControls_FrameRate_5FPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Maximum Frequency Value.
        /// </summary>
        internal static string SetupControls_InvalidMaxFrequency {
            get {
                return ResourceManager.GetString("SetupControls_InvalidMaxFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Minimum Motion Value.
        /// </summary>
        internal static string SetupControls_InvalidMinimumMotion {
            get {
                return ResourceManager.GetString("SetupControls_InvalidMinimumMotion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number for the maximum frequency allowed for motion detected notification is not a valid number. Please try again with a valid value representing seconds..
        /// </summary>
        internal static string SetupControls_MaxFrequencyValueInvalid_Message {
            get {
                return ResourceManager.GetString("SetupControls_MaxFrequencyValueInvalid_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number for the minimum motion required for a motion detected notification is not a valid number. Please try again with a valid value representing minimum motion degree..
        /// </summary>
        internal static string SetupControls_MinMotionValueInvalid_Message {
            get {
                return ResourceManager.GetString("SetupControls_MinMotionValueInvalid_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Motion detected on camera {0}, triggers: {1}.
        /// </summary>
        internal static string SetupControls_MotionDetectedOnCamera0_Format {
            get {
                return ResourceManager.GetString("SetupControls_MotionDetectedOnCamera0_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No cameras detected.
        /// </summary>
        internal static string SetupControls_NoCamerasDetected {
            get {
                return ResourceManager.GetString("SetupControls_NoCamerasDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No cameras have yet been detected. Please try again when one or more cameras are detected..
        /// </summary>
        internal static string SetupControls_NoCamerasHaveYetBeenDetectedPleaseTryAgainWhenOneOrMoreCamerasAreDetected {
            get {
                return ResourceManager.GetString("SetupControls_NoCamerasHaveYetBeenDetectedPleaseTryAgainWhenOneOrMoreCamerasAreDetecte" +
                        "d", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device not ready for firmware update.
        /// </summary>
        internal static string SetupControls_NotReadyToUpdateFirmware {
            get {
                return ResourceManager.GetString("SetupControls_NotReadyToUpdateFirmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Platinum is active..
        /// </summary>
        internal static string SetupControls_PlatinumStatus_Active {
            get {
                return ResourceManager.GetString("SetupControls_PlatinumStatus_Active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subscribe now&hellip;.
        /// </summary>
        internal static string SetupControls_PlatinumStatus_SubscribeNow {
            get {
                return ResourceManager.GetString("SetupControls_PlatinumStatus_SubscribeNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait a moment and try again..
        /// </summary>
        internal static string SetupControls_PleaseWaitAMomentAndTryAgain {
            get {
                return ResourceManager.GetString("SetupControls_PleaseWaitAMomentAndTryAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove All Cameras....
        /// </summary>
        internal static string SetupControls_RemoveAllCameras {
            get {
                return ResourceManager.GetString("SetupControls_RemoveAllCameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This will remove all of your SyriRen cameras. When a camera powers back on, it will be rediscovered. Do you want to proceed?.
        /// </summary>
        internal static string SetupControls_RemoveAndRediscover_WarningMessage {
            get {
                return ResourceManager.GetString("SetupControls_RemoveAndRediscover_WarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Camera.
        /// </summary>
        internal static string SetupControls_RemoveCamera {
            get {
                return ResourceManager.GetString("SetupControls_RemoveCamera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Camera {0}?.
        /// </summary>
        internal static string SetupControls_RemoveCamera0_Format {
            get {
                return ResourceManager.GetString("SetupControls_RemoveCamera0_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing All Cameras....
        /// </summary>
        internal static string SetupControls_RemovingAllCameras {
            get {
                return ResourceManager.GetString("SetupControls_RemovingAllCameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scanning for cameras....
        /// </summary>
        internal static string SetupControls_ScanningForCameras {
            get {
                return ResourceManager.GetString("SetupControls_ScanningForCameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a custom sound file.
        /// </summary>
        internal static string SetupControls_SelectCustomSoundFile {
            get {
                return ResourceManager.GetString("SetupControls_SelectCustomSoundFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorry, invalid IP address of {0} for camera.
        /// </summary>
        internal static string SetupControls_SorryInvalidIPAddressOf0ForCamera_Format {
            get {
                return ResourceManager.GetString("SetupControls_SorryInvalidIPAddressOf0ForCamera_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound Files (*.wav;*.mp3)|*.wav;*.mp3|MP3 Files (*.mp3)|*.mp3|Wave Files (*.wav)|*.wav.
        /// </summary>
        internal static string SetupControls_SoundFilesFilter {
            get {
                return ResourceManager.GetString("SetupControls_SoundFilesFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;a&gt;{0}&lt;/a&gt;&amp;nbsp;-&amp;nbsp;.
        /// </summary>
        internal static string SetupControls_SupportLinkPrefix0_Format {
            get {
                return ResourceManager.GetString("SetupControls_SupportLinkPrefix0_Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number for the minimum motion required for a motion detected notification is not a valid number. Please try again with a valid value representing minimum motion degree..
        /// </summary>
        internal static string SetupControls_TheNumberForTheMinimumMotionRequiredForAMotionDetectedNotificationIsInvalidPleaseTryAgain {
            get {
                return ResourceManager.GetString("SetupControls_TheNumberForTheMinimumMotionRequiredForAMotionDetectedNotificationIsInvali" +
                        "dPleaseTryAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The one detected camera is up to date..
        /// </summary>
        internal static string SetupControls_TheOneDetectedCameraIsUpToDate {
            get {
                return ResourceManager.GetString("SetupControls_TheOneDetectedCameraIsUpToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This camera is not yet assigned to a location..
        /// </summary>
        internal static string SetupControls_Tooltip_Camera_0_Unused {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_Camera_0_Unused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This camera is currently selected and online..
        /// </summary>
        internal static string SetupControls_Tooltip_CurrentlySelected_Detected {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_CurrentlySelected_Detected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This camera is currently selected and is offline..
        /// </summary>
        internal static string SetupControls_Tooltip_CurrentlySelected_NotDetected {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_CurrentlySelected_NotDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enables backlight illumination for clock face..
        /// </summary>
        internal static string SetupControls_Tooltip_EnablesBacklightIlluminationForClockFace {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_EnablesBacklightIlluminationForClockFace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enables front red status LED on camera..
        /// </summary>
        internal static string SetupControls_Tooltip_EnablesFrontRedLEDOnCamera {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_EnablesFrontRedLEDOnCamera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select this camera..
        /// </summary>
        internal static string SetupControls_Tooltip_SelectCamera_Detected {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_SelectCamera_Detected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select this camera (this camera is offline)..
        /// </summary>
        internal static string SetupControls_Tooltip_SelectCamera_NotDetected {
            get {
                return ResourceManager.GetString("SetupControls_Tooltip_SelectCamera_NotDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string SetupControls_Unknown {
            get {
                return ResourceManager.GetString("SetupControls_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;a&gt;{0}&lt;/a&gt;.
        /// </summary>
        internal static string SetupControls_WebLink_0 {
            get {
                return ResourceManager.GetString("SetupControls_WebLink_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Command Center Setup.
        /// </summary>
        internal static string SetupControls_SyriRenCommandCenterSetup {
            get {
                return ResourceManager.GetString("SetupControls_SyriRenCommandCenterSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Motion Detection.
        /// </summary>
        internal static string SetupControls_SyriRenMotionDetection {
            get {
                return ResourceManager.GetString("SetupControls_SyriRenMotionDetection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Word shown to designate text position in image..
        /// </summary>
        internal static string SetupControls_WordShownToDesignateTextPositionInImage {
            get {
                return ResourceManager.GetString("SetupControls_WordShownToDesignateTextPositionInImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Would you like to apply a custom update anyway?.
        /// </summary>
        internal static string SetupControls_WouldYouLikeToApplyACustomUpdateAnyway {
            get {
                return ResourceManager.GetString("SetupControls_WouldYouLikeToApplyACustomUpdateAnyway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hmmm, you&apos;re running low on available storage space. 
        ///
        ///Would you like to change your storage settings?.
        /// </summary>
        internal static string SetupControls_YouReRunningLowOnAvailableStorageSpace {
            get {
                return ResourceManager.GetString("SetupControls_YouReRunningLowOnAvailableStorageSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add E-mail Recipient.
        /// </summary>
        internal static string SetupEmailAddressForm_AddEmailRecipient {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_AddEmailRecipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit E-mail Recipient.
        /// </summary>
        internal static string SetupEmailAddressForm_EditEmailRecipient {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_EditEmailRecipient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail address:.
        /// </summary>
        internal static string SetupEmailAddressForm_EmailAddress {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a full 10digit cell phone number anad try again..
        /// </summary>
        internal static string SetupEmailAddressForm_EnterFull10DigitCellPhoneNumber {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_EnterFull10DigitCellPhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The cell phone email address you&apos;ve entered isn&apos;t valid. Please change the phone number, carrier, and country code and try again..
        /// </summary>
        internal static string SetupEmailAddressForm_InvalidCellPhoneAddress {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_InvalidCellPhoneAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The email address you&apos;ve entered isn&apos;t valid. Please change the email address and try again..
        /// </summary>
        internal static string SetupEmailAddressForm_InvalidEmailAddress {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_InvalidEmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help me set up cell phone recipients.
        /// </summary>
        internal static string SetupEmailAddressForm_LinkLabel_LinkPhrase_HelpMe {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_LinkLabel_LinkPhrase_HelpMe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Help me set up cell phone recipients.
        /// </summary>
        internal static string SetupEmailAddressForm_LinkLabelText_HelpMeSetUpCellPhoneRecipients {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_LinkLabelText_HelpMeSetUpCellPhoneRecipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a valid email address and try again..
        /// </summary>
        internal static string SetupEmailAddressForm_PleaseEnterAValidEmailAddress {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_PleaseEnterAValidEmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a provider&apos;s domain name and try again..
        /// </summary>
        internal static string SetupEmailAddressForm_PleaseEnterProvidersDomainName {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_PleaseEnterProvidersDomainName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provider domain name you&apos;ve entered isn&apos;t valid. Please change the domain name and try again..
        /// </summary>
        internal static string SetupEmailAddressForm_ProviderDomainNameNotValid {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_ProviderDomainNameNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter email service provider&apos;s domain name..
        /// </summary>
        internal static string SetupEmailAddressForm_Tooltip_EnterDomainName {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_Tooltip_EnterDomainName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the 3-digit area code..
        /// </summary>
        internal static string SetupEmailAddressForm_Tooltip_EnterThe3DigitAreaCode {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_Tooltip_EnterThe3DigitAreaCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the 7-digit cell phone number..
        /// </summary>
        internal static string SetupEmailAddressForm_Tooltip_EnterThe7DigitCellPhoneNumber {
            get {
                return ResourceManager.GetString("SetupEmailAddressForm_Tooltip_EnterThe7DigitCellPhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select a language other than the Unknown before continuing..
        /// </summary>
        internal static string SetupLanguageChoiceForm_ErrorMessage {
            get {
                return ResourceManager.GetString("SetupLanguageChoiceForm_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter at least 1 day of the Week to schedule..
        /// </summary>
        internal static string SetupScheduleForm_PleaseEnterDays {
            get {
                return ResourceManager.GetString("SetupScheduleForm_PleaseEnterDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a name for the schedule..
        /// </summary>
        internal static string SetupScheduleForm_PleaseEnterName {
            get {
                return ResourceManager.GetString("SetupScheduleForm_PleaseEnterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cam {0}.
        /// </summary>
        internal static string ShortCameraNameFromCameraNumber {
            get {
                return ResourceManager.GetString("ShortCameraNameFromCameraNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}) is set up with another online service ({4}). Do you want to add it to your site &quot;{3}&quot;?.
        /// </summary>
        internal static string Site_Claim_DifferentServiceConfigUrl_HideCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_DifferentServiceConfigUrl_HideCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}) is set up with another online service ({4}). Do you want to add it to your site &quot;{3}&quot;, or create a new site for it?.
        /// </summary>
        internal static string Site_Claim_DifferentServiceConfigUrl_ShowCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_DifferentServiceConfigUrl_ShowCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WARNING: Your account has no cameras associated with it. {0} ({1}) is not on any site. Do you want to add it to your site &quot;{3}&quot;?.
        /// </summary>
        internal static string Site_Claim_NoCameraSite_HideCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_NoCameraSite_HideCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WARNING: Your account has no cameras associated with it. {0} ({1}) is not on any site. Do you want to add it to your site &quot;{3}&quot;, or create a new site for it?.
        /// </summary>
        internal static string Site_Claim_NoCameraSite_ShowCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_NoCameraSite_ShowCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}) belongs to your other site &quot;{2}&quot;. Do you want to move it to your site &quot;{3}&quot;?.
        /// </summary>
        internal static string Site_Claim_SameAccountDifferentSite_HideCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_SameAccountDifferentSite_HideCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}) belongs to your other site &quot;{2}&quot;. Do you want to move it to your site &quot;{3}&quot;, or create a new site for it?.
        /// </summary>
        internal static string Site_Claim_SameAccountDifferentSite_ShowCreateSite {
            get {
                return ResourceManager.GetString("Site_Claim_SameAccountDifferentSite_ShowCreateSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want your camera&apos;s site to be changed to the current site selected?.
        /// </summary>
        internal static string Site_ConfirmChangeCameraSiteToCurrentSite {
            get {
                return ResourceManager.GetString("Site_ConfirmChangeCameraSiteToCurrentSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string Site_ConfirmChangeCameraSiteToCurrentSite_Title {
            get {
                return ResourceManager.GetString("Site_ConfirmChangeCameraSiteToCurrentSite_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zalnelio.MeldeToService: Unable to create Site -.
        /// </summary>
        internal static string Site_Error_CreateNew {
            get {
                return ResourceManager.GetString("Site_Error_CreateNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zalnelio.MeldeToService: Unable to retrieve Site List - .
        /// </summary>
        internal static string Site_Error_Load {
            get {
                return ResourceManager.GetString("Site_Error_Load", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have no Internet connection..
        /// </summary>
        internal static string Site_Error_NoInternet {
            get {
                return ResourceManager.GetString("Site_Error_NoInternet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zalnelio.MeldeToService: Unable to save Site Config Settings - .
        /// </summary>
        internal static string Site_Error_Save {
            get {
                return ResourceManager.GetString("Site_Error_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        internal static string Site_NewSite {
            get {
                return ResourceManager.GetString("Site_NewSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SplashScreen {
            get {
                object obj = ResourceManager.GetObject("SplashScreen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking Video File System....
        /// </summary>
        internal static string SplashScreenMsg_CheckingVideoFileSystem {
            get {
                return ResourceManager.GetString("SplashScreenMsg_CheckingVideoFileSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Aux Setup....
        /// </summary>
        internal static string SplashScreenMsg_InitAuxSetup {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitAuxSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Camera Manager....
        /// </summary>
        internal static string SplashScreenMsg_InitCameraMgr {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitCameraMgr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initialization Done.
        /// </summary>
        internal static string SplashScreenMsg_InitDone {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing DxCamManager....
        /// </summary>
        internal static string SplashScreenMsg_InitDxCam {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitDxCam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing EMail....
        /// </summary>
        internal static string SplashScreenMsg_InitEMail {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Event Handlers....
        /// </summary>
        internal static string SplashScreenMsg_InitEventHandlers {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitEventHandlers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Firmware Update....
        /// </summary>
        internal static string SplashScreenMsg_InitFirmwareUpdate {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitFirmwareUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Main Form....
        /// </summary>
        internal static string SplashScreenMsg_InitMainForm {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitMainForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Password GUI. ...
        /// </summary>
        internal static string SplashScreenMsg_InitPassword {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Setup GUI....
        /// </summary>
        internal static string SplashScreenMsg_InitSetup {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing System Tray....
        /// </summary>
        internal static string SplashScreenMsg_InitSystemTray {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitSystemTray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Timeline....
        /// </summary>
        internal static string SplashScreenMsg_InitTimeline {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitTimeline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing Timer....
        /// </summary>
        internal static string SplashScreenMsg_InitTimer {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitTimer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing UPnP....
        /// </summary>
        internal static string SplashScreenMsg_InitUPnP {
            get {
                return ResourceManager.GetString("SplashScreenMsg_InitUPnP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading Video Segment List....
        /// </summary>
        internal static string SplashScreenMsg_ReadingVideoSegmentList {
            get {
                return ResourceManager.GetString("SplashScreenMsg_ReadingVideoSegmentList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting....
        /// </summary>
        internal static string SplashScreenVersionString {
            get {
                return ResourceManager.GetString("SplashScreenVersionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system has entered &apos;Standby&apos; mode. This condition will not allow SyriRen to continue to operate as a video security system. Please wake your system up and allow the application to resume or initiate an orderly shutdown..
        /// </summary>
        internal static string StandbyModeWarningText_Vista {
            get {
                return ResourceManager.GetString("StandbyModeWarningText_Vista", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system has entered &apos;Standby&apos; mode. This condition will not allow SyriRen to continue to operate as a video security system. Please wake your system up and allow the application to resume or initiate an orderly shutdown..
        /// </summary>
        internal static string StandbyModeWarningText_XP {
            get {
                return ResourceManager.GetString("StandbyModeWarningText_XP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connectivity Test Already in Progress.
        /// </summary>
        internal static string StateCodes_ErrorConnectivityTestInProgress_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorConnectivityTestInProgress_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid MAC Address Requested.
        /// </summary>
        internal static string StateCodes_ErrorInvalidMACAddressRequested_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorInvalidMACAddressRequested_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error With Windows Media Format.
        /// </summary>
        internal static string StateCodes_ErrorInWindowsMediaFormat_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorInWindowsMediaFormat_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation Not Currently Supported.
        /// </summary>
        internal static string StateCodes_ErrorNotCurrentlySupported_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorNotCurrentlySupported_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remote Client Not Connected.
        /// </summary>
        internal static string StateCodes_ErrorNSNoConnection_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorNSNoConnection_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Setting Listening Port.
        /// </summary>
        internal static string StateCodes_ErrorSettingListeningPort_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorSettingListeningPort_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Setting Push Properties.
        /// </summary>
        internal static string StateCodes_ErrorSettingPPProperties_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorSettingPPProperties_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Starting Archive Writer.
        /// </summary>
        internal static string StateCodes_ErrorStartingWriter_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorStartingWriter_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown WMERROR Code.
        /// </summary>
        internal static string StateCodes_ErrorUnknown_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorUnknown_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Writing Sample.
        /// </summary>
        internal static string StateCodes_ErrorWritingSample_Description {
            get {
                return ResourceManager.GetString("StateCodes_ErrorWritingSample_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Stream Type.
        /// </summary>
        internal static string StreamType_NoStream_Description {
            get {
                return ResourceManager.GetString("StreamType_NoStream_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pull Stream.
        /// </summary>
        internal static string StreamType_PullStream_Description {
            get {
                return ResourceManager.GetString("StreamType_PullStream_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Push Stream.
        /// </summary>
        internal static string StreamType_PushStream_Description {
            get {
                return ResourceManager.GetString("StreamType_PushStream_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changing your display resolution may cause camera windows to be improperly displayed.
        ///Please use the Command Center menu to resize them to the desired size..
        /// </summary>
        internal static string SystemEventsHandler_DisplayChange_ResolutionWarning_Message {
            get {
                return ResourceManager.GetString("SystemEventsHandler_DisplayChange_ResolutionWarning_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Command Center Resolution Warning.
        /// </summary>
        internal static string SystemEventsHandler_DisplayChange_ResolutionWarning_Title {
            get {
                return ResourceManager.GetString("SystemEventsHandler_DisplayChange_ResolutionWarning_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System is attempting to log off, however, this condition will not allow SyriRen to perform as a video security system. Please disable logoff and shutdown the application manually..
        /// </summary>
        internal static string SystemEventsHandler_QueryEndSession_LogoffWarning_Message {
            get {
                return ResourceManager.GetString("SystemEventsHandler_QueryEndSession_LogoffWarning_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen is unable to operate while logging off..
        /// </summary>
        internal static string SystemEventsHandler_QueryEndSession_LogoffWarning_Title {
            get {
                return ResourceManager.GetString("SystemEventsHandler_QueryEndSession_LogoffWarning_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen is attempting to shutdown when the system shuts down, however, this condition will not allow SyriRen to properly shutdown. Please disable system shutdown and shutdown the application manually..
        /// </summary>
        internal static string SystemEventsHandler_QueryEndSession_ShutdownWarning_Message {
            get {
                return ResourceManager.GetString("SystemEventsHandler_QueryEndSession_ShutdownWarning_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen is unable to shutdown with the system..
        /// </summary>
        internal static string SystemEventsHandler_QueryEndSession_ShutdownWarning_Title {
            get {
                return ResourceManager.GetString("SystemEventsHandler_QueryEndSession_ShutdownWarning_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system has entered &apos;Standby&apos; mode. This condition will not allow SyriRen to continue to operate as a video security system. Please wake your system up and allow the application to resume or initiate an orderly shutdown..
        /// </summary>
        internal static string SystemEventsHandler_StandbyModeWarning_Message {
            get {
                return ResourceManager.GetString("SystemEventsHandler_StandbyModeWarning_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to a camera&apos;s video is being viewed by a user.
        ///Motion detection and event capture disabled..
        /// </summary>
        internal static string SystemTray_CameraVideoActive {
            get {
                return ResourceManager.GetString("SystemTray_CameraVideoActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login....
        /// </summary>
        internal static string SystemTray_Login {
            get {
                return ResourceManager.GetString("SystemTray_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logout....
        /// </summary>
        internal static string SystemTray_LogOut {
            get {
                return ResourceManager.GetString("SystemTray_LogOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change site....
        /// </summary>
        internal static string SystemTray_MenuItem_ChangeSite {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_ChangeSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable All Notification Windows.
        /// </summary>
        internal static string SystemTray_MenuItem_DisableAllNotificationWindows {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_DisableAllNotificationWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E&amp;xit.
        /// </summary>
        internal static string SystemTray_MenuItem_Exit {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide C&amp;ommand Center.
        /// </summary>
        internal static string SystemTray_MenuItem_HideCommandCenter {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_HideCommandCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mute All Sounds.
        /// </summary>
        internal static string SystemTray_MenuItem_MuteAllSounds {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_MuteAllSounds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sho&amp;w Command Center.
        /// </summary>
        internal static string SystemTray_MenuItem_ShowCommandCenter {
            get {
                return ResourceManager.GetString("SystemTray_MenuItem_ShowCommandCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No camera&apos;s video being viewed by a user.
        ///Motion detection and event capture enabled..
        /// </summary>
        internal static string SystemTray_NoCameraVideoActive {
            get {
                return ResourceManager.GetString("SystemTray_NoCameraVideoActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected to the online service..
        /// </summary>
        internal static string SystemTray_OnlineConnected {
            get {
                return ResourceManager.GetString("SystemTray_OnlineConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not connected to the online service..
        /// </summary>
        internal static string SystemTray_OnlineDisconnected {
            get {
                return ResourceManager.GetString("SystemTray_OnlineDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to remote client viewing live video from camera&apos;s.
        ///Motion detection and event capture enabled..
        /// </summary>
        internal static string SystemTray_RemoteClientViewingVideo {
            get {
                return ResourceManager.GetString("SystemTray_RemoteClientViewingVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SyriRen Video Security System for Desktop.
        /// </summary>
        internal static string SystemTray_Tooltip_SyriRenVideoSecuritySystem {
            get {
                return ResourceManager.GetString("SystemTray_Tooltip_SyriRenVideoSecuritySystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to a camera&apos;s video is being recorded by a user.
        ///Motion detection and event capture disabled..
        /// </summary>
        internal static string SystemTray_VideoRecordingActive {
            get {
                return ResourceManager.GetString("SystemTray_VideoRecordingActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: Your computer is under stress due to SyriRen. &lt;a&gt;Double-Click&lt;/a&gt; for more info..
        /// </summary>
        internal static string SystemTray_YourComputerIsOverloaded_DoubleClickForMoreInfo {
            get {
                return ResourceManager.GetString("SystemTray_YourComputerIsOverloaded_DoubleClickForMoreInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video file missing: {0}.
        /// </summary>
        internal static string TamperLog_Audit {
            get {
                return ResourceManager.GetString("TamperLog_Audit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video file check: {0} files checked, {1} missing.
        /// </summary>
        internal static string TamperLog_AuditResults {
            get {
                return ResourceManager.GetString("TamperLog_AuditResults", resourceCulture);
            }
        }
    }
}
