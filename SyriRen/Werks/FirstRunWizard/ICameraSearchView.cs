using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The view of the camera search page; discovery events are marshalled onto its thread.
    /// </summary>
    public interface ICameraSearchView : ISynchronizeInvoke
    {
    }
}
