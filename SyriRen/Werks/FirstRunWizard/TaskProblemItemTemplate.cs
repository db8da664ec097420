/*
 * Renders one system-check problem as a fixed-size row: a warning icon docked on the left, a bold
 * title across the top and the subtitle filling the rest, both labels cutting long text with an
 * ellipsis.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A system check problem row: its title and subtitle, with the help text as a tooltip.
    /// </summary>
    public class TaskProblemItemTemplate : RepeaterItemTemplate
    {
        private IContainer components;
        private ToolTip m_toolTip;
        private PictureBox m_warningImg;
        private Label m_titleLbl;
        private Label m_subtitleLbl;

        public TaskProblemItemTemplate()
        {
            InitializeComponent();
        }

        protected override void DataBind()
        {
            base.DataBind();

            // The cast throws when the bound item is not a TaskProblem.
            var problem = (TaskProblem)Model;
            m_titleLbl.Text = problem.Title;
            m_subtitleLbl.Text = problem.Subtitle;
            m_toolTip.SetToolTip(m_titleLbl, problem.Help);
            m_toolTip.SetToolTip(m_subtitleLbl, problem.Help);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the tooltip created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking is applied from the last added control back, so the icon takes the left edge
        /// first, then the title the top of what remains, and the subtitle fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.m_toolTip = new ToolTip(this.components);
            this.m_warningImg = new PictureBox();
            this.m_titleLbl = new Label();
            this.m_subtitleLbl = new Label();
            ((ISupportInitialize)(this.m_warningImg)).BeginInit();
            this.SuspendLayout();
            // 
            // m_toolTip
            // 
            this.m_toolTip.IsBalloon = true;
            // 
            // m_warningImg
            // 
            this.m_warningImg.Dock = DockStyle.Left;
            this.m_warningImg.Image = Properties.Resources.WarningHS;
            this.m_warningImg.SizeMode = PictureBoxSizeMode.CenterImage;
            this.m_warningImg.Width = 24;
            this.m_warningImg.TabStop = false;
            // 
            // m_titleLbl
            // 
            this.m_titleLbl.Dock = DockStyle.Top;
            this.m_titleLbl.Font = new Font(this.Font, FontStyle.Bold);
            this.m_titleLbl.AutoEllipsis = true;
            // 
            // m_subtitleLbl
            // 
            this.m_subtitleLbl.Dock = DockStyle.Fill;
            this.m_subtitleLbl.AutoEllipsis = true;
            // 
            // TaskProblemItemTemplate
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.m_subtitleLbl);
            this.Controls.Add(this.m_titleLbl);
            this.Controls.Add(this.m_warningImg);
            this.Name = "TaskProblemItemTemplate";
            this.Size = new Size(400, 44);
            ((ISupportInitialize)(this.m_warningImg)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
