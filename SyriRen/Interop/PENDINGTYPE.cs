/*
 * Whether a pending outgoing call is top-level or nested, as uint values.
 */
namespace SyriRen.Interop
{
    public enum PENDINGTYPE : uint
    {
        PENDINGTYPE_NESTED = 2,
        PENDINGTYPE_TOPLEVEL = 1
    }
}
