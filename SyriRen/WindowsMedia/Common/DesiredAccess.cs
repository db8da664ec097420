using System;

namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// Access rights passed to IWMMetadataEditor2.OpenEx.
    /// </summary>
    [Flags]
    public enum DesiredAccess : uint
    {
        GENERIC_READ = 0x80000000,
        GENERIC_WRITE = 0x40000000
    }
}
