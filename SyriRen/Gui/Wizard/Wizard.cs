/*
 * Runs a page-by-page wizard: Pages holds the order, Next and Back step through it, and every move
 * goes through MoveTo. On a Back move MoveTo first lets the page being left act on the move; then
 * the PageChanging handlers may cancel it or redirect it. A null target finishes the wizard by
 * setting the form's DialogResult to OK. ActivatePage swaps the visible page and, unless the
 * skip-account layout is active, relabels Next as Finish on a finish page. The Cancel button
 * consults CloseFromCancel before setting DialogResult to Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Properties;

namespace Gui.Wizard
{
    /// <summary>
    /// Shows one page of Pages at a time above the Back, Next, Cancel and "using PoE" buttons. Every
    /// move raises PageChanging, whose handlers may cancel it or send the wizard to another page.
    /// </summary>
    public class Wizard : UserControl
    {
        public Button btnBack;
        public Button btnNext;
        public Button btnCancel;
        public Button btnUsingPoE;
        private FlowLayoutPanel m_buttonPanel;

        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private WizardPage m_page;
        private bool m_nextEnabled = true;
        private bool m_backEnabled = true;
        private bool m_usingPoeVisible;
        /// <summary>
        /// False while the skip-account texts are shown, so page changes leave the button texts
        /// alone.
        /// </summary>
        private bool m_defaultLayout = true;

        public Wizard()
        {
            InitializeComponent();
            // Runs before any page is active, so Next starts out labelled WizardNext.
            ApplyDefaultLayout();
        }

        /// <summary>
        /// Raised before the wizard moves to another page or finishes.
        /// </summary>
        public event PageEventHandler PageChanging;

        /// <summary>
        /// Raised by the Cancel button; a handler that sets Cancel keeps the wizard open.
        /// </summary>
        public event CancelEventHandler CloseFromCancel;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<WizardPage> Pages
        {
            get { return m_pages; }
        }

        /// <summary>
        /// The page shown now.
        /// </summary>
        [Browsable(false)]
        public WizardPage Page
        {
            get { return m_page; }
        }

        // The values are kept apart from the buttons, whose Enabled and Visible also depend on
        // their parents.
        public bool NextEnabled
        {
            get { return m_nextEnabled; }
            set { m_nextEnabled = btnNext.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return m_backEnabled; }
            set { m_backEnabled = btnBack.Enabled = value; }
        }

        public bool UsingPoeVisible
        {
            get { return m_usingPoeVisible; }
            set { m_usingPoeVisible = btnUsingPoE.Visible = value; }
        }

        public void ApplyDefaultLayout()
        {
            m_defaultLayout = true;
            btnBack.Text = Resources.WizardBack;
            SetNextText();
        }

        /// <summary>
        /// On the skip-account page Next signs up for an account and Back goes on without one.
        /// </summary>
        public void ApplySkipAccountCreateLayout()
        {
            m_defaultLayout = false;
            btnBack.Text = FirstRunWizardResources.FRW_FinishPage_SetUpLater;
            btnNext.Text = Resources.SyriRenOnlineCreateAccountText;
        }

        public void Next()
        {
            // On a finish page Next finishes. Elsewhere it steps to the following page and does
            // nothing on the last one. With no active page the index is -1, so it goes to the
            // first page.
            if (m_page != null && m_page.IsFinishPage)
            {
                MoveTo(null, WizardDirection.Next);
            }
            else
            {
                int index = m_pages.IndexOf(m_page);
                if (index + 1 < m_pages.Count)
                {
                    MoveTo(m_pages[index + 1], WizardDirection.Next);
                }
            }
        }

        public void Back()
        {
            // Does nothing on the first page or with no active page.
            int index = m_pages.IndexOf(m_page);
            if (index > 0)
            {
                MoveTo(m_pages[index - 1], WizardDirection.Back);
            }
        }

        /// <summary>
        /// Moves to the given page, or finishes the wizard when page is null. The page left gets
        /// its CloseFromBack on a Back move, then PageChanging may change the target.
        /// </summary>
        public void MoveTo(WizardPage page, WizardDirection direction)
        {
            var e = new PageEventArgs(page, direction);
            // The page being left gets the same args first, so a Cancel or Page it sets reaches
            // the PageChanging handlers and the checks below.
            if (m_page != null && direction == WizardDirection.Back)
            {
                m_page.OnCloseFromBack(e);
            }

            var handler = PageChanging;
            if (handler != null)
            {
                handler(this, e);
            }

            if (e.Cancel)
            {
                return;
            }

            // A null target, whether requested or set by a handler, finishes the wizard. Setting
            // DialogResult on a modal form closes it; with no form nothing happens.
            if (e.Page == null)
            {
                var form = FindForm();
                if (form != null)
                {
                    form.DialogResult = DialogResult.OK;
                }
                return;
            }

            ActivatePage(e.Page);
            // OnShowFromNext runs only on forward moves, not on Back or on the first page.
            if (direction == WizardDirection.Next)
            {
                e.Page.OnShowFromNext();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Every page starts hidden. The first page is shown with WizardDirection.First, so
            // neither page hook runs, and it is not shown at all in the designer.
            foreach (var page in m_pages)
            {
                page.Visible = false;
            }
            if (m_pages.Count > 0 && !DesignMode)
            {
                MoveTo(m_pages[0], WizardDirection.First);
            }
        }

        private void ActivatePage(WizardPage page)
        {
            if (m_page != null)
            {
                m_page.Visible = false;
            }
            m_page = page;
            // BringToFront puts the filled page last in docking order, so it takes the space the
            // bottom button panel leaves.
            m_page.Dock = DockStyle.Fill;
            m_page.Visible = true;
            m_page.BringToFront();
            // The skip-account layout, applied as its page is entered, keeps its texts.
            if (m_defaultLayout)
            {
                SetNextText();
            }
        }

        private void SetNextText()
        {
            btnNext.Text = m_page != null && m_page.IsFinishPage ? Resources.WizardFinish : Resources.WizardNext;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            Back();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            var args = new CancelEventArgs();
            var handler = CloseFromCancel;
            if (handler != null)
            {
                handler(this, args);
            }

            // Without a form the click has no effect beyond raising the event.
            var form = FindForm();
            if (!args.Cancel && form != null)
            {
                form.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// With right-to-left flow the first button added sits rightmost, giving Cancel, Next,
        /// Back, then the PoE button at the left. Back and Cancel do not cause validation, so they
        /// still work while the page holds invalid input.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Wizard));
            this.m_buttonPanel = new FlowLayoutPanel();
            this.btnCancel = new Button();
            this.btnNext = new Button();
            this.btnBack = new Button();
            this.btnUsingPoE = new Button();
            this.m_buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_buttonPanel
            // 
            this.m_buttonPanel.AutoSize = true;
            this.m_buttonPanel.Dock = DockStyle.Bottom;
            this.m_buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            this.m_buttonPanel.Controls.Add(this.btnCancel);
            this.m_buttonPanel.Controls.Add(this.btnNext);
            this.m_buttonPanel.Controls.Add(this.btnBack);
            this.m_buttonPanel.Controls.Add(this.btnUsingPoE);
            this.m_buttonPanel.Name = "m_buttonPanel";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnNext
            // 
            this.btnNext.AutoSize = true;
            this.btnNext.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnNext.MinimumSize = new System.Drawing.Size(75, 23);
            this.btnNext.Name = "btnNext";
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.AutoSize = true;
            this.btnBack.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnBack.MinimumSize = new System.Drawing.Size(75, 23);
            this.btnBack.CausesValidation = false;
            this.btnBack.Name = "btnBack";
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            // 
            // btnUsingPoE
            // 
            resources.ApplyResources(this.btnUsingPoE, "btnUsingPoE");
            this.btnUsingPoE.Name = "btnUsingPoE";
            this.btnUsingPoE.Visible = false;
            // 
            // Wizard
            // 
            this.Controls.Add(this.m_buttonPanel);
            this.Name = "Wizard";
            this.m_buttonPanel.ResumeLayout(false);
            this.m_buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
