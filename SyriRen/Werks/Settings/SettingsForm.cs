/*
 * Serves as the settings dialog view for a SettingsPresenter: accordion navigation events,
 * OK/Apply/Cancel clicks, command keys and close requests are all forwarded to Presenter, and a
 * true result from the presenter vetoes the change or the close. Presenter reads and drives the
 * dialog's state through properties backed directly by controls: Dirty is the Apply button's
 * Enabled state, Busy is the indicator, Title and Description are the labels, and the section
 * properties are the accordion's. Presenter must be assigned before the form handles keys or
 * accordion events, because those paths dereference it without a null check.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings.Pages;

namespace SyriRen.Werks.Settings
{
    public partial class SettingsForm : Form, ISettingsView
    {
        /// <summary>
        /// True only while CancelBtn_Click is closing the form, so OnFormClosing skips
        /// Presenter.ViewClosing after the page has already been rolled back.
        /// </summary>
        private bool                m_isCanceling;
        /// <summary>
        /// Guards ReportError against re-entry: a second error raised while a warning box is still
        /// open is not shown.
        /// </summary>
        private bool                m_isShowingError;

        public SettingsForm()
        {
            InitializeComponent();
            // Cancel rolls back and closes in its Click handler. A DialogResult on the button (the
            // form's CancelButton gives it one) would close the form before that handler where the
            // runtime closes a modal form as soon as DialogResult is set, asking to save first.
            CancelBtn.DialogResult = DialogResult.None;
            this.Icon = MyBitmaps.CommandCenterIcon;
        }

        /// <summary>
        /// OnLoad reads Owner when Location is still (0,0), so this constructor supplies the form
        /// to center on.
        /// </summary>
        public SettingsForm(Form owner): this()
        {
            Owner = owner;
        }

        protected override void OnLoad( System.EventArgs e )
        {
            int x, y;

            // Centers over the owner only when no position was set; e.g. owner at (100,50) sized
            // 800x600 with a 400x300 form gives x=100+400-200=300, y=50+300-150=200.
            if(( Location.X == 0 )&&( Location.Y == 0 ))
            {
                x = Owner.Location.X + Owner.Width/2 - this.Width/2;
                y = Owner.Location.Y + Owner.Height/2 - this.Height/2;
                this.Location = new System.Drawing.Point(x,y);
            }
            
            // Apply starts disabled until the presenter reports a change.
            Dirty = false;
            base.OnLoad(e);
        }

        protected override void OnSizeChanged( System.EventArgs e )
        {
            base.OnSizeChanged(e);

            // A new bitmap is painted on every resize so the vertical gradient always spans the
            // current client area.
            using( var brush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, C.Color_CalbeliaGray2, C.Color_CalbeliaGray1, 90)  )
            {
                var image = new System.Drawing.Bitmap( ClientRectangle.Width, ClientRectangle.Height );
                using( var g = System.Drawing.Graphics.FromImage(image) )
                {
                    g.FillRectangle( brush, ClientRectangle );
                }
                BackgroundImage = image;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!m_isCanceling && Presenter != null)
            {
                // A true result from ViewClosing keeps the dialog open.
                e.Cancel = Presenter.ViewClosing();
            }
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // The presenter sees each command key before the base form's own key handling;
            // returning true stops it there.
            bool handled = Presenter.HandleCmdKey(ref msg, keyData);
            if (handled)
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void Accordion_CurrentSectionChanging(object sender, CurrentSectionChangingEventArgs e)
        {
            // Setting Cancel from the presenter's answer lets it refuse to leave the current
            // section.
            e.Cancel = Presenter.CurrentSectionChanging(e.NewSection);
        }

        private void Accordion_CurrentSectionChanged(object sender, System.EventArgs e)
        {
            Presenter.CurrentSectionChanged();
        }

        private void Accordion_CurrentSectionItemChanging(object sender, CurrentItemChangingEventArgs e)
        {
            e.Cancel = Presenter.CurrentSectionItemChanging(e.NewItem);
        }

        private void Accordion_CurrentSectionItemChanged(object sender, System.EventArgs e)
        {
            Presenter.CurrentSectionItemChanged();
        }

        private void OKBtn_Click(object sender, System.EventArgs e)
        {
            Presenter.CommitCurrentPageAndClose();
        }

        private void ApplyBtn_Click(object sender, System.EventArgs e)
        {
            Presenter.CommitCurrentPage();
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            // Rolls back first, then raises the flag so closing bypasses ViewClosing; finally
            // clears it even if Close throws, so later closes consult the presenter again.
            Presenter.RollbackCurrentPage();
            try
            {
                m_isCanceling = true;
                Close();
            }
            finally
            {
                m_isCanceling = false;
            }
        }

        public SettingsPresenter Presenter { get; set; }

        public bool Busy
        {
            get 
            {
                return busyIndicator.Busy;
            }

            set
            {
                busyIndicator.Busy = value;
            }
        }

        public bool Dirty
        {
            // No separate field holds the dirty state; the Apply button's Enabled state is the
            // flag.
            get { return ApplyBtn.Enabled; }
            set { ApplyBtn.Enabled = value; }
        }

        public string Title
        {
            get { return SectionTitle.Text; }
            set { SectionTitle.Text = value; }
        }

        public string Description
        {
            get { return SectionDescription.Text; }
            set {SectionDescription.Text = value; }
        }

        public System.Collections.Generic.IList<AccordionSection> Sections
        {
            get { return Accordion.Sections; }
            set { Accordion.Sections = value; }
        }

        public AccordionSection CurrentSection
        {
            get { return Accordion.CurrentSection; }
            set { Accordion.CurrentSection = value; }
        }

        public AccordionSectionItem CurrentSectionItem
        {
            get { return Accordion.CurrentSectionItem; }
            set { Accordion.CurrentSectionItem = value; }
        }

        /// <summary>
        /// Hides Form.Controls with a non-generic IList for ISettingsView, returning the same
        /// collection.
        /// </summary>
        public System.Collections.IList Controls
        {
            get { return base.Controls; }
        }

        public DialogResult PromptToSaveChanges()
        {
            return MessageBox.Show(this, SyriRen.Werks.Properties.Resources.Settings_SaveChanges, SyriRen.Werks.Properties.Resources.Settings_Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public DialogResult ReportError(string message)
        {
            // OK is returned when the warning is suppressed because another is already showing.
            DialogResult result = DialogResult.OK;

            if (!m_isShowingError)
            {
                m_isShowingError = true;
                result = MessageBox.Show(this, message, SyriRen.Werks.Properties.Resources.Settings_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_isShowingError = false;
            }

            return result;
        }

        public SettingsPage NullPage
        {
            get { return SettingsPage; }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; base.Dispose releases the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
