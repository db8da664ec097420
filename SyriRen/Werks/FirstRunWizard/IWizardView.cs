using System;
using System.Windows.Forms;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The wizard window as its presenter sees it.
    /// </summary>
    public interface IWizardView : IModalMessagesManager, ICameraNamesView, ICameraSearchView
    {
        Cursor Cursor { get; set; }

        /// <summary>
        /// False shows the buttons of the skip-account page instead of the usual ones.
        /// </summary>
        bool DefaultButtons { get; set; }

        void MoveNextTo(Page page);
        void MoveBackTo(Page page);

        /// <summary>
        /// Validates the controls of the given page, which updates the bound models' errors.
        /// </summary>
        void Validate(Page page);

        /// <summary>
        /// Runs work on a background worker; the work gets the status that reports its progress.
        /// </summary>
        void RunBackgroundWorkerAsync(Action<ITaskStatus> work);
    }
}
