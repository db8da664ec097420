/*
 * Native HRESULT and Win32 error values named as a uint enum, so codes at or above 0x80000000 fit
 * without sign issues.
 */
namespace SyriRen.UPnP.Authentication
{
    public enum NativeErrorCodes : uint
    {
        E_ACCESSDENIED = 0x80070005,
        E_FAIL = 0x80004005,
        E_INVALIDARG = 0x80070057,
        E_OUTOFMEMORY = 0x8007000e,
        ERROR_CONTEXT_EXPIRED = 0x78b,
        ERROR_INSUFFICIENT_BUFFER = 0x7a,
        SUCCESS = 0,
        UNDEFINED = 0x7fffffff
    }
}
