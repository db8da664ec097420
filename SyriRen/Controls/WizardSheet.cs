/*
 * Hosts a sequence of WizardPage controls in a fixed dialog with Back, Next/Finish and Cancel
 * buttons, showing one page at a time. Pages are added in order by AddWizardPage. On Load the
 * first page whose OnSetActive returns 0 becomes active. The Back and Next handlers move
 * m_activePageIndex by one only when the current page's OnWizardBack or OnWizardNext returns 0,
 * its OnKillActive returns false and the target page's OnSetActive returns 0. SetWizardButtons
 * decides which buttons are enabled and whether the second button finishes, and Finish and Cancel
 * close the form with OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using SyriRen.Werks.Properties;
using SyriRen.Interop;

namespace SyriRen.Controls
{
    /// <summary>
    /// Represents the basic WizardSheet that would be platform dependent on Vista or XP, here for XP.
    /// </summary>
    /// <remarks>
    /// This implements the native methods as documented at: http://msdn2.microsoft.com/en-us/library/aa368039.aspx
    /// </remarks>
    public class WizardSheet : Form
    {
        #region Handlers

        /// <summary>
        /// Handler for the Form Load event.
        /// Set the first enabled page to be the active page and display it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WizardSheet_Load(object sender, EventArgs e)
        {
            // The loop stops as soon as a page accepts, because m_activePageIndex then leaves -1;
            // if no page accepts, the index stays -1, and Back and Next do nothing while Cancel
            // just closes.
            if ((m_wizardPages != null)
                && (m_wizardPages.Count > 0))
            {
                int wizardPageIndex = 0;
                // Null pages and pages whose OnSetActive returns nonzero are skipped, so with
                // pages [null, refuses, accepts] the active index becomes 2.
                while ((m_activePageIndex == -1) && (wizardPageIndex < m_wizardPages.Count))
                {
                    WizardPage wizardPage = m_wizardPages[wizardPageIndex];
                    if ((wizardPage != null)
                        && (wizardPage.OnSetActive() == 0))
                    {
                        m_activePageIndex = wizardPageIndex;
                        wizardPage.Visible = true;
                    }
                    else
                    {
                        ++wizardPageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the Click event of the Back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Button_Back_Click(object sender, EventArgs e)
        {
            if ((m_activePageIndex >= 0) &&
                (m_activePageIndex < m_wizardPages.Count))
            {
                WizardPage previousPage = m_wizardPages[m_activePageIndex];
                if (previousPage != null)
                {
                    // OnWizardBack runs even on the first page, but a move needs an index above 0
                    // as well as a return of 0.
                    int ret = previousPage.OnWizardBack();  //Give the page a chance to change the activation
                    // OnKillActive is evaluated only when the first two conditions hold, and
                    // returning true keeps the current page.
                    if ((m_activePageIndex > 0) && (ret == 0) && (!previousPage.OnKillActive()))
                    {
                        int nextPageIndex = m_activePageIndex - 1;
                        WizardPage nextPage = m_wizardPages[nextPageIndex];
                        // If the previous page refuses activation, the current page stays visible
                        // and active even though its OnKillActive has already run.
                        if ((nextPage != null) && (nextPage.OnSetActive() == 0))
                        {
                            previousPage.Visible = false;
                            m_activePageIndex = nextPageIndex;
                            nextPage.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the Next/Finish button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Button_NextFinish_Click(object sender, EventArgs e)
        {
            if ((m_activePageIndex >= 0) &&
                (m_activePageIndex < m_wizardPages.Count))
            {
                WizardPage previousPage = m_wizardPages[m_activePageIndex];
                if (previousPage != null)
                {
                    int ret = 0;
                    if (m_nextFinishButtonIsFinish)
                        ret = previousPage.OnWizardFinish() ? -1 : 0;
                    else
                        ret = previousPage.OnWizardNext();
                    if (ret == 0)
                    {
                        if (m_nextFinishButtonIsFinish)
                        {
                            DialogResult = System.Windows.Forms.DialogResult.OK;
                            Close();
                        }
                        else if ((m_activePageIndex < m_wizardPages.Count - 1) && (!previousPage.OnKillActive()))
                        {
                            int nextPageIndex = m_activePageIndex + 1;
                            WizardPage nextPage = m_wizardPages[nextPageIndex];
                            if ((nextPage != null) && (nextPage.OnSetActive() == 0))
                            {
                                // Hiding the old page before showing the new one keeps only one
                                // page visible, since every page sits at the same location.
                                previousPage.Visible = false;
                                m_activePageIndex = nextPageIndex;
                                nextPage.Visible = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the Cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Button_Cancel_Click(object sender, EventArgs e)
        {
            // Cancel closes the form when no valid page is active, or when the active page's
            // OnQueryCancel returns false.
            if ((m_activePageIndex >= 0) &&
                (m_activePageIndex < m_wizardPages.Count) &&
                (m_wizardPages[m_activePageIndex] != null) &&
                (m_wizardPages[m_activePageIndex].OnQueryCancel()))
            {
                // The button's own DialogResult of Cancel is set on the form before Click is
                // raised, so resetting it to None here is what keeps the dialog open.
                DialogResult = System.Windows.Forms.DialogResult.None;
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }
        #endregion
        #region Methods

        public void AddWizardPage(WizardPage wizardPage)
        {
            // Add the page to the page list
            m_wizardPages.Add(wizardPage);

            // Add the page as a child to this form and set its location
            Controls.Add(wizardPage);
            // Every page gets the same fixed location inside the form, so pages overlap and only
            // their Visible flag decides which one is seen.
            wizardPage.Location = new Point(13, 72);
        }

        public void SetWizardButtons(WizardButtons wizardButtons)
        {
            //Enable/Disable Back Button
            if ((wizardButtons & WizardButtons.Back) == WizardButtons.Back)
                m_Button_Back.Enabled = true;
            else
                m_Button_Back.Enabled = false;

            // Enable/Disable Next Button
            if (((wizardButtons & WizardButtons.Next) == WizardButtons.Next) ||
                ((wizardButtons & WizardButtons.Finish) == WizardButtons.Finish) &&
                ((wizardButtons & WizardButtons.DisabledFinish) != WizardButtons.DisabledFinish))
            {
                m_Button_NextFinish.Enabled = true;
            }
            else
            {
                m_Button_NextFinish.Enabled = false;
            }

            // Set Next/Finish Button Text
            if ((wizardButtons & WizardButtons.Finish) == WizardButtons.Finish)
            {
                m_Button_NextFinish.Text = Resources.WizardFinish;
                // This flag switches m_Button_NextFinish_Click between the finish path and the
                // next-page path.
                m_nextFinishButtonIsFinish = true;
            }
            else
            {
                m_Button_NextFinish.Text = Resources.WizardNext;
                m_nextFinishButtonIsFinish = false;
            }

        }
        #endregion
        #region Constructor

        /// <summary>
        /// initializes a new instance of the WizardSheet class
        /// </summary>
        public WizardSheet()
        {
            InitializeComponent();
            // The form's result starts as None, so it ends as OK or Cancel only when the Finish or
            // Cancel paths set it.
            this.DialogResult = DialogResult.None;
            m_wizardPages = new List<WizardPage>();
            // Set after InitializeComponent, which assigns the Control system color to the same
            // property and would otherwise override this white.
            m_PictureBox_InteriorTop.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Returns the number of pages in the wizard
        /// </summary>
        public int PageCount
        {
            get
            {
                return m_wizardPages.Count;
            }
        }
        #endregion
        #region Attributes

        /// <summary>
        /// Attribute to store the wizard pages.
        /// </summary>
        protected List<WizardPage> m_wizardPages;

        /// <summary>
        /// Attribute to store the index of the active page.
        /// </summary>
        protected int m_activePageIndex = -1;

        /// <summary>
        /// Boolean Attribute to trace if the Next/Finish button acts as the Finish button
        /// </summary>
        protected bool m_nextFinishButtonIsFinish = false;
        #endregion
        #region Dependent Controls

        /// <summary>
        /// Picture box for the interior top area
        /// </summary>
        protected System.Windows.Forms.PictureBox m_PictureBox_InteriorTop;

        /// <summary>
        /// The top divider
        /// </summary>
        protected SyriRen.Controls.Divider m_Divider_Top;

        /// <summary>
        /// The bottom divider
        /// </summary>
        protected SyriRen.Controls.Divider m_Divider_Bottom;

        /// <summary>
        /// The Back button
        /// </summary>
        protected System.Windows.Forms.Button m_Button_Back;
        
        /// <summary>
        /// The NextFinish Button
        /// </summary>
        protected System.Windows.Forms.Button m_Button_NextFinish;
        
        /// <summary>
        /// The Cancel Button
        /// </summary>
        protected SyriRen.Controls.NonValidatingButton m_Button_Cancel;

        /// <summary>
        /// The Table Layout where the buttons are contained
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_Buttons;

        /// <summary>
        /// Container for the Components
        /// </summary>
        private System.ComponentModel.Container components;
        #endregion
        #region Disposal

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_wizardPages != null)
                {
                    // Clearing the list only drops references; the pages are also children in
                    // Controls, which base.Dispose handles.
                    m_wizardPages.Clear();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Forms Code
        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="keyData">The key to process.</param>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Escape goes through PerformNonValidatingClick, so it reaches the same Cancel
                // handler, OnQueryCancel check included, and returning true marks the key as
                // consumed.
                m_Button_Cancel.PerformNonValidatingClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }


        /// <summary>
        /// Builds the dialog's controls from the form's resources, places Back, Next/Finish and
        /// Cancel in columns 0, 1 and 3 of the button table, and wires the Load and button Click
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardSheet));
            this.m_PictureBox_InteriorTop = new System.Windows.Forms.PictureBox();
            this.m_Button_Back = new System.Windows.Forms.Button();
            this.m_Button_NextFinish = new System.Windows.Forms.Button();
            this.m_tableLayoutPanel_Buttons = new System.Windows.Forms.TableLayoutPanel();
            this.m_Button_Cancel = new SyriRen.Controls.NonValidatingButton();
            this.m_Divider_Bottom = new SyriRen.Controls.Divider();
            this.m_Divider_Top = new SyriRen.Controls.Divider();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox_InteriorTop)).BeginInit();
            this.m_tableLayoutPanel_Buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PictureBox_InteriorTop
            // 
            resources.ApplyResources(this.m_PictureBox_InteriorTop, "m_PictureBox_InteriorTop");
            this.m_PictureBox_InteriorTop.BackColor = System.Drawing.SystemColors.Control;
            this.m_PictureBox_InteriorTop.Name = "m_PictureBox_InteriorTop";
            this.m_PictureBox_InteriorTop.TabStop = false;
            // 
            // m_Button_Back
            // 
            resources.ApplyResources(this.m_Button_Back, "m_Button_Back");
            this.m_Button_Back.Name = "m_Button_Back";
            this.m_Button_Back.Click += new System.EventHandler(this.m_Button_Back_Click);
            // 
            // m_Button_NextFinish
            // 
            resources.ApplyResources(this.m_Button_NextFinish, "m_Button_NextFinish");
            this.m_Button_NextFinish.Name = "m_Button_NextFinish";
            this.m_Button_NextFinish.Click += new System.EventHandler(this.m_Button_NextFinish_Click);
            // 
            // m_tableLayoutPanel_Buttons
            // 
            resources.ApplyResources(this.m_tableLayoutPanel_Buttons, "m_tableLayoutPanel_Buttons");
            this.m_tableLayoutPanel_Buttons.Controls.Add(this.m_Button_Back, 0, 0);
            this.m_tableLayoutPanel_Buttons.Controls.Add(this.m_Button_NextFinish, 1, 0);
            this.m_tableLayoutPanel_Buttons.Controls.Add(this.m_Button_Cancel, 3, 0);
            this.m_tableLayoutPanel_Buttons.Name = "m_tableLayoutPanel_Buttons";
            // 
            // m_Button_Cancel
            // 
            resources.ApplyResources(this.m_Button_Cancel, "m_Button_Cancel");
            this.m_Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Button_Cancel.Name = "m_Button_Cancel";
            this.m_Button_Cancel.Click += new System.EventHandler(this.m_Button_Cancel_Click);
            // 
            // m_Divider_Bottom
            // 
            resources.ApplyResources(this.m_Divider_Bottom, "m_Divider_Bottom");
            this.m_Divider_Bottom.Name = "m_Divider_Bottom";
            // 
            // m_Divider_Top
            // 
            resources.ApplyResources(this.m_Divider_Top, "m_Divider_Top");
            this.m_Divider_Top.Name = "m_Divider_Top";
            // 
            // WizardSheet
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.m_tableLayoutPanel_Buttons);
            this.Controls.Add(this.m_Divider_Bottom);
            this.Controls.Add(this.m_Divider_Top);
            this.Controls.Add(this.m_PictureBox_InteriorTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardSheet";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.WizardSheet_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox_InteriorTop)).EndInit();
            this.m_tableLayoutPanel_Buttons.ResumeLayout(false);
            this.m_tableLayoutPanel_Buttons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
