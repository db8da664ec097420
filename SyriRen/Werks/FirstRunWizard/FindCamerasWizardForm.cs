/*
 * Hosts a four-page wizard that asks how many cameras to look for, searches for them, names them
 * and finishes. The wizard presenter in FindCamera mode drives the pages, and bindings make Next
 * and Back follow its CanMoveNext and CanMoveBack. When asked to, ShowModal takes a
 * single-instance lock keyed on an empty guard class before opening the form. If another holder
 * has that lock, it returns Ignore without showing anything.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The find-cameras wizard opened from the settings: how many cameras, the camera search and
    /// the camera names, run by the wizard presenter in FindCamera mode.
    /// </summary>
    public class FindCamerasWizardForm : WizardBaseForm
    {
        private Gui.Wizard.Wizard m_wizard;
        private NumericUpDown m_numberOfCamerasFld;
        private CameraSearchControl m_cameraSearchControl;
        private Label m_noCamerasLbl;
        private RepeaterEx m_cameraNamesLst;

        public FindCamerasWizardForm()
            : base(WizardMode.FindCamera)
        {
            InitializeComponent();
            SetSharedObjects(m_wizard, m_numberOfCamerasFld, m_noCamerasLbl, m_cameraSearchControl, m_cameraNamesLst);
            ControlHelpers.CreateBinding(m_wizard, "NextEnabled", m_presenter, "CanMoveNext");
            ControlHelpers.CreateBinding(m_wizard, "BackEnabled", m_presenter, "CanMoveBack");
            BindData();
            // Pressing Enter presses Next.
            AcceptButton = m_wizard.btnNext;
        }

        /// <summary>
        /// Has no members; it serves only as the type that keys SingletonGuard.
        /// </summary>
        public class FindCamerasWizardGuard
        {
        }

        /// <summary>
        /// Not while the first-run wizard runs, nor, when checkSingleInstance is set, while another
        /// find-cameras wizard is open.
        /// </summary>
        public static bool ReadyToShow(bool checkSingleInstance)
        {
            return !G.MainForm.bFirstRunWizardActive && !WizardForm.IsFirstRunWizardActive
                && (!checkSingleInstance || !SingletonGuard<FindCamerasWizardGuard>.LockedByOther);
        }

        public static DialogResult ShowModal(bool checkSingleInstance)
        {
            if (checkSingleInstance)
            {
                // The using block keeps the hold for as long as the dialog is open.
                using (var hold = SingletonGuard<FindCamerasWizardGuard>.TryLock())
                {
                    return hold.LockedByThis ? ShowModalCore() : DialogResult.Ignore;
                }
            }
            return ShowModalCore();
        }

        private static DialogResult ShowModalCore()
        {
            using (var form = new FindCamerasWizardForm())
            {
                try
                {
                    // Exceptions from the dialog are logged and rethrown unchanged, and the using
                    // block still disposes the form.
                    return form.ShowDialog(G.MainForm.FormInstance);
                }
                catch (Exception e)
                {
                    FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds a page tagged with its Page value, holding a caption above the given controls.
        /// </summary>
        private Gui.Wizard.WizardPage AddPage(Page page, string caption, params Control[] controls)
        {
            // Index is the page's position in the order pages are added, and Tag holds the Page
            // value as an int.
            var wizardPage = new Gui.Wizard.WizardPage { Tag = (int)page, Index = m_wizard.Pages.Count, Padding = new Padding(12) };
            // Added in reverse with the caption last, so docking stacks them top to bottom as
            // caption, controls[0], controls[1]. On the names page, the no-cameras label sits
            // above the name list, which fills the rest.
            for (var i = controls.Length - 1; i >= 0; i--)
            {
                wizardPage.Controls.Add(controls[i]);
            }
            wizardPage.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 48 });
            m_wizard.Controls.Add(wizardPage);
            m_wizard.Pages.Add(wizardPage);
            return wizardPage;
        }

        /// <summary>
        /// The count starts at one and goes up to C.s8MaxSyriRenCams. The finish page is added last
        /// and is the only one flagged IsFinishPage.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_wizard = new Gui.Wizard.Wizard();
            this.m_numberOfCamerasFld = new NumericUpDown { Dock = DockStyle.Top, Minimum = 1, Maximum = C.s8MaxSyriRenCams };
            this.m_cameraSearchControl = new CameraSearchControl { Dock = DockStyle.Fill };
            this.m_noCamerasLbl = new Label { Dock = DockStyle.Top, Text = FirstRunWizardResources.FRW_FinishPage_UnableFindCamera, Visible = false };
            this.m_cameraNamesLst = new RepeaterEx { Dock = DockStyle.Fill, AddButton = false, FlowDirection = FlowDirection.LeftToRight };
            this.m_wizard.SuspendLayout();
            this.SuspendLayout();

            this.m_wizard.BackColor = Color.White;
            this.m_wizard.Dock = DockStyle.Fill;
            AddPage(Page.CreateSite, FirstRunWizardResources.FRW_FindCameras_HowMany, m_numberOfCamerasFld);
            AddPage(Page.CameraSearch, FirstRunWizardResources.FindingCameras, m_cameraSearchControl);
            AddPage(Page.CameraNames, FirstRunWizardResources.FRW_NameCameras_CameraNameRule, m_noCamerasLbl, m_cameraNamesLst);
            AddPage(Page.Finish, FirstRunWizardResources.FRW_FindCamers_TestCompleted).IsFinishPage = true;

            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.m_wizard);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = MyBitmaps.CommandCenterIcon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindCamerasWizardForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = FirstRunWizardResources.FRW_FinishPage_FindMyCamerasTitle;
            this.m_wizard.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
