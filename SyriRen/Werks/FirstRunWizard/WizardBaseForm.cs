using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// Base of the wizard windows: it owns the presenter, turns the wizard control's page moves
    /// into PageNavigation for it, runs its background work and binds the controls every wizard
    /// shares (camera count, camera search and camera names).
    /// </summary>
    public class WizardBaseForm : Form, IWizardView
    {
        private static readonly Size _cameraImageSize = new Size(160, 120);

        protected readonly WizardPresenter m_presenter;

        private Gui.Wizard.Wizard m_wizard;
        private NumericUpDown m_numberOfCamerasFld;
        private Label m_noCamerasLbl;
        private CameraSearchControl m_cameraSearchControl;
        private RepeaterEx m_cameraNamesLst;

        protected WizardBaseForm(WizardMode mode)
        {
            // Built before the derived form's InitializeComponent, whose bindings need it.
            m_presenter = new WizardPresenter(this, mode);
        }

        /// <summary>
        /// Hands over the controls the base form drives. Page tags must be Page values.
        /// </summary>
        protected void SetSharedObjects(Gui.Wizard.Wizard wizard, NumericUpDown numberOfCameras, Label noCameras, CameraSearchControl cameraSearch, RepeaterEx cameraNames)
        {
            m_wizard = wizard;
            m_numberOfCamerasFld = numberOfCameras;
            m_noCamerasLbl = noCameras;
            m_cameraSearchControl = cameraSearch;
            m_cameraNamesLst = cameraNames;

            m_wizard.PageChanging += Wizard_PageChanging;
            m_wizard.CloseFromCancel += Wizard_CloseFromCancel;
        }

        /// <summary>
        /// Binds the shared controls to the presenter's models.
        /// </summary>
        protected void BindData()
        {
            ControlHelpers.CreateBinding(m_numberOfCamerasFld, "Value", m_presenter.CreateSite, "NumberOfCameras", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_noCamerasLbl, "Visible", m_presenter.CameraNames, "NoDiscoveredCameras");
            m_cameraSearchControl.DataSource = m_presenter.CameraSearch;
            m_cameraNamesLst.ItemsFactory = new ItemViewFactory<CameraNameItemTemplate>();
            m_cameraNamesLst.DataSource = m_presenter.CameraNames.Cameras;
        }

        protected Gui.Wizard.WizardPage PageTagToPage(Page page)
        {
            foreach (var wizardPage in m_wizard.Pages)
            {
                if (wizardPage.Tag is int && (int)wizardPage.Tag == (int)page)
                {
                    return wizardPage;
                }
            }
            return null;
        }

        private Page CurrentPage
        {
            get { return m_wizard.Page == null ? Page.None : (Page)(int)m_wizard.Page.Tag; }
        }

        /// <summary>
        /// The presenter sees every move. It may cancel it, or redirect it, in which case it is
        /// told again of the move to the page it chose.
        /// </summary>
        private void Wizard_PageChanging(object sender, Gui.Wizard.PageEventArgs e)
        {
            var direction = e.Direction == Gui.Wizard.WizardDirection.Back ? PageDirection.Back
                : e.Direction == Gui.Wizard.WizardDirection.First ? PageDirection.Reload
                : PageDirection.Next;
            var oldPage = CurrentPage;
            var newPage = e.Page == null ? Page.None : (Page)(int)e.Page.Tag;

            var navigation = new PageNavigation(oldPage, newPage, direction);
            m_presenter.Navigating(navigation);
            if (!navigation.Cancel && navigation.IsChanged())
            {
                e.Page = PageTagToPage(navigation.GoToPage);
                navigation = new PageNavigation(oldPage, navigation.GoToPage, direction);
                m_presenter.Navigating(navigation);
            }
            e.Cancel = navigation.Cancel;
        }

        private void Wizard_CloseFromCancel(object sender, CancelEventArgs e)
        {
            e.Cancel = m_presenter.CancellingEx(CurrentPage);
        }

        #region IWizardView Members

        public bool DefaultButtons { get; set; }

        public Size CameraImageSize
        {
            get { return _cameraImageSize; }
        }

        public DialogResult ShowModalMessageBox(string text, string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBoxExtensions.ShowModalMessageBox(this, text, caption, buttons, icon, defaultButton);
        }

        public void MoveNextTo(Page page)
        {
            m_wizard.MoveTo(PageTagToPage(page), Gui.Wizard.WizardDirection.Next);
        }

        public void MoveBackTo(Page page)
        {
            m_wizard.MoveTo(PageTagToPage(page), Gui.Wizard.WizardDirection.Back);
        }

        public virtual void Validate(Page page)
        {
            ControlHelpers.ValidateControls(PageTagToPage(page));
        }

        /// <summary>
        /// The work runs on a background worker; progress and completion come back on this
        /// form's thread through the status.
        /// </summary>
        public void RunBackgroundWorkerAsync(Action<ITaskStatus> work)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => work(new TaskStatus(this, worker, e));
            worker.RunWorkerAsync();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_presenter.TryDispose();
            }
            base.Dispose(disposing);
        }
    }
}
