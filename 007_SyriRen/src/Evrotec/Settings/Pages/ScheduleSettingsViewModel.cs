using System;
using System.Windows.Forms;

using SyriRen.Evrotec.Scheduler;
using SyriRen.Evrotec.Utilities;

namespace SyriRen.Evrotec.Settings.Pages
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
