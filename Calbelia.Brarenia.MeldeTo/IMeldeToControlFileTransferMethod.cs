using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// A file transfer type with its named properties, e.g. the address and credentials to use.
    /// </summary>
    [ComImport, ComVisible(false), Guid("1B6E464E-6C5C-46d2-B714-7E4C9ACE5B6F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToControlFileTransferMethod
    {
        string Type { get; }
        string this[string name] { get; set; }
        IMeldeToStringList PropertyNames { get; }
        IMeldeToControlFileTransferMethod Clone();
    }
}
