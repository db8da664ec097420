using System.Runtime.InteropServices;
using System.Text;
using SyriRen.WindowsMedia.Common;

namespace SyriRen.WindowsMedia.MetaData
{
    /// <summary>
    /// Reads and writes the attributes of a Windows Media file header by index.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("15CC68E3-27CC-4ecd-B222-3F5D02D80BD5")]
    public interface IWMHeaderInfo3
    {
        /// <summary>
        /// Skips the twelve IWMHeaderInfo slots, the two IWMHeaderInfo2 slots and GetAttributeCountEx.
        /// </summary>
        void _VtblGap1_15();

        /// <summary>
        /// Called with null indices first to learn the count, then with an array of that size.
        /// </summary>
        void GetAttributeIndices(
            [In] ushort wStreamNum,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pwszName,
            [In] ref ushort pwLangIndex,
            [Out, MarshalAs(UnmanagedType.LPArray)] ushort[] pwIndices,
            [In, Out] ref ushort pwCount);

        /// <summary>
        /// Called with a null name and value first to learn both lengths.
        /// </summary>
        void GetAttributeByIndexEx(
            [In] ushort wStreamNum,
            [In] ushort wIndex,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszName,
            [In, Out] ref ushort pwNameLen,
            out WMT_ATTR_DATATYPE pType,
            out ushort pwLangIndex,
            [Out, MarshalAs(UnmanagedType.LPArray)] byte[] pValue,
            [In, Out] ref uint pdwDataLength);

        void ModifyAttribute(
            [In] ushort wStreamNum,
            [In] ushort wIndex,
            [In] WMT_ATTR_DATATYPE Type,
            [In] ushort wLangIndex,
            [In, MarshalAs(UnmanagedType.LPArray)] byte[] pValue,
            [In] uint dwLength);

        void AddAttribute(
            [In] ushort wStreamNum,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszName,
            out ushort pwIndex,
            [In] WMT_ATTR_DATATYPE Type,
            [In] ushort wLangIndex,
            [In, MarshalAs(UnmanagedType.LPArray)] byte[] pValue,
            [In] uint dwLength);

        void DeleteAttribute([In] ushort wStreamNum, [In] ushort wIndex);
    }
}
