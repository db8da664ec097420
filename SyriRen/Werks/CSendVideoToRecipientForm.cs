/*
 * Offers a dialog for e-mailing a still frame, a short excerpt or a whole recorded segment from
 * one camera's playback segment to a list of recipients. The constructor captures the camera, its
 * segment, the segment's file path and start time, and fills in the info labels and thumbnail.
 * Load then restores the last choice, the comment and the recipients from G.Mail. The add, edit
 * and remove handlers edit the recipients list and keep the button states in step with it. Send
 * first validates the addresses and stores them in G.Mail, then picks one of three send methods
 * from G.Mail.MyItemToSendToRecipient, which the SelectedItemToSend setter keeps equal to the
 * checked radio button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Net.Mail;
using System.Windows.Forms;
using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks
{
    public class CSendVideoToRecipientForm : Form
    {
        /// <summary>
        /// Load runs after the constructor, so the item choice and comment set there are replaced
        /// here by the values G.Mail kept from the previous use of this dialog.
        /// </summary>
        private void CSendVideoToRecipientForm_Load(object sender, EventArgs e)
        {
            // Goes through the SelectedItemToSend setter, so the matching radio button is checked
            // as well as G.Mail being written back.
            SelectedItemToSend = G.Mail.MyItemToSendToRecipient;
            CommentTextBox.Text = G.Mail.strEmailComment;

            MailAddressCollection lstEmailDestinations = G.Mail.EmailDestinations_SendToList;
            if (lstEmailDestinations == null || lstEmailDestinations.Count < 1)
            {
                // Users have the option of sending to a custom list or to their "alerts" list.  If
                // no custom list has been entered, we'll default to the "alerts" list.
                lstEmailDestinations = G.Mail.EmailDestinations_AlertsList;
            }

            // BeginUpdate and EndUpdate suppress repainting while the list is cleared and
            // refilled.
            RecipientsListBox.BeginUpdate();
            RecipientsListBox.Items.Clear();
            // Checked again because the alerts list used as the fallback may itself be null or
            // empty, which leaves the list box empty.
            if (lstEmailDestinations != null && lstEmailDestinations.Count > 0)
            {
                foreach (MailAddress addr in lstEmailDestinations)
                {
                    RecipientsListBox.Items.Add(addr.Address);
                }
            }
            RecipientsListBox.EndUpdate();

            // Edit and Remove need a selected entry, while Send needs at least one recipient in
            // the list.
            bool buttonsEnabled = RecipientsListBox.SelectedIndex >= 0;
            RemoveRecipientButton.Enabled = buttonsEnabled;
            EditRecipientButton.Enabled = buttonsEnabled;

            SendButton.Enabled = RecipientsListBox.Items.Count > 0;
        }

        /// <summary>
        /// Camera whose playback segment is offered. When null the form still opens, but Send sends
        /// nothing.
        /// </summary>
        private ICamera m_camera;
        private IVideoSegmentsIndex m_segmentsIndex;
        /// <summary>
        /// Segment and index are captured once at construction; both must be non-null before a file
        /// path is looked up.
        /// </summary>
        private VideoSegment m_segment;
        /// <summary>
        /// Stays null unless both the segment and the index were present, and the excerpt and
        /// whole-segment senders do nothing while it is null.
        /// </summary>
        private string m_fullFilePath;
        private DateTime m_segmentStartTime;
        /// <summary>
        /// Resolved in the constructor from the optional argument, falling back to
        /// G.VideoFileManager.
        /// </summary>
        private readonly IVideoFileManager m_videoFileManager;

        /// <summary>
        /// Reads all segment details up front, so later changes to the camera's playback segment do
        /// not affect what this dialog sends.
        /// </summary>
        public CSendVideoToRecipientForm(
            ICamera camera,
            IVideoFileManager videoFileManager = null)
        {
            m_videoFileManager = videoFileManager ?? G.VideoFileManager;

            var mainForm = G.MainForm;

            InitializeComponent();
            this.Icon = MyBitmaps.CommandCenterIcon;
            // Making the main form the owner keeps this dialog above it.
            this.Owner = (Form)G.MainForm;

            CommentTextBox.Text = String.Format(CultureInfo.InvariantCulture, "");
            // Default only; Load replaces it with the choice stored in G.Mail.
            SelectedItemToSend = CMail.ItemToSendToRecipient.StillFrame;
            RecipientsListBox.Items.Clear();
            m_camera = camera;
            if (m_camera != null)
            {
                m_segmentsIndex = m_camera.VideoSegments;
                m_segment = m_camera.PlaybackSegment;

                if (m_segment != null && m_segmentsIndex != null)
                {
                    m_fullFilePath = m_videoFileManager.GetFullFilePathForVideoSegment(m_camera, m_segment);
                    m_segmentStartTime = m_segment.StartTime;
                    // Duration100ns counts 100-nanosecond units, so this compares against 10
                    // seconds. A segment of exactly 10 seconds is not greater, so the excerpt
                    // option stays disabled, because SendVideoExcerpt would send the whole segment
                    // anyway.
                    if (m_segment.Duration100ns > 10 * C.s64_100NS_Per_Second)
                    {
                        SendExcerptRadioButton.Enabled = true;
                    }
                    else
                    {
                        SendExcerptRadioButton.Enabled = false;
                    }

                    TimeSpan filespan = m_segment.Duration;

                    CameraNameValueLabel.Text = m_camera.strAssignedName;

                    // Below one minute only seconds are shown. From 60 seconds on, the long format
                    // receives TotalMinutes, a fraction such as 1.58 for 95 seconds, plus Seconds,
                    // which is 35, and the resource string decides how the minutes are printed.
                    if (filespan.TotalSeconds >= 60)
                    {
                        DurationValueLabel.Text = String.Format(CultureInfo.CurrentCulture,
                            Werks.Properties.Resources.SendVideoToRecipientForm_DurationValueLong,
                            filespan.TotalMinutes, filespan.Seconds);
                    }
                    else
                    {
                        DurationValueLabel.Text = String.Format(CultureInfo.CurrentCulture,
                            Werks.Properties.Resources.SendVideoToRecipientForm_DurationValue,
                            filespan.TotalSeconds);
                    }

                    // Shlwapi's StrFormatByteSize turns the byte count into a short text with a
                    // unit such as KB or MB.
                    SizeValueLabel.Text = Shlwapi.StrFormatByteSize(m_segment.FileSizeBytes);

                    // The frame is looked up by the camera's MAC address and may be null, in which
                    // case the picture box stays empty.
                    Bitmap frame = CMeldeToDxCam.GetCurrentVMRImage(m_camera.strMacAddress_Camera);
                    if (frame != null)
                    {
                        // A thumbnail scaled to the picture box size is shown instead of the full
                        // frame.
                        CurrentFramePictureBox.Image = frame.GetThumbnailImage(CurrentFramePictureBox.Width,
                            CurrentFramePictureBox.Height, null, IntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Each radio button click goes through SelectedItemToSend, so G.Mail holds the choice at
        /// once; Send reads G.Mail, not the radio buttons.
        /// </summary>
        private void SendStillFrameRadioButton_Click(object sender, EventArgs e)
        {
            SelectedItemToSend = CMail.ItemToSendToRecipient.StillFrame;
        }

        private void SendExcerptRadioButton_Click(object sender, EventArgs e)
        {
            SelectedItemToSend = CMail.ItemToSendToRecipient.Excerpt;
        }

        private void SendEntireSegmentRadioButton_Click(object sender, EventArgs e)
        {
            SelectedItemToSend = CMail.ItemToSendToRecipient.EntireSegment;
        }

        private void RecipientsListBox_DoubleClick(object sender, EventArgs e)
        {
            // The mouse position is converted to list coordinates so that IndexFromPoint can tell
            // whether the double-click hit an entry. A click below the last entry returns a
            // negative index, and that opens Add instead.
            Point mousePosition = Control.MousePosition;
            Point clientPos = RecipientsListBox.PointToClient(mousePosition);
            int index = RecipientsListBox.IndexFromPoint(clientPos);
            if (index >= 0)
            {
                // "doubleclicked" an entry
                EditRecipientButton.PerformClick();
            }
            else
            {
                AddRecipientButton.PerformClick();
            }
        }

        /// <summary>
        /// Return edits the selected entry or adds one when nothing is selected, and Delete removes
        /// the selection. Handled marks the key as consumed by the list.
        /// </summary>
        private void RecipientsListBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
            case Keys.Return:
                if (RecipientsListBox.SelectedIndex >= 0)
                {
                    EditRecipientButton.PerformClick();
                    e.Handled = true;
                }
                else
                {
                    AddRecipientButton.PerformClick();
                    e.Handled = true;
                }
                break;
            case Keys.Delete:
                if (RecipientsListBox.SelectedIndex >= 0)
                {
                    RemoveRecipientButton.PerformClick();
                    e.Handled = true;
                }
                break;
            }
        }

        private void RecipientsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs for both user and programmatic selection changes, so Add, Edit and Remove
            // setting SelectedIndex also update these buttons.
            bool selected = RecipientsListBox.SelectedIndex >= 0;
            RemoveRecipientButton.Enabled = selected;
            EditRecipientButton.Enabled = selected;
        }

        private void AddRecipientButton_Click(object sender, EventArgs e)
        {
            // The address dialog is placed just right of the list's top-right corner in screen
            // coordinates. A list at screen (100, 200) that is 150 wide puts it at (250, 200).
            Point upperLeftPoint = RecipientsListBox.Parent.PointToScreen(RecipientsListBox.Location);
            Point setupEmailAddressScreenPos = new Point(upperLeftPoint.X + RecipientsListBox.Width, upperLeftPoint.Y);
            SetupEmailAddressForm emailForm = new SetupEmailAddressForm(setupEmailAddressScreenPos);
            DialogResult dlgResult = emailForm.ShowDialog(this);
            if (dlgResult == DialogResult.OK)
            {
                string newEmailAddress = emailForm.EmailAddress;
                // A cancelled dialog or an empty address adds nothing.
                if (!string.IsNullOrEmpty(newEmailAddress))
                {
                    // make sure address isn't already in the list
                    if (RecipientsListBox.Items.Contains(newEmailAddress))
                    {
                        MessageBox.Show(this,
                            Werks.Properties.Resources.EmailConfiguration_AddressIsAlreadyEntered,
                            Werks.Properties.Resources.SendVideoToRecipientForm_Error_Caption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Add returns the new item's index; selecting it also enables Edit and
                        // Remove through SelectedIndexChanged.
                        int index = RecipientsListBox.Items.Add(newEmailAddress);
                        if (index >= 0)
                        {
                            RecipientsListBox.SelectedIndex = index;
                        }
                    }
                }
            }
            // Recomputed whatever the outcome, so Send is enabled as soon as the list has an
            // entry.
            SendButton.Enabled = RecipientsListBox.Items.Count > 0;
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            // Uses the same dialog as Add, prefilled with the selected address.
            int selectedIndex = RecipientsListBox.SelectedIndex;
            if (selectedIndex >= 0)
            {
                string currentAddress = (string)RecipientsListBox.Items[selectedIndex];
                Point upperLeftPoint = RecipientsListBox.Parent.PointToScreen(RecipientsListBox.Location);
                Point setupEmailAddressScreenPos = new Point(upperLeftPoint.X + RecipientsListBox.Width, upperLeftPoint.Y);
                SetupEmailAddressForm emailForm = new SetupEmailAddressForm(setupEmailAddressScreenPos);
                emailForm.EmailAddress = currentAddress;
                DialogResult dlgResult = emailForm.ShowDialog(this);
                if (dlgResult == DialogResult.OK)
                {
                    string newEmailAddress = emailForm.EmailAddress;
                    // An unchanged address skips the duplicate check; otherwise the entry would
                    // match itself and be rejected.
                    if (!string.IsNullOrEmpty(newEmailAddress) && newEmailAddress != currentAddress)
                    {
                        // make sure address isn't already in the list
                        if (RecipientsListBox.Items.Contains(newEmailAddress))
                        {
                            MessageBox.Show(this,
                                Werks.Properties.Resources.EmailConfiguration_AddressIsAlreadyEntered,
                                Werks.Properties.Resources.SendVideoToRecipientForm_Error_Caption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            RecipientsListBox.Items[selectedIndex] = newEmailAddress;
                            // The edited index is selected again so the changed entry stays
                            // highlighted and Edit and Remove stay enabled.
                            RecipientsListBox.SelectedIndex = selectedIndex;
                        }
                    }
                }
            }
        }

        private void RemoveRecipientButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = RecipientsListBox.SelectedIndex;
            if (selectedIndex >= 0)
            {
                RecipientsListBox.Items.RemoveAt(selectedIndex);

                // Selects the entry that moved into the removed slot, or the previous one when the
                // last entry was removed. For example, removing index 2 of three entries leaves a
                // count of 2, so index 1 is selected. Removing the only entry gives SelectedIndex
                // -1, which clears the selection.
                if (selectedIndex < RecipientsListBox.Items.Count)
                {
                    RecipientsListBox.SelectedIndex = selectedIndex;
                }
                else if (selectedIndex - 1 < RecipientsListBox.Items.Count)
                {
                    RecipientsListBox.SelectedIndex = selectedIndex - 1;
                }
            }
            // Send is disabled once the last recipient is removed.
            SendButton.Enabled = RecipientsListBox.Items.Count > 0;
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // DialogResult is set to OK only once the addresses are valid and the item sent: Mono
            // closes a modal form as soon as its DialogResult is set.
            bool emailAddressesAreValid = ValidateAndStoreEmailAddresses();
            if (!emailAddressesAreValid)
            {
                // don't close the dialog, force user to correct address(es)
                return;
            }

            // WaitCursor is disposed by the using block, so the normal cursor comes back even if a
            // send throws.
            using (new WaitCursor())
            {
                // With no camera nothing is sent, but the dialog still closes with OK.
                if (m_camera != null)
                {
                    // A value outside these three cases sends nothing.
                    switch (G.Mail.MyItemToSendToRecipient)
                    {
                        case CMail.ItemToSendToRecipient.StillFrame:
                            SendStillFrame();
                            break;

                        case CMail.ItemToSendToRecipient.Excerpt:
                            SendVideoExcerpt();
                            break;

                        case CMail.ItemToSendToRecipient.EntireSegment:
                            SendEntireSegment();
                            break;
                    }
                }
            }
            // The send methods return nothing, so OK is set whichever branch ran; a still-frame
            // failure has already been shown to the user by SendStillFrame.
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // The designer also gives this button DialogResult.Cancel and makes it the form's
            // CancelButton, so Escape ends up here too.
            this.Close();
        }

        private void CommentTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Saved when focus leaves the text box, so the next Load restores it; the send methods
            // read the text box directly.
            G.Mail.strEmailComment = CommentTextBox.Text;
        }

        /// <summary>
        /// Writes the camera's current image to a JPEG file and e-mails that file, stamped with the
        /// playback clock rather than the segment start.
        /// </summary>
        private void SendStillFrame()
        {
            uint imageQuality = SaveImage.LastEmailImageJpegQuality; // ask iso camera for the image with this jpeg compression quality
            // A null path means no file was made; that is logged to the event log and the method
            // returns without telling the user.
            string pathToFileToEmail = m_camera.CreateJpegFromCurrentImage(imageQuality);

            if (pathToFileToEmail == null)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "EmailFrame:  null file name for camera {0}, /H{1}",
                        m_camera.s8CameraNumber, m_camera.s8Index), true);
                return;
            }

            // FromFileTime reads the reference time as a Windows file time and converts it to
            // local time.
            DateTime currentPlaybackTime = DateTime.FromFileTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime);
            string videoId = null;
            // The video id stays null without a segment, so a frame can be sent even when no
            // recorded segment is loaded.
            if (m_segmentsIndex != null && m_segment != null)
            {
                videoId = m_segmentsIndex.VideoIdFromVideoSegment(m_segment);
            }

            bool bEmailSent = m_camera.EmailFrame(
                videoId,
                CCamera.EmailReason.UserRequest,
                pathToFileToEmail,
                currentPlaybackTime,
                CommentTextBox.Text,
                G.Mail.MyRecipientsType);

            // Of the three send methods, this is the only one that tells the user when sending
            // fails.
            if (!bEmailSent)
            {
                G.MainForm.ShowModalMessageBox(Werks.Properties.Resources.SendVideoToRecipientForm_ErrorSendingVideoFrame,
                    Werks.Properties.Resources.SendVideoToRecipientForm_ImageNotSent_Caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Needs the segment file path captured by the constructor and does nothing without it.
        /// </summary>
        private void SendVideoExcerpt()
        {
            if (m_fullFilePath != null)
            {
                // Max length of a video clip we will attach.  10 seconds or length of full video, whichever is less.
                long s64_Email_MaxClipDuration_100NSec = m_segment.Duration100ns;
                if (s64_Email_MaxClipDuration_100NSec > 10 * C.s64_100NS_Per_Second)
                {
                    s64_Email_MaxClipDuration_100NSec = 10 * C.s64_100NS_Per_Second;
                }
                else
                {
                    // Just send the whole segment if it is less than 10 seconds in duration.  No point in re-rendering it.
                    SendEntireSegment();
                    return;
                }
                var clipDuration = TimeSpan.FromTicks(s64_Email_MaxClipDuration_100NSec);

                var comment = CommentTextBox.Text;

                string videoId = null;
                if (m_segmentsIndex != null && m_segment != null)
                {
                    videoId = m_segmentsIndex.VideoIdFromVideoSegment(m_segment);
                }

                // The camera gets the segment file, its start time and the clip duration and size
                // caps from C, and cuts and mails the excerpt itself.
                m_camera.EmailVideoSegmentExcerpt(
                    videoId,
                    CCamera.EmailReason.UserRequest,
                    m_fullFilePath,
                    m_segmentStartTime,
                    C.s64_Email_MaxClipDuration_100NSec,
                    C.s64_Email_MaxClipSize_Bytes,
                    comment,
                    G.Mail.MyRecipientsType);
            }
        }

        private void SendEntireSegment()
        {
            // All three values must be present; they are only set together, when the constructor
            // found a segment and an index.
            if (m_segment != null && m_segmentsIndex != null && m_fullFilePath != null)
            {
                var comment = CommentTextBox.Text;
                string videoId = null;
                if (m_segmentsIndex != null && m_segment != null)
                {
                    videoId = m_segmentsIndex.VideoIdFromVideoSegment(m_segment);
                }

                m_camera.EmailVideoSegment(
                    videoId,
                    CCamera.EmailReason.UserRequest,
                    m_fullFilePath,
                    m_segmentStartTime,
                    comment,
                    G.Mail.MyRecipientsType,
                    false);
            }
        }

        // Set radio button dependent on the designated object enum.
        private CMail.ItemToSendToRecipient SelectedItemToSend
        {
            set
            {
                // G.Mail is written first so the choice persists past this dialog.
                G.Mail.MyItemToSendToRecipient = value;
                // Checking one radio button clears the others in the same group box. Setting
                // Checked in code does not raise Click, so this does not loop back through the
                // click handlers.
                switch (value)
                {
                    case CMail.ItemToSendToRecipient.StillFrame:
                        if (!SendStillFrameRadioButton.Checked)
                        {
                            SendStillFrameRadioButton.Checked = true;
                        }
                        break;
                    case CMail.ItemToSendToRecipient.Excerpt:
                        if (!SendExcerptRadioButton.Checked)
                        {
                            SendExcerptRadioButton.Checked = true;
                        }
                        break;
                    case CMail.ItemToSendToRecipient.EntireSegment:
                        if (!SendEntireSegmentRadioButton.Checked)
                        {
                            SendEntireSegmentRadioButton.Checked = true;
                        }
                        break;
                    // Other enum values are still stored in G.Mail but leave the radio buttons
                    // unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false with no message when the list is empty. Empty entries are skipped, and
        /// validation stops at the first invalid address after reporting it. Only a fully valid
        /// list replaces G.Mail's send-to list, which the next Load then prefers over the alerts
        /// list.
        /// </summary>
        private bool ValidateAndStoreEmailAddresses()
        {
            // Built into a new collection so a list that fails halfway is never stored.
            MailAddressCollection emailDestinations = new MailAddressCollection();
            bool result = RecipientsListBox.Items.Count > 0;
            if (RecipientsListBox.Items.Count > 0)
            {
                // The items are strings because every add and edit path inserts address strings.
                foreach (string address in RecipientsListBox.Items)
                {
                    if (address.Length > 0)
                    {
                        // a non-empty email address
                        if (CMail.ValidateEmailAddress(address))
                        {
                            emailDestinations.Add(address);
                        }
                        else
                        {
                            // there is an invalid email address
                            result = false;
                            MessageBox.Show(this,
                                string.Format(CultureInfo.CurrentCulture, Werks.Properties.Resources.SendVideoToRecipientForm_InvalidEmailAddress, address),
                                Werks.Properties.Resources.SendVideoToRecipientForm_InvalidEmailAddress_Caption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        }
                    }
                }
            }

            if (result)
            {
                G.Mail.EmailDestinations_SendToList = emailDestinations;
                // Records that this send goes to the custom list rather than to the alert
                // recipients.
                G.Mail.MyRecipientsType = CMail.RecipientsType.SendToRecipients;
            }

            return result;
        }

        private void CSendVideoToRecipientForm_Activated(object sender, EventArgs e)
        {
            // Registers this dialog with the main form as the one to use when help is asked for
            // while it is active.
            G.MainForm.FormForHelp = this;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyriRen.Werks.CSendVideoToRecipientForm));
            this.WhatToSendGroupBox = new System.Windows.Forms.GroupBox();
            this.SendStillFrameRadioButton = new System.Windows.Forms.RadioButton();
            this.SendExcerptRadioButton = new System.Windows.Forms.RadioButton();
            this.SendEntireSegmentRadioButton = new System.Windows.Forms.RadioButton();
            this.RecipientsGroupBox = new System.Windows.Forms.GroupBox();
            this.TableLayoutPanel_RecipientsButtons = new System.Windows.Forms.TableLayoutPanel();
            this.RecipientsListBox = new System.Windows.Forms.ListBox();
            this.AddRecipientButton = new System.Windows.Forms.Button();
            this.EditRecipientButton = new System.Windows.Forms.Button();
            this.RemoveRecipientButton = new System.Windows.Forms.Button();
            this.CommentGroupBox = new System.Windows.Forms.GroupBox();
            this.CommentTextBox = new System.Windows.Forms.TextBox();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SendButton = new System.Windows.Forms.Button();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.FileInfoGroupBox = new System.Windows.Forms.GroupBox();
            this.CurrentFramePictureBox = new System.Windows.Forms.PictureBox();
            this.TableLayoutPanel_SegmentInfo = new System.Windows.Forms.TableLayoutPanel();
            this.CameraNameDescription = new System.Windows.Forms.Label();
            this.DurationDescription = new System.Windows.Forms.Label();
            this.SizeDescription = new System.Windows.Forms.Label();
            this.CameraNameValueLabel = new System.Windows.Forms.Label();
            this.DurationValueLabel = new System.Windows.Forms.Label();
            this.SizeValueLabel = new System.Windows.Forms.Label();
            this.Divider = new System.Windows.Forms.Label();
            this.TableLayoutPanel_BottomButtons = new System.Windows.Forms.TableLayoutPanel();
            this.TableLayoutPanel_UpperSection = new System.Windows.Forms.TableLayoutPanel();
            this.WhatToSendGroupBox.SuspendLayout();
            this.RecipientsGroupBox.SuspendLayout();
            this.TableLayoutPanel_RecipientsButtons.SuspendLayout();
            this.CommentGroupBox.SuspendLayout();
            this.FileInfoGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CurrentFramePictureBox)).BeginInit();
            this.TableLayoutPanel_SegmentInfo.SuspendLayout();
            this.TableLayoutPanel_BottomButtons.SuspendLayout();
            this.TableLayoutPanel_UpperSection.SuspendLayout();
            this.SuspendLayout();
            // 
            // WhatToSendGroupBox
            // 
            resources.ApplyResources(this.WhatToSendGroupBox, "WhatToSendGroupBox");
            this.WhatToSendGroupBox.Controls.Add(this.SendStillFrameRadioButton);
            this.WhatToSendGroupBox.Controls.Add(this.SendExcerptRadioButton);
            this.WhatToSendGroupBox.Controls.Add(this.SendEntireSegmentRadioButton);
            this.WhatToSendGroupBox.Name = "WhatToSendGroupBox";
            this.WhatToSendGroupBox.TabStop = false;
            // 
            // SendStillFrameRadioButton
            // 
            resources.ApplyResources(this.SendStillFrameRadioButton, "SendStillFrameRadioButton");
            this.SendStillFrameRadioButton.Name = "SendStillFrameRadioButton";
            this.SendStillFrameRadioButton.TabStop = true;
            this.m_ToolTip.SetToolTip(this.SendStillFrameRadioButton, resources.GetString("SendStillFrameRadioButton.ToolTip"));
            this.SendStillFrameRadioButton.UseVisualStyleBackColor = true;
            this.SendStillFrameRadioButton.Click += new System.EventHandler(this.SendStillFrameRadioButton_Click);
            // 
            // SendExcerptRadioButton
            // 
            resources.ApplyResources(this.SendExcerptRadioButton, "SendExcerptRadioButton");
            this.SendExcerptRadioButton.Name = "SendExcerptRadioButton";
            this.SendExcerptRadioButton.TabStop = true;
            this.m_ToolTip.SetToolTip(this.SendExcerptRadioButton, resources.GetString("SendExcerptRadioButton.ToolTip"));
            this.SendExcerptRadioButton.UseVisualStyleBackColor = true;
            this.SendExcerptRadioButton.Click += new System.EventHandler(this.SendExcerptRadioButton_Click);
            // 
            // SendEntireSegmentRadioButton
            // 
            resources.ApplyResources(this.SendEntireSegmentRadioButton, "SendEntireSegmentRadioButton");
            this.SendEntireSegmentRadioButton.Name = "SendEntireSegmentRadioButton";
            this.SendEntireSegmentRadioButton.TabStop = true;
            this.m_ToolTip.SetToolTip(this.SendEntireSegmentRadioButton, resources.GetString("SendEntireSegmentRadioButton.ToolTip"));
            this.SendEntireSegmentRadioButton.UseVisualStyleBackColor = true;
            this.SendEntireSegmentRadioButton.Click += new System.EventHandler(this.SendEntireSegmentRadioButton_Click);
            // 
            // RecipientsGroupBox
            // 
            resources.ApplyResources(this.RecipientsGroupBox, "RecipientsGroupBox");
            this.RecipientsGroupBox.Controls.Add(this.TableLayoutPanel_RecipientsButtons);
            this.RecipientsGroupBox.Name = "RecipientsGroupBox";
            this.RecipientsGroupBox.TabStop = false;
            // 
            // TableLayoutPanel_RecipientsButtons
            // 
            resources.ApplyResources(this.TableLayoutPanel_RecipientsButtons, "TableLayoutPanel_RecipientsButtons");
            this.TableLayoutPanel_RecipientsButtons.Controls.Add(this.RecipientsListBox, 0, 0);
            this.TableLayoutPanel_RecipientsButtons.Controls.Add(this.AddRecipientButton, 0, 1);
            this.TableLayoutPanel_RecipientsButtons.Controls.Add(this.EditRecipientButton, 1, 1);
            this.TableLayoutPanel_RecipientsButtons.Controls.Add(this.RemoveRecipientButton, 2, 1);
            this.TableLayoutPanel_RecipientsButtons.Name = "TableLayoutPanel_RecipientsButtons";
            // 
            // RecipientsListBox
            // 
            resources.ApplyResources(this.RecipientsListBox, "RecipientsListBox");
            this.TableLayoutPanel_RecipientsButtons.SetColumnSpan(this.RecipientsListBox, 3);
            this.RecipientsListBox.FormattingEnabled = true;
            this.RecipientsListBox.Name = "RecipientsListBox";
            this.RecipientsListBox.DoubleClick += new System.EventHandler(this.RecipientsListBox_DoubleClick);
            this.RecipientsListBox.SelectedIndexChanged += new System.EventHandler(this.RecipientsListBox_SelectedIndexChanged);
            this.RecipientsListBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RecipientsListBox_KeyDown);
            // 
            // AddRecipientButton
            // 
            resources.ApplyResources(this.AddRecipientButton, "AddRecipientButton");
            this.AddRecipientButton.Name = "AddRecipientButton";
            this.AddRecipientButton.UseVisualStyleBackColor = true;
            this.AddRecipientButton.Click += new System.EventHandler(this.AddRecipientButton_Click);
            // 
            // EditRecipientButton
            // 
            resources.ApplyResources(this.EditRecipientButton, "EditRecipientButton");
            this.EditRecipientButton.Name = "EditRecipientButton";
            this.EditRecipientButton.UseVisualStyleBackColor = true;
            this.EditRecipientButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // RemoveRecipientButton
            // 
            resources.ApplyResources(this.RemoveRecipientButton, "RemoveRecipientButton");
            this.RemoveRecipientButton.Name = "RemoveRecipientButton";
            this.RemoveRecipientButton.UseVisualStyleBackColor = true;
            this.RemoveRecipientButton.Click += new System.EventHandler(this.RemoveRecipientButton_Click);
            // 
            // CommentGroupBox
            // 
            resources.ApplyResources(this.CommentGroupBox, "CommentGroupBox");
            this.CommentGroupBox.Controls.Add(this.CommentTextBox);
            this.CommentGroupBox.Name = "CommentGroupBox";
            this.CommentGroupBox.TabStop = false;
            // 
            // CommentTextBox
            // 
            resources.ApplyResources(this.CommentTextBox, "CommentTextBox");
            this.CommentTextBox.Name = "CommentTextBox";
            this.m_ToolTip.SetToolTip(this.CommentTextBox, resources.GetString("CommentTextBox.ToolTip"));
            this.CommentTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.CommentTextBox_Validating);
            // 
            // ButtonCancel
            // 
            resources.ApplyResources(this.ButtonCancel, "ButtonCancel");
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Name = "ButtonCancel";
            this.m_ToolTip.SetToolTip(this.ButtonCancel, resources.GetString("ButtonCancel.ToolTip"));
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // SendButton
            // 
            resources.ApplyResources(this.SendButton, "SendButton");
            this.SendButton.Name = "SendButton";
            this.m_ToolTip.SetToolTip(this.SendButton, resources.GetString("SendButton.ToolTip"));
            this.SendButton.UseVisualStyleBackColor = true;
            this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
            // 
            // FileInfoGroupBox
            // 
            resources.ApplyResources(this.FileInfoGroupBox, "FileInfoGroupBox");
            this.FileInfoGroupBox.Controls.Add(this.CurrentFramePictureBox);
            this.FileInfoGroupBox.Controls.Add(this.TableLayoutPanel_SegmentInfo);
            this.FileInfoGroupBox.Name = "FileInfoGroupBox";
            this.TableLayoutPanel_UpperSection.SetRowSpan(this.FileInfoGroupBox, 2);
            this.FileInfoGroupBox.TabStop = false;
            // 
            // CurrentFramePictureBox
            // 
            this.CurrentFramePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.CurrentFramePictureBox, "CurrentFramePictureBox");
            this.CurrentFramePictureBox.Name = "CurrentFramePictureBox";
            this.CurrentFramePictureBox.TabStop = false;
            // 
            // TableLayoutPanel_SegmentInfo
            // 
            resources.ApplyResources(this.TableLayoutPanel_SegmentInfo, "TableLayoutPanel_SegmentInfo");
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.CameraNameDescription, 0, 0);
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.DurationDescription, 0, 1);
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.SizeDescription, 0, 2);
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.CameraNameValueLabel, 1, 0);
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.DurationValueLabel, 1, 1);
            this.TableLayoutPanel_SegmentInfo.Controls.Add(this.SizeValueLabel, 1, 2);
            this.TableLayoutPanel_SegmentInfo.Name = "TableLayoutPanel_SegmentInfo";
            // 
            // CameraNameDescription
            // 
            resources.ApplyResources(this.CameraNameDescription, "CameraNameDescription");
            this.CameraNameDescription.Name = "CameraNameDescription";
            // 
            // DurationDescription
            // 
            resources.ApplyResources(this.DurationDescription, "DurationDescription");
            this.DurationDescription.Name = "DurationDescription";
            // 
            // SizeDescription
            // 
            resources.ApplyResources(this.SizeDescription, "SizeDescription");
            this.SizeDescription.Name = "SizeDescription";
            // 
            // CameraNameValueLabel
            // 
            resources.ApplyResources(this.CameraNameValueLabel, "CameraNameValueLabel");
            this.CameraNameValueLabel.MaximumSize = new System.Drawing.Size(110, 0);
            this.CameraNameValueLabel.Name = "CameraNameValueLabel";
            // 
            // DurationValueLabel
            // 
            resources.ApplyResources(this.DurationValueLabel, "DurationValueLabel");
            this.DurationValueLabel.MaximumSize = new System.Drawing.Size(110, 0);
            this.DurationValueLabel.Name = "DurationValueLabel";
            // 
            // SizeValueLabel
            // 
            resources.ApplyResources(this.SizeValueLabel, "SizeValueLabel");
            this.SizeValueLabel.MaximumSize = new System.Drawing.Size(110, 0);
            this.SizeValueLabel.Name = "SizeValueLabel";
            // 
            // Divider
            // 
            resources.ApplyResources(this.Divider, "Divider");
            this.Divider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Divider.Name = "Divider";
            // 
            // TableLayoutPanel_BottomButtons
            // 
            resources.ApplyResources(this.TableLayoutPanel_BottomButtons, "TableLayoutPanel_BottomButtons");
            this.TableLayoutPanel_BottomButtons.Controls.Add(this.SendButton, 0, 0);
            this.TableLayoutPanel_BottomButtons.Controls.Add(this.ButtonCancel, 1, 0);
            this.TableLayoutPanel_BottomButtons.Name = "TableLayoutPanel_BottomButtons";
            // 
            // TableLayoutPanel_UpperSection
            // 
            resources.ApplyResources(this.TableLayoutPanel_UpperSection, "TableLayoutPanel_UpperSection");
            this.TableLayoutPanel_UpperSection.Controls.Add(this.FileInfoGroupBox, 0, 0);
            this.TableLayoutPanel_UpperSection.Controls.Add(this.RecipientsGroupBox, 1, 1);
            this.TableLayoutPanel_UpperSection.Controls.Add(this.WhatToSendGroupBox, 1, 0);
            this.TableLayoutPanel_UpperSection.Name = "TableLayoutPanel_UpperSection";
            // 
            // CSendVideoToRecipientForm
            // 
            this.AcceptButton = this.SendButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.Controls.Add(this.TableLayoutPanel_UpperSection);
            this.Controls.Add(this.TableLayoutPanel_BottomButtons);
            this.Controls.Add(this.Divider);
            this.Controls.Add(this.CommentGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CSendVideoToRecipientForm";
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.CSendVideoToRecipientForm_Activated);
            this.Load += new System.EventHandler(this.CSendVideoToRecipientForm_Load);
            this.WhatToSendGroupBox.ResumeLayout(false);
            this.WhatToSendGroupBox.PerformLayout();
            this.RecipientsGroupBox.ResumeLayout(false);
            this.RecipientsGroupBox.PerformLayout();
            this.TableLayoutPanel_RecipientsButtons.ResumeLayout(false);
            this.TableLayoutPanel_RecipientsButtons.PerformLayout();
            this.CommentGroupBox.ResumeLayout(false);
            this.CommentGroupBox.PerformLayout();
            this.FileInfoGroupBox.ResumeLayout(false);
            this.FileInfoGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CurrentFramePictureBox)).EndInit();
            this.TableLayoutPanel_SegmentInfo.ResumeLayout(false);
            this.TableLayoutPanel_SegmentInfo.PerformLayout();
            this.TableLayoutPanel_BottomButtons.ResumeLayout(false);
            this.TableLayoutPanel_BottomButtons.PerformLayout();
            this.TableLayoutPanel_UpperSection.ResumeLayout(false);
            this.TableLayoutPanel_UpperSection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Container that the designer code hands to the tooltip so that Dispose can release it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox WhatToSendGroupBox;
        private System.Windows.Forms.RadioButton SendExcerptRadioButton;
        private System.Windows.Forms.RadioButton SendStillFrameRadioButton;
        private System.Windows.Forms.RadioButton SendEntireSegmentRadioButton;
        private System.Windows.Forms.GroupBox RecipientsGroupBox;
        private System.Windows.Forms.GroupBox CommentGroupBox;
        private System.Windows.Forms.TextBox CommentTextBox;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button SendButton;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.Windows.Forms.GroupBox FileInfoGroupBox;
        private System.Windows.Forms.ListBox RecipientsListBox;
        private System.Windows.Forms.Button AddRecipientButton;
        private System.Windows.Forms.Button RemoveRecipientButton;
        private System.Windows.Forms.PictureBox CurrentFramePictureBox;
        private System.Windows.Forms.Label Divider;
        private System.Windows.Forms.Label DurationDescription;
        private System.Windows.Forms.Label CameraNameValueLabel;
        private System.Windows.Forms.Label CameraNameDescription;
        private System.Windows.Forms.Label SizeValueLabel;
        private System.Windows.Forms.Label SizeDescription;
        private System.Windows.Forms.Label DurationValueLabel;
        private System.Windows.Forms.Button EditRecipientButton;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_RecipientsButtons;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_BottomButtons;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_SegmentInfo;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel_UpperSection;
    }
}
