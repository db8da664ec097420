namespace SyriRen.Werks.Settings.Pages
{
    partial class EditAccountConfirmation
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAccountConfirmation));
            this.m_Picture_MessageBox = new System.Windows.Forms.PictureBox();
            this.m_userAccountlabel = new System.Windows.Forms.Label();
            this.detailLabel = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnEditAccount = new System.Windows.Forms.Button();
            this.m_onlinePasswordFld = new System.Windows.Forms.TextBox();
            this.m_passwordErrorInfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture_MessageBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_Picture_MessageBox
            // 
            this.m_Picture_MessageBox.Image = global::SyriRen.Werks.Properties.Resources.LogoDark;
            resources.ApplyResources(this.m_Picture_MessageBox, "m_Picture_MessageBox");
            this.m_Picture_MessageBox.Name = "m_Picture_MessageBox";
            this.m_Picture_MessageBox.TabStop = false;
            // 
            // m_userAccountlabel
            // 
            resources.ApplyResources(this.m_userAccountlabel, "m_userAccountlabel");
            this.m_userAccountlabel.Name = "m_userAccountlabel";
            // 
            // detailLabel
            // 
            this.detailLabel.AllowDrop = true;
            resources.ApplyResources(this.detailLabel, "detailLabel");
            this.detailLabel.Name = "detailLabel";
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnEditAccount
            // 
            resources.ApplyResources(this.btnEditAccount, "btnEditAccount");
            this.btnEditAccount.Name = "btnEditAccount";
            this.btnEditAccount.UseVisualStyleBackColor = true;
            this.btnEditAccount.Click += new System.EventHandler(this.OnEditAccountClicked);
            // 
            // m_onlinePasswordFld
            // 
            resources.ApplyResources(this.m_onlinePasswordFld, "m_onlinePasswordFld");
            this.m_onlinePasswordFld.Name = "m_onlinePasswordFld";
            this.m_onlinePasswordFld.UseSystemPasswordChar = true;
            // 
            // m_passwordErrorInfo
            // 
            resources.ApplyResources(this.m_passwordErrorInfo, "m_passwordErrorInfo");
            this.m_passwordErrorInfo.ForeColor = System.Drawing.Color.Red;
            this.m_passwordErrorInfo.Name = "m_passwordErrorInfo";
            // 
            // EditAccountConfirmation
            // 
            this.AcceptButton = this.btnEditAccount;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_passwordErrorInfo);
            this.Controls.Add(this.m_onlinePasswordFld);
            this.Controls.Add(this.btnEditAccount);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.detailLabel);
            this.Controls.Add(this.m_userAccountlabel);
            this.Controls.Add(this.m_Picture_MessageBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditAccountConfirmation";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture_MessageBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox m_Picture_MessageBox;
        private System.Windows.Forms.Label m_userAccountlabel;
        private System.Windows.Forms.Label detailLabel;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnEditAccount;
        private System.Windows.Forms.TextBox m_onlinePasswordFld;
        private System.Windows.Forms.Label m_passwordErrorInfo;
    }
}
