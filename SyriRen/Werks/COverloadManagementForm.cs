/*
 * Offers the user ways to relieve CPU overload. On load it counts the ready cameras by resolution
 * and frame rate, builds a bulleted text that holds only the options that apply, and turns
 * resource-defined phrases inside that text into clickable links. A click matches the link's data
 * against the saved phrase array and then acts: it lowers VGA cameras to QVGA, hides the main
 * window area, caps frame rates, steps the layout down, opens a camera-disable dialog, or does
 * nothing. The phrase array and the camera counts are filled in Load, and the click handler reads
 * both, so clicks depend on Load having run first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks;

namespace SyriRen.Werks
{
    public class COverloadManagementForm : Form
    {
        #region Private member vars

        private Label m_Label_Instructions;
        private string m_strInstructions;
        private LinkLabel m_LinkLabel_ActionList;
        private string m_strCpuLoad;
        /// <summary>
        /// Counts of ready cameras per category, filled in Load; the click handler reuses the two
        /// frame-rate counts rather than counting again.
        /// </summary>
        private sbyte m_s8NumVgaCams;
        private sbyte m_s8Num15FpsCams;
        private sbyte m_s8Num10FpsCams;
        /// <summary>
        /// Set true at the start of every click; only a declined disable dialog clears it, which
        /// keeps the form open.
        /// </summary>
        private bool m_bOkToCloseForm;
        private TableLayoutPanel m_tableLayoutPanel;
        /// <summary>
        /// One clickable phrase per option, indexed 0 to 5 in the same order as the branches of the
        /// click handler.
        /// </summary>
        private string[] m_strLinkLabels;
        #endregion Private member vars

        public COverloadManagementForm()
        {
            CMainForm MainFormRef = G.MainForm;
            
            InitializeComponent();

            Icon = MyBitmaps.CommandCenterIcon;

            // Six slots, one per option index; they are filled in Load.
            m_strLinkLabels = new string[6];
            m_bOkToCloseForm = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void SetCurrentCpuLoad(string strCpuLoad)
        {
            m_strCpuLoad = strCpuLoad;
        }

        public void CloseAndRestoreWithoutWarning()
        {
            Close();
        }

        private void COverloadManagementForm_Load(object sender, EventArgs e)
        {
            m_strInstructions = Properties.Resources.OverloadManagementForm_ExplanationAndInstructionsMessage;
            m_Label_Instructions.Text = m_strInstructions;

            // Count how many cameras of each type are running.
            m_s8NumVgaCams      = 0;
            m_s8Num15FpsCams    = 0;
            m_s8Num10FpsCams    = 0;
            // Walks every camera slot and skips empty slots and cameras that are not detected and
            // ready.
            for (sbyte s8Cmr = 0; s8Cmr < C.s8MaxSyriRenCams; s8Cmr++)
            {
                CCamera objCamera = G.CameraMgr.CameraIndex2Camera(s8Cmr);
                if (objCamera != null && objCamera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                {
                    if (objCamera.ImageRes == C.Res_VGA_640_480)
                    {
                        m_s8NumVgaCams++;
                    }

                    // Frame rate is held in tenths of fps: 150 counts as 15 fps (>100), 100 counts
                    // as 10 fps (>50), and 50 or less lands in neither bucket. The else puts each
                    // camera in at most one bucket.
                    if (objCamera.u16FrameRateX10 > 100)
                    {
                        m_s8Num15FpsCams++;
                    }
                    else if (objCamera.u16FrameRateX10 > 50)
                    {
                        m_s8Num10FpsCams++;
                    }
                }
            }

            // Create the list of links.
            //
            StringBuilder sbList = new StringBuilder();
            string strBullet = "    •  ";
            
            // Change camera resolution?
            if (m_s8NumVgaCams > 0)
            {
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_0_ChangeCameraResolutionFromVGAToQVGA);
                sbList.Append(Environment.NewLine);
            }

            // Use background mode?
            if (G.WindowMgr.IsVideoWindowAreaVisible)
            {
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_1_UseBackgroundModeForCommandCenter);
                sbList.Append(Environment.NewLine);
            }

            // Reduce the frame rate?
            if (m_s8Num15FpsCams > 0)
            {
                // Only one frame-rate option is listed. If any camera runs above 10 fps, the 10
                // FPS suggestion wins; for example, one camera at 150 and one at 100 gives 10 FPS,
                // not 5 FPS.
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo10FPS);
                sbList.Append(Environment.NewLine);
            }
            else if (m_s8Num10FpsCams > 0)
            {
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_2_ReduceTheFrameRateTo5FPS);
                sbList.Append(Environment.NewLine);
            }

            // Change view layout?
            if (G.WindowMgr.ActiveLayoutStyleEnum == ImageLayoutStyle.SixImages)
            {
                // Six-image layout suggests four and four-image suggests one; any other layout
                // gets no layout option.
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo4CameraView);
                sbList.Append(Environment.NewLine);
            }
            else if (G.WindowMgr.ActiveLayoutStyleEnum == ImageLayoutStyle.FourImages)
            {
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_3_ChangeViewLayoutTo1CameraView);
                sbList.Append(Environment.NewLine);
            }

            // Enable/Disable?
            if (G.CameraMgr.u8NumCameras_Detected > 1)
            {
                // Disabling is offered only when more than one camera is detected.
                sbList.Append(strBullet);
                sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_4_DisableOneOrMoreCameras);
                sbList.Append(Environment.NewLine);
            }

            // Ignore?
            sbList.Append(strBullet);
            // The ignore option is always listed, so the text is never empty.
            sbList.Append(Properties.Resources.OverloadManagementForm_LinkLabelText_5_IgnoreThisMessageNoChanges);
            sbList.Append(Environment.NewLine);

            // Display the list of links.
            //
            string strList = sbList.ToString();
            m_LinkLabel_ActionList.Text = strList;

            // Save away the link labels.
            m_strLinkLabels[0] = Properties.Resources.OverloadManagementForm_ClickableLink_0_ChangeCameraResolution;
            m_strLinkLabels[1] = Properties.Resources.OverloadManagementForm_ClickableLink_1_UseBackgroundMode;
            m_strLinkLabels[2] = Properties.Resources.OverloadManagementForm_ClickableLink_2_ReduceTheFrameRate;
            m_strLinkLabels[3] = Properties.Resources.OverloadManagementForm_ClickableLink_3_ChangeViewLayout;
            m_strLinkLabels[4] = Properties.Resources.OverloadManagementForm_ClickableLink_4_Disable;
            m_strLinkLabels[5] = Properties.Resources.OverloadManagementForm_ClickableLink_5_Ignore;

            // Create links for all links.
            //
            for (int l32Index = 0; l32Index < 6; l32Index++)
            {
                // IndexOf returns -1 when the option's bullet was not appended, so that link is
                // skipped. Otherwise the link covers the first occurrence of the phrase in the
                // text, and the phrase itself becomes the link data that the click handler
                // compares.
                int l32Start = strList.IndexOf(m_strLinkLabels[l32Index]);
                int l32Length = m_strLinkLabels[l32Index].Length;
                // An empty phrase would match at index 0 with length 0; the length check keeps it
                // from becoming a link.
                if (l32Start >= 0 && l32Length > 0)
                {
                    m_LinkLabel_ActionList.Links.Add(l32Start, l32Length, m_strLinkLabels[l32Index]);
                }
            }
        }

        #region LinkLabelLinkClicked

        private void m_LinkLabel_ActionList_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Saved so the cursor can be put back if the form stays open.
            Cursor OurCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            m_bOkToCloseForm = true;

            // Look for the link address (i.e. the link data) to determine which option the user chose.
            string strUserSelectedOption = (string)e.Link.LinkData;
            // Link data that is missing or empty is logged as an error, and the form closes
            // without taking any action.
            if (string.IsNullOrEmpty(strUserSelectedOption))
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "e.Link.LinkData is empty in {0}", new object[] { MethodInfo.GetCurrentMethod().Name }), true);
                Close();
                return;
            }
               
            // Change resolution
            if (strUserSelectedOption == m_strLinkLabels[0])
            {
                // Only ready cameras at VGA are switched to QVGA; cameras at other resolutions are
                // left as they are.
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected resolution reduction"), false);
                for (sbyte s8Cmr = 0; s8Cmr < C.s8MaxSyriRenCams; s8Cmr++)
                {
                    CCamera objCamera = G.CameraMgr.CameraIndex2Camera(s8Cmr);
                    if (objCamera != null && objCamera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                    {
                        if (objCamera.ImageRes == C.Res_VGA_640_480)
                        {
                            objCamera.ImageRes = C.Res_QVGA_320_240;
                        }
                    }
                }
            }
                
            // Background mode
            else if (strUserSelectedOption == m_strLinkLabels[1])
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected \"Use background mode\" option"), false);
                // Hiding is skipped when no main form exists, but the form still closes
                // afterwards.
                if (G.MainForm != null)
                {
                    G.MainForm.HideWerks();
                }
            }

            // Frame rate
            else if (strUserSelectedOption == m_strLinkLabels[2])
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected frame rate reduction"), false);
                for (sbyte s8Cmr = 0; s8Cmr < C.s8MaxSyriRenCams; s8Cmr++)
                {
                    CCamera objCamera = G.CameraMgr.CameraIndex2Camera(s8Cmr);
                    if (objCamera != null && objCamera.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
                    {
                        // Uses the counts taken in Load, so the cap matches the option that was
                        // shown. With a 15 fps camera present, any rate above 100 becomes 100 (150
                        // becomes 100). Otherwise, rates above 50 become 50.
                        if (m_s8Num15FpsCams > 0)
                        {
                            if (objCamera.u16FrameRateX10 > 100)
                            {
                                objCamera.u16FrameRateX10 = 100;
                            }
                        }
                        else if (m_s8Num10FpsCams > 0)
                        {
                            if (objCamera.u16FrameRateX10 > 50)
                            {
                                objCamera.u16FrameRateX10 = 50;
                            }
                        }
                    }
                }
            }
                
            // Change layout
            else if (strUserSelectedOption == m_strLinkLabels[3])
            {
                // The layout is read again at click time; if it is now neither six nor four
                // images, nothing changes but the form still closes.
                if (G.WindowMgr.ActiveLayoutStyleEnum == ImageLayoutStyle.SixImages)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected view change (6 to 4)"), false);
                    G.MainForm.UpdateUserSelectedLayout(ImageLayoutStyle.FourImages);
                }
                else if (G.WindowMgr.ActiveLayoutStyleEnum == ImageLayoutStyle.FourImages)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected view change (4 to 1)"), false);
                    G.MainForm.UpdateUserSelectedLayout(ImageLayoutStyle.OneImage);
                }
            }

            // Disable
            else if (strUserSelectedOption == m_strLinkLabels[4])
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected disable camera option"), false);

                CDisableCamerasForm objUserSelectionForm = new CDisableCamerasForm();
                // Shown modally with this form as owner. Any result other than OK clears the close
                // flag, so the form stays open and the user can choose again.
                DialogResult objUserResult = objUserSelectionForm.ShowDialog(this);

                if (objUserResult != DialogResult.OK)
                {
                    m_bOkToCloseForm = false;
                }
            }

            // Ignore
            else if (strUserSelectedOption == m_strLinkLabels[5])
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Overload management form, user selected ignore option"), false);
            }

            // Closing ends the dialog; otherwise only the saved cursor is restored.
            if (m_bOkToCloseForm)
            {
                Close();
            }
            else
            {
                Cursor = OurCursor;
            }
        }

        private void COverloadManagementForm_Closing(object sender, CancelEventArgs e)
        {
        }

        #endregion LinkLabelLinkClicked

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer setup. The instructions label is capped at 336 pixels wide with no height
        /// limit, so long text wraps downward. The link list sits in row 1 below the instructions
        /// in row 0. The Load and LinkClicked handlers that drive the form are attached here, and
        /// layout is suspended while the controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(COverloadManagementForm));
            this.m_Label_Instructions = new System.Windows.Forms.Label();
            this.m_LinkLabel_ActionList = new System.Windows.Forms.LinkLabel();
            this.m_tableLayoutPanel = new TableLayoutPanel();
            m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Label_Instructions
            // 
            resources.ApplyResources(this.m_Label_Instructions, "m_Label_Instructions");
            this.m_Label_Instructions.MaximumSize = new System.Drawing.Size(336, 0);
            this.m_Label_Instructions.Name = "m_Label_Instructions";
            // 
            // m_LinkLabel_ActionList
            // 
            resources.ApplyResources(this.m_LinkLabel_ActionList, "m_LinkLabel_ActionList");
            this.m_LinkLabel_ActionList.Name = "m_LinkLabel_ActionList";
            this.m_LinkLabel_ActionList.TabStop = true;
            this.m_LinkLabel_ActionList.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_LinkLabel_ActionList_LinkClicked);
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_LinkLabel_ActionList, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_Label_Instructions, 0, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // COverloadManagementForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_tableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "COverloadManagementForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.COverloadManagementForm_Closing);
            this.Load += new System.EventHandler(this.COverloadManagementForm_Load);
            m_tableLayoutPanel.ResumeLayout(false);
            m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion  Windows Form Designer generated code
    }
}
