/*
 * Edits e-mail alert recipients, each camera's alert schedule and the two alert timing fields. The
 * view model, given this page, is created and bound on the first read of ViewModel. It supplies
 * the recipient and camera lists, and its CanAddRecipients enables the add button. Adding and
 * editing are handed to the view model, while removing takes the selected recipient straight out
 * of its Recipients list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// E-mail alerts: who receives them, each camera's alert schedule, the shortest motion that
    /// alerts and the time between alerts.
    /// </summary>
    public class EmailAlertSettings : SettingsPage, IEmailAlertPage
    {
        private IContainer components;
        private EmailAlertSettingsViewModel m_viewModel;
        private ListBox m_recipientsLst;
        private Button m_addRecipientBtn;
        private Button m_editRecipientBtn;
        private Button m_removeRecipientBtn;
        private RepeaterEx m_cameraList;
        private NumericUpDown m_motionFilterFld;
        private NumericUpDown m_frequencyFld;

        public EmailAlertSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new EmailAlertSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    m_recipientsLst.DisplayMember = "Email";
                    m_recipientsLst.DataSource = m_viewModel.Recipients;
                    // With Never, the button's enabled state only follows CanAddRecipients and is
                    // not written back.
                    ControlHelpers.CreateBinding(m_addRecipientBtn, "Enabled", m_viewModel, "CanAddRecipients", DataSourceUpdateMode.Never);
                    m_cameraList.ItemsFactory = new ItemViewFactory<EmailAlertCameraItemTemplate>();
                    m_cameraList.DataSource = m_viewModel.Cameras;
                    ControlHelpers.CreateBinding(m_motionFilterFld, "Value", m_viewModel, "MotionFilter", DataSourceUpdateMode.OnPropertyChanged);
                    ControlHelpers.CreateBinding(m_frequencyFld, "Value", m_viewModel, "Frequency", DataSourceUpdateMode.OnPropertyChanged);
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// Asks for the recipient's address, starting from the one it has.
        /// </summary>
        public DialogResult EditRecipient(RecipientInfo recipient)
        {
            // The dialog is placed from the list's top-right corner, converted to screen
            // coordinates through this page.
            var corner = PointToScreen(new Point(m_recipientsLst.Right, m_recipientsLst.Top));
            using (var form = new SetupEmailAddressForm(corner))
            {
                // An empty or null address leaves the dialog's starting value untouched.
                if (!string.IsNullOrEmpty(recipient.Email))
                {
                    form.EmailAddress = recipient.Email;
                }
                var result = form.ShowDialog(this);
                // Only OK changes the recipient; any other result leaves it unchanged and is
                // returned so the caller can tell.
                if (result == DialogResult.OK)
                {
                    recipient.Email = form.EmailAddress;
                    // The online service keeps only named recipients: a new one is named by its
                    // address.
                    if (string.IsNullOrEmpty(recipient.Name))
                    {
                        recipient.Name = recipient.Email;
                    }
                }
                return result;
            }
        }

        private void m_addRecipientBtn_Click(object sender, EventArgs e)
        {
            m_viewModel.AddNewRecipient();
        }

        private void m_editRecipientBtn_Click(object sender, EventArgs e)
        {
            // Nothing happens with no selection or with one that is not a RecipientInfo; removing
            // follows the same rule.
            var recipient = m_recipientsLst.SelectedItem as RecipientInfo;
            if (recipient != null)
            {
                m_viewModel.EditRecipient(recipient);
            }
        }

        private void m_removeRecipientBtn_Click(object sender, EventArgs e)
        {
            var recipient = m_recipientsLst.SelectedItem as RecipientInfo;
            if (recipient != null)
            {
                // Removes from the view model's list directly, without asking first.
                m_viewModel.Recipients.Remove(recipient);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ControlHelpers.ClearDataBindings(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three recipient buttons are created in the order of the name array and then fetched
        /// back by index 0, 1 and 2, so both orders must match. Their texts come from resources
        /// applied by name, and both numeric fields start at 0.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(EmailAlertSettings));
            var layout = PageLayout.Create(this);
            this.m_recipientsLst = layout.AddRow(resources, "m_recipientsLst", new ListBox { Dock = DockStyle.Fill, Height = 80 });
            var buttons = layout.AddWide(resources, "m_recipientButtonsPnl", new FlowLayoutPanel { AutoSize = true }, 1);
            foreach (var name in new[] { "m_addRecipientBtn", "m_editRecipientBtn", "m_removeRecipientBtn" })
            {
                var button = new Button { AutoSize = true, Name = name };
                resources.ApplyResources(button, name);
                buttons.Controls.Add(button);
            }
            this.m_addRecipientBtn = (Button)buttons.Controls[0];
            this.m_addRecipientBtn.Click += new EventHandler(this.m_addRecipientBtn_Click);
            this.m_editRecipientBtn = (Button)buttons.Controls[1];
            this.m_editRecipientBtn.Click += new EventHandler(this.m_editRecipientBtn_Click);
            this.m_removeRecipientBtn = (Button)buttons.Controls[2];
            this.m_removeRecipientBtn.Click += new EventHandler(this.m_removeRecipientBtn_Click);
            this.m_cameraList = layout.AddWide(resources, "m_cameraList", new RepeaterEx { AddButton = false, Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Height = 160 });
            this.m_motionFilterFld = layout.AddRow(resources, "m_motionFilterFld", new NumericUpDown { Maximum = C.MinAlertMotionMaxInSeconds });
            this.m_frequencyFld = layout.AddRow(resources, "m_frequencyFld", new NumericUpDown { Maximum = C.MaxAlertFrequencyMaxInMinutes });
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Name = "EmailAlertSettings";
        }
    }
}
