namespace SyriRen.Werks.Controls
{
    partial class AccordionSectionControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Panel = new System.Windows.Forms.FlowLayoutPanel();
            this.Expander = new SyriRen.Werks.Controls.PanelExpander();
            this.m_panelContainer = new System.Windows.Forms.Panel();
            this.m_panelContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // Panel
            // 
            this.Panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel.AutoSize = true;
            this.Panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Panel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.Panel.Location = new System.Drawing.Point(40, 21);
            this.Panel.Margin = new System.Windows.Forms.Padding(0);
            this.Panel.Name = "Panel";
            this.Panel.Size = new System.Drawing.Size(0, 0);
            this.Panel.TabIndex = 2;
            // 
            // Expander
            // 
            this.Expander.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Expander.Border = true;
            this.Expander.CollapsedImage = global::SyriRen.Werks.Properties.Resources.Expander_Collapsed;
            this.Expander.Expanded = false;
            this.Expander.ExpandedImage = global::SyriRen.Werks.Properties.Resources.Expander_Expanded;
            this.Expander.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Expander.Location = new System.Drawing.Point(3, 3);
            this.Expander.Name = "Expander";
            this.Expander.Panel = this.m_panelContainer;
            this.Expander.RadioStyle = true;
            this.Expander.Size = new System.Drawing.Size(179, 30);
            this.Expander.TabIndex = 1;
            // 
            // m_panelContainer
            // 
            this.m_panelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_panelContainer.AutoScroll = true;
            this.m_panelContainer.Controls.Add(this.Panel);
            this.m_panelContainer.Location = new System.Drawing.Point(0, 31);
            this.m_panelContainer.Margin = new System.Windows.Forms.Padding(0);
            this.m_panelContainer.Name = "m_panelContainer";
            this.m_panelContainer.Size = new System.Drawing.Size(186, 119);
            this.m_panelContainer.TabIndex = 3;
            // 
            // AccordionSectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_panelContainer);
            this.Controls.Add(this.Expander);
            this.Name = "AccordionSectionControl";
            this.Size = new System.Drawing.Size(186, 150);
            this.m_panelContainer.ResumeLayout(false);
            this.m_panelContainer.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        protected System.Windows.Forms.FlowLayoutPanel Panel;
        internal PanelExpander Expander;
        private System.Windows.Forms.Panel m_panelContainer;
    }
}
