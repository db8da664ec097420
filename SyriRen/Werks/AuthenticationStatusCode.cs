/*
 * Outcome codes for authentication; Success is 0 and each failure reason has a positive value.
 */
namespace SyriRen.Werks
{
    public enum AuthenticationStatusCode
    {
        ErrorUnknown = 5,
        InvalidPassword = 2,
        InvalidUserName = 1,
        NoInternetConnection = 3,
        NotValidAccount = 4,
        Success = 0
    }
}
