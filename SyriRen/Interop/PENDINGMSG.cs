/*
 * Replies a message filter gives when messages arrive during a pending call.
 */
namespace SyriRen.Interop
{
    public enum PENDINGMSG : uint
    {
        PENDINGMSG_CANCELCALL = 0,
        PENDINGMSG_WAITDEFPROCESS = 2,
        PENDINGMSG_WAITNOPROCESS = 1
    }
}
