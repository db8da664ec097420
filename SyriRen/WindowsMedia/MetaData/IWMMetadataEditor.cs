using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.MetaData
{
    /// <summary>
    /// Edits the header attributes of a Windows Media file.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("96406BD9-2B2B-11d3-B36B-00C04F6108FF")]
    public interface IWMMetadataEditor
    {
        void Open([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);
        /// <summary>
        /// Closes the file without writing pending changes.
        /// </summary>
        void Close();
        /// <summary>
        /// Writes pending changes to the file.
        /// </summary>
        void Flush();
    }
}
