/*
 * Current DvssModes value with changing and changed events, plus a call to refresh the GUI.
 */
namespace SyriRen.Werks
{
    using System;

    public interface IDvssUIController
    {
        event EventHandler<DvssModeChangedEventArgs> DvssModeChanged;

        event EventHandler<DvssModeChangingEventArgs> DvssModeChanging;

        DvssModes DvssMode { get; set; }
        void UpdateGui();
    }
}
