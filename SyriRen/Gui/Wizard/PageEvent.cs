/*
 * Direction of a wizard page move and the delegate for page events.
 */
namespace Gui.Wizard
{
    public enum WizardDirection
    {
        First,
        Back,
        Next
    }

    public delegate void PageEventHandler(object sender, PageEventArgs e);
}
