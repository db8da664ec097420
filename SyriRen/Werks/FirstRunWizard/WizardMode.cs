namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Which wizard the pages serve; the mode decides the page order.
    /// </summary>
    public enum WizardMode
    {
        FirstRunWizard,
        CreateAccont,
        CreateSite,
        FindCamera
    }
}
