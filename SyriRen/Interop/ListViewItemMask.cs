using System;

namespace SyriRen.Interop
{
    /// <summary>
    /// The LVITEM members a list view message reads or writes.
    /// </summary>
    [Flags]
    public enum ListViewItemMask : uint
    {
        LVIF_IMAGE = 0x0002,
        LVIF_INDENT = 0x0010
    }
}
