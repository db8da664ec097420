/*
 * Reports a numbered progress message, blocks the calling thread for 500 ms, then reports one
 * problem unless the static Pass flag is set.
 */
using System.Threading;

namespace SyriRen.Werks.FirstRunWizard
{
    public class TestTask : ITask
    {
        /// <summary>
        /// Static, so it applies to every TestTask at once; setting it true makes every later Run
        /// report no problem.
        /// </summary>
        public static bool Pass { get; set; }

        public TestTask(int number)
        {
            m_number = number;
        }

        public void Run(ITaskStatus taskStatus)
        {
            // Reported at 0 percent; the number tells instances apart in the progress text.
            taskStatus.ReportProgress("Place holder test " + m_number, 0);
            Thread.Sleep(500);
            if (!Pass)
            {
                string help =
                    "We've got placeholder problems because the real tests aren't finished yet. But this is a nice chance to see how the UI will work and provide feedback about it.\n" +
                    "Normally this is where we'll give helpful advice about how to fix this problem. For now, if you retry the test it will pass.";
                taskStatus.ReportProblem(new TaskProblem("Placeholder problem (Test " + m_number + ")", "Don't be alarmed! This is just a placeholder problem.", help));
            }
        }

        private int m_number;
    }
}
