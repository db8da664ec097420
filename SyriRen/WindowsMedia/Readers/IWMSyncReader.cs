using System.Runtime.InteropServices;

namespace SyriRen.WindowsMedia.Readers
{
    /// <summary>
    /// Reads a Windows Media file synchronously.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("9397F121-7705-4dc9-B049-98B698188414")]
    public interface IWMSyncReader
    {
        void Open([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);
        void Close();

        /// <summary>
        /// Skips the nine slots from SetRange to SetOutputSetting.
        /// </summary>
        void _VtblGap1_9();

        void GetOutputCount(out uint pcOutputs);
        void GetOutputProps([In] uint dwOutputNum, [MarshalAs(UnmanagedType.Interface)] out IWMOutputMediaProps ppOutput);
    }
}
