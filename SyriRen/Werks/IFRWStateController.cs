/*
 * Two first-run wizard flags, active and complete, each paired with a change event.
 */
namespace SyriRen.Werks
{
    using System;

    public interface IFRWStateController
    {
        event EventHandler FirstRunWizardActiveChanged;
        event EventHandler FirstRunWizardCompleteChanged;

        bool bFirstRunWizardComplete { get; set; }
        bool bFirstRunWizardActive { get; set; }
    }
}
