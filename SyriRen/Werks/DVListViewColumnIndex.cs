namespace SyriRen.Werks
{
    /// <summary>
    /// Columns of the disk usage list, in the order CDiskUsageForm adds their headers.
    /// </summary>
    internal enum DVListViewColumnIndex
    {
        First,
        Camera,
        FileCount,
        Unprotected,
        Protected,
        TotalUsage
    }
}
