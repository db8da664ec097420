/*
 * Shows a borderless black form covering the screen that holds the main form, and closes it on
 * Return, Escape, Space or F11, whether the key goes to a child control or to the form itself. On
 * closing, the main form is brought back to the front, or shown if it is hidden.
 */
using System.Windows.Forms;

namespace SyriRen.Werks.ImageWindows
{
    #region Class FullScreenWindowsContainerForm

    /// <summary>
    ///   A plain <see cref="Form" /> host for one or more image windows.
    /// </summary>
    public class FullScreenWindowsContainerForm : Form
    {
        /// <summary>
        /// Set only by the one-argument constructor and cleared in OnFormClosed, so the main form
        /// is restored at most once, and never when the parameterless constructor was used.
        /// </summary>
        private Form m_mainForm;

        #region Construction

        /// <summary>
        ///   Construct a new, empty, <see cref="FullScreenWindowsContainerForm" />.
        /// </summary>
        public FullScreenWindowsContainerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        ///   Construct a new, empty, <see cref="FullScreenWindowsContainerForm" />.
        /// </summary>
        /// <param name="mainForm">The main form, restored when this form closes.</param>
        public FullScreenWindowsContainerForm(Form mainForm) : this()
        {
            m_mainForm = mainForm;
            Icon = m_mainForm.Icon;
            // InitializeComponent has already run through this(), so the manual start position and
            // missing border let these bounds cover exactly the monitor showing the main form.
            Bounds = Screen.FromControl(mainForm).Bounds;
        }

        #endregion

        #region Application controls

        /// <summary>
        /// Child controls' key messages pass through here first. For message code 256, the low 16
        /// bits of WParam give the key, and returning true after Close stops the child from
        /// handling it too.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (m.Msg == 256)
            {
                var key = (Keys) ((int) m.WParam & 0xffff);
                switch (key)
                {
                    case Keys.Return:
                    case Keys.Escape:
                    case Keys.Space:
                    case Keys.F11:
                        Close();
                        return true;
                }
            }
            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Handles the same keys when the form itself has focus, because those messages do not pass
        /// through ProcessKeyPreview.
        /// </summary>
        private void VideoWindowContainerForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                case Keys.Escape:
                case Keys.Space:
                case Keys.F11:
                    Close();
                    break;
            }
        }

        /// <summary>
        ///   Restore the main form before we exit.
        /// </summary>
        /// <param name="e">The <see cref="FormClosedEventArgs" /> instance containing the event data.</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            if (m_mainForm != null)
            {
                // A visible main form is only raised and given focus; a hidden one is shown
                // instead.
                if (m_mainForm.Visible)
                {
                    m_mainForm.BringToFront();
                    m_mainForm.Activate();
                }
                else
                {
                    m_mainForm.Show();
                }
                m_mainForm = null;
            }
        }

        #endregion

        #region Form Designer generated code

        /// <summary>
        ///   Initialize component form for the Windows Forms Designer.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // FullScreenWindowsContainerForm
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = System.Drawing.Color.Black;
            ClientSize = new System.Drawing.Size(640, 480);
            ControlBox = false;
            ForeColor = System.Drawing.Color.White;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "VideoWindowContainerForm";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            Text = Properties.Resources.ApplicationName;
            KeyDown += VideoWindowContainerForm_KeyDown;
            ResumeLayout(false);
        }

        #endregion
    }

    #endregion
}
