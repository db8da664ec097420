namespace SyriRen.Werks.XMPP.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyriRen.Werks.XMPP.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to The alerts mode '{0}' is not valid..
        /// </summary>
        internal static string AlertsModeSetResult_InvalidModeException_Message {
            get {
                return ResourceManager.GetString("AlertsModeSetResult_InvalidModeException_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The camera is not detected..
        /// </summary>
        internal static string CameraSettingsResult_CameraNotDetected_Message {
            get {
                return ResourceManager.GetString("CameraSettingsResult_CameraNotDetected_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No camera has the MAC address {0}..
        /// </summary>
        internal static string CameraSettingsResult_CameraWithMacAddressNotFound_Message {
            get {
                return ResourceManager.GetString("CameraSettingsResult_CameraWithMacAddressNotFound_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No handler is registered for {0}..
        /// </summary>
        internal static string FeatureNotImplementedPacketException_NoHandler_Message {
            get {
                return ResourceManager.GetString("FeatureNotImplementedPacketException_NoHandler_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to queue the work item to process {0}..
        /// </summary>
        internal static string InternalServerErrorPacketException_FailedToQueueWorkItem_Message {
            get {
                return ResourceManager.GetString("InternalServerErrorPacketException_FailedToQueueWorkItem_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error occurred..
        /// </summary>
        internal static string InternalServerErrorPacketException_UnexpectedError_Message {
            get {
                return ResourceManager.GetString("InternalServerErrorPacketException_UnexpectedError_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected exception in {0}.{1}..
        /// </summary>
        internal static string InternalServerErrorPacketException_UnexpectedException_Message {
            get {
                return ResourceManager.GetString("InternalServerErrorPacketException_UnexpectedException_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The argument is null or empty..
        /// </summary>
        internal static string NotAcceptablePacketException_NullOrEmptyArgument_Message {
            get {
                return ResourceManager.GetString("NotAcceptablePacketException_NullOrEmptyArgument_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requested camera was not found..
        /// </summary>
        internal static string VideoSearchResult_CameraWithMacAddressNotFound_Fallback_Message {
            get {
                return ResourceManager.GetString("VideoSearchResult_CameraWithMacAddressNotFound_Fallback_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to , .
        /// </summary>
        internal static string VideoSearchResult_CameraWithMacAddressNotFound_JoinString_Message {
            get {
                return ResourceManager.GetString("VideoSearchResult_CameraWithMacAddressNotFound_JoinString_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None of the requested cameras was found: {0}..
        /// </summary>
        internal static string VideoSearchResult_CameraWithMacAddressNotFound_MultipleRequested_Message {
            get {
                return ResourceManager.GetString("VideoSearchResult_CameraWithMacAddressNotFound_MultipleRequested_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No camera has the MAC address {0}..
        /// </summary>
        internal static string VideoSearchResult_CameraWithMacAddressNotFound_OneRequested_Message {
            get {
                return ResourceManager.GetString("VideoSearchResult_CameraWithMacAddressNotFound_OneRequested_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No cameras were found..
        /// </summary>
        internal static string VideoSearchResult_CameraWithMacAddressNotFound_ZeroRequested_Message {
            get {
                return ResourceManager.GetString("VideoSearchResult_CameraWithMacAddressNotFound_ZeroRequested_Message", resourceCulture);
            }
        }
    }
}
