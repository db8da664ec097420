namespace Syriren.Core.Types.RemoteViewing
{
    /// <summary>
    /// Outcome of a request to the online service or the XMPP gateway. Names that callers use for
    /// the same outcome share one value: the success names, and the names for credentials the
    /// service refused.
    /// </summary>
    public enum ResponseType
    {
        OK = 0,
        Ok = OK,
        Success = OK,
        SUCCESS = OK,
        Exception = 1,
        NotConnectedToServer = 2,
        ClientErrorInternal = 3,
        ServerErrorInternal = 4,
        SERVER_ERROR = 5,
        InvalidCredentials = 6,
        Core_InvalidCredentials = InvalidCredentials,
        AuthenticationFailure = InvalidCredentials,
        AuthenticationError = InvalidCredentials,
        BadLogin = InvalidCredentials,
        NOT_AUTHORIZED = InvalidCredentials,
        Authenticating = 7,
        UserNotEnabled = 8,
        WebConnectionError = 9,
        NemoPasswordInvalid = 10,
        ServerIsFull = 11,
    }
}
