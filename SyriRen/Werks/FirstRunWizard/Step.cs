namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The setup steps shown in the side bar. None comes first so that WhereAmI's first step
    /// assignment is a change.
    /// </summary>
    public enum Step
    {
        None,
        One,
        Two,
        Three,
        Done
    }
}
