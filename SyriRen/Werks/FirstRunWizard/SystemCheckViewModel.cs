/*
 * Runs a network problems check through the base task runner and turns its outcome into a progress
 * message, a log entry and the AllPassed flag. Initialize resets AllPassed to false before each
 * run, GetTask supplies the task the base class executes, and RunCompleted, after the base
 * handling, picks exactly one of four outcomes in order: cancelled, error, problems found, or
 * clean. Completed is raised last, so listeners read the final AllPassed and ProgressMessage.
 */
using System;
using System.ComponentModel;
using Calbelia.Brarenia.DormeRa;

using SyriRen.Logging;

namespace SyriRen.Werks.FirstRunWizard
{
    public class SystemCheckViewModel : TaskRunnerBase
    {
        public override void Initialize()
        {
            base.Initialize();

            AllPassed = false;
        }

        protected override ITask GetTask()
        {
            return new NetworkProblemsTask();
        }

        protected override void RunCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.RunCompleted(sender, e);

            // Cancellation sets this too, so a cancelled check does not report AllPassed as
            // true.
            bool anyErrors = false;

            // Cancellation is tested before the error, so a run that is both cancelled and faulted
            // is reported as cancelled.
            if (e.Cancelled)
            {
                anyErrors = true;
                ProgressMessage = FirstRunWizardResources.SystemCheckCancelledProgress;
                G.WerksEventLog.Write(LogLevel.Warn, "First run wizard system check cancelled.");
            }
            else if (e.Error != null)
            {
                anyErrors = true;
                ProgressMessage = FirstRunWizardResources.GenericSystemCheckError;
                G.WerksEventLog.Write(LogLevel.Error, "Exception running first run wizard system checks: " + e.Error);
            }
            else if (Problems.Count != 0)
            {
                anyErrors = true;
                ProgressMessage = FirstRunWizardResources.SystemCheckProblemsProgress;
                G.WerksEventLog.Write(LogLevel.Info, "First run wizard system check finished with problems found.");
            }
            else
            {
                ProgressMessage = FirstRunWizardResources.SystemCheckFinishedProgress;
                G.WerksEventLog.Write(LogLevel.Info, "First run wizard system check complete.");
            }

            // True only when the last branch ran, e.g. no cancellation, no error and zero
            // problems.
            AllPassed = !anyErrors;

            // Raised after AllPassed is set, so a handler that reads it sees this run's result.
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }

        public event EventHandler Completed;

        public bool AllPassed
        {
            get { return m_allPassed; }
            set
            {
                if (m_allPassed != value)
                {
                    m_allPassed = value;
                    RaisePropertyChangedEvent("AllPassed");
                }
            }
        }

        private bool m_allPassed;
    }
}
