namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// How a page is reached: by Next, by Back, or shown again in place.
    /// </summary>
    public enum PageDirection
    {
        Next,
        Back,
        Reload
    }
}
