using System;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Settings view model that has no settings to load or save.
    /// </summary>
    public class NullViewModel :
        SettingsViewModel
    {
        /// <summary>
        /// Nothing to load: null means there is no settings state for this page.
        /// </summary>
        protected override Object LoadFromModel()
        {
            return null;
        }

        protected override void SaveToModel()
        {
            // Do nothing.
        }
    }
}
