using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// An online account page model; AsObject hands the concrete model to the control bound to it.
    /// </summary>
    public interface IOnlineAccount<T> : ITaskRunner, IValidator, INotifyPropertyChanged
    {
        T AsObject { get; }
    }
}
