using System;
using System.Runtime.InteropServices;
using SyriRen.WindowsMedia.MetaData;
using SyriRen.WindowsMedia.Readers;

namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// Factory functions of the Windows Media Format SDK (WMVCore.dll).
    /// </summary>
    public static class WMFSDKFunctions
    {
        public static IWMMetadataEditor CreateEditor()
        {
            IWMMetadataEditor editor;
            WMCreateEditor(out editor);
            return editor;
        }

        public static IWMSyncReader CreateSyncReader(WMT_RIGHTS rights)
        {
            IWMSyncReader reader;
            WMCreateSyncReader(IntPtr.Zero, rights, out reader);
            return reader;
        }

        [DllImport("WMVCore.dll", PreserveSig = false)]
        private static extern void WMCreateEditor(
            [Out, MarshalAs(UnmanagedType.Interface)] out IWMMetadataEditor ppEditor);

        [DllImport("WMVCore.dll", PreserveSig = false)]
        private static extern void WMCreateSyncReader(
            [In] IntPtr pUnkCert,
            [In] WMT_RIGHTS dwRights,
            [Out, MarshalAs(UnmanagedType.Interface)] out IWMSyncReader ppSyncReader);
    }
}
