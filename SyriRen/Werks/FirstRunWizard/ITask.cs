namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A unit of wizard work run on the background worker; it reports through the task status.
    /// </summary>
    public interface ITask
    {
        void Run(ITaskStatus taskStatus);
    }
}
