namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Maps a task's own percentage onto the share of the bar it owns.
    /// </summary>
    public delegate int ProgressScaleDelegate(int percentComplete);
}
