namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The model of the page that creates a new online account.
    /// </summary>
    public interface IOnlineAccountNew<T> : IOnlineAccount<T>
    {
    }
}
