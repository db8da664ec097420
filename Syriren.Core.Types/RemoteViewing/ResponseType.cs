/*
 * Outcome codes whose texts come from EnumAttributeHelper.GetDescription, which finds the field
 * named by value.ToString(), reads its Description key from the given ResourceManager and falls
 * back to the English text. For example, BadLogin equals InvalidCredentials, 6, so whichever of
 * those six names ToString returns, the key ResponseType_ServiceResponseNotAuthorized_Description
 * is found.
 */
using Syriren.Core.Attributes;

namespace Syriren.Core.Types.RemoteViewing
{
    /// <summary>
    /// Outcome of a request to the online service or the XMPP gateway. Names that callers use for
    /// the same outcome share one value: the success names, and the names for credentials the
    /// service refused. Every name carries the Description of its value, as which of a value's
    /// names the runtime reports is not fixed.
    /// </summary>
    public enum ResponseType
    {
        /// <summary>
        /// OK is zero, so default(ResponseType) reads as success.
        /// </summary>
        [Description("ResponseType_ServiceResponseOK_ShortDescription", "OK")]
        OK = 0,
        [Description("ResponseType_ServiceResponseOK_ShortDescription", "OK")]
        Ok = OK,
        [Description("ResponseType_ServiceResponseOK_ShortDescription", "OK")]
        Success = OK,
        [Description("ResponseType_ServiceResponseOK_ShortDescription", "OK")]
        SUCCESS = OK,
        /// <summary>
        /// Exception, ClientErrorInternal, ServerErrorInternal, SERVER_ERROR, Authenticating and
        /// UserNotEnabled are distinct values, but all show the same unknown-error text.
        /// </summary>
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        Exception = 1,
        [Description("ResponseType_ServiceResponseCommError_Description", "The online service could not be reached. Please check your Internet connection.")]
        NotConnectedToServer = 2,
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        ClientErrorInternal = 3,
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        ServerErrorInternal = 4,
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        SERVER_ERROR = 5,
        /// <summary>
        /// The six names here compare equal, so a switch lists only one of them; two would be
        /// duplicate case labels.
        /// </summary>
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        InvalidCredentials = 6,
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        Core_InvalidCredentials = InvalidCredentials,
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        AuthenticationFailure = InvalidCredentials,
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        AuthenticationError = InvalidCredentials,
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        BadLogin = InvalidCredentials,
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        NOT_AUTHORIZED = InvalidCredentials,
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        Authenticating = 7,
        [Description("ResponseType_UnknownError_Description", "An unknown error occurred. Please try again.")]
        UserNotEnabled = 8,
        /// <summary>
        /// Distinct from NotConnectedToServer, 2, yet shown with the same text.
        /// </summary>
        [Description("ResponseType_ServiceResponseCommError_Description", "The online service could not be reached. Please check your Internet connection.")]
        WebConnectionError = 9,
        /// <summary>
        /// Shows the InvalidCredentials text but is value 10, so it does not compare equal to it.
        /// </summary>
        [Description("ResponseType_ServiceResponseNotAuthorized_Description", "The user name or password is not correct.")]
        NemoPasswordInvalid = 10,
        /// <summary>
        /// Highest value; a number cast from outside 0 to 11 has no field, so GetDescription
        /// returns its digits, such as "12".
        /// </summary>
        [Description("ResponseType_ServiceResponseLimitReached_Description", "The online service has reached its limit. Please try again later.")]
        ServerIsFull = 11,
    }
}
