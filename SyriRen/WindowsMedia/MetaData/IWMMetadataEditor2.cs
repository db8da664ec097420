using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MetaData
{
    /// <summary>
    /// Adds opening with given access and sharing to IWMMetadataEditor.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("203CFFE3-2E18-4fdf-B59D-6E71530534CF")]
    public interface IWMMetadataEditor2 : IWMMetadataEditor
    {
        /// <summary>
        /// Inherited methods are declared again with new so their slots come first.
        /// </summary>
        new void Open([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);
        new void Close();
        new void Flush();

        void OpenEx(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename,
            [In] uint dwDesiredAccess,
            [In] uint dwShareMode);
    }
}
