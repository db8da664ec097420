/*
 * Creates a log for a named category; the name goes out as a UTF-16 string, and an IMeldeToLog
 * interface comes back.
 */
using System.Runtime.InteropServices;


namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("C0FE1B9B-E965-4faf-86C8-E6CF64F61593"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToLogFactory
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        IMeldeToLog CreateMeldeToLog(
            [MarshalAs(UnmanagedType.LPWStr)] string categoryName);
    }
}
