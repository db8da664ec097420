/*
 * Shows one camera as a row in a repeater, with its name, an offline icon and a drop-down of
 * schedules, all bound to the row's Model, which DataBind casts to OnlineSiteCamera. DataBind
 * links enabled state, label text and icon visibility to the camera's properties, and two-way
 * binds the chosen schedule's Id to ScheduleId. Changing the selection swaps the clickable edit
 * picture for the read-only one according to the selected ScheduleInfo's IsEditable, and clicking
 * the edit picture opens a ScheduleDialog on that schedule. Disposing clears the bindings and then
 * disposes the Model if it is disposable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Item template for the email alert camera item.
    /// </summary>
    public class EmailAlertCameraItemTemplate : RepeaterItemTemplate
    {
        #region Fields (8) 

        /// <summary>
        /// Owns the tool tip, so disposing it in Dispose releases the tool tip too.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox scheduleLst;
        private System.Windows.Forms.PictureBox viewBtn;
        private System.Windows.Forms.Label CameraNameLabel;
        private System.Windows.Forms.PictureBox CameraDetectedImage;
        private System.Windows.Forms.PictureBox ViewImage;
        private System.Windows.Forms.Label scheduleFld;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the EmailAlertCameraItemTemplate
        /// class.
        /// </summary>
        public EmailAlertCameraItemTemplate()
        {
            InitializeComponent();
            // Reads the selected schedule, so this does nothing while the drop-down holds no
            // selected item.
            InitializeImages();
        }

        #endregion Constructors 

        #region Methods (6) 

        // Protected Methods (2) 

        /// <summary>
        /// Data bind the controls to the camera instance in the model.
        /// </summary>
        protected override void DataBind()
        {
            // The whole row, including the schedule drop-down and edit picture, is disabled while
            // the camera is not online.
            ControlHelpers.CreateBinding(this, "Enabled", Model, "IsOnline");
            ControlHelpers.CreateBinding(CameraNameLabel, "Text", Model,
                                         "Name");
            ControlHelpers.CreateBinding(CameraDetectedImage, "Visible", Model,
                                         "IsNotOnline");

            // Throws InvalidCastException if the Model is not an OnlineSiteCamera.
            OnlineSiteCamera onlineCamera = (OnlineSiteCamera) Model;

            // DataSource and the member names are set before SelectedValue is bound, so the bound
            // ScheduleId can be matched against each schedule's Id.
            scheduleLst.DataSource = onlineCamera.Schedules;
            scheduleLst.DisplayMember = "Name";
            scheduleLst.ValueMember = "Id";
            // OnPropertyChanged writes the new Id to ScheduleId as soon as the selection changes,
            // without waiting for validation.
            ControlHelpers.CreateBinding(scheduleLst, "SelectedValue",
                                         Model, "ScheduleId",
                                         DataSourceUpdateMode.OnPropertyChanged);

            toolTip.SetToolTip(ViewImage, Properties.Resources.Settings_AlertSettings_Schedule_Not_Editable);
            toolTip.SetToolTip(viewBtn, Properties.Resources.Settings_AlertSettings_Schedule_Editable);
            toolTip.SetToolTip(CameraDetectedImage, Properties.Resources.Settings_AlertSettings_Camera_Is_Not_Online);
            // These two bindings and scheduleName_SelectedIndexChanged both set the visibility of
            // viewBtn and ViewImage.
            ControlHelpers.CreateBinding(viewBtn, "Visible", Model, "IsEditable");
            ControlHelpers.CreateBinding(ViewImage, "Visible", Model, "IsNotEditable");
        }

        /// <summary>
        /// When the text changes, move the camera detected image next to
        /// the camera name.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">Unused event data.</param>
        private void cameraFld_TextChanged(object sender, EventArgs e)
        {
            using (Graphics g = CameraNameLabel.CreateGraphics())
            {
                // The icon sits 18 pixels past the measured text but never past the label's right
                // edge. For example, with the label at X=10 and 120 wide, a 50-pixel name puts the
                // icon at 10+min(120,68)=78, while a 200-pixel name puts it at 10+120=130.
                int width = g.MeasureString(CameraNameLabel.Text, CameraNameLabel.Font).ToSize().Width;
                // Add a small quantity to give the string more leeway.
                int recalculatedPlacement = CameraNameLabel.Location.X + Math.Min(CameraNameLabel.Width, width + 18);

                CameraDetectedImage.Location = new Point(recalculatedPlacement, CameraDetectedImage.Location.Y);
            }
        }

        /// <summary>
        /// Initializes the visibility of the editable schedule image.
        /// </summary>
        private void InitializeImages()
        {
            // Throws InvalidCastException if the selected item is not a ScheduleInfo.
            ScheduleInfo info = (ScheduleInfo) scheduleLst.SelectedItem;
                
            if (info != null)
            {
                viewBtn.Visible = info.IsEditable;
            }
        }

        /// <summary>
        /// Shows the schedule dialog for the selected schedule.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">Unused event data.</param>
        private void viewBtn_Click(object sender, EventArgs e)
        {
            using (ScheduleDialog dialog = new ScheduleDialog())
            {
                // Hands the dialog the live selected ScheduleInfo object rather than a copy of its
                // data.
                dialog.Schedule = (ScheduleInfo) scheduleLst.SelectedItem;

                DialogResult result = dialog.ShowDialog(this);

                // Do not update the schedule if the user canceled the operation.
                if (result != DialogResult.OK)
                {
                }
            }
        }

        /// <summary>
        /// Event handler for when the selected schedule in the schedule
        /// list box is changed.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">Unused event data.</param>
        private void scheduleName_SelectedIndexChanged(object sender,
                                                       EventArgs e)
        {
            ScheduleInfo info = (ScheduleInfo) scheduleLst.SelectedItem;

            // A null selection, as when the list is empty, leaves both pictures as they are.
            if (info != null)
            {
                viewBtn.Visible = info.IsEditable;
                // Exactly one of the two pictures is shown: the clickable one for editable
                // schedules and the plain one otherwise.
                ViewImage.Visible = ! info.IsEditable;
            }
        }

        /// <summary>
        /// Clean up objects to prevent leaks.
        /// </summary>
        /// <param name="disposing">True when called from Dispose,
        /// false when called from the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // The bindings created in DataBind are cleared before the Model is disposed.
                ControlHelpers.ClearDataBindings(this);

                // Casting through object lets the as test work whatever the static type of Model
                // is, and gives null when the Model is not disposable.
                IDisposable d = (object) Model as IDisposable;

                if (d != null)
                {
                    d.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailAlertCameraItemTemplate));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.scheduleLst = new System.Windows.Forms.ComboBox();
            this.viewBtn = new System.Windows.Forms.PictureBox();
            this.CameraNameLabel = new System.Windows.Forms.Label();
            this.CameraDetectedImage = new System.Windows.Forms.PictureBox();
            this.ViewImage = new System.Windows.Forms.PictureBox();
            this.scheduleFld = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.viewBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CameraDetectedImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewImage)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            // 
            // scheduleLst
            // 
            this.scheduleLst.DropDownHeight = 182;
            this.scheduleLst.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.scheduleLst, "scheduleLst");
            this.scheduleLst.FormattingEnabled = true;
            this.scheduleLst.Name = "scheduleLst";
            this.scheduleLst.SelectedIndexChanged += new System.EventHandler(this.scheduleName_SelectedIndexChanged);
            // 
            // viewBtn
            // 
            this.viewBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.viewBtn.Image = global::SyriRen.Werks.Properties.Resources.ScheduleViewEditEnabled_24x24;
            resources.ApplyResources(this.viewBtn, "viewBtn");
            this.viewBtn.Name = "viewBtn";
            this.viewBtn.TabStop = false;
            this.viewBtn.Click += new System.EventHandler(this.viewBtn_Click);
            // 
            // CameraNameLabel
            // 
            this.CameraNameLabel.AutoEllipsis = true;
            resources.ApplyResources(this.CameraNameLabel, "CameraNameLabel");
            this.CameraNameLabel.Name = "CameraNameLabel";
            this.CameraNameLabel.TextChanged += new System.EventHandler(this.cameraFld_TextChanged);
            // 
            // CameraDetectedImage
            // 
            this.CameraDetectedImage.Image = global::SyriRen.Werks.Properties.Resources.CameraOffline;
            resources.ApplyResources(this.CameraDetectedImage, "CameraDetectedImage");
            this.CameraDetectedImage.Name = "CameraDetectedImage";
            this.CameraDetectedImage.TabStop = false;
            // 
            // ViewImage
            // 
            this.ViewImage.Cursor = System.Windows.Forms.Cursors.Default;
            this.ViewImage.Image = global::SyriRen.Werks.Properties.Resources.ScheduleViewEditDisabled_24x24;
            resources.ApplyResources(this.ViewImage, "ViewImage");
            this.ViewImage.Name = "ViewImage";
            this.ViewImage.TabStop = false;
            // 
            // scheduleFld
            // 
            resources.ApplyResources(this.scheduleFld, "scheduleFld");
            this.scheduleFld.Name = "scheduleFld";
            // 
            // EmailAlertCameraItemTemplate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.scheduleFld);
            this.Controls.Add(this.ViewImage);
            this.Controls.Add(this.CameraDetectedImage);
            this.Controls.Add(this.CameraNameLabel);
            this.Controls.Add(this.viewBtn);
            this.Controls.Add(this.scheduleLst);
            resources.ApplyResources(this, "$this");
            this.Name = "EmailAlertCameraItemTemplate";
            ((System.ComponentModel.ISupportInitialize)(this.viewBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CameraDetectedImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ViewImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Methods 
    }
}
