namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A page model that reports whether its input is valid and the message to show when not.
    /// </summary>
    public interface IValidator
    {
        bool IsValid { get; }
        string ErrorMessage { get; set; }
        bool HasErrorMessage { get; }
    }
}
