using System;
using System.Windows.Forms;

namespace SyriRen.Controls
{
    /// <summary>
    /// A button that never causes focus validation to happen when it is pressed
    /// </summary>
    public class NonValidatingButton : Button
    {
        /// <summary>
        /// Causes the button to act as though it was clicked, if its CausesValidation property is set
        /// to false and it has a DialogResult, otherwise clicks the button normally
        /// </summary>
        public void PerformNonValidatingClick()
        {
            // Button.OnClick also copies the button's DialogResult to the owning form before
            // raising Click, so a Cancel button still closes a modal dialog this way.
            if (!this.CausesValidation)  // Handle the case we don't want to do normal click behavior
            {
                // Setting CausesValidation to false suppresses form validation, and setting the
                // DialogResult causes form processing to occur when a user clicks the button.  We need to
                // emulate the second case here by manually raising the Click event ourselves
                this.OnClick(System.EventArgs.Empty);
            }
            else
            {
                // This path validates the active control first, as a normal click would.
                this.PerformClick();
            }
        }

        /// <summary>
        /// Initializes a new instance of the NonValidatingButton class
        /// </summary>
        public NonValidatingButton()
            : base()
        {

        }
    }
}
