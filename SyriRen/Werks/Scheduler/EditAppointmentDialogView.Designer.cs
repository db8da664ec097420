namespace SyriRen.Werks.Scheduler
{
    partial class EditAppointmentDialogView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAppointmentDialogView));
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.lblTo = new System.Windows.Forms.Label();
            this.lblTimeFrom = new System.Windows.Forms.Label();
            this.lblTimeTo = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.cbDayNameFrom = new System.Windows.Forms.ComboBox();
            this.cbDayNameTo = new System.Windows.Forms.ComboBox();
            this.lblDayNameFrom = new System.Windows.Forms.Label();
            this.lblDayNameTo = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.TableLayoutPanel();
            this.pnlEditTime = new System.Windows.Forms.TableLayoutPanel();
            this.timeEditFrom = new System.Windows.Forms.DateTimePicker();
            this.timeEditTo = new System.Windows.Forms.DateTimePicker();
            this.pnlShowTime = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new System.Windows.Forms.Label();
            this.controlsPanel = new System.Windows.Forms.Panel();
            this.pnlButtons.SuspendLayout();
            this.pnlEditTime.SuspendLayout();
            this.pnlShowTime.SuspendLayout();
            this.controlsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnEdit
            // 
            this.btnEdit.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.OnEditClick);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // lblCaption
            // 
            this.lblCaption.AutoEllipsis = true;
            this.lblCaption.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.Name = "lblCaption";
            // 
            // lblFrom
            // 
            resources.ApplyResources(this.lblFrom, "lblFrom");
            this.lblFrom.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblFrom.Name = "lblFrom";
            // 
            // lblTo
            // 
            resources.ApplyResources(this.lblTo, "lblTo");
            this.lblTo.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblTo.Name = "lblTo";
            // 
            // lblTimeFrom
            // 
            resources.ApplyResources(this.lblTimeFrom, "lblTimeFrom");
            this.lblTimeFrom.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblTimeFrom.Name = "lblTimeFrom";
            // 
            // lblTimeTo
            // 
            resources.ApplyResources(this.lblTimeTo, "lblTimeTo");
            this.lblTimeTo.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblTimeTo.Name = "lblTimeTo";
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.OnDeleteClick);
            // 
            // cbDayNameFrom
            // 
            this.cbDayNameFrom.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.cbDayNameFrom, "cbDayNameFrom");
            this.cbDayNameFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDayNameFrom.FormattingEnabled = true;
            this.cbDayNameFrom.Name = "cbDayNameFrom";
            this.cbDayNameFrom.SelectedIndexChanged += new System.EventHandler(this.OnDayNameSelectedIndexChanged);
            // 
            // cbDayNameTo
            // 
            this.cbDayNameTo.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.cbDayNameTo, "cbDayNameTo");
            this.cbDayNameTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDayNameTo.FormattingEnabled = true;
            this.cbDayNameTo.Name = "cbDayNameTo";
            this.cbDayNameTo.SelectedIndexChanged += new System.EventHandler(this.OnDayNameSelectedIndexChanged);
            // 
            // lblDayNameFrom
            // 
            resources.ApplyResources(this.lblDayNameFrom, "lblDayNameFrom");
            this.lblDayNameFrom.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblDayNameFrom.Name = "lblDayNameFrom";
            // 
            // lblDayNameTo
            // 
            resources.ApplyResources(this.lblDayNameTo, "lblDayNameTo");
            this.lblDayNameTo.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.lblDayNameTo.Name = "lblDayNameTo";
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Controls.Add(this.btnCancel, 2, 0);
            this.pnlButtons.Controls.Add(this.btnEdit, 1, 0);
            this.pnlButtons.Controls.Add(this.btnDelete, 0, 0);
            this.pnlButtons.Name = "pnlButtons";
            // 
            // pnlEditTime
            // 
            this.pnlEditTime.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.pnlEditTime, "pnlEditTime");
            this.pnlEditTime.Controls.Add(this.cbDayNameFrom, 0, 0);
            this.pnlEditTime.Controls.Add(this.cbDayNameTo, 0, 1);
            this.pnlEditTime.Controls.Add(this.timeEditFrom, 1, 0);
            this.pnlEditTime.Controls.Add(this.timeEditTo, 1, 1);
            this.pnlEditTime.Name = "pnlEditTime";
            // 
            // timeEditFrom
            // 
            this.timeEditFrom.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.timeEditFrom, "timeEditFrom");
            this.timeEditFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.timeEditFrom.Name = "timeEditFrom";
            this.timeEditFrom.ShowUpDown = true;
            this.timeEditFrom.TabStop = false;
            this.timeEditFrom.Value = new System.DateTime(2012, 4, 27, 15, 47, 57, 68);
            this.timeEditFrom.ValueChanged += new System.EventHandler(this.OnTimeEditValueChanged);
            this.timeEditFrom.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTimeEditKeyUp);
            this.timeEditFrom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTimeEditKeyDown);
            // 
            // timeEditTo
            // 
            this.timeEditTo.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.timeEditTo, "timeEditTo");
            this.timeEditTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.timeEditTo.Name = "timeEditTo";
            this.timeEditTo.ShowUpDown = true;
            this.timeEditTo.TabStop = false;
            this.timeEditTo.Value = new System.DateTime(2012, 4, 27, 15, 47, 57, 68);
            this.timeEditTo.ValueChanged += new System.EventHandler(this.OnTimeEditValueChanged);
            this.timeEditTo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTimeEditKeyUp);
            this.timeEditTo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTimeEditKeyDown);
            // 
            // pnlShowTime
            // 
            this.pnlShowTime.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            resources.ApplyResources(this.pnlShowTime, "pnlShowTime");
            this.pnlShowTime.Controls.Add(this.lblDayNameFrom, 0, 0);
            this.pnlShowTime.Controls.Add(this.lblDayNameTo, 0, 1);
            this.pnlShowTime.Controls.Add(this.lblTimeTo, 1, 1);
            this.pnlShowTime.Controls.Add(this.lblTimeFrom, 1, 0);
            this.pnlShowTime.Name = "pnlShowTime";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            // 
            // controlsPanel
            // 
            this.controlsPanel.BackColor = System.Drawing.Color.FromArgb(255, 255, 254);
            this.controlsPanel.Controls.Add(this.pnlEditTime);
            this.controlsPanel.Controls.Add(this.pnlShowTime);
            this.controlsPanel.Controls.Add(this.pnlButtons);
            this.controlsPanel.Controls.Add(this.lblTo);
            this.controlsPanel.Controls.Add(this.lblFrom);
            this.controlsPanel.Controls.Add(this.lblCaption);
            this.controlsPanel.Controls.Add(this.btnSave);
            resources.ApplyResources(this.controlsPanel, "controlsPanel");
            this.controlsPanel.Name = "controlsPanel";
            // 
            // EditAppointmentDialogView
            // 
            this.AcceptButton = this.btnEdit;
            this.AllowResize = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.controlsPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditAppointmentDialogView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnViewLoad);
            this.pnlButtons.ResumeLayout(false);
            this.pnlEditTime.ResumeLayout(false);
            this.pnlShowTime.ResumeLayout(false);
            this.pnlShowTime.PerformLayout();
            this.controlsPanel.ResumeLayout(false);
            this.controlsPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.Label lblTimeFrom;
        private System.Windows.Forms.Label lblTimeTo;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.ComboBox cbDayNameFrom;
        private System.Windows.Forms.ComboBox cbDayNameTo;
        private System.Windows.Forms.Label lblDayNameFrom;
        private System.Windows.Forms.Label lblDayNameTo;
        private System.Windows.Forms.TableLayoutPanel pnlButtons;
        private System.Windows.Forms.TableLayoutPanel pnlEditTime;
        private System.Windows.Forms.TableLayoutPanel pnlShowTime;
        private System.Windows.Forms.Label btnSave;
        private System.Windows.Forms.Panel controlsPanel;
        private System.Windows.Forms.DateTimePicker timeEditTo;
        private System.Windows.Forms.DateTimePicker timeEditFrom;
    }
}
