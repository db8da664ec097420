/*
 * Builds the new-account form as a two-column table of resource-labelled entries and check boxes,
 * then binds each one to a property of an OnlineAccountNew. InitializeComponent creates the
 * resource manager and the table first, because AddRow and AddCheckRow place each control in the
 * next free row and take its text from those resources. SetDataSource replaces all bindings and
 * points the error provider at the account.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// The entries for a new online account, bound to an OnlineAccountNew.
    /// </summary>
    public class CreateAccountControl : UserControl
    {
        private ComponentResourceManager m_resources;
        private ErrorProvider m_errorProvider;
        private TableLayoutPanel m_layout;
        private TextBox m_userNameFld;
        private TextBox m_userNameConfirmFld;
        private TextBox m_passwordFld;
        private TextBox m_passwordConfirmFld;
        private TextBox m_firstNameFld;
        private TextBox m_lastNameFld;
        private ComboBox m_cultureFld;
        private TextBox m_secretQuestionFld;
        private TextBox m_secretAnswerFld;
        private CheckBox m_termsOptInFld;
        private CheckBox m_contactOptInFld;
        private CheckBox m_productOptInFld;
        private Label m_progressLbl;
        private Label m_errorLbl;

        public CreateAccountControl()
        {
            InitializeComponent();
        }

        public void SetDataSource(OnlineAccountNew dataSource)
        {
            // Starts from no bindings, so calling this again for another account does not bind the
            // same control property twice, which Windows Forms rejects.
            ControlHelpers.ClearDataBindings(this);

            ControlHelpers.CreateBinding(m_userNameFld, "Text", dataSource, "UserName");
            ControlHelpers.CreateBinding(m_userNameConfirmFld, "Text", dataSource, "UserNameConfirm");
            ControlHelpers.CreateBinding(m_passwordFld, "Text", dataSource, "Password");
            ControlHelpers.CreateBinding(m_passwordConfirmFld, "Text", dataSource, "PasswordConfirm");
            ControlHelpers.CreateBinding(m_firstNameFld, "Text", dataSource, "FirstName");
            ControlHelpers.CreateBinding(m_lastNameFld, "Text", dataSource, "LastName");
            // The display and value members are set before the list is attached, so the box shows
            // each culture's NativeName while SelectedValue carries its Name.
            m_cultureFld.DisplayMember = "NativeName";
            m_cultureFld.ValueMember = "Name";
            m_cultureFld.DataSource = dataSource.UICultures;
            // OnPropertyChanged pushes a new culture to the account as soon as the selection
            // changes, rather than when the box is validated.
            ControlHelpers.CreateBinding(m_cultureFld, "SelectedValue", dataSource, "OnlineCultureName", DataSourceUpdateMode.OnPropertyChanged);
            ControlHelpers.CreateBinding(m_secretQuestionFld, "Text", dataSource, "SecretQuestion");
            ControlHelpers.CreateBinding(m_secretAnswerFld, "Text", dataSource, "SecretAnswer");
            ControlHelpers.CreateBinding(m_termsOptInFld, "Checked", dataSource, "TermsOptIn");
            ControlHelpers.CreateBinding(m_contactOptInFld, "Checked", dataSource, "ContactOptIn");
            ControlHelpers.CreateBinding(m_productOptInFld, "Checked", dataSource, "ProductOptIn");
            ControlHelpers.CreateBinding(m_progressLbl, "Text", dataSource, "ProgressMessage");
            ControlHelpers.CreateBinding(m_errorLbl, "Text", dataSource, "ErrorMessage");
            // The error line is visible only while the account has an error message.
            ControlHelpers.CreateBinding(m_errorLbl, "Visible", dataSource, "HasErrorMessage");
            // The error provider asks the account for each bound field's validation error.
            m_errorProvider.DataSource = dataSource;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlHelpers.ClearDataBindings(this);
                // The error provider is not added to any components container, so it is disposed
                // here.
                m_errorProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds a labelled entry as the next row; the label's text comes from the resources.
        /// </summary>
        private T AddRow<T>(T control, string name) where T : Control
        {
            // The label's resource key is the control name plus Lbl, so m_userNameFld takes its
            // caption from m_userNameFldLbl.
            var label = new Label { AutoSize = true, Name = name + "Lbl" };
            m_resources.ApplyResources(label, label.Name);
            control.Name = name;
            control.Dock = DockStyle.Fill;
            // RowCount serves as the next free row: the first call fills row 0 and leaves RowCount
            // at 1, so rows appear in call order.
            m_layout.Controls.Add(label, 0, m_layout.RowCount);
            m_layout.Controls.Add(control, 1, m_layout.RowCount);
            m_layout.RowCount++;
            return control;
        }

        private T AddCheckRow<T>(T control, string name) where T : Control
        {
            // Here the control carries its own text, with its own name as the resource key, and it
            // sits in the right column only.
            m_resources.ApplyResources(control, name);
            control.Name = name;
            m_layout.Controls.Add(control, 1, m_layout.RowCount);
            m_layout.RowCount++;
            return control;
        }

        /// <summary>
        /// The resource manager and the table must exist before the first AddRow, and the order of
        /// the row calls is the order shown on screen.
        /// </summary>
        private void InitializeComponent()
        {
            m_resources = new ComponentResourceManager(typeof(CreateAccountControl));
            this.m_errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink, ContainerControl = this };
            this.m_layout = new TableLayoutPanel();
            this.m_layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_layout
            // 
            this.m_layout.AutoScroll = true;
            this.m_layout.ColumnCount = 2;
            this.m_layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.m_layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_layout.Dock = DockStyle.Fill;
            this.m_layout.Name = "m_layout";
            this.m_userNameFld = AddRow(new TextBox(), "m_userNameFld");
            this.m_userNameConfirmFld = AddRow(new TextBox(), "m_userNameConfirmFld");
            this.m_passwordFld = AddRow(new TextBox { UseSystemPasswordChar = true }, "m_passwordFld");
            this.m_passwordConfirmFld = AddRow(new TextBox { UseSystemPasswordChar = true }, "m_passwordConfirmFld");
            this.m_firstNameFld = AddRow(new TextBox(), "m_firstNameFld");
            this.m_lastNameFld = AddRow(new TextBox(), "m_lastNameFld");
            this.m_cultureFld = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "m_cultureFld");
            this.m_secretQuestionFld = AddRow(new TextBox(), "m_secretQuestionFld");
            this.m_secretAnswerFld = AddRow(new TextBox(), "m_secretAnswerFld");
            this.m_termsOptInFld = AddCheckRow(new CheckBox { AutoSize = true }, "m_termsOptInFld");
            this.m_contactOptInFld = AddCheckRow(new CheckBox { AutoSize = true }, "m_contactOptInFld");
            this.m_productOptInFld = AddCheckRow(new CheckBox { AutoSize = true }, "m_productOptInFld");
            this.m_progressLbl = AddCheckRow(new Label { AutoSize = true }, "m_progressLbl");
            this.m_errorLbl = AddCheckRow(new Label { AutoSize = true, ForeColor = Color.Red }, "m_errorLbl");
            // 
            // CreateAccountControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.m_layout);
            this.Name = "CreateAccountControl";
            this.m_layout.ResumeLayout(false);
            this.m_layout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
