/*
 * Lists the status codes of a remote video viewing request. Zero through three track a request's
 * progress from requested to success. Each negative value names a failure and carries a
 * Description attribute with a key and a readable English message.
 */
using Syriren.Core.Attributes;



namespace Syriren.Core.Types.RemoteViewing
{
    /// <summary>
    /// The Request Status Code for the remote web viewing module.  Will have reasons for failures for human readability.
    /// </summary>
    public enum StateCodes
    {
        /// <summary>
        /// Every value is set explicitly, so declaration order does not matter, but changing a
        /// number changes what any stored or exchanged code means.
        /// </summary>
        StreamingFinished = 2,
        Streaming = 1,
        StreamingRequested = 0,
        Success = 3,
        /// <summary>
        /// Each Description key follows the pattern StateCodes_&lt;member name&gt;_Description,
        /// paired with the default message text.
        /// </summary>
        [Description("StateCodes_ErrorSettingPPProperties_Description", "There was an error configuring Commander to send video in relay mode.  Please restart Commander.")]
        ErrorSettingPPProperties = -1,
        [Description("StateCodes_ErrorStartingWriter_Description", "There was an error configuring Commander to send video.  Please restart Commander.")]
        ErrorStartingWriter = -2,
        [Description("StateCodes_ErrorSettingListeningPort_Description", "There was an error configuring Commander to send video in direct mode.  Please restart Commander.")]
        ErrorSettingListeningPort = -3,
        /// <summary>
        /// This has the same message text as ErrorWritingSample, so only the key tells the two
        /// apart.
        /// </summary>
        [Description("StateCodes_ErrorInWindowsMediaFormat_Description", "There was an error while Commander was attempting to send video.  Please restart Commander.")]
        ErrorInWindowsMediaFormat = -4,
        [Description("StateCodes_ErrorWritingSample_Description", "There was an error while Commander was attempting to send video.  Please restart Commander.")]
        ErrorWritingSample = -5,
        [Description("StateCodes_ErrorNSNoConnection_Description", "The video stream was unexpectedly closed, please try again.")]
        ErrorNSNoConnection = -6,
        [Description("StateCodes_ErrorNotCurrentlySupported_Description", "Commander was requested to perform an action that is not currently supported.")]
        ErrorNotCurrentlySupported = -7,
        [Description("StateCodes_ErrorInvalidMACAddressRequested_Description", "An invalid MAC address was requested")]
        ErrorInvalidMACAddressRequested = -8,
        /// <summary>
        /// ErrorUnknown is not the lowest value, since ErrorConnectivityTestInProgress is -10, so a
        /// range check must not treat -9 as the floor.
        /// </summary>
        [Description("StateCodes_ErrorUnknown_Description", "Commander is not allowing video requests at this time. Commander may need to be restarted if the problem continues.")]
        ErrorUnknown = -9,
        [Description("StateCodes_ErrorConnectivityTestInProgress_Description", "Commander is conducting a connectivity test, and is unable to fulfill the request.")]
        ErrorConnectivityTestInProgress = -10,

    }


}
