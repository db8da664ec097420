/*
 * Shows a diagnostics summary as a tree drawn in a flat list view. Each named element of the
 * summary XML document becomes a row, its native indent marks its depth, and its descendants sit
 * directly below it. On load the form connects to the summary, subscribes to its category and
 * status events and fills the list. The events then add, remove or restyle rows on the UI thread,
 * finding rows through a map from XML node to row. Closing unsubscribes and disconnects and, when
 * connected, undoes the global flags set on load. Send stays disabled until the bandwidth test
 * reports completion or a one-shot timer based on the camera count fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using SyriRen.Controls;
using SyriRen.Interop;

namespace SyriRen.Werks.Diagnostics
{
    public class DiagnosticsSummaryForm : System.Windows.Forms.Form
    {
        protected const int WM_NOTIFY = 0x004E;

        /// <summary>
        /// Set by Connect on load and cleared in Closing or Dispose, so handlers and Save test it
        /// for null before use.
        /// </summary>
        private DiagnosticsSummary m_summary = null;
        /// <summary>
        /// Maps each XmlNode shown to its ListViewItem, so summary events that carry a node can
        /// find their row; entries are added on insert and dropped on removal.
        /// </summary>
        private Hashtable m_xmlNodeToListViewItem;
        
        /// <summary>
        /// True on NT platforms from version 5.1 up: for example 5.0 gives false, 5.1 and 6.0 give
        /// true.
        /// </summary>
        protected bool m_isXpOrLater = false;
        /// <summary>
        /// One bold font shared by every top-level name cell; the form owns it and disposes it in
        /// Dispose.
        /// </summary>
        private System.Drawing.Font m_FontBold;

        /// <summary>
        /// Values are passed straight to SetListViewItemImage as iImage; Blank to Error follow the
        /// order of images in the loaded strip (0 to 3), while the two negative values are used for
        /// cells that should show no strip image.
        /// </summary>
        protected enum ImageIndex
        {
            NoneItem = -2,
            NoneSubItem = -1,
            Blank = 0,
            Success,
            Warning,
            Error,
        }

        #region Designer Variables

        private System.Windows.Forms.ListView m_ListView_Summary;
        private System.Windows.Forms.ColumnHeader m_ColumnHeader_Name;
        private System.Windows.Forms.ColumnHeader m_ColumnHeader_Value;
        private System.Windows.Forms.Button m_Button_Send;
        private System.Windows.Forms.Button m_Button_Close;
        private System.Windows.Forms.ImageList m_ImageList;
        private System.Windows.Forms.Button m_Button_Save;
        private System.Windows.Forms.Button m_Button_Refresh;
        private System.Windows.Forms.Timer m_Timer_ClearStatus;
        private System.Windows.Forms.StatusBar m_StatusBar;
        private System.Windows.Forms.StatusBarPanel m_StatusBarPanel_Main;
        private System.Windows.Forms.TableLayoutPanel m_TableLayout_Buttons;
        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// One-shot thread-pool timer created on load that enables Send if the bandwidth-complete
        /// status never arrives; either path disposes it.
        /// </summary>
        private System.Threading.Timer m_EnableSendButtonTimer;

        /// <summary>
        /// Only builds controls, images, the bold font and the node map; nothing is read from the
        /// summary until the Load event.
        /// </summary>
        public DiagnosticsSummaryForm()
        {
            object mainForm = G.MainForm;

            InitializeComponent();
            // Checks for Windows NT version 5.1 or later by comparing the major and minor version
            // numbers.
            m_isXpOrLater = (Environment.OSVersion.Platform == PlatformID.Win32NT
                && (Environment.OSVersion.Version.Major > 5
                    || (Environment.OSVersion.Version.Major == 5
                        && Environment.OSVersion.Version.Minor >= 1)));
            
            this.Icon = MyBitmaps.CommandCenterIcon;

            // Load the bitmap to get its transparent color.
            Bitmap bmpImagesStrip = (Bitmap)ResourceLoader.Current.TryLoadLocalizedBitmapResource(
                "SyriRen.Werks.Images.DiagnosticsSummaryImageList.bmp");

            // Load the images.
            this.m_ImageList.Images.AddStrip(bmpImagesStrip);
            
            // Set the image list transparent color.
            this.m_ImageList.TransparentColor = bmpImagesStrip.GetPixel(0, 0);
            
            // Enable images in the list view sub items.
            User32.SendMessage(m_ListView_Summary.Handle, 0x1036u,
                new IntPtr(2), new IntPtr(2));

            // Font to use for enhancing category text.
            m_FontBold = new System.Drawing.Font(m_ListView_Summary.Font, FontStyle.Bold);

            m_xmlNodeToListViewItem = new Hashtable();
        }

        /// <summary>
        /// Appends rows for the whole current-UI-culture document, starting at indent 0;
        /// BeginUpdate/EndUpdate keep the control from repainting during the recursive inserts.
        /// </summary>
        protected void
        UpdateValues()
        {
            XmlDocument doc = m_summary.SummaryDocument(System.Threading.Thread.CurrentThread.CurrentUICulture);

            this.m_ListView_Summary.BeginUpdate();

            this.AddChildCategories(doc.DocumentElement, 0);

            this.m_ListView_Summary.EndUpdate();
        }

        /// <summary>
        /// Only element children become categories, so text and comment nodes are skipped; a null
        /// parent adds nothing.
        /// </summary>
        protected void
        AddChildCategories(XmlNode parentNode, int indent)
        {
            if (parentNode != null)
            {
                foreach (XmlNode childNode in parentNode.ChildNodes)
                {
                    if (childNode.NodeType == XmlNodeType.Element)
                    {
                        AddCategory(childNode, indent);
                    }
                }
            }
        }

        /// <summary>
        /// Appends after the last row, so callers must pass nodes in document order to keep
        /// children below their parents.
        /// </summary>
        protected ListViewItem
        AddCategory(XmlNode newNode, int indent)
        {
            // Insert in last position.
            return this.InsertCategory(this.m_ListView_Summary.Items.Count, newNode, indent);
        }

        /// <summary>
        /// Places the new row after the parent's existing descendants, one indent deeper, so
        /// siblings keep their arrival order.
        /// </summary>
        protected ListViewItem
        AddCategory(ListViewItem parentItem, XmlNode newNode)
        {
            if (null == parentItem || null == newNode)
            {
                return null;
            }

            int parentIndent = GetListViewItemIndent(parentItem.Index);
            int insertIndex = parentItem.Index + 1;
            int childIndent = GetListViewItemIndent(insertIndex);

            // Skips rows indented deeper than the parent; the index past the end returns -1 and
            // stops the loop. Example: parent at index 2 with indent 0, rows 3 and 4 at indent 1,
            // and row 5 at indent 0 give an insert index of 5 with indent 1.
            while (childIndent >= 0 && childIndent > parentIndent)
            {
                ++insertIndex;
                childIndent = GetListViewItemIndent(insertIndex);
            }

            return InsertCategory(insertIndex, newNode, parentIndent + 1);
        }

        protected void
        InsertChildCategories(ListViewItem parentItem, XmlNode parentNode)
        {
            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    AddCategory(parentItem, childNode);
                }
            }
        }

        /// <summary>
        /// Returns null and skips the whole subtree when the node has no "name" attribute;
        /// otherwise it inserts the row and then its named descendants depth-first.
        /// </summary>
        protected ListViewItem InsertCategory(
            int newItemIndex,
            XmlNode newNode,
            int indent)
        {
            if (null == newNode)
            {
                return null;
            }

            ListViewItem newItem = null;
            XmlAttribute nameAttribute = newNode.Attributes["name"];
            if (nameAttribute != null)
            {
                ListViewItem categoryItem =
                    new ListViewItem(nameAttribute.Value);

                // Needed so the bold name font and the per-result value colours apply to single
                // cells rather than the whole row.
                categoryItem.UseItemStyleForSubItems = false;

                if (0 == indent)
                {
                    categoryItem.SubItems[0].Font = m_FontBold;
                }
                
                categoryItem.Tag = newNode;
                
                // Registered before UpdateValue and the child inserts, so events for this node can
                // find it at once.
                m_xmlNodeToListViewItem[newNode] = categoryItem;

                // Creates the value cell so SubItems[1] exists when UpdateValue fills it.
                categoryItem.SubItems.Add(string.Empty);

                newItem = this.m_ListView_Summary.Items.Insert(newItemIndex, categoryItem);
                
                // Indent and image are set through native messages by row index, so this must
                // happen after the item is in the control.
                this.SetListViewItemIndent(newItem.Index, indent);
                this.SetListViewItemImage(newItem.Index, 0,
                    (int)ImageIndex.NoneItem);

                UpdateValue(categoryItem);
            }
            
            // Add children.
            if (newItem != null)
            {
                // Each child goes through AddCategory(parent, node), which finds the end of this
                // row's subtree again, so grandchildren end up beneath their own parent.
                InsertChildCategories(newItem, newNode);
            }

            return newItem;
        }

        /// <summary>
        /// Removes the row and every following row indented deeper than it, that is its whole
        /// subtree, and drops each from the node map.
        /// </summary>
        protected void
        RemoveCategory(ListViewItem category)
        {
            XmlNode newNode = category.Tag as XmlNode;

            if (null == newNode)
            {
                return;
            }

            // The indent must be read before RemoveAt, because afterwards the index points to the
            // next row.
            int parentIndent = GetListViewItemIndent(category.Index);
            int itemIndex = category.Index;

            this.m_ListView_Summary.Items.RemoveAt(itemIndex);

            m_xmlNodeToListViewItem.Remove(newNode);

            int childIndent = GetListViewItemIndent(itemIndex);

            // After each RemoveAt the next row shifts into itemIndex, so the index stays fixed.
            // Example: removing indent 0 at index 4 with rows 5 and 6 at indent 1 removes all
            // three and stops at the next row with indent 0 or at the end.
            while (itemIndex >= 0 && itemIndex < m_ListView_Summary.Items.Count
                 && childIndent != -1 && childIndent > parentIndent)
            {
                ListViewItem childItem = m_ListView_Summary.Items[itemIndex];
                if (childItem != null)
                {
                    XmlNode childNode = childItem.Tag as XmlNode;

                    this.m_ListView_Summary.Items.RemoveAt(itemIndex);

                    if (childNode != null)
                    {
                        m_xmlNodeToListViewItem.Remove(childNode);
                    }
                }

                childIndent = GetListViewItemIndent(itemIndex);
            }
        }

        /// <summary>
        /// Redraws a row's value cell from its node's "value" and "result" attributes: the text,
        /// the colour and the status icon.
        /// </summary>
        protected void
        UpdateValue(ListViewItem category)
        {
            XmlNode newNode = category.Tag as XmlNode;

            if (null == newNode)
            {
                return;
            }

            XmlAttributeCollection attributes = newNode.Attributes;

            // Set the image in subitem one to none.
            SetListViewItemImage(category.Index, 1,
                (int)ImageIndex.NoneSubItem);

            // Update the value string.
            ListViewItem.ListViewSubItem valuesubitem = category.SubItems[1];

            // Without a "value" attribute the cell keeps its previous text.
            XmlAttribute valueAttribute = attributes["value"];
            if (valueAttribute != null)
            {
                valuesubitem.Text = valueAttribute.Value;
            }

            // Update the result image and text color.
            XmlAttribute resultAttribute = attributes["result"];
            // A missing result means plain text, and the subitem image stays cleared.
            if (resultAttribute == null)
            {
                valuesubitem.ForeColor = System.Drawing.SystemColors.ControlText;
                return;
            }

            // Set the result.
            DiagnosticsSummary.ResultType resultType = DiagnosticsSummary.ResultType.Information;
            // Parsing ignores case; an unknown or malformed result leaves Information, which falls
            // into the default case below.
            try
            {
                resultType = (DiagnosticsSummary.ResultType)Enum.Parse(
                    typeof(DiagnosticsSummary.ResultType), resultAttribute.Value, true);
            }
            catch (Exception)
            {
            }

            DiagnosticsSummary.ResultType result =
                (DiagnosticsSummary.ResultType)resultType;

            switch (result)
            {
                case DiagnosticsSummary.ResultType.Success:
                    valuesubitem.ForeColor = System.Drawing.Color.DarkGreen;
                    SetListViewItemImage(category.Index, 1, (int)ImageIndex.Success);
                    break;
                case DiagnosticsSummary.ResultType.Error:
                    valuesubitem.ForeColor = System.Drawing.Color.DarkRed;
                    SetListViewItemImage(category.Index, 1, (int)ImageIndex.Error);
                    break;
                case DiagnosticsSummary.ResultType.Warning:
                    valuesubitem.ForeColor = System.Drawing.Color.DarkOrange;
                    SetListViewItemImage(category.Index, 1, (int)ImageIndex.Warning);
                    break;
                // Pending and Disabled show no icon, and Pending puts the "updating" text into a
                // cell that would otherwise be blank.
                case DiagnosticsSummary.ResultType.Pending:
                    if (valuesubitem.Text == null || valuesubitem.Text.Length < 1)
                    {
                        valuesubitem.Text =
                            DiagnosticsResources.DiagnosticsSummary_ItemResultPending_Updating;
                    }
                    valuesubitem.ForeColor = System.Drawing.SystemColors.GrayText;
                    break;
                case DiagnosticsSummary.ResultType.Disabled:
                    valuesubitem.ForeColor = System.Drawing.SystemColors.GrayText;
                    break;
                default:
                    valuesubitem.ForeColor = System.Drawing.SystemColors.ControlText;
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Unsubscribes here in case the form is disposed without Closing having run; Closing
            // sets m_summary to null, so the handlers are never removed twice. Removing a new
            // delegate works because delegates compare by target and method.
            if( disposing )
            {
                if (m_summary != null)
                {
                    this.m_summary.CategoryChanged -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryChanged);
                    this.m_summary.CategoryAdded -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryAdded);
                    this.m_summary.CategoryRemoved -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryRemoved);
                    this.m_summary.StatusChanged -= new EventHandler<StatusChangedEventArgs>(SummaryDocument_StatusChanged);

                    m_summary = null;
                }

                if (components != null) 
                {
                    components.Dispose();
                }

                if (m_FontBold != null)
                {
                    m_FontBold.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Reads a row's native indent; it returns -1 for an index out of range or a failed
        /// message, which the tree-walking loops treat as the end of a subtree.
        /// </summary>
        private int GetListViewItemIndent(int index)
        {
            if (index < 0 || index >= m_ListView_Summary.Items.Count)
            {
                return -1;
            }

            User32.LVITEM lvitem = new User32.LVITEM();
            lvitem.iItem = index;
            lvitem.mask = (uint)ListViewItemMask.LVIF_INDENT;

            bool success = User32.SendListViewItemMessage(m_ListView_Summary.Handle,
                (uint)ListViewMessages.LVM_GETITEM, IntPtr.Zero, ref lvitem);

            if (!success)
            {
                return -1;
            }

            return lvitem.iIndent;
        }

        /// <summary>
        /// Returns false without sending anything when the index is out of range.
        /// </summary>
        private bool SetListViewItemIndent(int index, int indent)
        {
            if (index < 0 || index >= m_ListView_Summary.Items.Count)
            {
                return false;
            }

            User32.LVITEM lvitem = new User32.LVITEM();
            lvitem.iItem = index;
            lvitem.iIndent = indent;
            lvitem.mask = (uint)ListViewItemMask.LVIF_INDENT;

            return User32.SendListViewItemMessage(m_ListView_Summary.Handle,
                (uint)ListViewMessages.LVM_SETITEM, IntPtr.Zero, ref lvitem);
        }

        /// <summary>
        /// Has no range check; the result of the native call is returned to the caller unchanged.
        /// </summary>
        private bool SetListViewItemImage(int itemIndex, int subItemIndex, int imageIndex)
        {
            User32.LVITEM lvitem = new User32.LVITEM();
            lvitem.iItem = itemIndex;
            lvitem.iSubItem = subItemIndex;
            lvitem.mask = (uint)ListViewItemMask.LVIF_IMAGE;
            lvitem.iImage = imageIndex;

            return User32.SendListViewItemMessage(m_ListView_Summary.Handle,
                (uint)ListViewMessages.LVM_SETITEM, IntPtr.Zero, ref lvitem);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsSummaryForm));
            this.m_ListView_Summary = new System.Windows.Forms.ListView();
            this.m_ColumnHeader_Name = new System.Windows.Forms.ColumnHeader();
            this.m_ColumnHeader_Value = new System.Windows.Forms.ColumnHeader();
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_Button_Send = new System.Windows.Forms.Button();
            this.m_Button_Close = new System.Windows.Forms.Button();
            this.m_Button_Save = new System.Windows.Forms.Button();
            this.m_Button_Refresh = new System.Windows.Forms.Button();
            this.m_Timer_ClearStatus = new System.Windows.Forms.Timer(this.components);
            this.m_StatusBar = new System.Windows.Forms.StatusBar();
            this.m_StatusBarPanel_Main = new System.Windows.Forms.StatusBarPanel();
            this.m_TableLayout_Buttons = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_StatusBarPanel_Main)).BeginInit();
            this.m_TableLayout_Buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ListView_Summary
            // 
            resources.ApplyResources(this.m_ListView_Summary, "m_ListView_Summary");
            this.m_ListView_Summary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																   this.m_ColumnHeader_Name,
																   this.m_ColumnHeader_Value});
            this.m_ListView_Summary.FullRowSelect = true;
            this.m_ListView_Summary.GridLines = true;
            this.m_ListView_Summary.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_ListView_Summary.HideSelection = false;
            this.m_ListView_Summary.Name = "m_ListView_Summary";
            this.m_ListView_Summary.ShowItemToolTips = true;
            this.m_ListView_Summary.SmallImageList = this.m_ImageList;
            this.m_ListView_Summary.UseCompatibleStateImageBehavior = false;
            this.m_ListView_Summary.View = System.Windows.Forms.View.Details;
            // 
            // m_ColumnHeader_Name
            // 
            resources.ApplyResources(this.m_ColumnHeader_Name, "m_ColumnHeader_Name");
            // 
            // m_ColumnHeader_Value
            // 
            resources.ApplyResources(this.m_ColumnHeader_Value, "m_ColumnHeader_Value");
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_Button_Send
            // 
            resources.ApplyResources(this.m_Button_Send, "m_Button_Send");
            this.m_Button_Send.Name = "m_Button_Send";
            this.m_Button_Send.Click += new System.EventHandler(this.m_Button_Send_Click);
            // 
            // m_Button_Close
            // 
            resources.ApplyResources(this.m_Button_Close, "m_Button_Close");
            this.m_Button_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Button_Close.Name = "m_Button_Close";
            this.m_Button_Close.Click += new System.EventHandler(this.m_Button_Close_Click);
            // 
            // m_Button_Save
            // 
            resources.ApplyResources(this.m_Button_Save, "m_Button_Save");
            this.m_Button_Save.Name = "m_Button_Save";
            this.m_Button_Save.Click += new System.EventHandler(this.m_Button_Save_Click);
            // 
            // m_Button_Refresh
            // 
            resources.ApplyResources(this.m_Button_Refresh, "m_Button_Refresh");
            this.m_Button_Refresh.Name = "m_Button_Refresh";
            this.m_Button_Refresh.Click += new System.EventHandler(this.m_Button_Refresh_Click);
            // 
            // m_Timer_ClearStatus
            // 
            this.m_Timer_ClearStatus.Tick += new System.EventHandler(this.m_Timer_ClearStatus_Tick);
            // 
            // m_StatusBar
            // 
            resources.ApplyResources(this.m_StatusBar, "m_StatusBar");
            this.m_StatusBar.Name = "m_StatusBar";
            this.m_StatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																	     this.m_StatusBarPanel_Main});
            this.m_StatusBar.ShowPanels = true;
            // 
            // m_StatusBarPanel_Main
            // 
            this.m_StatusBarPanel_Main.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.m_StatusBarPanel_Main, "m_StatusBarPanel_Main");
            // 
            // m_TableLayout_Buttons
            // 
            resources.ApplyResources(this.m_TableLayout_Buttons, "m_TableLayout_Buttons");
            this.m_TableLayout_Buttons.Controls.Add(this.m_Button_Send, 0, 0);
            this.m_TableLayout_Buttons.Controls.Add(this.m_Button_Refresh, 2, 0);
            this.m_TableLayout_Buttons.Controls.Add(this.m_Button_Save, 1, 0);
            this.m_TableLayout_Buttons.Controls.Add(this.m_Button_Close, 3, 0);
            this.m_TableLayout_Buttons.Name = "m_TableLayout_Buttons";
            // 
            // DiagnosticsSummaryForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Button_Close;
            this.Controls.Add(this.m_StatusBar);
            this.Controls.Add(this.m_ListView_Summary);
            this.Controls.Add(this.m_TableLayout_Buttons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticsSummaryForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.DiagnosticsSummaryForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DiagnosticsSummaryForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.m_StatusBarPanel_Main)).EndInit();
            this.m_TableLayout_Buttons.ResumeLayout(false);
            this.m_TableLayout_Buttons.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Field order and sizes match the header a WM_NOTIFY message carries in LParam, because
        /// GetLParam copies that memory into this struct.
        /// </summary>
        private struct NMHDR
        {
            public IntPtr hwndFrom;
            public uint idFrom;
            public uint code;
        }
    
        /// <summary>
        /// Every message, WM_NOTIFY included, is passed on to the base handler.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
        protected override void WndProc(
            ref System.Windows.Forms.Message message)
        {
            bool doBase = true;
    
            switch(message.Msg)
            {
                case WM_NOTIFY:
                    {
                        int idFrom = (int)message.WParam;
            
                        NMHDR nmhdr = (NMHDR)message.GetLParam(typeof(NMHDR));
                    }
                    break;
                default:
                    break;
            }
            
            if (doBase)
            {
                base.WndProc(ref message);
            }
        }

        /// <summary>
        /// Load order: disable Send and start its fallback timer, set the global flags, connect,
        /// subscribe, refresh the summary, build the list from it, then request the long-running
        /// values, which arrive later through the events.
        /// </summary>
        private void
        DiagnosticsSummaryForm_Load(object sender, System.EventArgs e)
        {
            using (new WaitCursor())
            {
                this.m_Button_Send.Enabled = false;

                // The due time is (detected cameras × bandwidth-test seconds × 2 + 5) multiplied
                // by C.s32_1MS_Per_Second; for example, 3 cameras and a 10-second test give 65
                // before that multiplier. A period of Infinite makes it fire only once.
                m_EnableSendButtonTimer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback_EnableSendButton), null,
                                                                     ((G.CameraMgr.u8NumCameras_Detected * (DiagnosticsSummary.DiagBandwidthtestTimeSeconds * 2)) + 5) * C.s32_1MS_Per_Second,
                                                                     System.Threading.Timeout.Infinite);
                this.m_StatusBarPanel_Main.Text = DiagnosticsResources.DiagnosticsSummaryForm_Status_Initializing;

                // These two global settings are reversed in Closing, but only when a summary was
                // connected.
                G.bIntellonStatsRunning = true;

                G.FirmwareUpdateCheck.PauseFirmwareUpdateCheck(true);

                if (m_summary == null)
                {
                    // Setup the culture sequence to use when requesting translated information.
                    // Start with the current UI culture.
                    List<System.Globalization.CultureInfo> cultures =
                        new List<System.Globalization.CultureInfo>();
                    // The current UI culture comes first and en-US is added as a fallback unless
                    // it is already current, so the list never holds en-US twice.
                    cultures.Add(System.Threading.Thread.CurrentThread.CurrentUICulture);

                    // If we are not using the en-US we add it to the end.
                    if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name != "en-US")
                    {
                        cultures.Add(new System.Globalization.CultureInfo("en-US"));
                    }

                    // Connect receives this form, and Closing passes the same form to Disconnect.
                    m_summary = DiagnosticsSummary.Connect(this, cultures);
                }

                if(m_summary!=null)
                {
                    this.m_summary.CategoryChanged += new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryChanged);
                    this.m_summary.CategoryAdded += new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryAdded);
                    this.m_summary.CategoryRemoved += new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryRemoved);
                    this.m_summary.StatusChanged += new EventHandler<StatusChangedEventArgs>(SummaryDocument_StatusChanged);

                    // The summary refreshes its values before UpdateValues reads its document into
                    // the list.
                    m_summary.UpdateValues();
                    UpdateValues();
                    m_summary.UpdateLongRunningValues();

                    if (G.MainForm != null && G.MainForm.bShowDiagnosticsTestWarning)
                    {
                        // Posted rather than called so the warning appears after Load returns and
                        // the form is on screen.
                        this.BeginInvoke(new MethodInvoker(ShowDiagnosticsTestWarning));
                    }
                }
            }
        }

        /// <summary>
        /// Re-posts itself when called off the UI thread; it clears the global flag only when the
        /// user ticks the checkbox, then brings this form back to the front.
        /// </summary>
        private void ShowDiagnosticsTestWarning()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ShowDiagnosticsTestWarning));
                return;
            }

            bool doNotShowCheckbox = false;
            CDoNotShowAgainDialog.CreateAndShowDialog(this, SystemIcons.Information, 
                DiagnosticsResources.DiagnosticsSummaryForm_MessageBoxTitle, 
                DiagnosticsResources.DiagnosticsSummaryForm_VideoDisabledTemporarilyWarning, 
                true, ref doNotShowCheckbox, true, 
                20, true, null);

            if (doNotShowCheckbox)
            {
                G.MainForm.bShowDiagnosticsTestWarning = false;
            }

            Activate();
        }

        /// <summary>
        /// Unsubscribes and clears m_summary before Disconnect, so no handler works on a summary
        /// that is being torn down; it then resumes the firmware check and clears the stats flag.
        /// </summary>
        private void
        DiagnosticsSummaryForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            using (new WaitCursor())
            {
                m_StatusBarPanel_Main.Text = DiagnosticsResources.DiagnosticsSummaryForm_Status_Closing;

                if (m_summary != null)
                {
                    this.m_summary.CategoryChanged -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryChanged);
                    this.m_summary.CategoryAdded -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryAdded);
                    this.m_summary.CategoryRemoved -= new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryRemoved);
                    this.m_summary.StatusChanged -= new EventHandler<StatusChangedEventArgs>(SummaryDocument_StatusChanged);

                    m_summary = null;

                    // Disconnect from the summary database.
                    DiagnosticsSummary.Disconnect(this);

                    G.FirmwareUpdateCheck.PauseFirmwareUpdateCheck(false);

                    G.bIntellonStatsRunning = false;
                }
        
                // Stops a pending status clear so its Tick does not fire after closing.
                if (this.m_Timer_ClearStatus.Enabled)
                {
                    m_Timer_ClearStatus.Stop();   
                }
            }
        }
        
        /// <summary>
        /// Restyles one row when its node changes; calls from other threads are re-posted to the UI
        /// thread with the same arguments.
        /// </summary>
        private void
        SummaryDocument_CategoryChanged(object sender, CategoryChangedEventArgs e)
        {
            // If we are trying to move information from a different thread (BeginInvoke).
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryChanged),
                    sender, e);
                return;
            }

            // Only changes to the document in the UI culture are shown, because the summary keeps
            // one document per culture and the map holds nodes of just one of them.
            if (e.Category != null
                && e.Culture == SyriRenCultureManager.UICulture)
            {
                // Hashtable returns null for a missing key, so nodes without a row are ignored.
                ListViewItem item = this.m_xmlNodeToListViewItem[e.Category] as ListViewItem;

                if (item != null)
                {
                    UpdateValue(item);
                }
            }
        }

        /// <summary>
        /// Adds a row for a new node under its parent's row, or at the end at indent 0 when the
        /// parent is the document root; other parents without a row are ignored.
        /// </summary>
        private void
        SummaryDocument_CategoryAdded(object sender, CategoryChangedEventArgs e)
        {
            // If we are trying to move information from a different thread (BeginInvoke).
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryAdded),
                    sender, e);
                return;
            }

            if (e.Category != null
                && e.Parent != null)
            {

                ListViewItem item = this.m_xmlNodeToListViewItem[e.Parent] as ListViewItem;

                // The root has no row of its own, so a top-level add is recognised by comparing
                // the parent with the document element of the current UI-culture document.
                XmlDocument doc = (m_summary != null)
                    ? m_summary.SummaryDocument(System.Threading.Thread.CurrentThread.CurrentUICulture)
                    : null;
                bool isTopLevel = (doc != null && e.Parent == doc.DocumentElement);

                if (item != null || isTopLevel)
                {
                    // Start batch insert operation.
                    this.m_ListView_Summary.BeginUpdate();

                    if (isTopLevel)
                    {
                        AddCategory(e.Category, 0);
                    }
                    else
                    {
                        AddCategory(item, e.Category);
                    }

                    // End batch insert operation.
                    this.m_ListView_Summary.EndUpdate();
                }
            }
        }

        /// <summary>
        /// RemoveCategory also removes the node's descendant rows, so one event clears a whole
        /// subtree.
        /// </summary>
        private void
        SummaryDocument_CategoryRemoved(object sender, CategoryChangedEventArgs e)
        {
            // If we are trying to move information from a different thread (BeginInvoke).
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<CategoryChangedEventArgs>(SummaryDocument_CategoryRemoved),
                    sender, e);
                return;
            }

            if (e.Category != null)
            {
                ListViewItem item = this.m_xmlNodeToListViewItem[e.Category] as ListViewItem;

                if (item != null)
                {
                    RemoveCategory(item);
                }
            }
        }

        /// <summary>
        /// Shows the status text and, when the text equals the bandwidth-complete resource string,
        /// enables Send and disposes the fallback timer.
        /// </summary>
        private void
        SummaryDocument_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            this.m_StatusBarPanel_Main.Text = e.Status;

            if (e.Status == DiagnosticsResources.DiagnosticsSummary_BandwidthTest_Status_Complete)
            {
                this.m_Button_Send.Enabled = true;
                this.m_EnableSendButtonTimer.Dispose();
            }

            // A timeout of -1 keeps the text; any other value restarts the clear timer, since
            // stopping before setting Interval starts the countdown from zero.
            if (e.StatusTimeoutMilliseconds != -1)
            {
                if (this.m_Timer_ClearStatus.Enabled)
                {
                    this.m_Timer_ClearStatus.Stop();
                }

                this.m_Timer_ClearStatus.Interval = e.StatusTimeoutMilliseconds;
                this.m_Timer_ClearStatus.Start();
            }
        }

        private void
        m_Button_Send_Click(object sender, System.EventArgs e)
        {
            using (SendDiagnosticsDialog dlg = new SendDiagnosticsDialog())
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Saves the summary document in the current UI culture to a chosen .xml file, with the
        /// Desktop as the starting folder.
        /// </summary>
        private void
        m_Button_Save_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            if (saveFileDlg != null)
            {
                // Prepare save file dialog.
                saveFileDlg.FileName = DiagnosticsSummary.DefaultFileName;
                saveFileDlg.InitialDirectory
                    = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                saveFileDlg.AddExtension = true;
                saveFileDlg.DefaultExt = ".xml";
                // The filter is built with the invariant culture as "<description>|*.xml", so the
                // description can vary by language but the pattern does not.
                saveFileDlg.Filter = String.Format(CultureInfo.InvariantCulture,
                    "{0}|*.xml",
                    DiagnosticsResources.DiagnosticSummary_FileFilterDescription_XMLFiles);
                saveFileDlg.FilterIndex = 0;
                saveFileDlg.CheckFileExists = false;
                saveFileDlg.OverwritePrompt = true;

                // Show the dialog.
                DialogResult result = saveFileDlg.ShowDialog(this);
                // Nothing is written if the user cancels or the summary has already been
                // disconnected.
                if (result == DialogResult.OK && m_summary != null)
                {
                    m_summary.SaveToFile(saveFileDlg.FileName,
                        System.Threading.Thread.CurrentThread.CurrentUICulture);
                }
            }
        }

        private void
        m_Button_Close_Click(object sender, System.EventArgs e)
        {
            
        }

        private void
        m_Button_Refresh_Click(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Stopping first makes each Start in SummaryDocument_StatusChanged clear the status once.
        /// </summary>
        private void
        m_Timer_ClearStatus_Tick(object sender, System.EventArgs e)
        {
            m_Timer_ClearStatus.Stop();

            m_StatusBarPanel_Main.Text = String.Empty;
        }

        private delegate void EnableSendButton_Delegate(bool bEnable);
        /// <summary>
        /// Safe to call from any thread: a call off the UI thread is posted with BeginInvoke and
        /// returns without waiting for it.
        /// </summary>
        private void
        EnableSendButton_ThreadSafe_Async(bool bEnable)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EnableSendButton_Delegate(EnableSendButton_ThreadSafe_Async), 
                                bEnable);
                return;
            }

            this.m_Button_Send.Enabled = bEnable;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the fallback timer fires, so the enable is marshalled
        /// to the UI thread.
        /// </summary>
        private void
        TimerCallback_EnableSendButton(object state)
        {
            // Sets the application culture on this pool thread before it does any work.
            SyriRenCultureManager.SetThreadCulture();
            EnableSendButton_ThreadSafe_Async(true);
            // The timer fires once, so it is disposed here; the bandwidth-complete status handler
            // disposes the same timer.
            m_EnableSendButtonTimer.Dispose();
        }
    }
}
