using System;
using System.ComponentModel;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Base interface for all settings view model interfaces.
    /// </summary>
    public interface ISettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Loaded, Busy and Dirty are reported through PropertyChanged.
        /// </summary>
        bool IsLoaded { get; }
        bool IsBusy { get; }
        bool IsDirty { get; }

        /// <summary>
        /// Exactly one of the two callbacks is expected to run when the load finishes.
        /// </summary>
        void LoadFromModelAsync(Action onSuccess, Action<Exception> onError);

        /// <summary>
        /// Errors reach onError instead of being thrown to the caller.
        /// </summary>
        void SaveToModelAsync(Action onSuccess, Action<Exception> onError);

        /// <summary>
        /// Discards unsaved changes.
        /// </summary>
        void Reset();
    }
}
