/*
 * Results of HandleInComingCall and the rejection type passed to RetryRejectedCall.
 */
namespace SyriRen.Interop
{
    public enum SERVERCALL : uint
    {
        SERVERCALL_ISHANDLED = 0,
        SERVERCALL_REJECTED = 1,
        SERVERCALL_RETRYLATER = 2
    }
}
