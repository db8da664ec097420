using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The model of the page that picks an existing site or opts to create a new one.
    /// </summary>
    public interface IChooseSite : ITaskRunner, INotifyPropertyChanged
    {
        BindingList<SiteInfo> ExistingSites { get; }
        bool ChooseUseExistingSiteOption { get; set; }
        bool ChooseCreateNewSiteOption { get; set; }
        bool AutomaticallySelectLastActiveSite { get; set; }
        bool IsValid { get; }

        void Refresh();
        bool SelectExistingSite();
    }
}
