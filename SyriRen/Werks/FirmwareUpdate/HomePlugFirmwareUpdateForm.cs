using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using SyriRen.Werks.Properties;

namespace SyriRen.Werks.FirmwareUpdate
{
    /// <summary>
    /// A form used to conduct a HomePlug firmware update.
    /// </summary>
    public class HomePlugFirmwareUpdateForm : Form
    {
        #region Fields

        /// <summary>
        /// The firmware update manager used for this form.
        /// </summary>
        private HomePlugFirmwareUpdateManager m_updateManager;

        /// <summary>
        /// True, if the update is currently in (or starting) progress; otherwise, false.
        /// </summary>
        private bool m_updateInProgress;

        /// <summary>
        /// The flag indicating if the <see cref="m_updateManager"/> events are registered.
        /// </summary>
        private bool m_registeredForEvents;

        /// <summary>
        /// The icon to display in the <see cref="StatusPictureBox"/>.
        /// </summary>
        private Icon m_statusIcon;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new <see cref="HomePlugFirmwareUpdateForm"/> using the specified firmware update manager.
        /// </summary>
        /// <param name="updateManager">The <see cref="HomePlugFirmwareUpdateManager"/> to conduct the firmware update with.</param>
        public HomePlugFirmwareUpdateForm(HomePlugFirmwareUpdateManager updateManager)
        {
            InitializeComponent();

            // Set fields passed by constructor
            m_updateManager = updateManager;
        }

        #endregion

        #region Windows form events

        /// <summary>
        /// The load event for the <see cref="HomePlugFirmwareUpdateForm"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HomePlugFirmwareUpdateForm_Load(object sender, EventArgs e)
        {
            // Start the firmware update
            BeginUpdate();
        }

        /// <summary>
        /// The closing event for the <see cref="HomePlugFirmwareUpdateForm"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HomePlugFirmwareUpdateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Check if still updating
            if(m_updateInProgress == true)
            {
                // Inform the user and give them an option to cancel
                DialogResult dialogResult = MessageBox.Show(this, Properties.Resources.HomePlugUpdate_CancelWarning, Properties.Resources.HomePlugUpdate_DialogCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                // If they chose to not cancel
                if(dialogResult == DialogResult.No)
                {
                    // Cancel the closing of the dialog
                    e.Cancel = true;
                    // Returning here keeps the handlers registered and the update running, so the
                    // dialog goes on showing progress.
                    return;
                }
            }

            // Handlers are removed before CancelUpdate so that no event the manager raises from
            // here on can touch this closing form. This runs on every close, including after a
            // finished update or a failed start.
            UnregisterForExternalEvents();
            m_updateManager.CancelUpdate();
        }

        /// <summary>
        /// The click event for the <see cref="TryAgainButton"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void TryAgainButton_Click(object sender, EventArgs e)
        {
            // Retry the update
            BeginUpdate();
        }

        /// <summary>
        /// The click event for the <see cref="CancelButton"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The paint event for the <see cref="StatusPictureBox"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void StatusPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The icon is null while an attempt is running, because BeginUpdate clears it, so
            // nothing is drawn then.
            if(m_statusIcon != null)
            {
                // Draw the icon on the picture box graphics
                e.Graphics.DrawIconUnstretched(m_statusIcon, new Rectangle(0, 0, m_statusIcon.Width, m_statusIcon.Height));
            }
        }

        #endregion

        #region Firmware update events

        /// <summary>
        /// The <see cref="HomePlugFirmwareUpdateManager.UpdateAttemptStarting"/> event for the <see cref="m_updateManager"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void UpdateManager_UpdateAttemptStarting(object sender, EventArgs e)
        {
            StatusLabel.Text = Resources.HomePlugUpdate_StatusStarting;
        }

        /// <summary>
        /// The <see cref="HomePlugFirmwareUpdateManager.UpdateProgressChanged"/> event for the <see cref="m_updateManager"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void UpdateManager_UpdateProgressChanged(object sender, HomePlugUpdateProgressChangedEventArgs e)
        {
            // Update the progress label and bar
            StatusLabel.Text = string.Format(CultureInfo.CurrentCulture, Resources.HomePlugUpdate_StatusProgress, e.DeviceUpdating, e.DevicesToUpdate);
            // Setting Value above Maximum throws ArgumentOutOfRangeException, so a percentage past
            // the bar's range is clamped to full.
            UpdateProgressBar.Value = Math.Min(e.ProgressPercentage, UpdateProgressBar.Maximum);
        }

