using System;

namespace SyriRen.Werks.Settings.ViewModels
{
    /// <summary>
    /// Base interface for a settings view model.
    /// Tracks whether the model is loaded/dirty
    /// and provides asynchronous loading/saving
    /// </summary>
    public interface ISettingsViewModel : Pages.ISettingsViewModel, IDisposable
    {
        /// <summary>
        /// Indicates whether the view model
        /// has been successfully loaded from the settings
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Indicates whether the view model
        /// contains changes not yet saved to the settings
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Loads the view model from the settings
        /// </summary>
        void LoadFromModelAsync(Action onSuccess, Action<Exception> onError);

        /// <summary>
        /// Persists the view model to the settings
        /// </summary>
        void SaveToModelAsync(Action onSuccess, Action<Exception> onError);

        /// <summary>
        /// In SettingsViewModel this clears IsLoaded and IsDirty only. It does not load, save or
        /// change IsBusy.
        /// </summary>
        void Reset();
    }
}
