using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
	partial class RepeaterEx
	{
		private IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( RepeaterEx ) );
			this.m_itemsPanel = new FlowLayoutPanel();
			this.m_addBtn = new LinkLabel();
			this.SuspendLayout();
			// 
			// m_itemsPanel
			// 
			resources.ApplyResources( this.m_itemsPanel, "m_itemsPanel" );
			this.m_itemsPanel.Name = "m_itemsPanel";
			// 
			// m_addBtn
			// 
			this.m_addBtn.ActiveLinkColor = Color.FromArgb( 0, 190, 190 );
			resources.ApplyResources( this.m_addBtn, "m_addBtn" );
			this.m_addBtn.LinkColor = Color.FromArgb( 0, 190, 190 );
			this.m_addBtn.Name = "m_addBtn";
			this.m_addBtn.TabStop = true;
			// 
			// RepeaterEx
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this.m_addBtn );
			this.Controls.Add( this.m_itemsPanel );
			this.Name = "Repeater";
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion // Component Designer generated code

		private FlowLayoutPanel m_itemsPanel;
		private LinkLabel       m_addBtn;
	}
}
