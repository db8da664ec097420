/*
 * Builds a horizontal strip of four windowless image buttons (info, collapse, full screen, close)
 * hosted by this control. The constructor creates the buttons, registers them with the host and
 * assigns their images, tooltips and, for the info button only, text and state colors. OnLayout
 * then places them left to right along the top edge, each sized to its normal image. Layout reads
 * ImageNormal from every button, so those images must be set before the first layout pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.Controls
{
    public class TitlebarControls : WindowlessHost
    {
        internal WindowlessButton m_Button_InfoButton;
        internal WindowlessButton m_Button_Collapse;
        internal WindowlessButton m_Button_FullScreen;
        internal WindowlessButton m_Button_Close;
       

        private IContainer components;

        public TitlebarControls()
        {
            InitializeWindowlessControls();
        }

        private void InitializeWindowlessControls()
        {
            // Each field is assigned inside the array initializer, so the fields and the host's
            // collection refer to the same button instances.
            WindowlessControls.AddRange(
            new WindowlessControl[] {
                m_Button_InfoButton = new WindowlessButton(this),
                m_Button_Collapse = new WindowlessButton(this),
                m_Button_FullScreen = new WindowlessButton(this),
                m_Button_Close = new WindowlessButton(this),
                });

            #region Info Button

            m_Button_InfoButton.ImageNormal = Resources.Button_Info;
            m_Button_InfoButton.ImageHot = Resources.Button_Info_Down;
            m_Button_InfoButton.ToolTipText = Resources.MainForm_InfoButtonTooltip;
            m_Button_InfoButton.Text = Resources.MainForm_InfoButtonText;
            // Only the info button shows a caption; its text turns white when the button is hot or
            // pressed.
            m_Button_InfoButton.TextAlign = ContentAlignment.TopCenter;
            m_Button_InfoButton.TextNormalColor = C.Color_CalbeliaDarkTealAccent;
            m_Button_InfoButton.TextHotColor = Color.White;
            m_Button_InfoButton.TextPressedColor = Color.White;

            #endregion

            #region Collapse per Timezone Button

            m_Button_Collapse.ImageNormal = Resources.Button_Collapse;
            m_Button_Collapse.ImageHot = Resources.Button_Collapse_Down;
            m_Button_Collapse.ToolTipText = Resources.MainForm_CollapseButtonTooltip;

            #endregion 

            #region Maximize Button

            m_Button_FullScreen.ImageNormal = Resources.Button_FullScreen;
            m_Button_FullScreen.ImageHot = Resources.Button_FullScreen_Down;
            m_Button_FullScreen.ToolTipText = Resources.MainForm_FullscreenButtonTooltip;

			#endregion

			#region Close Button

			m_Button_Close.ImageNormal = Resources.Button_Close;
            m_Button_Close.ImageHot = Resources.Button_Close_Down;
            m_Button_Close.ToolTipText = Resources.MainForm_CloseButtonTooltip;

            #endregion
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // InfoButton
            int xBase = 0;
            // Worked example: if the info image is 30 px wide and the others are 20 px, the
            // buttons start at x = 0, 35, 58 and 81.
            m_Button_InfoButton.Bounds = new Rectangle(xBase,
                0, m_Button_InfoButton.ImageNormal.Width, m_Button_InfoButton.ImageNormal.Height);
            // A 5 px gap follows the info button; the buttons after it are separated by 3 px.
            xBase += m_Button_InfoButton.ImageNormal.Width + 5;

            // TimeZone Collapse
            m_Button_Collapse.Bounds = new Rectangle(xBase,
                0, m_Button_Collapse.ImageNormal.Width, m_Button_Collapse.ImageNormal.Height);
            xBase += m_Button_Collapse.ImageNormal.Width + 3;

            // Maximize
            m_Button_FullScreen.Bounds = new Rectangle(xBase,
                0, m_Button_FullScreen.ImageNormal.Width, m_Button_FullScreen.ImageNormal.Height);
            xBase += m_Button_FullScreen.ImageNormal.Width + 3;

            // Close
            m_Button_Close.Bounds = new Rectangle(xBase,
                0, m_Button_Close.ImageNormal.Width, m_Button_Close.ImageNormal.Height);
        }


        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal and only if one was created;
            // base disposal runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
