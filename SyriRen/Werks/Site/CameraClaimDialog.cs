/*
 * Shows a modal prompt with a caller-supplied message, the system question icon and up to three
 * buttons. Each button closes the dialog with its own DialogResult: OK for add-to-site, Retry for
 * create-new-site and Ignore for skip. The caller can hide the create button when it builds the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace SyriRen.Werks.Site
{
    public class CameraClaimDialog : Form
    {
        private Icon m_iconMessageBox;
        private Size m_iconSize;

        private IContainer components;
        private Button CreateNewSiteButton;
        private Button AddToSiteButton;
        private Button IgnoreButton;
        private PictureBox IconPictureBox;
        private Label DescriptionLabel;
        private TableLayoutPanel ButtonTableLayout;

        /// <summary>
        /// The icon's size is taken from the icon itself so that the paint handler draws it at its
        /// native size.
        /// </summary>
        public CameraClaimDialog(string message, bool hideCreateNewSiteButton)
        {
            m_iconMessageBox = SystemIcons.Question;
            m_iconSize = new Size(m_iconMessageBox.Width, m_iconMessageBox.Height);

            InitializeComponent();
            Icon = MyBitmaps.CommandCenterIcon;
            DescriptionLabel.Text = message;
            CreateNewSiteButton.Visible = !hideCreateNewSiteButton;
        }

        /// <summary>
        /// Draws the icon from the top-left corner without scaling.
        /// </summary>
        private void IconPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // why didn't this get done for me by the panel
            e.Graphics.DrawIconUnstretched(m_iconMessageBox, new Rectangle(0, 0, m_iconSize.Width, m_iconSize.Height));
        }

        private void AddToSiteButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void IgnoreButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Ignore;
        }

        /// <summary>
        /// Retry is the result that stands for the create-new-site choice.
        /// </summary>
        private void CreateNewSiteButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Retry;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text and layout come from the form's resources. The buttons sit in table columns 0, 2
        /// and 3, and pressing Enter triggers add-to-site.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraClaimDialog));
            CreateNewSiteButton = new Button();
            AddToSiteButton = new Button();
            IgnoreButton = new Button();
            IconPictureBox = new PictureBox();
            DescriptionLabel = new Label();
            ButtonTableLayout = new TableLayoutPanel();
            ((ISupportInitialize)IconPictureBox).BeginInit();
            ButtonTableLayout.SuspendLayout();
            SuspendLayout();

            // CreateNewSiteButton
            resources.ApplyResources(CreateNewSiteButton, "CreateNewSiteButton");
            CreateNewSiteButton.DialogResult = DialogResult.Retry;
            CreateNewSiteButton.Name = "CreateNewSiteButton";
            CreateNewSiteButton.UseVisualStyleBackColor = true;
            CreateNewSiteButton.Click += new EventHandler(CreateNewSiteButton_Click);

            // AddToSiteButton
            resources.ApplyResources(AddToSiteButton, "AddToSiteButton");
            AddToSiteButton.DialogResult = DialogResult.OK;
            AddToSiteButton.Name = "AddToSiteButton";
            AddToSiteButton.UseVisualStyleBackColor = true;
            AddToSiteButton.Click += new EventHandler(AddToSiteButton_Click);

            // IgnoreButton
            resources.ApplyResources(IgnoreButton, "IgnoreButton");
            IgnoreButton.DialogResult = DialogResult.Ignore;
            IgnoreButton.Name = "IgnoreButton";
            IgnoreButton.UseVisualStyleBackColor = true;
            IgnoreButton.Click += new EventHandler(IgnoreButton_Click);

            // IconPictureBox
            resources.ApplyResources(IconPictureBox, "IconPictureBox");
            IconPictureBox.Name = "IconPictureBox";
            IconPictureBox.TabStop = false;
            IconPictureBox.Paint += new PaintEventHandler(IconPictureBox_Paint);

            // DescriptionLabel
            resources.ApplyResources(DescriptionLabel, "DescriptionLabel");
            DescriptionLabel.Name = "DescriptionLabel";

            // ButtonTableLayout
            resources.ApplyResources(ButtonTableLayout, "ButtonTableLayout");
            ButtonTableLayout.Controls.Add(CreateNewSiteButton, 0, 0);
            ButtonTableLayout.Controls.Add(IgnoreButton, 3, 0);
            ButtonTableLayout.Controls.Add(AddToSiteButton, 2, 0);
            ButtonTableLayout.Name = "ButtonTableLayout";

            // CameraClaimDialog
            AcceptButton = AddToSiteButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ButtonTableLayout);
            Controls.Add(DescriptionLabel);
            Controls.Add(IconPictureBox);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CameraClaimDialog";
            ((ISupportInitialize)IconPictureBox).EndInit();
            ButtonTableLayout.ResumeLayout(false);
            ButtonTableLayout.PerformLayout();
            ResumeLayout(false);
        }
    }
}
