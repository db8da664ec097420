using System;

namespace Gui.Wizard
{
    /// <summary>
    /// A move between pages. Handlers may change Page to send the wizard elsewhere, or set Cancel
    /// to stay; a null Page means the wizard is finishing.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page, WizardDirection direction)
        {
            Page = page;
            Direction = direction;
        }

        public WizardPage Page { get; set; }

        public WizardDirection Direction { get; private set; }

        public bool Cancel { get; set; }
    }
}
