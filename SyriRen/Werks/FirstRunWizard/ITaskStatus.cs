using System;
using System.ComponentModel;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The running task's link to its background worker: progress, problems and cancellation.
    /// </summary>
    public interface ITaskStatus
    {
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        event EventHandler<RunWorkerCompletedEventArgs> TaskCompleted;

        void ReportProgress(string message, int percentComplete);
        void ReportProblem(TaskProblem problem);

        void CancelAsync();
        bool CancelPending { get; }
        void CancelAcknowledged();
    }
}
