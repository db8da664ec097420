namespace SyriRen.Werks
{
    using System;
    using System.Windows.Forms;

    public class CDisableCamerasForm : System.Windows.Forms.Form
    {
        /// <summary> Required designer variable. </summary>
        private System.Windows.Forms.Label m_Label_Instructions;
        private System.Windows.Forms.GroupBox m_GroupBox1;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam1;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam2;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam3;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam4;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam5;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam6;
        private System.Windows.Forms.Button m_Button_Cancel;
        private System.Windows.Forms.Button m_Button_OK;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;

        public CDisableCamerasForm()
        {
            Form ff = G.MainForm; // make sure G is loaded before the designer code runs
            InitializeComponent();
            Icon = MyBitmaps.CommandCenterIcon;
            for (sbyte s8CamNum = 1; s8CamNum <= 16; s8CamNum++)
            {
                CheckBox checkBox = GetCheckBox(s8CamNum);
                if (checkBox == null)
                {
                    continue;
                }
                checkBox.Enabled = false;
                CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);
                if (camera != null)
                {
                    string strText = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Properties.Resources.DisableCamerasForm_Cam01_Format,
                        s8CamNum, camera.strAssignedName);
                    SetText(s8CamNum, strText);
                    if (camera.bEnabled_Live)
                    {
                        checkBox.Enabled = true;
                    }
                }
            }
            m_Button_OK.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.CheckBox GetCheckBox(sbyte s8CamNum)
        {
            switch (s8CamNum)
            {
                case 1:
                    return m_CheckBox_Cam1;
                case 2:
                    return m_CheckBox_Cam2;
                case 3:
                    return m_CheckBox_Cam3;
                case 4:
                    return m_CheckBox_Cam4;
                case 5:
                    return m_CheckBox_Cam5;
                case 6:
                    return m_CheckBox_Cam6;
                default:
                    return null;
            }
        }

        private void SetText(sbyte s8CamNum, string strText)
        {
            System.Windows.Forms.CheckBox checkBox = GetCheckBox(s8CamNum);
            checkBox.Text = strText;
        }

        private void m_CheckBox_Cam_Click(object sender, System.EventArgs e)
        {
            sbyte s8CheckedCount = 0;
            if (m_CheckBox_Cam1.Checked)
            {
                s8CheckedCount++;
            }
            if (m_CheckBox_Cam2.Checked)
            {
                s8CheckedCount++;
            }
            if (m_CheckBox_Cam3.Checked)
            {
                s8CheckedCount++;
            }
            if (m_CheckBox_Cam4.Checked)
            {
                s8CheckedCount++;
            }
            if (m_CheckBox_Cam5.Checked)
            {
                s8CheckedCount++;
            }
            if (m_CheckBox_Cam6.Checked)
            {
                s8CheckedCount++;
            }
            if (s8CheckedCount > 0)
            {
                m_Button_OK.Enabled = true;
            }
            else
            {
                m_Button_OK.Enabled = false;
            }
        }

        private void m_Button_OK_Click(object sender, System.EventArgs e)
        {
            if (m_CheckBox_Cam1.Enabled && m_CheckBox_Cam1.Checked)
            {
                DisableCamera(1);
            }
            if (m_CheckBox_Cam2.Enabled && m_CheckBox_Cam2.Checked)
            {
                DisableCamera(2);
            }
            if (m_CheckBox_Cam3.Enabled && m_CheckBox_Cam3.Checked)
            {
                DisableCamera(3);
            }
            if (m_CheckBox_Cam4.Enabled && m_CheckBox_Cam4.Checked)
            {
                DisableCamera(4);
            }
            if (m_CheckBox_Cam5.Enabled && m_CheckBox_Cam5.Checked)
            {
                DisableCamera(5);
            }
            if (m_CheckBox_Cam6.Enabled && m_CheckBox_Cam6.Checked)
            {
                DisableCamera(6);
            }
        }

        private void DisableCamera(sbyte s8CamNum)
        {
            CCamera camera = G.CameraMgr.CameraNumber2Camera(s8CamNum);
            if (camera != null)
            {
                camera.bEnabled_Live = false;
            }
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.Container components = null;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDisableCamerasForm));
            this.m_Label_Instructions = new System.Windows.Forms.Label();
            this.m_GroupBox1 = new System.Windows.Forms.GroupBox();
            this.m_CheckBox_Cam6 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam5 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam4 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam3 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam2 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam1 = new System.Windows.Forms.CheckBox();
            this.m_Button_Cancel = new System.Windows.Forms.Button();
            this.m_Button_OK = new System.Windows.Forms.Button();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_GroupBox1.SuspendLayout();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Label_Instructions
            // 
            resources.ApplyResources(this.m_Label_Instructions, "m_Label_Instructions");
            this.m_tableLayoutPanel.SetColumnSpan(this.m_Label_Instructions, 3);
            this.m_Label_Instructions.MaximumSize = new System.Drawing.Size(261, 0);
            this.m_Label_Instructions.Name = "m_Label_Instructions";
            // 
            // m_GroupBox1
            // 
            resources.ApplyResources(this.m_GroupBox1, "m_GroupBox1");
            this.m_tableLayoutPanel.SetColumnSpan(this.m_GroupBox1, 3);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam6);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam5);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam4);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam3);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam2);
            this.m_GroupBox1.Controls.Add(this.m_CheckBox_Cam1);
            this.m_GroupBox1.Name = "m_GroupBox1";
            this.m_GroupBox1.TabStop = false;
            // 
            // m_CheckBox_Cam6
            // 
            resources.ApplyResources(this.m_CheckBox_Cam6, "m_CheckBox_Cam6");
            this.m_CheckBox_Cam6.Name = "m_CheckBox_Cam6";
            this.m_CheckBox_Cam6.Tag = "6";
            this.m_CheckBox_Cam6.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_CheckBox_Cam5
            // 
            resources.ApplyResources(this.m_CheckBox_Cam5, "m_CheckBox_Cam5");
            this.m_CheckBox_Cam5.Name = "m_CheckBox_Cam5";
            this.m_CheckBox_Cam5.Tag = "5";
            this.m_CheckBox_Cam5.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_CheckBox_Cam4
            // 
            resources.ApplyResources(this.m_CheckBox_Cam4, "m_CheckBox_Cam4");
            this.m_CheckBox_Cam4.Name = "m_CheckBox_Cam4";
            this.m_CheckBox_Cam4.Tag = "4";
            this.m_CheckBox_Cam4.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_CheckBox_Cam3
            // 
            resources.ApplyResources(this.m_CheckBox_Cam3, "m_CheckBox_Cam3");
            this.m_CheckBox_Cam3.Name = "m_CheckBox_Cam3";
            this.m_CheckBox_Cam3.Tag = "3";
            this.m_CheckBox_Cam3.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_CheckBox_Cam2
            // 
            resources.ApplyResources(this.m_CheckBox_Cam2, "m_CheckBox_Cam2");
            this.m_CheckBox_Cam2.Name = "m_CheckBox_Cam2";
            this.m_CheckBox_Cam2.Tag = "2";
            this.m_CheckBox_Cam2.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_CheckBox_Cam1
            // 
            resources.ApplyResources(this.m_CheckBox_Cam1, "m_CheckBox_Cam1");
            this.m_CheckBox_Cam1.Name = "m_CheckBox_Cam1";
            this.m_CheckBox_Cam1.Tag = "1";
            this.m_CheckBox_Cam1.Click += new System.EventHandler(this.m_CheckBox_Cam_Click);
            // 
            // m_Button_Cancel
            // 
            resources.ApplyResources(this.m_Button_Cancel, "m_Button_Cancel");
            this.m_Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Button_Cancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.m_Button_Cancel.Name = "m_Button_Cancel";
            // 
            // m_Button_OK
            // 
            resources.ApplyResources(this.m_Button_OK, "m_Button_OK");
            this.m_Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_Button_OK.MinimumSize = new System.Drawing.Size(75, 23);
            this.m_Button_OK.Name = "m_Button_OK";
            this.m_Button_OK.Click += new System.EventHandler(this.m_Button_OK_Click);
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_GroupBox1, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_Label_Instructions, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_Button_Cancel, 2, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_Button_OK, 1, 2);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // CDisableCamerasForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CDisableCamerasForm";
            this.ShowInTaskbar = false;
            this.m_GroupBox1.ResumeLayout(false);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
