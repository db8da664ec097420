namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Dialogs a task can ask its status object to show on the wizard's thread.
    /// </summary>
    public enum CustomDialog
    {
        SecurityKeyMismatchRetryDialog
    }
}
