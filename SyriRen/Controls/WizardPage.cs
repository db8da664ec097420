using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Controls {
    /// <summary>
    /// Base page of a wizard sheet. Every hook below does nothing, so a subclass overrides only the
    /// steps it needs.
    /// </summary>
    public class WizardPage : UserControl {

        /// <summary>
        /// Wizard Sheet
        /// </summary>
        protected WizardSheet m_sheet;

        /// <summary>
        /// Default constructor
        /// </summary>
        public WizardPage() {
            // The sheet stays null when this constructor is used, so subclass code reading m_sheet
            // must handle null.
            m_sheet = null;
            InitializeComponent();
            // Pages start hidden; making one visible is left to whoever activates it.
            this.Visible = false;
        }

        /// <summary>
        /// Constructor with sheet value
        /// </summary>
        /// <param name="sheet">Parent wizard sheet</param>
        public WizardPage(WizardSheet sheet) {
            m_sheet = sheet;
            InitializeComponent();
            this.Visible = false;
        }

        /// <summary>
        /// Called when page is set active
        /// </summary>
        /// <returns>0 if activation is successful</returns>
        public virtual int OnSetActive() {
            // 0 means success, so a page that doesn't override this never blocks activation.
            return 0;
        }

        /// <summary>
        /// Called when a page is inactivated
        /// </summary>
        /// <returns>Returns true if no error</returns>
        public virtual bool OnKillActive() {
            return false;
        }

        /// <summary>
        /// Called when the user cancels the wizard sheet
        /// </summary>
        /// <returns>Returns true if no error</returns>
        public virtual bool OnQueryCancel() {
            return false;
        }

        /// <summary>
        /// Called when user definitively goes backwards through sheet
        /// </summary>
        /// <returns>0 if no error</returns>
        public virtual int OnWizardBack() {
            return 0;
        }

        /// <summary>
        /// Called when user goes forwards through the sheet
        /// </summary>
        /// <returns>0 if no error</returns>
        public virtual int OnWizardNext() {
            // 0 means no error, so the base page never stops the user moving forward.
            return 0;
        }

        /// <summary>
        /// Called when user hits the finish button of the sheet
        /// </summary>
        /// <returns>true if no error occurred</returns>
        public virtual bool OnWizardFinish() {
            return false;
        }

        protected override void Dispose(bool disposing) {
            // Only a disposing call releases the designer container; finalizer calls skip managed
            // objects.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.Size = new System.Drawing.Size(480, 228);
        }

        #endregion
    }
}
