namespace SyriRen.Interop
{
    /// <summary>
    /// List view control messages.
    /// </summary>
    public enum ListViewMessages : uint
    {
        LVM_GETITEM = 0x1005,
        LVM_SETITEM = 0x1006
    }
}
