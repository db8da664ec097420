/*
 * Builds a fixed-size dialog in code: a wrapping description, a prompt label above a single-line
 * text box, and OK and Cancel buttons. The caller sets Caption, Description and Label, shows it
 * with ShowDialog, and reads Result once it returns. The properties read and write the controls'
 * text directly, so they work before and after the form is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// Asks for one line of text under a description. Result holds the text typed.
    /// </summary>
    public class TaskPrompt : Form
    {
        private Label m_Label_Description;
        private Label m_Label_Entry;
        private TextBox m_TextBox_Entry;

        public TaskPrompt()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Every control sits at a fixed pixel position in this 360 by 150 area, so changing
            // the size means moving the buttons at y 120 as well.
            ClientSize = new Size(360, 150);

            m_Label_Description = new Label();
            m_Label_Description.Location = new Point(12, 12);
            m_Label_Description.Size = new Size(336, 60);

            m_Label_Entry = new Label();
            m_Label_Entry.AutoSize = true;
            m_Label_Entry.Location = new Point(12, 76);

            m_TextBox_Entry = new TextBox();
            m_TextBox_Entry.Location = new Point(12, 94);
            m_TextBox_Entry.Width = 336;

            Button okButton = new Button();
            okButton.Location = new Point(192, 120);
            okButton.Text = Properties.Resources.OK;
            // A button with a DialogResult closes the modal form with that result, with no click
            // handler.
            okButton.DialogResult = DialogResult.OK;

            Button cancelButton = new Button();
            cancelButton.Location = new Point(273, 120);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { m_Label_Description, m_Label_Entry, m_TextBox_Entry, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Description
        {
            get { return m_Label_Description.Text; }
            set { m_Label_Description.Text = value; }
        }

        public string Label
        {
            get { return m_Label_Entry.Text; }
            set { m_Label_Entry.Text = value; }
        }

        /// <summary>
        /// Holds the typed text whichever button closed the form, so callers check the dialog
        /// result first.
        /// </summary>
        public string Result
        {
            get { return m_TextBox_Entry.Text; }
        }
    }
}
