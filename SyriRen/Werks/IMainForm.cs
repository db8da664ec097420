/*
 * Contract for the main application form. It shows modal message boxes, marshals calls onto its
 * thread through ISynchronizeInvoke, filters window messages through IMessageFilter, and tracks
 * first-run wizard and visibility state. It also saves and restores its state and hands out the
 * Ptz, volume, playback, mode, layout and login controllers.
 */
namespace SyriRen.Werks
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SyriRen.Werks.CommonTypes;

    public interface IMainForm : IModalMessagesManager, ISynchronizeInvoke, IMessageFilter, IFRWStateController, IMainFormVisibilityController
    {
        event EventHandler Activated;

        bool IsSDCardReady { get; set; }

        bool RestoreState();
        void SaveState();

        Point Location { get; set; }
        int Width { get; set; }
        Form FormInstance { get; }
        IPtzController PtzController { get; }
        IVolumeController VolumeController { get; }
        IPlaybackController PlaybackController { get; }
        IDvssController DvssController { get; }
        IImagesLayoutController ImagesLayoutController { get; }
        ILoginManager LoginManager { get; }
    }
}
