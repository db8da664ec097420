using System.ComponentModel;
using System.Drawing;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The view of the camera names page; camera snapshots are taken at its image size.
    /// </summary>
    public interface ICameraNamesView : ISynchronizeInvoke
    {
        Size CameraImageSize { get; }
    }
}
