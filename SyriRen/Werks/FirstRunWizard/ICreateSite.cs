namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The model of the page that names a new site and the number of cameras in it.
    /// </summary>
    public interface ICreateSite : ITaskRunner, IValidator
    {
        int NumberOfCameras { get; set; }
        bool HasValidationErrors { get; }
    }
}
