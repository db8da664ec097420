/*
 * Carries the section item about to become current; the inherited Cancel flag lets a handler ask
 * to stop the change.
 */
using System.ComponentModel;

namespace SyriRen.Werks.Controls
{
    public class CurrentItemChangingEventArgs : CancelEventArgs
    {
        public CurrentItemChangingEventArgs(AccordionSectionItem newItem)
        {
            NewItem = newItem;
        }

        public AccordionSectionItem NewItem { get; private set;}
    }
}
