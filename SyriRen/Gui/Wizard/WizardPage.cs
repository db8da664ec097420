using System;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// One page of a <see cref="Wizard"/>. Pages sort by Index, which sets their order in the
    /// wizard.
    /// </summary>
    public class WizardPage : Panel, IComparable<WizardPage>
    {
        public int Index { get; set; }

        /// <summary>
        /// On a finish page the Next button reads Finish and closes the wizard.
        /// </summary>
        public bool IsFinishPage { get; set; }

        /// <summary>
        /// Raised when the page is shown by moving forward.
        /// </summary>
        public event EventHandler ShowFromNext;

        /// <summary>
        /// Raised when the page is left by moving back; handlers may change the target page.
        /// </summary>
        public event PageEventHandler CloseFromBack;

        internal void OnShowFromNext()
        {
            var handler = ShowFromNext;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void OnCloseFromBack(PageEventArgs e)
        {
            var handler = CloseFromBack;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public int CompareTo(WizardPage other)
        {
            return Index.CompareTo(other.Index);
        }
    }
}
