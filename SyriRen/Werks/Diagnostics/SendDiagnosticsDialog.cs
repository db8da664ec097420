/*
 * Sets up a one-page wizard whose generate page shares a SendDiagnosticsWizardInfo object with the
 * dialog; when that page raises Completed, the dialog switches its buttons to Finish.
 */
using System;
using SyriRen.Controls;

namespace SyriRen.Werks.Diagnostics
{
    /// <summary>
    /// Wizard that builds the diagnostics file; Finish is offered once the file is made.
    /// </summary>
    public class SendDiagnosticsDialog : WizardSheet
    {
        private SendDiagnosticsWizardInfo m_wizardInfo;
        private SendDiagnosticsGeneratePage m_generatePage;

        public SendDiagnosticsDialog()
        {
            Text = DiagnosticsResources.SendDiagnosticsWizard_MessageBoxTitle;
            m_wizardInfo = new SendDiagnosticsWizardInfo();
            m_generatePage = new SendDiagnosticsGeneratePage(this, m_wizardInfo);
            // Attached before AddWizardPage so the handler is already in place when the page joins
            // the wizard.
            m_generatePage.Completed += new EventHandler(GeneratePage_Completed);
            AddWizardPage(m_generatePage);
        }

        private void GeneratePage_Completed(object sender, EventArgs e)
        {
            SetWizardButtons(WizardButtons.Finish);
        }
    }
}
