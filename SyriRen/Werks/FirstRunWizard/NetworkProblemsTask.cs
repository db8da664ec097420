using Calbelia.Brarenia.DormeRa;

using SyriRen.Werks.Interop;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The first-run system check: looks for the router and for the local HomePlug AV adapter and
    /// reports each one missing as a problem.
    /// </summary>
    internal class NetworkProblemsTask : ITask
    {
        public void Run(ITaskStatus taskStatus)
        {
            taskStatus.ReportProgress(FirstRunWizardResources.SystemCheckStartingProgress, 0);
            taskStatus.ReportProgress(FirstRunWizardResources.FRW_CheckNetworkProblems, 10);

            if (!CCamMaint.SearchRouter())
            {
                taskStatus.ReportProblem(new TaskProblem(FirstRunWizardResources.FRW_RouterProblem, FirstRunWizardResources.FRW_RouterNotFound, FirstRunWizardResources.FRW_RouterNotFoundHelp));
            }

            if (taskStatus.CancelPending)
            {
                taskStatus.CancelAcknowledged();
                return;
            }
            taskStatus.ReportProgress(FirstRunWizardResources.FRW_CheckNetworkProblems, 50);

            // No security service means no HomePlug adapter can be reached either.
            var securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
            if (securityService == null || !securityService.NetworkInterfaceHomePlug.IsHomePlugDeviceFound)
            {
                taskStatus.ReportProblem(new TaskProblem(FirstRunWizardResources.FRW_HomePlugAVProblem, FirstRunWizardResources.FRW_HomePlugAVNotFound, FirstRunWizardResources.FRW_HomePlugAVNotFoundHelp));
            }

            taskStatus.ReportProgress(FirstRunWizardResources.SystemCheckFinishingProgress, 100);
        }
    }
}