        /// <summary>
        /// The <see cref="HomePlugFirmwareUpdateManager.UpdateAttemptComplete"/> event for the <see cref="m_updateManager"/>.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void UpdateManager_UpdateAttemptComplete(object sender, EventArgs e)
        {
            // The flag is cleared first so that closing after completion no longer asks for
            // confirmation.
            m_updateInProgress = false;
            UpdateProgressBar.Value = UpdateProgressBar.Maximum;
            // Later manager events are ignored until a retry registers the handlers again, so the
            // results shown below are not overwritten.
            UnregisterForExternalEvents();

            // Report the firmware update results
            StringBuilder resultsBuilder = new StringBuilder();
            // Zero failures also takes this branch when no device was updated; then the plural
            // message is formatted with a count of 0.
            if(m_updateManager.DevicesFailed.Count < 1)
            {
                // Only the caption changes; the button still closes the dialog through
                // DialogResult.Cancel.
                CancelButton.Text = Resources.Close;
                m_statusIcon = SystemIcons.Information;
                StatusPictureBox.Visible = true;
                // The icon is drawn in the Paint handler rather than through the Image property,
                // so the box must be invalidated to show the new icon.
                StatusPictureBox.Invalidate();

                // Report all devices were updated
                if(m_updateManager.DevicesUpdated.Count == 1)
                {
                    // A count of exactly 1 uses the singular resource; any other count, including
                    // 0, uses the plural one.
                    resultsBuilder.AppendFormat(CultureInfo.CurrentCulture, Resources.HomePlugUpdate_StatusSuccessDevice, m_updateManager.DevicesUpdated.Count);
                }
                else
                {
                    resultsBuilder.AppendFormat(CultureInfo.CurrentCulture, Resources.HomePlugUpdate_StatusSuccessDevices, m_updateManager.DevicesUpdated.Count);
                }
                // The two line breaks put a blank line between the count and the rediscover
                // warning.
                resultsBuilder.Append(Environment.NewLine);
                resultsBuilder.Append(Environment.NewLine);
                resultsBuilder.Append(Resources.HomePlugUpdate_StatusSuccessRediscoverWarning);
            }
            else
            {
                // Try again is offered only when something failed; on success it stays hidden from
                // BeginUpdate.
                TryAgainButton.Enabled = true;
                TryAgainButton.Visible = true;
                m_statusIcon = SystemIcons.Error;
                StatusPictureBox.Visible = true;
                StatusPictureBox.Invalidate();

                // Get failed devices
                List<KeyValuePair<string, string>> failedDevices = m_updateManager.DevicesFailed;

                // Report the failed devices
                if(failedDevices.Count == 1)
                {
                    resultsBuilder.AppendFormat(CultureInfo.CurrentCulture, Resources.HomePlugUpdate_StatusFailedDevice, failedDevices.Count);
                }
                else
                {
                    resultsBuilder.AppendFormat(CultureInfo.CurrentCulture, Resources.HomePlugUpdate_StatusFailedDevices, failedDevices.Count);
                }
                resultsBuilder.Append(Environment.NewLine);
                // Each failed device name gets its own line, indented by two spaces, after a blank
                // line. For two failures: the header, a blank line, "  A", then "  B".
                foreach(KeyValuePair<string, string> failedDevice in failedDevices)
                {
                    resultsBuilder.Append(Environment.NewLine);
                    resultsBuilder.Append("  ");
                    resultsBuilder.Append(failedDevice.Value);
                }
            }

            StatusLabel.Text = resultsBuilder.ToString();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Begins a HomePlug firmware update.
        /// </summary>
        private void BeginUpdate()
        {
            // Update the current status of the UI
            m_updateInProgress = true;
            // The whole UI is reset because this runs both on load and on every retry.
            StatusLabel.Text = Resources.HomePlugUpdate_StatusInitializing;
            UpdateProgressBar.Value = UpdateProgressBar.Minimum;
            m_statusIcon = null;
            StatusPictureBox.Visible = false;
            TryAgainButton.Enabled = false;
            TryAgainButton.Visible = false;

            // Register for firmware update events
            RegisterForExternalEvents();
            // The handlers are registered before this call so that events raised while it runs are
            // not missed.
            bool updateStarted = m_updateManager.BeginUpdate();

            // Check if the update failed to start
            if(updateStarted == false)
            {
                // When the start fails, the form is put back in its idle state: closing does not
                // prompt, the handlers are removed, and Try again is offered.
                m_updateInProgress = false;
                UnregisterForExternalEvents();
                TryAgainButton.Enabled = true;
                TryAgainButton.Visible = true;
                m_statusIcon = SystemIcons.Error;
                StatusPictureBox.Visible = true;
                StatusPictureBox.Invalidate();

                // Check if the firmware didn't load
                if(m_updateManager.UpdateFileLoaded == false)
                {
                    // UpdateFileLoaded tells a firmware file that could not be loaded apart from
                    // any other start failure.
                    StatusLabel.Text = Resources.HomePlugUpdate_ErrorLoadingFirmwareFile;
                }
                else
                {
                    StatusLabel.Text = Resources.HomePlugUpdate_ErrorBeginningUpdate;
                }
            }
        }

        /// <summary>
        /// Registers for the external firmware update events.
        /// </summary>
        private void RegisterForExternalEvents()
        {
            // Check if already registered
            if(m_registeredForEvents == false)
            {
                // Register for events
                m_registeredForEvents = true;
                // The m_registeredForEvents guard keeps each handler subscribed at most once, so a
                // retry does not run every handler twice per event.
                m_updateManager.UpdateAttemptStarting += UpdateManager_UpdateAttemptStarting;
                m_updateManager.UpdateProgressChanged += UpdateManager_UpdateProgressChanged;
                m_updateManager.UpdateAttemptComplete += UpdateManager_UpdateAttemptComplete;
            }
        }

        /// <summary>
        /// Unregisters for the external firmware update events.
        /// </summary>
        private void UnregisterForExternalEvents()
        {
            // Check if registered
            if(m_registeredForEvents == true)
            {
                // Unregister for events
                m_registeredForEvents = false;
                // Unsubscribing also drops the manager's references to this form's handlers.
                m_updateManager.UpdateAttemptStarting -= UpdateManager_UpdateAttemptStarting;
                m_updateManager.UpdateProgressChanged -= UpdateManager_UpdateProgressChanged;
                m_updateManager.UpdateAttemptComplete -= UpdateManager_UpdateAttemptComplete;
            }
        }

        #endregion

        #region Code manipulated by windows forms

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so the null check is what keeps
            // this from throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HomePlugFirmwareUpdateForm));
            CancelButton = new Button();
            TryAgainButton = new Button();
            StatusLabel = new Label();
            UpdateProgressBar = new ProgressBar();
            StatusPictureBox = new PictureBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            ((ISupportInitialize)(StatusPictureBox)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // CancelButton
            // 
            resources.ApplyResources(CancelButton, "CancelButton");
            CancelButton.DialogResult = DialogResult.Cancel;
            CancelButton.Name = "CancelButton";
            CancelButton.UseVisualStyleBackColor = true;
            CancelButton.Click += CancelButton_Click;
            // 
            // TryAgainButton
            // 
            resources.ApplyResources(TryAgainButton, "TryAgainButton");
            TryAgainButton.Name = "TryAgainButton";
            TryAgainButton.UseVisualStyleBackColor = true;
            TryAgainButton.Click += TryAgainButton_Click;
            // 
            // StatusLabel
            // 
            resources.ApplyResources(StatusLabel, "StatusLabel");
            StatusLabel.Name = "StatusLabel";
            // 
            // UpdateProgressBar
            // 
            resources.ApplyResources(UpdateProgressBar, "UpdateProgressBar");
            UpdateProgressBar.MinimumSize = new Size(425, 23);
            UpdateProgressBar.Name = "UpdateProgressBar";
            // 
            // StatusPictureBox
            // 
            resources.ApplyResources(StatusPictureBox, "StatusPictureBox");
            StatusPictureBox.Name = "StatusPictureBox";
            StatusPictureBox.TabStop = false;
            StatusPictureBox.Paint += StatusPictureBox_Paint;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(UpdateProgressBar, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(StatusPictureBox, 0, 0);
            tableLayoutPanel2.Controls.Add(StatusLabel, 1, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(TryAgainButton, 0, 0);
            tableLayoutPanel3.Controls.Add(CancelButton, 1, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // HomePlugFirmwareUpdateForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(230, 230, 230);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HomePlugFirmwareUpdateForm";
            ShowInTaskbar = false;
            Load += HomePlugFirmwareUpdateForm_Load;
            FormClosing += HomePlugFirmwareUpdateForm_FormClosing;
            ((ISupportInitialize)(StatusPictureBox)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;
        private Button CancelButton;
        private Button TryAgainButton;
        private Label StatusLabel;
        private ProgressBar UpdateProgressBar;
        private PictureBox StatusPictureBox;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;

        #endregion
    }
}
