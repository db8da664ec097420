/*
 * Kinds of incoming COM call passed to HandleInComingCall, stored as uint values.
 */
namespace SyriRen.Interop
{
    public enum CALLTYPE : uint
    {
        CALLTYPE_ASYNC = 3,
        CALLTYPE_ASYNC_CALLPENDING = 5,
        CALLTYPE_NESTED = 2,
        CALLTYPE_TOPLEVEL = 1,
        CALLTYPE_TOPLEVEL_CALLPENDING = 4
    }
}
