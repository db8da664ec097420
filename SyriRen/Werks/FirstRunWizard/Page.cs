namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Wizard pages. The values are the 1-based tags WizardForm gives its pages in designer order,
    /// so a page tag casts straight to its Page.
    /// </summary>
    public enum Page
    {
        None,
        GetStarted,
        OnlineSetupOptions,
        OnlineSkipAccount,
        OnlineExistingAccount,
        ChooseSite,
        OnlineNewAccount,
        PlugInBridge,
        PlugInCameras,
        SystemCheck,
        CreateSite,
        CameraSearch,
        CameraNames,
        DiskQuota,
        ThatsIt,
        Finish
    }
}
