namespace SyriRen.Werks
{
    partial class BandwidthTestForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BandwidthTestForm));
            this.m_Button_StartSimultaneous = new System.Windows.Forms.Button();
            this.m_Button_Done = new System.Windows.Forms.Button();
            this.m_NumericUpDown_Duration_Seconds = new System.Windows.Forms.NumericUpDown();
            this.m_Label_Duration = new System.Windows.Forms.Label();
            this.m_CheckBox_Cam1 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam2 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam3 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam4 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam5 = new System.Windows.Forms.CheckBox();
            this.m_CheckBox_Cam6 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_NumericUpDown_NumCycles = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_label_Min_C1 = new System.Windows.Forms.Label();
            this.m_label_Min_C2 = new System.Windows.Forms.Label();
            this.m_label_Min_C3 = new System.Windows.Forms.Label();
            this.m_label_Min_C4 = new System.Windows.Forms.Label();
            this.m_label_Min_C5 = new System.Windows.Forms.Label();
            this.m_label_Min_C6 = new System.Windows.Forms.Label();
            this.m_label_Ave_C1 = new System.Windows.Forms.Label();
            this.m_label_Ave_C2 = new System.Windows.Forms.Label();
            this.m_label_Ave_C3 = new System.Windows.Forms.Label();
            this.m_label_Ave_C4 = new System.Windows.Forms.Label();
            this.m_label_Ave_C5 = new System.Windows.Forms.Label();
            this.m_label_Ave_C6 = new System.Windows.Forms.Label();
            this.m_label_Max_C1 = new System.Windows.Forms.Label();
            this.m_label_Max_C2 = new System.Windows.Forms.Label();
            this.m_label_Max_C3 = new System.Windows.Forms.Label();
            this.m_label_Max_C4 = new System.Windows.Forms.Label();
            this.m_label_Max_C5 = new System.Windows.Forms.Label();
            this.m_label_Max_C6 = new System.Windows.Forms.Label();
            this.m_label_Current_C6 = new System.Windows.Forms.Label();
            this.m_label_Current_C5 = new System.Windows.Forms.Label();
            this.m_label_Current_C4 = new System.Windows.Forms.Label();
            this.m_label_Current_C3 = new System.Windows.Forms.Label();
            this.m_label_Current_C2 = new System.Windows.Forms.Label();
            this.m_label_Current_C1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.m_groupBox_IndividualResults = new System.Windows.Forms.GroupBox();
            this.m_button_Run_Individual = new System.Windows.Forms.Button();
            this.m_label_Individual_C6 = new System.Windows.Forms.Label();
            this.m_label_Individual_C5 = new System.Windows.Forms.Label();
            this.m_label_Individual_C1 = new System.Windows.Forms.Label();
            this.m_label_Individual_C4 = new System.Windows.Forms.Label();
            this.m_label_Individual_C2 = new System.Windows.Forms.Label();
            this.m_label_Individual_C3 = new System.Windows.Forms.Label();
            this.m_groupBox_SimultaneousResults = new System.Windows.Forms.GroupBox();
            this.m_Label_Status_Cam6 = new System.Windows.Forms.Label();
            this.m_Label_Status_Cam5 = new System.Windows.Forms.Label();
            this.m_Label_Status_Cam4 = new System.Windows.Forms.Label();
            this.m_Label_Status_Cam3 = new System.Windows.Forms.Label();
            this.m_Label_Status_Cam2 = new System.Windows.Forms.Label();
            this.m_Label_Status_Cam1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_groupBox_SelectCameras = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_Duration_Seconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_NumCycles)).BeginInit();
            this.m_groupBox_IndividualResults.SuspendLayout();
            this.m_groupBox_SimultaneousResults.SuspendLayout();
            this.m_groupBox_SelectCameras.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Button_StartSimultaneous
            // 
            resources.ApplyResources(this.m_Button_StartSimultaneous, "m_Button_StartSimultaneous");
            this.m_Button_StartSimultaneous.Name = "m_Button_StartSimultaneous";
            this.m_Button_StartSimultaneous.UseVisualStyleBackColor = true;
            this.m_Button_StartSimultaneous.Click += new System.EventHandler(this.m_Button_RunSimultaneous_Click);
            // 
            // m_Button_Done
            // 
            resources.ApplyResources(this.m_Button_Done, "m_Button_Done");
            this.m_Button_Done.Name = "m_Button_Done";
            this.m_Button_Done.UseVisualStyleBackColor = true;
            this.m_Button_Done.Click += new System.EventHandler(this.m_Button_Done_Click);
            // 
            // m_NumericUpDown_Duration_Seconds
            // 
            resources.ApplyResources(this.m_NumericUpDown_Duration_Seconds, "m_NumericUpDown_Duration_Seconds");
            this.m_NumericUpDown_Duration_Seconds.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.m_NumericUpDown_Duration_Seconds.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDown_Duration_Seconds.Name = "m_NumericUpDown_Duration_Seconds";
            this.m_NumericUpDown_Duration_Seconds.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_Label_Duration
            // 
            resources.ApplyResources(this.m_Label_Duration, "m_Label_Duration");
            this.m_Label_Duration.Name = "m_Label_Duration";
            // 
            // m_CheckBox_Cam1
            // 
            resources.ApplyResources(this.m_CheckBox_Cam1, "m_CheckBox_Cam1");
            this.m_CheckBox_Cam1.Name = "m_CheckBox_Cam1";
            this.m_CheckBox_Cam1.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox_Cam2
            // 
            resources.ApplyResources(this.m_CheckBox_Cam2, "m_CheckBox_Cam2");
            this.m_CheckBox_Cam2.Name = "m_CheckBox_Cam2";
            this.m_CheckBox_Cam2.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox_Cam3
            // 
            resources.ApplyResources(this.m_CheckBox_Cam3, "m_CheckBox_Cam3");
            this.m_CheckBox_Cam3.Name = "m_CheckBox_Cam3";
            this.m_CheckBox_Cam3.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox_Cam4
            // 
            resources.ApplyResources(this.m_CheckBox_Cam4, "m_CheckBox_Cam4");
            this.m_CheckBox_Cam4.Name = "m_CheckBox_Cam4";
            this.m_CheckBox_Cam4.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox_Cam5
            // 
            resources.ApplyResources(this.m_CheckBox_Cam5, "m_CheckBox_Cam5");
            this.m_CheckBox_Cam5.Name = "m_CheckBox_Cam5";
            this.m_CheckBox_Cam5.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox_Cam6
            // 
            resources.ApplyResources(this.m_CheckBox_Cam6, "m_CheckBox_Cam6");
            this.m_CheckBox_Cam6.Name = "m_CheckBox_Cam6";
            this.m_CheckBox_Cam6.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_NumericUpDown_NumCycles
            // 
            resources.ApplyResources(this.m_NumericUpDown_NumCycles, "m_NumericUpDown_NumCycles");
            this.m_NumericUpDown_NumCycles.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_NumericUpDown_NumCycles.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDown_NumCycles.Name = "m_NumericUpDown_NumCycles";
            this.m_NumericUpDown_NumCycles.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_label_Min_C1
            // 
            resources.ApplyResources(this.m_label_Min_C1, "m_label_Min_C1");
            this.m_label_Min_C1.Name = "m_label_Min_C1";
            // 
            // m_label_Min_C2
            // 
            resources.ApplyResources(this.m_label_Min_C2, "m_label_Min_C2");
            this.m_label_Min_C2.Name = "m_label_Min_C2";
            // 
            // m_label_Min_C3
            // 
            resources.ApplyResources(this.m_label_Min_C3, "m_label_Min_C3");
            this.m_label_Min_C3.Name = "m_label_Min_C3";
            // 
            // m_label_Min_C4
            // 
            resources.ApplyResources(this.m_label_Min_C4, "m_label_Min_C4");
            this.m_label_Min_C4.Name = "m_label_Min_C4";
            // 
            // m_label_Min_C5
            // 
            resources.ApplyResources(this.m_label_Min_C5, "m_label_Min_C5");
            this.m_label_Min_C5.Name = "m_label_Min_C5";
            // 
            // m_label_Min_C6
            // 
            resources.ApplyResources(this.m_label_Min_C6, "m_label_Min_C6");
            this.m_label_Min_C6.Name = "m_label_Min_C6";
            // 
            // m_label_Ave_C1
            // 
            resources.ApplyResources(this.m_label_Ave_C1, "m_label_Ave_C1");
            this.m_label_Ave_C1.Name = "m_label_Ave_C1";
            // 
            // m_label_Ave_C2
            // 
            resources.ApplyResources(this.m_label_Ave_C2, "m_label_Ave_C2");
            this.m_label_Ave_C2.Name = "m_label_Ave_C2";
            // 
            // m_label_Ave_C3
            // 
            resources.ApplyResources(this.m_label_Ave_C3, "m_label_Ave_C3");
            this.m_label_Ave_C3.Name = "m_label_Ave_C3";
            // 
            // m_label_Ave_C4
            // 
            resources.ApplyResources(this.m_label_Ave_C4, "m_label_Ave_C4");
            this.m_label_Ave_C4.Name = "m_label_Ave_C4";
            // 
            // m_label_Ave_C5
            // 
            resources.ApplyResources(this.m_label_Ave_C5, "m_label_Ave_C5");
            this.m_label_Ave_C5.Name = "m_label_Ave_C5";
            // 
            // m_label_Ave_C6
            // 
            resources.ApplyResources(this.m_label_Ave_C6, "m_label_Ave_C6");
            this.m_label_Ave_C6.Name = "m_label_Ave_C6";
            // 
            // m_label_Max_C1
            // 
            resources.ApplyResources(this.m_label_Max_C1, "m_label_Max_C1");
            this.m_label_Max_C1.Name = "m_label_Max_C1";
            // 
            // m_label_Max_C2
            // 
            resources.ApplyResources(this.m_label_Max_C2, "m_label_Max_C2");
            this.m_label_Max_C2.Name = "m_label_Max_C2";
            // 
            // m_label_Max_C3
            // 
            resources.ApplyResources(this.m_label_Max_C3, "m_label_Max_C3");
            this.m_label_Max_C3.Name = "m_label_Max_C3";
            // 
            // m_label_Max_C4
            // 
            resources.ApplyResources(this.m_label_Max_C4, "m_label_Max_C4");
            this.m_label_Max_C4.Name = "m_label_Max_C4";
            // 
            // m_label_Max_C5
            // 
            resources.ApplyResources(this.m_label_Max_C5, "m_label_Max_C5");
            this.m_label_Max_C5.Name = "m_label_Max_C5";
            // 
            // m_label_Max_C6
            // 
            resources.ApplyResources(this.m_label_Max_C6, "m_label_Max_C6");
            this.m_label_Max_C6.Name = "m_label_Max_C6";
            // 
            // m_label_Current_C6
            // 
            resources.ApplyResources(this.m_label_Current_C6, "m_label_Current_C6");
            this.m_label_Current_C6.Name = "m_label_Current_C6";
            // 
            // m_label_Current_C5
            // 
            resources.ApplyResources(this.m_label_Current_C5, "m_label_Current_C5");
            this.m_label_Current_C5.Name = "m_label_Current_C5";
            // 
            // m_label_Current_C4
            // 
            resources.ApplyResources(this.m_label_Current_C4, "m_label_Current_C4");
            this.m_label_Current_C4.Name = "m_label_Current_C4";
            // 
            // m_label_Current_C3
            // 
            resources.ApplyResources(this.m_label_Current_C3, "m_label_Current_C3");
            this.m_label_Current_C3.Name = "m_label_Current_C3";
            // 
            // m_label_Current_C2
            // 
            resources.ApplyResources(this.m_label_Current_C2, "m_label_Current_C2");
            this.m_label_Current_C2.Name = "m_label_Current_C2";
            // 
            // m_label_Current_C1
            // 
            resources.ApplyResources(this.m_label_Current_C1, "m_label_Current_C1");
            this.m_label_Current_C1.Name = "m_label_Current_C1";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // m_groupBox_IndividualResults
            // 
            this.m_groupBox_IndividualResults.Controls.Add(this.m_button_Run_Individual);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C6);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C5);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C1);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C4);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C2);
            this.m_groupBox_IndividualResults.Controls.Add(this.m_label_Individual_C3);
            resources.ApplyResources(this.m_groupBox_IndividualResults, "m_groupBox_IndividualResults");
            this.m_groupBox_IndividualResults.Name = "m_groupBox_IndividualResults";
            this.m_groupBox_IndividualResults.TabStop = false;
            // 
            // m_button_Run_Individual
            // 
            resources.ApplyResources(this.m_button_Run_Individual, "m_button_Run_Individual");
            this.m_button_Run_Individual.Name = "m_button_Run_Individual";
            this.m_button_Run_Individual.UseVisualStyleBackColor = true;
            this.m_button_Run_Individual.Click += new System.EventHandler(this.m_button_Run_Individual_Click);
            // 
            // m_label_Individual_C6
            // 
            resources.ApplyResources(this.m_label_Individual_C6, "m_label_Individual_C6");
            this.m_label_Individual_C6.Name = "m_label_Individual_C6";
            // 
            // m_label_Individual_C5
            // 
            resources.ApplyResources(this.m_label_Individual_C5, "m_label_Individual_C5");
            this.m_label_Individual_C5.Name = "m_label_Individual_C5";
            // 
            // m_label_Individual_C1
            // 
            resources.ApplyResources(this.m_label_Individual_C1, "m_label_Individual_C1");
            this.m_label_Individual_C1.Name = "m_label_Individual_C1";
            // 
            // m_label_Individual_C4
            // 
            resources.ApplyResources(this.m_label_Individual_C4, "m_label_Individual_C4");
            this.m_label_Individual_C4.Name = "m_label_Individual_C4";
            // 
            // m_label_Individual_C2
            // 
            resources.ApplyResources(this.m_label_Individual_C2, "m_label_Individual_C2");
            this.m_label_Individual_C2.Name = "m_label_Individual_C2";
            // 
            // m_label_Individual_C3
            // 
            resources.ApplyResources(this.m_label_Individual_C3, "m_label_Individual_C3");
            this.m_label_Individual_C3.Name = "m_label_Individual_C3";
            // 
            // m_groupBox_SimultaneousResults
            // 
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam6);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_NumericUpDown_NumCycles);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Label_Status_Cam1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_Button_StartSimultaneous);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C6);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C6);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Current_C1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.label11);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Min_C5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C6);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C3);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C4);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C2);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C5);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Max_C1);
            this.m_groupBox_SimultaneousResults.Controls.Add(this.m_label_Ave_C6);
            resources.ApplyResources(this.m_groupBox_SimultaneousResults, "m_groupBox_SimultaneousResults");
            this.m_groupBox_SimultaneousResults.Name = "m_groupBox_SimultaneousResults";
            this.m_groupBox_SimultaneousResults.TabStop = false;
            // 
            // m_Label_Status_Cam6
            // 
            resources.ApplyResources(this.m_Label_Status_Cam6, "m_Label_Status_Cam6");
            this.m_Label_Status_Cam6.Name = "m_Label_Status_Cam6";
            // 
            // m_Label_Status_Cam5
            // 
            resources.ApplyResources(this.m_Label_Status_Cam5, "m_Label_Status_Cam5");
            this.m_Label_Status_Cam5.Name = "m_Label_Status_Cam5";
            // 
            // m_Label_Status_Cam4
            // 
            resources.ApplyResources(this.m_Label_Status_Cam4, "m_Label_Status_Cam4");
            this.m_Label_Status_Cam4.Name = "m_Label_Status_Cam4";
            // 
            // m_Label_Status_Cam3
            // 
            resources.ApplyResources(this.m_Label_Status_Cam3, "m_Label_Status_Cam3");
            this.m_Label_Status_Cam3.Name = "m_Label_Status_Cam3";
            // 
            // m_Label_Status_Cam2
            // 
            resources.ApplyResources(this.m_Label_Status_Cam2, "m_Label_Status_Cam2");
            this.m_Label_Status_Cam2.Name = "m_Label_Status_Cam2";
            // 
            // m_Label_Status_Cam1
            // 
            resources.ApplyResources(this.m_Label_Status_Cam1, "m_Label_Status_Cam1");
            this.m_Label_Status_Cam1.Name = "m_Label_Status_Cam1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_groupBox_SelectCameras
            // 
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam6);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam1);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam2);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam3);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_Label_Duration);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_NumericUpDown_Duration_Seconds);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam5);
            this.m_groupBox_SelectCameras.Controls.Add(this.m_CheckBox_Cam4);
            resources.ApplyResources(this.m_groupBox_SelectCameras, "m_groupBox_SelectCameras");
            this.m_groupBox_SelectCameras.Name = "m_groupBox_SelectCameras";
            this.m_groupBox_SelectCameras.TabStop = false;
            // 
            // BandwidthTestForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.m_groupBox_SelectCameras);
            this.Controls.Add(this.m_groupBox_SimultaneousResults);
            this.Controls.Add(this.m_groupBox_IndividualResults);
            this.Controls.Add(this.m_Button_Done);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BandwidthTestForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BandwidthTestForm_FormClosing);
            this.Load += new System.EventHandler(this.BandwidthTestForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_Duration_Seconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown_NumCycles)).EndInit();
            this.m_groupBox_IndividualResults.ResumeLayout(false);
            this.m_groupBox_IndividualResults.PerformLayout();
            this.m_groupBox_SimultaneousResults.ResumeLayout(false);
            this.m_groupBox_SimultaneousResults.PerformLayout();
            this.m_groupBox_SelectCameras.ResumeLayout(false);
            this.m_groupBox_SelectCameras.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button m_Button_StartSimultaneous;
        private System.Windows.Forms.Button m_Button_Done;
        private System.Windows.Forms.NumericUpDown m_NumericUpDown_Duration_Seconds;
        private System.Windows.Forms.Label m_Label_Duration;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam1;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam2;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam3;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam4;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam5;
        private System.Windows.Forms.CheckBox m_CheckBox_Cam6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown m_NumericUpDown_NumCycles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label m_label_Min_C1;
        private System.Windows.Forms.Label m_label_Min_C2;
        private System.Windows.Forms.Label m_label_Min_C3;
        private System.Windows.Forms.Label m_label_Min_C4;
        private System.Windows.Forms.Label m_label_Min_C5;
        private System.Windows.Forms.Label m_label_Min_C6;
        private System.Windows.Forms.Label m_label_Ave_C1;
        private System.Windows.Forms.Label m_label_Ave_C2;
        private System.Windows.Forms.Label m_label_Ave_C3;
        private System.Windows.Forms.Label m_label_Ave_C4;
        private System.Windows.Forms.Label m_label_Ave_C5;
        private System.Windows.Forms.Label m_label_Ave_C6;
        private System.Windows.Forms.Label m_label_Max_C1;
        private System.Windows.Forms.Label m_label_Max_C2;
        private System.Windows.Forms.Label m_label_Max_C3;
        private System.Windows.Forms.Label m_label_Max_C4;
        private System.Windows.Forms.Label m_label_Max_C5;
        private System.Windows.Forms.Label m_label_Max_C6;
        private System.Windows.Forms.Label m_label_Current_C6;
        private System.Windows.Forms.Label m_label_Current_C5;
        private System.Windows.Forms.Label m_label_Current_C4;
        private System.Windows.Forms.Label m_label_Current_C3;
        private System.Windows.Forms.Label m_label_Current_C2;
        private System.Windows.Forms.Label m_label_Current_C1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox m_groupBox_IndividualResults;
        private System.Windows.Forms.GroupBox m_groupBox_SimultaneousResults;
        private System.Windows.Forms.Label m_label_Individual_C6;
        private System.Windows.Forms.Label m_label_Individual_C5;
        private System.Windows.Forms.Label m_label_Individual_C4;
        private System.Windows.Forms.Label m_label_Individual_C3;
        private System.Windows.Forms.Label m_label_Individual_C2;
        private System.Windows.Forms.Label m_label_Individual_C1;
        private System.Windows.Forms.Button m_button_Run_Individual;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label m_Label_Status_Cam6;
        private System.Windows.Forms.Label m_Label_Status_Cam5;
        private System.Windows.Forms.Label m_Label_Status_Cam4;
        private System.Windows.Forms.Label m_Label_Status_Cam3;
        private System.Windows.Forms.Label m_Label_Status_Cam2;
        private System.Windows.Forms.Label m_Label_Status_Cam1;
        private System.Windows.Forms.GroupBox m_groupBox_SelectCameras;
    }
}
