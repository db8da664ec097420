using System;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A wizard page model whose work runs as a task; the presenter starts it with Run and stops
    /// it with Terminate.
    /// </summary>
    public interface ITaskRunner : IDisposable
    {
        void Initialize();
        void Terminate();
        void Run(ITaskStatus taskStatus);

        bool IsBusy { get; set; }
        System.Threading.Tasks.TaskStatus Status { get; }
    }
}
