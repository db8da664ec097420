using System;
using System.Windows.Forms;

using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Mediator between the UI and the model for the Schedule settings.
    /// </summary>
    internal class ScheduleSettingsViewModel : SettingsViewModel
    {
        /// <summary>
        /// Creates a new instance of the ScheduleSettingsViewModel class.
        /// </summary>
        public ScheduleSettingsViewModel()
        {
        }

        /// <summary>
        /// Refreshes the view model.
        /// </summary>
        /// 
        /// <returns>
        /// State of the settings.
        /// </returns>
        protected override Object LoadFromModel()
        {
            ScheduleCollection oldScheduleSettings = new ScheduleCollection();
            // The collection created just above is replaced at once by the one from the domain
            // model; that returned object is the page's settings state.
            oldScheduleSettings = G.ScheduleDomainModel.GetSchedules();
            return oldScheduleSettings;
        }

        protected override void SaveToModel()
        {

        }
    }
}
