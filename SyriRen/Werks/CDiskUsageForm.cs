/*
 * Implements a window where the user picks the root directory for recorded video and a disk quota
 * in MB, sees per-camera file counts and protected and unprotected byte totals, and runs
 * per-camera rebuild, merge, delete, activate and remove actions from a right-click menu. Camera,
 * segment, password and directory events restart a one-shot System.Threading.Timer, and its
 * callback rebuilds the list view on the UI thread through BeginInvoke, as the other
 * InvokeRequired helpers do. Editing the path or quota text only toggles the Apply button through
 * CheckForPathOrAllocationChanges. ApplyChanges runs the validation chain and asks the user to
 * confirm. It then commits quota and path to G.VideoFileManager, can move files with
 * SHFileOperation, and can delete the oldest files to meet a smaller quota. The timer and the
 * event subscriptions are created in the Load handler, so every handler that arms the timer
 * depends on Load having run, and a user close hides the form rather than disposing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using System.Text;
using System.ComponentModel;
using System.Threading;

using SyriRen;
using SyriRen.Controls;
using SyriRen.Interop;
using SyriRen.Logging;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Controls;


namespace SyriRen.Werks
{
    /// <summary>
    /// The form instance is long-lived because CDiskUsageForm_FormClosing turns user closes into
    /// Hide, so m_DriveInfo, m_previouslySortedColumn and the timer keep their values between
    /// showings.
    /// </summary>
    public class CDiskUsageForm : Form
    {
        #region Initialization
        /// <summary>
        /// Instance number that SaveState writes into each persisted line; the constructor fixes it
        /// at 1.
        /// </summary>
        private byte m_u8InstanceNum;
        /// <summary>
        /// Persistence identifier that SaveState writes as the first field of each line, ahead of
        /// the instance number and the sub-object key.
        /// </summary>
        private PersObj m_PersObj;

        /// <summary>
        /// Keys for the persisted window location. String.Format renders an enum through ToString,
        /// so the member names rather than their numeric values end up in the state file.
        /// </summary>
        private enum PersSubObj
        {
            WinLoc_X
            , WinLoc_Y
        }

        /// <summary>
        /// Delay in milliseconds used when an event restarts the refresh timer. Timer.Change resets
        /// the due time on every call, so events arriving 200 ms apart produce one list rebuild
        /// 1000 ms after the last of them rather than one rebuild per event.
        /// </summary>
        private const int DISK_SPACE_UPDATE_RATE = 1000;

        /// <summary>
        /// Static flag raised only around the SHFileOperation call in MoveOldVideoFiles and exposed
        /// through MoveInProgress, so other code can tell that a move is running.
        /// </summary>
        private static bool s_moveInProgress;
        /// <summary>
        /// One-shot timer whose callback is UpdateDiskUsageInfo. It is created in
        /// CDiskUsageForm_Load with infinite due time and period and is armed only through
        /// Change(delay, Timeout.Infinite), so each arming fires at most once. It stays null until
        /// Load has run.
        /// </summary>
        private System.Threading.Timer m_listviewUpdateTimer;
        /// <summary>
        /// Drive holding the active video root, used for the free-space and percent-of-disk labels.
        /// It is set on the first show, replaced after a successful Apply and when
        /// EnsureDirectoryExistsOrCreateIt creates a directory. While it is null,
        /// UpdateTotalsListViewItem skips the summary labels.
        /// </summary>
        private DriveInfo m_DriveInfo;
        /// <summary>
        /// The single row in the Totals group. UpdateDiskUsageInfo resets it to null before
        /// clearing the list, so CreateTotalsListViewItem builds a fresh row, and
        /// UpdateTotalsListViewItem returns early while it is null.
        /// </summary>
        private ListViewItem m_TotalsListViewItem;
        /// <summary>
        /// Column index of the last header click, or -1 when no sort is active. Each rebuild
        /// re-applies this sort, and ClearSortIcon resets it to -1 when the user hides the form.
        /// </summary>
        private int m_previouslySortedColumn = -1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_Button_Browse;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_TopLevel;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_BottomSection;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_VideoPath;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_MaxAllocation;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_CurrentUsage;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_UpperSection;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel_UpperSection_Outer;
        private System.Windows.Forms.ImageList imageList1;
        private DoubleBufferedListView m_ListView_DiskUsageDetails;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageFirst;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageCamera;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageFileCount;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageReusable;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageProtected;
        private System.Windows.Forms.ColumnHeader m_Column_DiskUsageTotal;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripForCameras;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.Windows.Forms.GroupBox m_GroupBox_DiskQuota;
        private System.Windows.Forms.Label m_Label_DiscardDate_Value;
        private System.Windows.Forms.Label m_Label_DiscardDate;
        private System.Windows.Forms.Button m_Button_DiskUsage_Apply;
        private System.Windows.Forms.Label m_Label_CurrentUsage_Comment;
        private System.Windows.Forms.Label m_Label_MaxAllocation_Comment;
        private System.Windows.Forms.Label m_Label_CurrentUsage_Value;
        private System.Windows.Forms.TextBox m_TextBox_MaxDiskAllocation;
        private System.Windows.Forms.Label m_Label_DiskSize_Value;
        private System.Windows.Forms.TextBox m_TextBox_VideoPath;
        private System.Windows.Forms.Label m_Label_CurrentDvssUsage;
        private System.Windows.Forms.Label m_Label_MaxDvssAllocation;
        private System.Windows.Forms.Label m_Label_DiskSize;
        private System.Windows.Forms.Label m_Label_VideoPath;
        private System.Windows.Forms.GroupBox m_GroupBox_DiskUsageDetails;
        #endregion

        /// <summary>
        /// Builds the controls, then sets the persistence identity, icon and owner. The TextChanged
        /// handlers are attached after InitializeComponent, so nothing the designer code assigns
        /// reaches CheckForPathOrAllocationChanges, which reads G.VideoFileManager.
        /// </summary>
        public CDiskUsageForm()
        {
            //--First, touch the Main form to ensure it's loaded. Otherwise, the controls we create belong to the form where I discovered they were created.
            Form foo = G.MainForm;

#region Splash Screen
            // When the splash screen is enabled, building this form advances the shared
            // G.s32InitProgress counter by one step and updates the splash text.
            if (G.bWantSplashScreen)
            {
                G.WerksSplashScreen.ChangeProgressText(SyriRen.Werks.Properties.Resources.SplashScreenMsg_InitAuxSetup);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }
#endregion
            
            InitializeComponent();
            m_PersObj = PersObj.SetupCtrlForm_Aux;
            m_u8InstanceNum = 1;//--Backwards compatibility; formerly had two disk usage forms.

            Icon = SyriRen.Werks.MyBitmaps.CommandCenterIcon;
            AutoScaleMode = AutoScaleMode.None;//--Don't allow automatic scaling. Resizing causes icons to be garbled!!!

            //--Have this popup window be modal to the Main window.
            this.Owner = G.MainForm;
            m_TextBox_VideoPath.TextChanged += new EventHandler(DiskUsageVideoPath_TextChanged);
            m_TextBox_MaxDiskAllocation.TextChanged += new EventHandler(DiskUsageQuota_TextChanged);
        }
        #region Hooking Events and Packet Processing

        /// <summary>
        /// Subscribes to camera manager, password and video file manager events, skipping any
        /// source whose global is null. It is called from CDiskUsageForm_Load. Every camera and
        /// segment handler below restarts the refresh timer only while the form is visible, so a
        /// hidden form does no list work.
        /// </summary>
        public void RegisterForExternalEvents()
        {
            if (G.CameraMgr != null)
            {
                G.CameraMgr.OnAnyCameraNewSegmentCreated += new CCameraMgr.AnyCameraNewSegmentCreatedEvent(CameraMgr_OnNewSegmentCreated);
                G.CameraMgr.OnAnyCameraRemoved += new CCameraMgr.CameraRemovedEvent(CameraMgr_OnAnyCameraRemoved);
                G.CameraMgr.OnCameraObjectCreated += new CCameraMgr.CameraObjectCreatedEvent(CameraMgr_OnCameraObjectCreated);
                G.CameraMgr.OnAnySegmentDeleted += new CCameraMgr.AnySegmentDeletedEvent(CameraMgr_OnAnySegmentDeleted);
                G.CameraMgr.OnAnySegmentProtectedStatusChanged+= new CCameraMgr.AnySegmentProtectedStatusChangedEvent(CameraMgr_OnAnySegmentProtectedStatusChanged);
                G.CameraMgr.OnAnyCameraNameChanged+= new CCameraMgr.AnyCameraNameChangedEvent(CameraMgr_OnAnyCameraNameChanged);
                G.CameraMgr.OnAnyCameraNumberChanged += new CCameraMgr.AnyCameraNumberChangedEvent(CameraMgr_OnAnyCameraNumberChanged);
            }
            if (G.Password != null)
            {
                G.Password.PasswordAuthorizationExpired += new EventHandler(Password_PasswordAuthorizationExpired);
            }
            if (G.VideoFileManager != null)
            {
                G.VideoFileManager.RootVideoDirectoryChanged += new EventHandler<DirectoryChangedEventArgs>(VideoFileManager_RootVideoDirectoryChanged);
            }
        }
        /// <summary>
        /// Mirror of RegisterForExternalEvents. Removing a newly created delegate works because C#
        /// delegate removal matches on the target object and method, not on the delegate instance.
        /// </summary>
        public void UnregisterForExternalEvents()
        {
            if (G.CameraMgr != null)
            {
                G.CameraMgr.OnAnyCameraNewSegmentCreated -= new CCameraMgr.AnyCameraNewSegmentCreatedEvent(CameraMgr_OnNewSegmentCreated);
                G.CameraMgr.OnAnyCameraRemoved -= new CCameraMgr.CameraRemovedEvent(CameraMgr_OnAnyCameraRemoved);
                G.CameraMgr.OnCameraObjectCreated -= new CCameraMgr.CameraObjectCreatedEvent(CameraMgr_OnCameraObjectCreated);
                G.CameraMgr.OnAnySegmentDeleted -= new CCameraMgr.AnySegmentDeletedEvent(CameraMgr_OnAnySegmentDeleted);
                G.CameraMgr.OnAnySegmentProtectedStatusChanged -= new CCameraMgr.AnySegmentProtectedStatusChangedEvent(CameraMgr_OnAnySegmentProtectedStatusChanged);
                G.CameraMgr.OnAnyCameraNameChanged -= new CCameraMgr.AnyCameraNameChangedEvent(CameraMgr_OnAnyCameraNameChanged);
                G.CameraMgr.OnAnyCameraNumberChanged -= new CCameraMgr.AnyCameraNumberChangedEvent(CameraMgr_OnAnyCameraNumberChanged);
            }
            if (G.Password != null)
            {
                G.Password.PasswordAuthorizationExpired -= new EventHandler(Password_PasswordAuthorizationExpired);
            }
            if (G.VideoFileManager != null)
            {
                G.VideoFileManager.RootVideoDirectoryChanged -= new EventHandler<DirectoryChangedEventArgs>(VideoFileManager_RootVideoDirectoryChanged);
            }
        }
        /// <summary>
        /// This handler and the six that follow share one rule: while the form is visible, restart
        /// the debounce timer. A hidden form gets a fresh list when VisibleChanged next shows it
        /// with a ready drive.
        /// </summary>
        private void CameraMgr_OnAnySegmentProtectedStatusChanged(object sender, VideoSegmentEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        void CameraMgr_OnAnySegmentDeleted(object sender, VideoSegmentEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        void CameraMgr_OnCameraObjectCreated(object sender, CCameraMgr.CameraMgrEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        private void CameraMgr_OnAnyCameraRemoved(object sender, CCameraMgr.CameraRemovedEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        private void CameraMgr_OnAnyCameraNumberChanged(object sender, CCamera.CameraEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        private void CameraMgr_OnAnyCameraNameChanged(object sender, CCamera.CameraEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        /// <summary>
        /// New segments can arrive often during recording, and restarting the one-shot timer folds
        /// a burst of them into a single rebuild.
        /// </summary>
        private void CameraMgr_OnNewSegmentCreated(object sender, CCamera.CameraEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }
        /// <summary>
        /// Hides the form when password authorization lapses and setup options are protected, so
        /// the path and quota controls are not left open. A later ShowFormRequest checks privileges
        /// again.
        /// </summary>
        private void Password_PasswordAuthorizationExpired(object sender, EventArgs e)
        {
            if (G.Password.AccessControlObject.ProtectSetupOptions && Visible)
            {
                this.Hide();
            }
        }
        /// <summary>
        /// Handles a root change made from another window. CheckForPathOrAllocationChanges compares
        /// the path box with the new root and also updates the Apply button. When they differ, the
        /// box is set to the new root and a refresh is scheduled; the quota result is not used
        /// here.
        /// </summary>
        private void VideoFileManager_RootVideoDirectoryChanged(object sender, DirectoryChangedEventArgs e)
        {
            bool pathChanged;
            bool allocChanged;
            CheckForPathOrAllocationChanges(out pathChanged, out allocChanged);
            
            //--If there was a change initiated from another window, update the view.
            if (pathChanged)
            {
                SetVideoPathText_ThreadSafe(G.VideoFileManager.RootVideoDirectory);
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }

        #endregion

        /// <summary>
        /// True while MoveOldVideoFiles is inside SHFileOperation. Because the backing field is
        /// static, it reflects a move started by any instance.
        /// </summary>
        public static bool MoveInProgress
        {
            get { return s_moveInProgress; }
        }
        /// <summary>
        /// Returns without showing when G.HasPrivileges refuses. Otherwise it shows the form if
        /// hidden and repaints it. Showing raises VisibleChanged, which reloads the controls.
        /// </summary>
        public void ShowFormRequest()
        {
            if (!G.HasPrivileges(Properties.Resources.PasswordAuthenticationReason_ShowTheDiskUsageForm))
            {
                return;
            }
            if (!Visible)
            {
                Show();
            }
            Invalidate();
        }
        /// <summary>
        /// Only user-initiated closes are intercepted; other reasons pass through and close the
        /// form. A user close is always cancelled. With pending edits, the user is asked whether to
        /// discard them, and answering No leaves the form open with the edits in place. Otherwise
        /// the sort arrow is cleared, the form hidden and the main form's state saved.
        /// </summary>
        private void CDiskUsageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason ==     CloseReason.UserClosing)
            {
                e.Cancel = true;
                bool pathChanged;
                bool allocChanged;
                CheckForPathOrAllocationChanges(out pathChanged, out allocChanged);
                if ((pathChanged || allocChanged) && DialogResult.No == MessageBox.Show(this, Werks.Properties.Resources.WantToCancelChanges, Werks.Properties.Resources.DiskUsageForm_DiskUsage, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    return;
                }
                ClearSortIcon();
                Hide();
                G.MainForm.SaveState();
            }
        }

        /// <summary>
        /// Hiding re-activates the owner. Showing reloads the path and quota from
        /// G.VideoFileManager, first recovering if the stored root no longer exists, and ends with
        /// Apply disabled because the controls then match the active settings.
        /// </summary>
        private void CDiskUsageForm_VisibleChanged(object sender, EventArgs e)
        {
            Control ctrl = (Control)sender;
            if (!ctrl.Visible)
            {
                if (null != Owner)
                {
                    //--Restore the relationship between the windows. This allows the child window to stay in front of it's parent, even
                    //--when operations like bringing up a modal dialog box caused the parent to the top of the window stack.
                    Owner.Activate();
                }
            }
            if (Visible)
            {
                string path = G.VideoFileManager.RootVideoDirectory;
                bool invalidPath = false;
                // Recovery path: warn the user, try to create the recommended directory, and put
                // the current quota in the text box. A creation failure is only logged; the
                // Directory.Exists test below decides whether the recommended directory is adopted
                // as the root.
                if (!G.VideoFileManager.IsRootVideoDirectoryValid)
                {
                    G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_YourSyriRenVideoPathOf0CouldNotBeFound_Format, G.VideoFileManager.RootVideoDirectory), Properties.Resources.DiskUsageForm_InvalidVideoPath, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    invalidPath = true;

                    //--First, attempt to create the directory in the recommended location. We don't need to check that this succeeded; the code below 
                    //--will try agian, and the recommended directory may have been preserved during an uninstall/reinstall.
                    path = G.VideoFileManager.RecommendedVideoDirectory;
                    if (!System.IO.Directory.Exists(path))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        catch (Exception x)
                        {
                            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "When showing Disk Usage form, failed creating recommended video directory {0}, exception {1}", path, x));
                        }
                    }
                    //--After the above change, show the default quota.
                    long s64Quota = G.VideoFileManager.DiskQuotaBytes / C.s64OneMB;
                    this.m_TextBox_MaxDiskAllocation.Text = s64Quota.ToString("n0", CultureInfo.CurrentCulture);   // so it is correct
                }
                else
                {
                    path = G.VideoFileManager.RootVideoDirectory;
                }

                //--This is defensive programming in case someone else deletes the directory so we don't crash anywhere.
                if (System.IO.Directory.Exists(path))
                {
                    try
                    {
                        // Only the recovery case writes RootVideoDirectory. When the root was
                        // already valid, path equals it and nothing is assigned.
                        if (invalidPath)
                        {
                            G.VideoFileManager.RootVideoDirectory = path;
                        }
                    }
                    catch (Exception x)
                    {
                        G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception setting G.VideoFileManager.RootVideoDirectory to {0}, exception {1}", path, x));
                    }
                }

                // IsRootVideoDirectoryValid is checked again because the assignment above may have
                // thrown and left the root invalid; in that case the path box is emptied.
                if (G.VideoFileManager.IsRootVideoDirectoryValid && System.IO.Directory.Exists(path))
                {
                    m_TextBox_VideoPath.Text = G.VideoFileManager.RootVideoDirectory;

                    // The drive is resolved once, from the first valid path. After that it is
                    // replaced when Apply sets a new path.
                    if (null == m_DriveInfo)
                    {
                        m_DriveInfo = new DriveInfo(path);
                    }
                    // A drive that is not ready, such as a removable drive without media, leaves
                    // the labels as they were and schedules no list rebuild.
                    if (m_DriveInfo != null && m_DriveInfo.IsReady)
                    {
                        UpdateMaxAllocationTextBoxes(m_DriveInfo);
                        // Due time 0 runs the rebuild on a pool thread right away, and
                        // UpdateDiskUsageInfo posts itself back to the UI thread.
                        m_listviewUpdateTimer.Change(0, Timeout.Infinite);
                    }
                }
                else
                {
                    m_TextBox_VideoPath.Text = string.Empty;
                }
                m_Button_DiskUsage_Apply.Enabled = false;
            }
        }
        /// <summary>
        /// Tells the main form that this window is the active one for help requests.
        /// </summary>
        private void CDiskUsageForm_Activated(object sender, EventArgs e)
        {
            G.MainForm.FormForHelp = this;
        }
        #region Windows Forms Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. Besides sizing, it wires the Load, Activated, VisibleChanged
        /// and FormClosing handlers, the list's column click and context-menu opening, the
        /// Return-key handlers and the Browse and Apply clicks. The path and quota TextChanged
        /// handlers are wired in the constructor instead.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDiskUsageForm));
            m_ToolTip = new System.Windows.Forms.ToolTip(components);
            m_Label_DiscardDate_Value = new System.Windows.Forms.Label();
            m_TextBox_MaxDiskAllocation = new System.Windows.Forms.TextBox();
            m_Label_DiskSize_Value = new System.Windows.Forms.Label();
            m_TextBox_VideoPath = new System.Windows.Forms.TextBox();
            m_Button_Browse = new System.Windows.Forms.Button();
            m_Button_DiskUsage_Apply = new System.Windows.Forms.Button();
            m_ListView_DiskUsageDetails = new DoubleBufferedListView();
            m_Column_DiskUsageFirst = new System.Windows.Forms.ColumnHeader();
            m_Column_DiskUsageCamera = new System.Windows.Forms.ColumnHeader();
            m_Column_DiskUsageFileCount = new System.Windows.Forms.ColumnHeader();
            m_Column_DiskUsageReusable = new System.Windows.Forms.ColumnHeader();
            m_Column_DiskUsageProtected = new System.Windows.Forms.ColumnHeader();
            m_Column_DiskUsageTotal = new System.Windows.Forms.ColumnHeader();
            contextMenuStripForCameras = new System.Windows.Forms.ContextMenuStrip(components);
            imageList1 = new System.Windows.Forms.ImageList(components);
            m_Label_CurrentUsage_Value = new System.Windows.Forms.Label();
            m_tableLayoutPanel_TopLevel = new System.Windows.Forms.TableLayoutPanel();
            m_GroupBox_DiskQuota = new System.Windows.Forms.GroupBox();
            m_tableLayoutPanel_UpperSection_Outer = new System.Windows.Forms.TableLayoutPanel();
            m_tableLayoutPanel_UpperSection = new System.Windows.Forms.TableLayoutPanel();
            m_Label_VideoPath = new System.Windows.Forms.Label();
            m_Label_DiskSize = new System.Windows.Forms.Label();
            m_Label_MaxDvssAllocation = new System.Windows.Forms.Label();
            m_Label_CurrentDvssUsage = new System.Windows.Forms.Label();
            m_Label_DiscardDate = new System.Windows.Forms.Label();
            m_tableLayoutPanel_VideoPath = new System.Windows.Forms.TableLayoutPanel();
            m_tableLayoutPanel_CurrentUsage = new System.Windows.Forms.TableLayoutPanel();
            m_Label_CurrentUsage_Comment = new System.Windows.Forms.Label();
            m_tableLayoutPanel_MaxAllocation = new System.Windows.Forms.TableLayoutPanel();
            m_Label_MaxAllocation_Comment = new System.Windows.Forms.Label();
            m_GroupBox_DiskUsageDetails = new System.Windows.Forms.GroupBox();
            m_tableLayoutPanel_BottomSection = new System.Windows.Forms.TableLayoutPanel();
            m_tableLayoutPanel_TopLevel.SuspendLayout();
            m_GroupBox_DiskQuota.SuspendLayout();
            m_tableLayoutPanel_UpperSection_Outer.SuspendLayout();
            m_tableLayoutPanel_UpperSection.SuspendLayout();
            m_tableLayoutPanel_VideoPath.SuspendLayout();
            m_tableLayoutPanel_CurrentUsage.SuspendLayout();
            m_tableLayoutPanel_MaxAllocation.SuspendLayout();
            m_GroupBox_DiskUsageDetails.SuspendLayout();
            m_tableLayoutPanel_BottomSection.SuspendLayout();
            SuspendLayout();
            // 
            // m_ToolTip
            // 
            m_ToolTip.ShowAlways = true;
            // 
            // m_Label_DiscardDate_Value
            // 
            resources.ApplyResources(m_Label_DiscardDate_Value, "m_Label_DiscardDate_Value");
            m_Label_DiscardDate_Value.BackColor = System.Drawing.SystemColors.Control;
            m_Label_DiscardDate_Value.Name = "m_Label_DiscardDate_Value";
            m_ToolTip.SetToolTip(m_Label_DiscardDate_Value, resources.GetString("m_Label_DiscardDate_Value.ToolTip"));
            // 
            // m_TextBox_MaxDiskAllocation
            // 
            resources.ApplyResources(m_TextBox_MaxDiskAllocation, "m_TextBox_MaxDiskAllocation");
            m_TextBox_MaxDiskAllocation.Name = "m_TextBox_MaxDiskAllocation";
            m_ToolTip.SetToolTip(m_TextBox_MaxDiskAllocation, resources.GetString("m_TextBox_MaxDiskAllocation.ToolTip"));
            m_TextBox_MaxDiskAllocation.KeyDown += new System.Windows.Forms.KeyEventHandler(m_TextBox_MaxDiskAllocation_KeyDown);
            m_TextBox_MaxDiskAllocation.Validating += new System.ComponentModel.CancelEventHandler(m_TextBox_MaxDiskAllocation_Validating);
            // 
            // m_Label_DiskSize_Value
            // 
            resources.ApplyResources(m_Label_DiskSize_Value, "m_Label_DiskSize_Value");
            m_Label_DiskSize_Value.BackColor = System.Drawing.SystemColors.Control;
            m_Label_DiskSize_Value.Name = "m_Label_DiskSize_Value";
            m_ToolTip.SetToolTip(m_Label_DiskSize_Value, resources.GetString("m_Label_DiskSize_Value.ToolTip"));
            // 
            // m_TextBox_VideoPath
            // 
            resources.ApplyResources(m_TextBox_VideoPath, "m_TextBox_VideoPath");
            m_TextBox_VideoPath.Name = "m_TextBox_VideoPath";
            m_ToolTip.SetToolTip(m_TextBox_VideoPath, resources.GetString("m_TextBox_VideoPath.ToolTip"));
            m_TextBox_VideoPath.KeyDown += new System.Windows.Forms.KeyEventHandler(m_TextBox_VideoPath_KeyDown);
            // 
            // m_Button_Browse
            // 
            resources.ApplyResources(m_Button_Browse, "m_Button_Browse");
            m_Button_Browse.BackColor = System.Drawing.SystemColors.Control;
            m_Button_Browse.Name = "m_Button_Browse";
            m_ToolTip.SetToolTip(m_Button_Browse, resources.GetString("m_Button_Browse.ToolTip"));
            m_Button_Browse.UseVisualStyleBackColor = false;
            m_Button_Browse.Click += new System.EventHandler(m_Button_Browse_Click);
            // 
            // m_Button_DiskUsage_Apply
            // 
            resources.ApplyResources(m_Button_DiskUsage_Apply, "m_Button_DiskUsage_Apply");
            m_Button_DiskUsage_Apply.BackColor = System.Drawing.SystemColors.Control;
            m_Button_DiskUsage_Apply.Name = "m_Button_DiskUsage_Apply";
            m_ToolTip.SetToolTip(m_Button_DiskUsage_Apply, resources.GetString("m_Button_DiskUsage_Apply.ToolTip"));
            m_Button_DiskUsage_Apply.UseVisualStyleBackColor = false;
            m_Button_DiskUsage_Apply.Click += new System.EventHandler(m_Button_DiskUsage_Apply_Click);
            // 
            // m_ListView_DiskUsageDetails
            // 
            resources.ApplyResources(m_ListView_DiskUsageDetails, "m_ListView_DiskUsageDetails");
            m_ListView_DiskUsageDetails.AutoArrange = false;
            m_ListView_DiskUsageDetails.BackColor = System.Drawing.SystemColors.Window;
            m_ListView_DiskUsageDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            m_Column_DiskUsageFirst,
            m_Column_DiskUsageCamera,
            m_Column_DiskUsageFileCount,
            m_Column_DiskUsageReusable,
            m_Column_DiskUsageProtected,
            m_Column_DiskUsageTotal});
            m_ListView_DiskUsageDetails.ContextMenuStrip = contextMenuStripForCameras;
            m_ListView_DiskUsageDetails.FullRowSelect = true;
            m_ListView_DiskUsageDetails.GridLines = true;
            m_ListView_DiskUsageDetails.HideSelection = false;
            m_ListView_DiskUsageDetails.Name = "m_ListView_DiskUsageDetails";
            m_ListView_DiskUsageDetails.SmallImageList = imageList1;
            m_ToolTip.SetToolTip(m_ListView_DiskUsageDetails, resources.GetString("m_ListView_DiskUsageDetails.ToolTip"));
            m_ListView_DiskUsageDetails.UseCompatibleStateImageBehavior = false;
            m_ListView_DiskUsageDetails.View = System.Windows.Forms.View.Details;
            m_ListView_DiskUsageDetails.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(m_ListView_DiskUsageDetails_ColumnClick);
            // 
            // m_Column_DiskUsageFirst
            // 
            resources.ApplyResources(m_Column_DiskUsageFirst, "m_Column_DiskUsageFirst");
            // 
            // m_Column_DiskUsageCamera
            // 
            resources.ApplyResources(m_Column_DiskUsageCamera, "m_Column_DiskUsageCamera");
            // 
            // m_Column_DiskUsageFileCount
            // 
            resources.ApplyResources(m_Column_DiskUsageFileCount, "m_Column_DiskUsageFileCount");
            // 
            // m_Column_DiskUsageReusable
            // 
            resources.ApplyResources(m_Column_DiskUsageReusable, "m_Column_DiskUsageReusable");
            // 
            // m_Column_DiskUsageProtected
            // 
            resources.ApplyResources(m_Column_DiskUsageProtected, "m_Column_DiskUsageProtected");
            // 
            // m_Column_DiskUsageTotal
            // 
            resources.ApplyResources(m_Column_DiskUsageTotal, "m_Column_DiskUsageTotal");
            // 
            // contextMenuStripForCameras
            // 
            contextMenuStripForCameras.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStripForCameras, "contextMenuStripForCameras");
            contextMenuStripForCameras.Opening += new System.ComponentModel.CancelEventHandler(contextMenuStripForCameras_Opening);
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(imageList1, "imageList1");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_Label_CurrentUsage_Value
            // 
            resources.ApplyResources(m_Label_CurrentUsage_Value, "m_Label_CurrentUsage_Value");
            m_Label_CurrentUsage_Value.BackColor = System.Drawing.SystemColors.Control;
            m_Label_CurrentUsage_Value.Name = "m_Label_CurrentUsage_Value";
            // 
            // m_tableLayoutPanel_TopLevel
            // 
            resources.ApplyResources(m_tableLayoutPanel_TopLevel, "m_tableLayoutPanel_TopLevel");
            m_tableLayoutPanel_TopLevel.Controls.Add(m_GroupBox_DiskQuota, 0, 0);
            m_tableLayoutPanel_TopLevel.Controls.Add(m_GroupBox_DiskUsageDetails, 0, 1);
            m_tableLayoutPanel_TopLevel.Name = "m_tableLayoutPanel_TopLevel";
            // 
            // m_GroupBox_DiskQuota
            // 
            resources.ApplyResources(m_GroupBox_DiskQuota, "m_GroupBox_DiskQuota");
            m_GroupBox_DiskQuota.BackColor = System.Drawing.SystemColors.Control;
            m_GroupBox_DiskQuota.Controls.Add(m_Button_DiskUsage_Apply);
            m_GroupBox_DiskQuota.Controls.Add(m_tableLayoutPanel_UpperSection_Outer);
            m_GroupBox_DiskQuota.ForeColor = System.Drawing.Color.Black;
            m_GroupBox_DiskQuota.Name = "m_GroupBox_DiskQuota";
            m_GroupBox_DiskQuota.TabStop = false;
            // 
            // m_tableLayoutPanel_UpperSection_Outer
            // 
            resources.ApplyResources(m_tableLayoutPanel_UpperSection_Outer, "m_tableLayoutPanel_UpperSection_Outer");
            m_tableLayoutPanel_UpperSection_Outer.Controls.Add(m_tableLayoutPanel_UpperSection, 0, 0);
            m_tableLayoutPanel_UpperSection_Outer.Name = "m_tableLayoutPanel_UpperSection_Outer";
            // 
            // m_tableLayoutPanel_UpperSection
            // 
            resources.ApplyResources(m_tableLayoutPanel_UpperSection, "m_tableLayoutPanel_UpperSection");
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_DiskSize_Value, 1, 1);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_DiscardDate_Value, 1, 4);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_VideoPath, 0, 0);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_DiskSize, 0, 1);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_MaxDvssAllocation, 0, 2);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_CurrentDvssUsage, 0, 3);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_Label_DiscardDate, 0, 4);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_tableLayoutPanel_VideoPath, 1, 0);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_tableLayoutPanel_CurrentUsage, 1, 3);
            m_tableLayoutPanel_UpperSection.Controls.Add(m_tableLayoutPanel_MaxAllocation, 1, 2);
            m_tableLayoutPanel_UpperSection.Name = "m_tableLayoutPanel_UpperSection";
            // 
            // m_Label_VideoPath
            // 
            resources.ApplyResources(m_Label_VideoPath, "m_Label_VideoPath");
            m_Label_VideoPath.BackColor = System.Drawing.SystemColors.Control;
            m_Label_VideoPath.CausesValidation = false;
            m_Label_VideoPath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_Label_VideoPath.Name = "m_Label_VideoPath";
            // 
            // m_Label_DiskSize
            // 
            resources.ApplyResources(m_Label_DiskSize, "m_Label_DiskSize");
            m_Label_DiskSize.BackColor = System.Drawing.SystemColors.Control;
            m_Label_DiskSize.CausesValidation = false;
            m_Label_DiskSize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_Label_DiskSize.Name = "m_Label_DiskSize";
            // 
            // m_Label_MaxDvssAllocation
            // 
            resources.ApplyResources(m_Label_MaxDvssAllocation, "m_Label_MaxDvssAllocation");
            m_Label_MaxDvssAllocation.BackColor = System.Drawing.SystemColors.Control;
            m_Label_MaxDvssAllocation.CausesValidation = false;
            m_Label_MaxDvssAllocation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_Label_MaxDvssAllocation.Name = "m_Label_MaxDvssAllocation";
            // 
            // m_Label_CurrentDvssUsage
            // 
            resources.ApplyResources(m_Label_CurrentDvssUsage, "m_Label_CurrentDvssUsage");
            m_Label_CurrentDvssUsage.BackColor = System.Drawing.SystemColors.Control;
            m_Label_CurrentDvssUsage.CausesValidation = false;
            m_Label_CurrentDvssUsage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_Label_CurrentDvssUsage.Name = "m_Label_CurrentDvssUsage";
            // 
            // m_Label_DiscardDate
            // 
            resources.ApplyResources(m_Label_DiscardDate, "m_Label_DiscardDate");
            m_Label_DiscardDate.BackColor = System.Drawing.SystemColors.Control;
            m_Label_DiscardDate.CausesValidation = false;
            m_Label_DiscardDate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_Label_DiscardDate.Name = "m_Label_DiscardDate";
            // 
            // m_tableLayoutPanel_VideoPath
            // 
            resources.ApplyResources(m_tableLayoutPanel_VideoPath, "m_tableLayoutPanel_VideoPath");
            m_tableLayoutPanel_VideoPath.Controls.Add(m_Button_Browse, 1, 0);
            m_tableLayoutPanel_VideoPath.Controls.Add(m_TextBox_VideoPath, 0, 0);
            m_tableLayoutPanel_VideoPath.Name = "m_tableLayoutPanel_VideoPath";
            // 
            // m_tableLayoutPanel_CurrentUsage
            // 
            resources.ApplyResources(m_tableLayoutPanel_CurrentUsage, "m_tableLayoutPanel_CurrentUsage");
            m_tableLayoutPanel_CurrentUsage.Controls.Add(m_Label_CurrentUsage_Value, 0, 0);
            m_tableLayoutPanel_CurrentUsage.Controls.Add(m_Label_CurrentUsage_Comment, 1, 0);
            m_tableLayoutPanel_CurrentUsage.Name = "m_tableLayoutPanel_CurrentUsage";
            // 
            // m_Label_CurrentUsage_Comment
            // 
            resources.ApplyResources(m_Label_CurrentUsage_Comment, "m_Label_CurrentUsage_Comment");
            m_Label_CurrentUsage_Comment.BackColor = System.Drawing.SystemColors.Control;
            m_Label_CurrentUsage_Comment.Name = "m_Label_CurrentUsage_Comment";
            // 
            // m_tableLayoutPanel_MaxAllocation
            // 
            resources.ApplyResources(m_tableLayoutPanel_MaxAllocation, "m_tableLayoutPanel_MaxAllocation");
            m_tableLayoutPanel_MaxAllocation.Controls.Add(m_Label_MaxAllocation_Comment, 1, 0);
            m_tableLayoutPanel_MaxAllocation.Controls.Add(m_TextBox_MaxDiskAllocation, 0, 0);
            m_tableLayoutPanel_MaxAllocation.Name = "m_tableLayoutPanel_MaxAllocation";
            // 
            // m_Label_MaxAllocation_Comment
            // 
            resources.ApplyResources(m_Label_MaxAllocation_Comment, "m_Label_MaxAllocation_Comment");
            m_Label_MaxAllocation_Comment.BackColor = System.Drawing.SystemColors.Control;
            m_Label_MaxAllocation_Comment.Name = "m_Label_MaxAllocation_Comment";
            // 
            // m_GroupBox_DiskUsageDetails
            // 
            resources.ApplyResources(m_GroupBox_DiskUsageDetails, "m_GroupBox_DiskUsageDetails");
            m_GroupBox_DiskUsageDetails.BackColor = System.Drawing.SystemColors.Control;
            m_GroupBox_DiskUsageDetails.Controls.Add(m_tableLayoutPanel_BottomSection);
            m_GroupBox_DiskUsageDetails.ForeColor = System.Drawing.Color.Black;
            m_GroupBox_DiskUsageDetails.Name = "m_GroupBox_DiskUsageDetails";
            m_GroupBox_DiskUsageDetails.TabStop = false;
            // 
            // m_tableLayoutPanel_BottomSection
            // 
            resources.ApplyResources(m_tableLayoutPanel_BottomSection, "m_tableLayoutPanel_BottomSection");
            m_tableLayoutPanel_BottomSection.Controls.Add(m_ListView_DiskUsageDetails, 0, 0);
            m_tableLayoutPanel_BottomSection.Name = "m_tableLayoutPanel_BottomSection";
            // 
            // CDiskUsageForm
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(m_tableLayoutPanel_TopLevel);
            ForeColor = System.Drawing.Color.Black;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CDiskUsageForm";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            Load += new System.EventHandler(CDiskUsageForm_Load);
            Activated += new System.EventHandler(CDiskUsageForm_Activated);
            VisibleChanged += new System.EventHandler(CDiskUsageForm_VisibleChanged);
            FormClosing += new FormClosingEventHandler(CDiskUsageForm_FormClosing);
            m_tableLayoutPanel_TopLevel.ResumeLayout(false);
            m_tableLayoutPanel_TopLevel.PerformLayout();
            m_GroupBox_DiskQuota.ResumeLayout(false);
            m_GroupBox_DiskQuota.PerformLayout();
            m_tableLayoutPanel_UpperSection_Outer.ResumeLayout(false);
            m_tableLayoutPanel_UpperSection_Outer.PerformLayout();
            m_tableLayoutPanel_UpperSection.ResumeLayout(false);
            m_tableLayoutPanel_UpperSection.PerformLayout();
            m_tableLayoutPanel_VideoPath.ResumeLayout(false);
            m_tableLayoutPanel_VideoPath.PerformLayout();
            m_tableLayoutPanel_CurrentUsage.ResumeLayout(false);
            m_tableLayoutPanel_CurrentUsage.PerformLayout();
            m_tableLayoutPanel_MaxAllocation.ResumeLayout(false);
            m_tableLayoutPanel_MaxAllocation.PerformLayout();
            m_GroupBox_DiskUsageDetails.ResumeLayout(false);
            m_GroupBox_DiskUsageDetails.PerformLayout();
            m_tableLayoutPanel_BottomSection.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }

        private delegate void Delegate_DriveInfo(DriveInfo di);
        /// <summary>
        /// Shows free and total space in whole MB and their ratio. Example: 250,000 MB free on a
        /// 1,000,000 MB drive passes 0.25 as the third format argument. A call from another thread
        /// is re-posted with BeginInvoke, so the label changes after the call returns.
        /// </summary>
        private void UpdateFreeSpaceTextBox(DriveInfo di)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_DriveInfo(UpdateFreeSpaceTextBox), new object[] { di });
                return;
            }
            if (di != null && di.IsReady)
            {
                long totalSpace = di.TotalSize / C.s64OneMB;
                long freeSpace = di.AvailableFreeSpace / C.s64OneMB;
                float percentfreeSpace = (float)freeSpace / totalSpace;

                m_Label_DiskSize_Value.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_XofYMBFreeSpace_Format, freeSpace, totalSpace, percentfreeSpace);
            }
            else
            {
                m_Label_DiskSize_Value.Text = Properties.Resources.DiskUsageForm_Unknown;
            }
        }
        /// <summary>
        /// Fills the current-usage labels from G.VideoFileManager. They are blanked when the root
        /// is invalid or when the path box no longer matches the active root, since the figures
        /// describe the active root. Example: 45,000 MB used against a 60,000 MB quota passes 0.75
        /// to the percent-of-max format.
        /// </summary>
        private void UpdateCurrentUsageTextBoxesFromVideoFileMgr()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateCurrentUsageTextBoxesFromVideoFileMgr), null);
                return;
            }
            if (!G.VideoFileManager.IsRootVideoDirectoryValid)
            {
                this.m_Label_CurrentUsage_Value.Text = string.Empty;
                this.m_Label_CurrentUsage_Comment.Text = string.Empty;
                return;
            }
            if (bPathIsCurrentActiveVideoPath)
            {
                double usage = (double)G.VideoFileManager.TotalDiskSpaceUsed.UsedBytes / C.s64OneMB;
                double quota = (double)G.VideoFileManager.DiskQuotaBytes / C.s64OneMB;

                this.m_Label_CurrentUsage_Value.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_ValueMB_Format, usage);
                this.m_Label_CurrentUsage_Comment.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_PercentOfMax_Format, usage / quota);
            }
            else
            {
                this.m_Label_CurrentUsage_Value.Text = string.Empty;
                this.m_Label_CurrentUsage_Comment.Text = string.Empty;
            }
        }
        /// <summary>
        /// Puts the active quota, in whole MB with group separators, into the quota box and shows
        /// its share of the drive. Example: a 200,000 MB quota on a 1,000,000 MB drive passes 0.2.
        /// The null check comes before InvokeRequired, so a null drive is dropped on any thread.
        /// Setting the box raises DiskUsageQuota_TextChanged, which recomputes Apply.
        /// </summary>
        private void UpdateMaxAllocationTextBoxes(DriveInfo di)
        {
            if (null == di)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_DriveInfo(UpdateMaxAllocationTextBoxes), new object[] { di });
                return;
            }
            if (!G.VideoFileManager.IsRootVideoDirectoryValid)
            {
                return;
            }

            long quota = G.VideoFileManager.DiskQuotaBytes / C.s64OneMB;

            this.m_TextBox_MaxDiskAllocation.Text = quota.ToString("n0", CultureInfo.CurrentCulture);

            //--Display how much of the total disk allocation this is.
            if (di.TotalSize != 0L)
            {
                long total = di.TotalSize / C.s64OneMB;
                this.m_Label_MaxAllocation_Comment.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_PctOfTotalDiskSpace_Format, (float)quota / (float)total);
            }
            else
            {
                this.m_Label_MaxAllocation_Comment.Text = string.Empty;
            }
        }
        /// <summary>
        /// Shows the start date and time of the earliest unprotected segment returned by
        /// FindEarliestUnprotectedVideoSegment, or a no-segments message when it returns null. The
        /// camera it reports through the out parameter is not used.
        /// </summary>
        private void UpdateDiscardDateTextBox()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateDiscardDateTextBox), null);
                return;
            }
            CCamera cam;
            VideoSegment seg = G.VideoFileManager.FindEarliestUnprotectedVideoSegment(out cam);
            if (seg != null)
            {
                this.m_Label_DiscardDate_Value.Text = string.Format(CultureInfo.CurrentCulture, "{0}  {1}", seg.StartTime.ToLongDateString(), seg.StartTime.ToShortTimeString());
            }
            else
            {
                this.m_Label_DiscardDate_Value.Text = Properties.Resources.DiskUsageForm_NoVideoSegments;
            }
        }

        private delegate void Delegate_EnableControl(Control c, bool b);
        /// <summary>
        /// Sets Enabled on the UI thread, posting itself with BeginInvoke from other threads.
        /// CheckForPathOrAllocationChanges uses it for the Apply button.
        /// </summary>
        private void EnableControl_ThreadSafe(Control control, bool bEnabled)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_EnableControl(EnableControl_ThreadSafe), new object[] { control, bEnabled });
                return;
            }
            control.Enabled = bEnabled;
        }

        /// <summary>
        /// This is a 'monster' function that presently 'does it all'. It checks all the assorted range parameters, confirms the new changes
        /// with the user, and when necessary moves files around and changes the quota if required. Leaving the changes to the user, or not doing
        /// them correctly could result in file kitties as the various subsystems try to operate on files that are no longer in the locations they
        /// think they are.
        /// </summary>
        /// <returns></returns>
        private bool ApplyChanges()
        {
            // The current root's drive is captured before anything changes. On failure, its
            // DriveInfo is used to put the old quota back into the text box.
            string oldPath = G.VideoFileManager.RootVideoDirectory;
            DriveInfo oldDriveInfo = new DriveInfo(oldPath);

            // bSuccess gates the later steps. Once it is false, later dialogs are skipped, except
            // the quota-format error. The method then restores the text boxes and returns false
            // before anything is committed.
            bool bSuccess = true;
            if (oldDriveInfo != null && oldDriveInfo.IsReady)
            {
                try
                {
                    long currentFreeSpace = oldDriveInfo.AvailableFreeSpace;//--Probes the current drive only; the value is not used.
                }
                catch (Exception x)
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception getting available free space for current drive {0}, ex={1}", oldPath, x));
                    bSuccess = false;
                }
            }

            // Bytes used by all cameras under the current root. This is the amount a move would
            // carry, and being zero suppresses the move question entirely.
            long currentVideoFileTotalBytes = G.VideoFileManager.TotalDiskSpaceUsed.UsedBytes;

            // The path is trimmed here, so surrounding spaces never reach DriveInfo or the
            // directory calls.
            string newPath = this.m_TextBox_VideoPath.Text.Trim();
            DriveInfo newDriveInfo = null;
            string msg;
            // DriveInfo takes the root of the given path and throws when no drive can be derived.
            // That case and a drive that is not ready both end in the same invalid-path message.
            try
            {
                newDriveInfo = new DriveInfo(newPath);
                if (null == newDriveInfo || !newDriveInfo.IsReady)
                {
                    bSuccess = false;
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_0_IsNotAValidDirectoryToStoreVideoFiles_Format, newPath);
                MessageBox.Show(this, msg, Properties.Resources.DiskUsageForm_InvalidVideoPath, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                bSuccess = false;
            }
            long availableFreeSpace = 0;//--Only used when deciding whether to move and the present code always 'moves'.
            long existingFilesBytes = 0;
            // Free space and the bytes already in the candidate directory are read only when the
            // new drive was accepted. If a read throws, a value can stay 0, which lowers the quota
            // limit computed later and leaves existing files out of the deletion check.
            if (bSuccess && null != newDriveInfo && newDriveInfo.IsReady)
            {
                try
                {
                    availableFreeSpace = newDriveInfo.AvailableFreeSpace;
                    existingFilesBytes = VideoFileManager.DetectCandidateVideoDirectoryExistingDiskUsage(newPath).UsedBytes;
                }
                catch (Exception x)
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception getting available free space for proposed drive {0}, ex={1}", oldPath, x));
                }
            }
            //--Request user authorization for changing drives, with a caveat. We want to be able to change quota on present drive without wasting users
            //--time for confirmation, unless they are actually moving files.
            bool bNewDrive = false;
            if (null != oldDriveInfo && null != newDriveInfo && !String.IsNullOrEmpty(newDriveInfo.Name) && oldDriveInfo.Name == newDriveInfo.Name)
            {
                bNewDrive = true;
            }

            bool bPathChange;
            bool bQuotaChange;
            // bPathChange is true when the untrimmed path box differs, ignoring case, from the
            // active root; bQuotaChange compares whole MB.
            CheckForPathOrAllocationChanges(out bPathChange, out bQuotaChange);
            if (bSuccess)
            {
                if (bPathChange && !bNewDrive)
                {
                    if (!ValidateProposedDrive(newPath))
                    {
                        bSuccess = false;
                    }
                }
            }

            bool bMoveFiles = false;
            if (bSuccess)
            {
                // The move question is asked only for a path change with video present. Yes sets
                // bMoveFiles. No changes the path and leaves the files in place. Cancel abandons
                // the apply.
                if (bPathChange && currentVideoFileTotalBytes > 0L)
                {
                    msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_MoveExistingFilesQuestion, Shlwapi.StrFormatByteSize(currentVideoFileTotalBytes));
                    DialogResult r = MessageBox.Show(this, msg, Properties.Resources.VideoFileManager_MoveExistingVideoFiles, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (DialogResult.Cancel == r)
                    {
                        bSuccess = false;
                    }
                    if (DialogResult.Yes == r)
                    {
                        bMoveFiles = true;
                    }
                }
            }
            if (bSuccess)
            {
                // Example with L standing for C.s64FreeSpaceLowerLimit: moving 30 GB onto a drive
                // with 40 GB free leaves 10 GB, which must be at least L plus 100 MB or the apply
                // stops with a warning naming the drive.
                if (bPathChange && !bNewDrive)
                {
                    //--If the user has requested we migrate the files to new path, verify that the new drive has enough free space. Move is accomplished
                    //--by copying files and then deleting them in the original location, so the new drive must have available space of the total
                    //--footprint of the files to move. We will also leave some overhead for the rest of the OS on the new drive.
                    if (bMoveFiles && (availableFreeSpace - currentVideoFileTotalBytes) < (C.s64FreeSpaceLowerLimit + 100 * C.s64OneMB))
                    {
                        string driveName = newDriveInfo.Name.ToUpper(CultureInfo.CurrentCulture);
                        string s = string.Format(Properties.Resources.DiskUsageForm_NotEnoughFreeSpaceOnNewDriveToMoveFiles, driveName, Shlwapi.StrFormatByteSize(newDriveInfo.AvailableFreeSpace));
                        string sCaption = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_InsufficientFreeSpaceOnDrive0_Format, driveName);
                        MessageBox.Show(this, s, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bSuccess = false;
                    }
                }
            }
            //--Now check if the new quota is valid.
            long proposedQuotaBytes = GetProposedQuotaBytes();
            // GetProposedQuotaBytes returns -1 for an empty or unparsable box. This error is shown
            // even when an earlier check has already failed.
            if (proposedQuotaBytes < 0)
            {
                msg = Properties.Resources.DiskUsageForm_TheValueYouEnteredForTheDiskQuotaWasNotValid;
                MessageBox.Show(this, msg, Properties.Resources.InvalidEntry, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bSuccess = false;
            }
            //--Verify quota is at least the minimum allowed. Anything smaller is an unnecessary hassle for users.
            if (bSuccess && proposedQuotaBytes < C.s64DiskQuota_MinAllowed)
            {
                string sLimit = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_DiskQuota_MinAllowed, Shlwapi.StrFormatByteSize(C.s64DiskQuota_MinAllowed));
                MessageBox.Show(this, sLimit, Properties.Resources.InvalidEntry, MessageBoxButtons.OK, MessageBoxIcon.Information);
                bSuccess = false;
            }
            // totalBytesForQuota is what will sit under the new root after the apply: files
            // already found in the candidate directory, plus the moved files when moving.
            long totalBytesForQuota = existingFilesBytes;
            if (bMoveFiles)//--By moving files first, we've possibly increased the number of bytes in new drive which is the amount the quota check must use.
            {
                totalBytesForQuota += currentVideoFileTotalBytes;
            }
            bool bMassiveDelete = false;
            // bytesToDelete is positive only when the new quota is below what will be stored.
            long bytesToDelete = totalBytesForQuota - proposedQuotaBytes;
            // Example: 40 GB stored with a 30 GB quota gives 10 GB to delete, which is 25 percent,
            // so the user is asked. 10,000 MB stored with 9,900 MB proposed is 1 percent and under
            // C.s64OneGB, so the user is instead offered a quota of 10,001 MB.
            if (bSuccess && bytesToDelete > 0L)
            {
                // nextSmallerQuota is in MB: the stored total truncated to whole MB, plus one. It
                // is the smallest whole-MB quota that holds everything; for example, 10,000.4 MB
                // stored gives 10,001.
                long nextSmallerQuota = 1 + totalBytesForQuota / C.s64OneMB;
                //--If deleting 25% or more, or at least 1GB, ask the user to confirm. Otherwise, offer to set the quota so that none is deleted.
                if (((100L * bytesToDelete) / totalBytesForQuota) >= 25 || bytesToDelete >= C.s64OneGB)
                {
                    // Yes schedules the deletion to run after the commit. No keeps the smaller
                    // quota without an immediate deletion. Any other answer abandons the apply,
                    // including the Cancel returned when the root directory is missing.
                    DialogResult r = GetUserActionForMassiveDeletion(proposedQuotaBytes, totalBytesForQuota);
                    if (DialogResult.Yes == r)
                    {
                        bMassiveDelete = true;
                    }
                    else if (DialogResult.No != r)
                    {
                        bSuccess = false;
                    }
                }
                else
                {
                    // Yes raises the quota to nextSmallerQuota and shows it in the box. No keeps
                    // the typed quota. Cancel abandons the apply.
                    string s = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_OfferToSetQuotaToMinValue, nextSmallerQuota);
                    DialogResult r = MessageBox.Show(this, s, Properties.Resources.VideoFileManager_VideoFilesExceedQuota, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (DialogResult.Cancel == r)
                    {
                        bSuccess = false;
                    }
                    if (DialogResult.Yes == r)
                    {
                        proposedQuotaBytes = nextSmallerQuota * C.s64OneMB;
                        m_TextBox_MaxDiskAllocation.Text = nextSmallerQuota.ToString("n0", CultureInfo.CurrentCulture);// display at least our best guess as to what will start to work
                        m_TextBox_MaxDiskAllocation.Refresh();
                    }
                }
            }
            //--We verify that we are attempting to set not greater than max quota (free space + present usage, keeping a buffer). We require a user response 
            //--to OK/Cancel confirming the maximum set operation.
            long limit = totalBytesForQuota + availableFreeSpace - C.s64FreeSpaceLowerLimit - 100 * C.s64OneMB;
            // limit is the largest quota that still leaves C.s64FreeSpaceLowerLimit plus 100 MB
            // free once everything counted in totalBytesForQuota is stored. Example with L for
            // that constant: 20 GB stored and 50 GB free gives 70 GB minus L minus 100 MB. OK
            // lowers the quota to limit, shown truncated to MB; Cancel abandons.
            if (bSuccess && proposedQuotaBytes > limit)
            {
                string buttonAndDriveInfo = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_OfferToSetQuotaToMaxValue, newDriveInfo.Name.ToUpper(CultureInfo.CurrentCulture), limit / C.s64OneMB);
                string caption = string.Format(CultureInfo.CurrentCulture, buttonAndDriveInfo, newDriveInfo.Name.ToUpper(CultureInfo.CurrentCulture));
                DialogResult r = MessageBox.Show(this, buttonAndDriveInfo, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                if (DialogResult.OK == r)
                {
                    proposedQuotaBytes = limit;
                    long proposedQuotaMB = proposedQuotaBytes / C.s64OneMB;
                    m_TextBox_MaxDiskAllocation.Text = proposedQuotaMB.ToString("n0", CultureInfo.CurrentCulture);
                    m_TextBox_MaxDiskAllocation.Refresh();//--see comment a few lines up
                }
                else
                {
                    bSuccess = false;
                }
            }
            // Directory creation and the permission test come last, so nothing is created on disk
            // until every value check and dialog has passed.
            if (bSuccess)
            {
                if (!EnsureDirectoryExistsOrCreateIt(newPath))
                {
                    bSuccess = false;
                }
            }
            if (bSuccess)
            {
                if (!TestDirectoryPermissions(newPath))
                {
                    bSuccess = false;
                }
            }
            // On failure, the path box and quota box are reset from the active settings. Their
            // TextChanged handlers then recompute the Apply button.
            if (!bSuccess)
            {
                SetVideoPathText_ThreadSafe(G.VideoFileManager.RootVideoDirectory);
                UpdateMaxAllocationTextBoxes(oldDriveInfo);
                return false;
            }

            //--All checks passed. Everything good to go.
            bool bApplySuccessful = true;
            // Commit order: quota, then root, then the cached drive. With a move, directories are
            // ensured under the new root for active and deleted cameras, the files are moved and
            // all indexes are rebuilt in a progress dialog. Without a move, only the segment
            // indexes are reloaded.
            try
            {
                G.VideoFileManager.DiskQuotaBytes = proposedQuotaBytes;
                G.VideoFileManager.RootVideoDirectory = newPath;
                m_DriveInfo = newDriveInfo;
                if (bMoveFiles)
                {
                    //--First, create all camera directories, both active and inactive. Otherwise, subsequent list construction won't know of prior names of
                    //--inactive cameras.
                    CCameraCollection cameras = G.CameraMgr.GetCameraCollectionCopy();
                    foreach (CCamera cam in cameras)
                    {
                        G.VideoFileManager.EnsureCameraVideoDirectory(cam);
                    }
                    cameras = G.CameraMgr.GetDeletedCameraCollectionCopy();
                    foreach (CCamera cam in cameras)
                    {
                        G.VideoFileManager.EnsureCameraVideoDirectory(cam);
                    }
                    bApplySuccessful = MoveOldVideoFiles(oldPath, newPath);
                    VideoFileOperationDialog.CreateAndShowDialog_RebuildAllCameraSegmentsIndex(this, MyBitmaps.CommandCenterIcon, Properties.Resources.DiskUsageForm_RebuildingVideoLists);
                }
                else
                {
                    G.VideoFileManager.LoadAllSegmentsIndexes(null);
                }
            }
            catch (Exception x)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in DiskUsageForm:ApplyChanges, {0}", x.Message), true);
                bApplySuccessful = false;
            }
            finally
            {
                // The finally block re-syncs the path box, the quota labels and the list with
                // whatever the video file manager now holds, even when the commit threw partway
                // through.
                SetVideoPathText_ThreadSafe(G.VideoFileManager.RootVideoDirectory);
                UpdateMaxAllocationTextBoxes(m_DriveInfo);
                m_listviewUpdateTimer.Change(0, Timeout.Infinite);
            }

            // Runs after the re-sync so the Apply button reflects the committed state; the out
            // values are not used.
            CheckForPathOrAllocationChanges(out bPathChange, out bQuotaChange);

            // The mass deletion runs after the commit, so it works against the new root and quota.
            // The log lines before and after it record the sizes in MB.
            if (bMassiveDelete)
            {
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Starting delete operation, deleting {0:n0} MB to go from {1:n0} MB to new quota of {2:n0} MB", (totalBytesForQuota - proposedQuotaBytes) / C.s64OneMB,
                        totalBytesForQuota / C.s64OneMB, proposedQuotaBytes / C.s64OneMB));
                VideoFileOperationDialog.CreateAndShowDialog_DeleteFilesForQuota(this, MyBitmaps.CommandCenterIcon, Properties.Resources.DiskUsageForm_DeletingOldestVideoFilesToMeetYourNewQuota, totalBytesForQuota, proposedQuotaBytes);
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "End of delete operation, {0:n0} MB of files remain, quota is {1:n0} MB", G.VideoFileManager.TotalDiskSpaceUsed.UsedBytes / C.s64OneMB, G.VideoFileManager.DiskQuotaBytes / C.s64OneMB));
            }

            // True when the commit and any move finished without an exception and
            // MoveOldVideoFiles returned true. The Apply click handler ignores this value.
            return bApplySuccessful;
        }

        /// <summary>
        /// Asks whether to delete the oldest files now to meet a smaller quota, listing current
        /// usage, new quota and the amount to delete in MB. It returns Cancel without asking when
        /// the active root directory is missing. The default button is the second one, No. The
        /// free-space figure is read only for the log line.
        /// </summary>
        private DialogResult GetUserActionForMassiveDeletion(long proposedQuotaBytes, long filesTotalBytes)
        {
            DialogResult result = DialogResult.Cancel;
            if (!System.IO.Directory.Exists(G.VideoFileManager.RootVideoDirectory))
            {
                return result;
            }
            long availableFreeSpace = 0;
            DriveInfo di = new DriveInfo(G.VideoFileManager.RootVideoDirectory);
            if (null != di)
            {
                availableFreeSpace = di.AvailableFreeSpace;//--This is for diagnostic logging only, not used below here.
            }
            //--Compile drive name, oroginal and proposed total data volume, and quota differences.
            long dataToDelete = filesTotalBytes - proposedQuotaBytes;

            G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Video File Deletion Warning dialog, New Usage {0:n0} MB, New Quota {1:n0} MB, Free Space {2:n0} MB, To Delete {3:n0} MB", filesTotalBytes / C.s64OneMB
                , proposedQuotaBytes / C.s64OneMB, availableFreeSpace / C.s64OneMB, dataToDelete / C.s64OneMB));

            //--Display modal dialog allowing user to actually delete, confirm (or cancel) and perform data set reduction
            string buttons = Properties.Resources.VideoFileManager_VideoFilesExceedQuota;
            StringBuilder sb = new StringBuilder();
            sb.Append(Properties.Resources.DiskUsageForm_ALargeNumberOfYourOldestVideoFilesMustBeDeleted + Environment.NewLine + Environment.NewLine);
            sb.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_CurrentUsage_Format, filesTotalBytes / C.s64OneMB);
            sb.Append(Environment.NewLine);
            sb.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_NewQuota_Format, proposedQuotaBytes / C.s64OneMB);
            sb.Append(Environment.NewLine);
            sb.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_AmountToDelete_Format, dataToDelete / C.s64OneMB);
            sb.Append(Environment.NewLine + Environment.NewLine);
            sb.Append(Properties.Resources.DiskUsageForm_DoYouWantCommandCenterToImmediatelyDeleteYourOldestVideoFiles);
            result = G.MainForm.ShowModalMessageBox(sb.ToString(), buttons, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return result;
        }

        private delegate void Delegate_String(String s);
        /// <summary>
        /// Sets the path box on the UI thread. The assignment raises DiskUsageVideoPath_TextChanged
        /// and so recomputes the Apply button.
        /// </summary>
        private void SetVideoPathText_ThreadSafe(string txt)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_String(SetVideoPathText_ThreadSafe), new object[] { txt });
                return;
            }
            this.m_TextBox_VideoPath.Text = txt;
        }
        /// <summary>
        /// On failure, ApplyChanges has already shown its own messages and restored the boxes.
        /// </summary>
        private void m_Button_DiskUsage_Apply_Click(object sender, EventArgs e)
        {
            ApplyChanges();//--Check that user entries are valid, get user confirmation, perform whatever moves and delete operations are needed.
        }

        /// <summary>
        /// Return in the quota box calls ApplyChanges directly, whatever the Apply button's state,
        /// and ApplyChanges runs its full checks on the current values.
        /// </summary>
        private void m_TextBox_MaxDiskAllocation_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                //--Simulate clicking the Apply button.
                ApplyChanges();
            }
        }

        /// <summary>
        /// Return in the path box moves focus on to the quota box instead of applying, so both
        /// values can be entered in one pass.
        /// </summary>
        private void m_TextBox_VideoPath_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                //--Move focus to max disk alloc control.
                m_TextBox_MaxDiskAllocation.Focus();
            }
        }

        /// <summary>
        /// True when the path box matches the active root, compared case-insensitively in the
        /// current culture. Trailing spaces or a trailing separator make it false, although
        /// ApplyChanges trims the text before use.
        /// </summary>
        private bool bPathIsCurrentActiveVideoPath
        {
            get
            {
                return 0 == String.Compare(m_TextBox_VideoPath.Text, G.VideoFileManager.RootVideoDirectory, true, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Verifies the new proposed drive or directory is valid for video file storage. The individual sub-methods log explanatory text to the
        /// event logger and create error dialog MessageBox if validation fails. Caller only has to check that the bool indicated correctness
        /// and whether to abort attempting to change.
        /// </summary>
        /// <param name="newPath"></param>
        /// <returns></returns>
        private bool ValidateProposedDrive(string newPath)
        {
            bool bIsValid = false;
            string sInvalidDriveError = string.Empty;
            DriveInfo di = null;
            try
            {
                di = new DriveInfo(newPath);
                if (null == di)
                {
                    ShowDirectoryCreationErrorMessageBox(newPath, string.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_0_IsNotAValidDirectoryToStoreVideoFiles_Format, newPath));
                }
                // IsDriveSupportedForVideoDirectory supplies the refusal text through
                // sInvalidDriveError. An exception from it or from DriveInfo counts as
                // unsupported, and a generic message is used when no text came back. On failure
                // the path box reverts to the active root.
                bIsValid = VideoFileManager.IsDriveSupportedForVideoDirectory(di, out sInvalidDriveError);
            }
            catch (Exception)
            {
                bIsValid = false;
            }
            if (!bIsValid)
            {
                string msg;
                if (!string.IsNullOrEmpty(sInvalidDriveError))
                {
                    msg = sInvalidDriveError;
                }
                else
                {
                    msg = Properties.Resources.DiskUsageForm_TheValueYouEnteredIsNotValidPleaseEnterAValidValue;
                }
                MessageBox.Show(this, msg, Properties.Resources.DiskUsageForm_InvalidVideoPath, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                //--If we have an invalid entry, restore to the valid state (current video root path)
                SetVideoPathText_ThreadSafe(G.VideoFileManager.RootVideoDirectory);
            }
            return bIsValid;
        }

        /// <summary>
        /// Returns true when the directory already exists. Otherwise the user is asked to create
        /// it. Yes creates it and, on success, points m_DriveInfo at the new path; No returns
        /// false.
        /// </summary>
        private bool EnsureDirectoryExistsOrCreateIt(string newPath)
        {
            bool bDirectoryExists = true;
            if (!System.IO.Directory.Exists(newPath))
            {
                DialogResult r = DialogResult.Yes;
                {
                    string s = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_ConfirmCreateDirectory, newPath);
                    r = G.MainForm.ShowModalMessageBox(s, Properties.Resources.VideoFileManager_CreateDirectory, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                }
                if (DialogResult.Yes == r)
                {
                    bDirectoryExists = CreateVideoPath(newPath);

                    if (bDirectoryExists)
                    {
                        m_DriveInfo = new DriveInfo(newPath);
                    }
                }
                else if (r == DialogResult.No)
                {
                    bDirectoryExists = false;
                }
            }
            return bDirectoryExists;
        }

        /// <summary>
        /// Creates the directory and maps UnauthorizedAccessException, PathTooLongException and any
        /// other exception to a specific explanation in a modal error box, returning false for
        /// each. Directory.CreateDirectory does not fail when the directory already exists.
        /// </summary>
        public bool CreateVideoPath(string newPath)
        {
            bool bSucceeded = true;
            try
            {
                DirectoryInfo di = System.IO.Directory.CreateDirectory(newPath);
                if (null == di)
                {
                    bSucceeded = false;
                    ShowDirectoryCreationErrorMessageBox(newPath, Properties.Resources.VideoFileManager_CheckYourEntryForErrorsAndTryAgain);
                }
            }
            catch (UnauthorizedAccessException)
            {
                bSucceeded = false;
                ShowDirectoryCreationErrorMessageBox(newPath, Properties.Resources.VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory);
            }
            catch (PathTooLongException)
            {
                bSucceeded = false;
                ShowDirectoryCreationErrorMessageBox(newPath, Properties.Resources.VideoFileManager_ThePathIsTooLong_PleaseTryAgainWithAShorterPath);
            }
            catch (Exception)
            {
                bSucceeded = false;
                ShowDirectoryCreationErrorMessageBox(newPath, Properties.Resources.VideoFileManager_CheckYourEntryForErrorsAndTryAgain);
            }
            return bSucceeded;
        }

        /// <summary>
        /// Wraps VideoFileManager.TestDirectoryPermissions and shows a warning on failure, so
        /// ApplyChanges stops before any setting changes.
        /// </summary>
        private bool TestDirectoryPermissions(string newPath)
        {
            bool bSucceeded = true;
            if (!VideoFileManager.TestDirectoryPermissions(newPath))
            {
                bSucceeded = false;
                //--Pop a modal messagebox.
                string s = string.Format(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory);
                string sErr = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_InvalidVideoPath);
                MessageBox.Show(this, s, sErr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSucceeded;
        }

        /// <summary>
        /// Private utility for showing a user error.
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="reasonAndRecommendation">Should be a resource that takes no params</param>
        private void ShowDirectoryCreationErrorMessageBox(string directoryName, string reasonAndRecommendation)
        {
            // The message is the could-not-be-created text, two spaces, then the reason. The
            // reason is passed as a format string, so braces in it would be read as placeholders.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.VideoFileManager_TheDirectory0CouldNotBeCreated_Format, directoryName);
            sb.AppendFormat(CultureInfo.CurrentCulture, "  ");
            sb.AppendFormat(CultureInfo.CurrentCulture, reasonAndRecommendation);
            G.MainForm.ShowModalMessageBox(sb.ToString(), Properties.Resources.VideoFileManager_ErrorCreatingDirectory, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }
        private void m_TextBox_MaxDiskAllocation_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        //--Show a folder browser, returning the newly selected folder name.
        //--from http://msdn.microsoft.com/cs-cz/library/system.windows.forms.folderbrowserdialog.aspx
        private void m_Button_Browse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                string proposedPath = this.m_TextBox_VideoPath.Text.Trim();
                //--The browser will gracefully handle two possible cases here: that the proposed folder already exists, and that a navigation to
                //--a path up one level will find the parent. if the user requests to add a path not existing, the Browse window will also provide
                //--the opportunity to create it.
                if (System.IO.Directory.Exists(proposedPath))
                {
                    fbd.SelectedPath = proposedPath;
                }
                else
                {
                    //--If syntacically invalid, don't expect GetDirectoryName to throw, but enclose it anyway. If we get here, there must be a parent node.
                    string s = null;
                    try
                    {
                        s = System.IO.Path.GetDirectoryName(proposedPath);
                    }
                    catch (Exception)
                    {
                    }
                    if (!String.IsNullOrEmpty(s) && System.IO.Directory.Exists(s))
                    {
                        fbd.SelectedPath = s;
                    }
                    else
                    {
                        //--As a last resort, select the present-day operating folder.
                        fbd.SelectedPath = G.VideoFileManager.RootVideoDirectory;
                    }
                }
                //--Turn off watchdog to guard against the modal dialog hanging the app.
                G.MainForm.Enable_Timer_Watchdog(false);

                fbd.ShowNewFolderButton = true;
                // The watchdog stays off while the modal dialog runs and is switched back on after
                // the using block, whatever the result. On OK, the chosen folder goes into the
                // path box, whose TextChanged handler enables Apply if it differs from the active
                // root, and focus ends in the quota box.
                DialogResult r = fbd.ShowDialog();

                if (DialogResult.OK == r)
                {
                    this.m_TextBox_VideoPath.Text = fbd.SelectedPath;
                    this.m_TextBox_VideoPath.SelectAll();
                    this.m_TextBox_VideoPath.Focus();
                    this.m_TextBox_MaxDiskAllocation.Focus();
                }
            }
            //--Re-enable watchdog timer.
            G.MainForm.Enable_Timer_Watchdog(true);
        }

        /// <summary>
        /// These event handlers trigger when the text in either the path or quota controls change. When they change, there is a companion
        /// internal state value that then becomes changed too. At the same time, based on whether the path or quota have been changed, the state of 
        /// the Apply button is changed. So long as the internal state doesn't change and thus the Apply button is not re-enabled, there is no action
        /// that can be taken by the application.
        /// These do not represent any change in the actual drives. Neither does the Apply button being disabled or enabled. 
        /// When the user clicks Apply button, all the user's changes are passed to the VideoFileMgr to process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiskUsageVideoPath_TextChanged(object sender, EventArgs e)
        {
            {
                bool bPathChange;
                bool bQuotaChange;
                // Only the Apply-button side effect matters here; the out values are discarded.
                // DiskUsageQuota_TextChanged does the same for the quota box.
                CheckForPathOrAllocationChanges(out bPathChange, out bQuotaChange);
            }
        }

        private void DiskUsageQuota_TextChanged(object sender, EventArgs e)
        {
            {
                bool bPathChange;
                bool bQuotaChange;
                CheckForPathOrAllocationChanges(out bPathChange, out bQuotaChange);
            }
        }

        /// <summary>
        /// Check for non-null or empty string in the Max Diskspace allocation textbox, and return
        /// the entered MB value converted to bytes, or -1 if the entered value was invalid or unacceptable.
        /// </summary>
        /// <returns></returns>
        private long GetProposedQuotaBytes()
        {
            // Example: "1,500 MB" becomes "1500", then 1500 times C.s64OneMB bytes. Text without
            // digits leaves an empty string, which Convert.ToInt64 rejects, giving -1. Digits too
            // large for a long also throw and give -1. Because every non-digit is dropped, a minus
            // sign cannot make the value negative.
            long quotaBytes = -1;
            try
            {
                string quotaText = this.m_TextBox_MaxDiskAllocation.Text;
                if (string.IsNullOrEmpty(quotaText))
                {
                    return quotaBytes;
                }

                //--Strip all the non digit chars, as the user will have an easier time if commas are included, or spaces.
                string dg = RemoveNonDigitsFromString(quotaText);

                //--Get the 64 bit value for the quota text, in MB units.
                quotaBytes = Convert.ToInt64(dg, CultureInfo.CurrentCulture);

                //--Convert to bytes from units.
                quotaBytes *= C.s64OneMB;

                if (quotaBytes < 0)
                {
                    quotaBytes = -1;
                }
            }
            catch (Exception)
            {
                quotaBytes = -1;
            }
            return quotaBytes;
        }

        /// <summary>
        /// Sets pathChanged from the path box and allocChanged by comparing whole MB, then enables
        /// Apply if either is true. An unparsable quota is -1 bytes, which divides to 0 MB, so it
        /// counts as a change unless the active quota is under 1 MB. Example: typing 50,000 when
        /// the active quota is 50,000 MB plus a few hundred KB counts as unchanged.
        /// </summary>
        private void CheckForPathOrAllocationChanges(out bool pathChanged, out bool allocChanged)
        {
            pathChanged = false;
            if (!bPathIsCurrentActiveVideoPath)
            {
                pathChanged = true;
            }

            long proposedQuotaMB = GetProposedQuotaBytes() / C.s64OneMB;
            long activeQuotaMB = G.VideoFileManager.DiskQuotaBytes / C.s64OneMB;

            allocChanged = (activeQuotaMB != proposedQuotaMB);

            EnableControl_ThreadSafe(this.m_Button_DiskUsage_Apply, pathChanged || allocChanged ? true : false);
        }

        /// <summary>
        /// Keeps the characters for which Char.IsDigit is true, in their order, dropping
        /// separators, spaces and unit letters.
        /// </summary>
        private string RemoveNonDigitsFromString(string InputString)
        {
            StringBuilder textBuilder = new StringBuilder();
            foreach (char c in InputString)
            {
                if (Char.IsDigit(c))
                {
                    textBuilder.Append(c);
                }
            }

            return textBuilder.ToString();
        }
        #endregion
        #region Window State
        /// <summary>
        /// Writes two lines, X then Y, each as identifier:instance:key:value in the invariant
        /// culture, then a line holding only a slash. RestoreState reads the two lines back in the
        /// same order.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            String s = String.Format(ci, "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, PersSubObj.WinLoc_X, this.Location.X);
            sw.WriteLine(s);
            s = String.Format(System.Globalization.CultureInfo.InvariantCulture
                , "{0}:{1}:{2}:{3}", m_PersObj, m_u8InstanceNum, PersSubObj.WinLoc_Y, this.Location.Y);
            sw.WriteLine(s);

            sw.WriteLine("/");
        }
        
        /// <summary>
        /// Reads the next two lines as X and Y in the order SaveState wrote them; the identifier
        /// fields are read but not checked. A missing line or an unparsable value leaves the
        /// default 641 or 0. StartPosition must be Manual for the assigned Location to be honoured
        /// when the form is shown.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            string sIdent;
            string sInstance;
            string sSubtype;
            string sVal;

            Int32 WinLoc_X = 641;
            Int32 WinLoc_Y = 0;

            if (CPers.GetParamsFromNextLine(sr, out sIdent, out sInstance, out sSubtype, out sVal))
            {
                try
                {
                    WinLoc_X = Convert.ToInt32(sVal, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
            if (CPers.GetParamsFromNextLine(sr, out sIdent, out sInstance, out sSubtype, out sVal))
            {
                try
                {
                    WinLoc_Y = Convert.ToInt32(sVal, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }

            StartPosition = FormStartPosition.Manual;
            this.Location = new Point(WinLoc_X, WinLoc_Y);
        }
        #endregion
        #region Pseudoclass DiskUsage Listview Data

        /// <summary>
        /// The timer and the event subscriptions are set up here rather than in the constructor, so
        /// the handlers that call m_listviewUpdateTimer.Change depend on Load having run.
        /// </summary>
        private void CDiskUsageForm_Load(object sender, EventArgs e)
        {
            m_listviewUpdateTimer = new System.Threading.Timer(new TimerCallback(UpdateDiskUsageInfo), null, Timeout.Infinite, Timeout.Infinite);
            RegisterForExternalEvents();
        }

        private delegate void Delegate_UpdateDiskUsageInfo(object stateinfo);
        /// <summary>
        /// Timer callback, entered on a pool thread and re-posted to the UI thread. It rebuilds the
        /// list from scratch: it detaches the old inactive-camera handlers and clears groups and
        /// rows. It then creates rows for active cameras by number and for inactive cameras with
        /// video directories, adds the totals row, re-applies the last sort and sets the height.
        /// </summary>
        private void UpdateDiskUsageInfo(object stateinfo)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_UpdateDiskUsageInfo(UpdateDiskUsageInfo), new object[] { stateinfo });
                return;
            }

            using (WaitCursor waitCursor = new WaitCursor())
            {
                m_ListView_DiskUsageDetails.BeginUpdate();
                // Handlers attached to inactive cameras' segment indexes in the previous rebuild
                // are detached before the rows are cleared, so repeated rebuilds do not stack
                // duplicate subscriptions.
                foreach (ListViewItem item in m_ListView_DiskUsageDetails.Items)
                {
                    if (null != item && item.Group.Header == "Inactive Cameras")
                    {
                        CCamera cam = (CCamera)item.Tag;
                        if (null != cam && null != cam.VideoSegments)
                        {
                            cam.VideoSegments.VideoSegmentDeleted -= new EventHandler<VideoSegmentDeleteEventArgs>(InactiveCamera_VideoSegments_VideoSegmentDeleted);
                            cam.VideoSegments.Loaded -= new EventHandler(VideoSegments_Loaded);
                            cam.VideoSegments.Rebuilt -= new EventHandler<VideoSegmentsIndexRebuiltEventArgs>(VideoSegments_Rebuilt);
                        }
                    }
                }

                m_ListView_DiskUsageDetails.Groups.Clear();
                m_ListView_DiskUsageDetails.Items.Clear();
                m_ListView_DiskUsageDetails.Invalidate();
                m_TotalsListViewItem = null;

                // Estimated list height in pixels: 22 + 35 + 23 + 29 = 109 fixed, plus 27 per
                // camera group and 15 per camera row, plus 14 when both groups appear. Example: 3
                // active and 2 inactive cameras give 109 + 27 + 45 + 14 + 27 + 30 = 252. The
                // result is capped at 360 below.
                int iHeight = 22;//--Column header.
                iHeight += 35;//--Totals group rows.
                iHeight += 23;//-Totals LVi height
                iHeight += 29;//--Bottom margin quantity.

                // bActiveCamerasExist is set false when at least one camera object exists, and the
                // inactive branch adds its 14-pixel gap only in that case.
                bool bActiveCamerasExist = true;
                int cams = G.CameraMgr.u8NumCameraObjects;
                if (cams > 0)
                {
                    bActiveCamerasExist = false;
                    iHeight += 27;
                    iHeight += cams * 15;

                    ListViewGroup activeGroup = new ListViewGroup("ActiveCamerasGroupTitle", Properties.Resources.DiskUsageForm_ActiveCameras);
                    // Active cameras are looked up by camera number 1 through 16, so rows are
                    // created in camera-number order and unused numbers are skipped.
                    for (sbyte i = 1; i <= 16; i++)
                    {
                        CCamera cam = G.CameraMgr.CameraNumber2Camera(i);
                        if (null != cam)
                        {
                            CreateListViewItem(cam, activeGroup);
                        }
                    }
                }
                // Each listed inactive camera's segment index is subscribed for deletions, loads
                // and rebuilds. Those handlers restart the refresh timer just as the camera
                // manager handlers do.
                CCameraCollection cc = G.VideoFileManager.InactiveCamerasWithVideoDirectory; ;
                if (cc.Count > 0)
                {
                    if (!bActiveCamerasExist)
                    {
                        iHeight += 14;
                    }
                    iHeight += 27;
                    iHeight += cc.Count * 15;

                    ListViewGroup inactiveGroup = new ListViewGroup("InactiveCamerasGroupTitle", Properties.Resources.DiskUsageForm_InactiveCameras);
                    foreach (CCamera cam in cc)
                    {
                        if (null != cam)
                        {
                            CreateListViewItem(cam, inactiveGroup);
                            if (null != cam.VideoSegments)
                            {
                                cam.VideoSegments.VideoSegmentDeleted += new EventHandler<VideoSegmentDeleteEventArgs>(InactiveCamera_VideoSegments_VideoSegmentDeleted);
                                cam.VideoSegments.Loaded += new EventHandler(VideoSegments_Loaded);
                                cam.VideoSegments.Rebuilt += new EventHandler<VideoSegmentsIndexRebuiltEventArgs>(VideoSegments_Rebuilt);
                            }
                        }
                    }
                }
                ListViewGroup totalGroup = new ListViewGroup("TotalsGroupTitle", Properties.Resources.DiskUsageForm_Totals);
                CreateTotalsListViewItem(totalGroup);
                // The last header sort survives rebuilds because m_previouslySortedColumn is kept
                // between them.
                if (-1 != m_previouslySortedColumn)
                {
                    SortGroupsBasedOnColumn(m_previouslySortedColumn);
                }
                m_ListView_DiskUsageDetails.Height = iHeight > 360 ? 360 : iHeight;
                m_ListView_DiskUsageDetails.EndUpdate();
            }
        }
        /// <summary>
        /// These three segment-index handlers are attached only to inactive cameras, in
        /// UpdateDiskUsageInfo, and restart the timer only while the form is visible.
        /// </summary>
        void VideoSegments_Rebuilt(object sender, VideoSegmentsIndexRebuiltEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }

        private void VideoSegments_Loaded(object sender, EventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }

        void InactiveCamera_VideoSegments_VideoSegmentDeleted(object sender, VideoSegmentDeleteEventArgs e)
        {
            if (Visible)
            {
                m_listviewUpdateTimer.Change(DISK_SPACE_UPDATE_RATE, Timeout.Infinite);
            }
        }

        private delegate void Delegate_CreateListViewItem(CCamera c, ListViewGroup lvg);
        /// <summary>
        /// Adds one row for a camera, adding its group to the list on first use. The row gets five
        /// empty sub-items after its own text, making six cells for six columns, which
        /// UpdateListViewItem fills by DVListViewColumnIndex. The camera is kept in Tag for the
        /// context-menu code.
        /// </summary>
        private void CreateListViewItem(CCamera camera, ListViewGroup group)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_CreateListViewItem(CreateListViewItem), new object[] { camera, group });
                return;
            }
            if (!m_ListView_DiskUsageDetails.Groups.Contains(group))
            {
                m_ListView_DiskUsageDetails.Groups.Add(group);
            }
            ListViewItem lvi = new ListViewItem(string.Empty, group);
            lvi.Tag = camera;
            group.Items.Add(lvi);
            ListViewItem.ListViewSubItemCollection subItemCollection = new ListViewItem.ListViewSubItemCollection(lvi);
            subItemCollection.AddRange(new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
            UpdateListViewItem(camera, lvi);
            m_ListView_DiskUsageDetails.Items.Add(lvi);
        }

        private delegate void Delegate_UpdateListViewItem(CCamera c, ListViewItem l);
        /// <summary>
        /// Fills a row from the camera's segment index: folder name, segment count, and
        /// unprotected, protected and total bytes shown in MB to one decimal. Each cell's Tag holds
        /// the unformatted value beside the text. With a null lvi, the row is found by comparing
        /// each Tag with the camera by reference; with no match, nothing is updated.
        /// </summary>
        private void UpdateListViewItem(CCamera camera, ListViewItem lvi)
        {
            if (null == camera)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_UpdateListViewItem(UpdateListViewItem), new object[] { camera, lvi });
                return;
            }
            if (null == lvi)
            {
                //--find the lvi existing containing the camera object. The search overhead isn't a problem for expected number of cameras.
                foreach (ListViewItem item in m_ListView_DiskUsageDetails.Items)
                {
                    if (item != null && (object)camera == (CCamera)item.Tag)
                    {
                        lvi = item;
                        break;
                    }
                }
            }
            if (null == lvi)
            {
                return;
            }
            ListViewItem.ListViewSubItemCollection collection = lvi.SubItems;
            double div = C.s64OneMB;
            collection[(int)DVListViewColumnIndex.Camera].Text = VideoFileManager.GetCameraVideoFolderName(camera);
            collection[(int)DVListViewColumnIndex.Camera].Tag = collection[(int)DVListViewColumnIndex.Camera].Text;
            collection[(int)DVListViewColumnIndex.FileCount].Text = string.Format(CultureInfo.CurrentCulture, "{0:n0}", camera.VideoSegments.Count);
            collection[(int)DVListViewColumnIndex.FileCount].Tag = camera.VideoSegments.Count;
            collection[(int)DVListViewColumnIndex.Unprotected].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", camera.VideoSegments.DiskSpaceUsed.UnprotectedBytes / div);
            collection[(int)DVListViewColumnIndex.Unprotected].Tag = camera.VideoSegments.DiskSpaceUsed.UnprotectedBytes;
            collection[(int)DVListViewColumnIndex.Protected].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", camera.VideoSegments.DiskSpaceUsed.ProtectedBytes / div);
            collection[(int)DVListViewColumnIndex.Protected].Tag = camera.VideoSegments.DiskSpaceUsed.ProtectedBytes;
            collection[(int)DVListViewColumnIndex.TotalUsage].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", camera.VideoSegments.DiskSpaceUsed.UsedBytes / div);
            collection[(int)DVListViewColumnIndex.TotalUsage].Tag = camera.VideoSegments.DiskSpaceUsed.UsedBytes;
        }
        private delegate void Delegate_CreateTotalsListViewItem(ListViewGroup g);
        /// <summary>
        /// Adds the Totals group to the list if needed. When m_TotalsListViewItem is null, it
        /// creates the single totals row with six empty cells, of which the first two stay empty.
        /// It then fills the row through UpdateTotalsListViewItem.
        /// </summary>
        private void CreateTotalsListViewItem(ListViewGroup group)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_CreateTotalsListViewItem(CreateTotalsListViewItem), new object[] { group });
                return;
            }
            if (!m_ListView_DiskUsageDetails.Groups.Contains(group))
            {
                m_ListView_DiskUsageDetails.Groups.Add(group);
            }
            if (null == m_TotalsListViewItem)
            {
                m_TotalsListViewItem = new ListViewItem();
                m_TotalsListViewItem.Group = group;
                m_TotalsListViewItem.Text = string.Empty;
                ListViewItem.ListViewSubItemCollection subItemCollection = new ListViewItem.ListViewSubItemCollection(m_TotalsListViewItem);
                subItemCollection.AddRange(new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });

                group.Items.Add(m_TotalsListViewItem);
                m_ListView_DiskUsageDetails.Items.Add(m_TotalsListViewItem);
            }
            UpdateTotalsListViewItem();
        }

        /// <summary>
        /// Sums segment counts and bytes over active cameras numbered 1 to 16 and over inactive
        /// cameras with video directories, and writes the sums to the totals row in MB. The
        /// free-space, current-usage and discard-date labels are refreshed here too, but only once
        /// m_DriveInfo is set.
        /// </summary>
        private void UpdateTotalsListViewItem()
        {
            if (null == m_TotalsListViewItem)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateTotalsListViewItem));
                return;
            }

            long nCamerasFileCount = 0;
            long nCamerasUnprotectedBytes = 0;
            long nCamerasProtectedBytes = 0;
            long nCamerasTotalBytes = 0;

            int cams = G.CameraMgr.u8NumCameraObjects;
            if (cams > 0)
            {
                for (sbyte i = 1; i <= 16; i++)
                {
                    CCamera cam = G.CameraMgr.CameraNumber2Camera(i);
                    if (null != cam)
                    {
                        VideoSegmentsIndex vsi = cam.VideoSegments;
                        if (null != vsi)
                        {
                            nCamerasFileCount += vsi.Count;
                            nCamerasUnprotectedBytes += vsi.DiskSpaceUsed.UnprotectedBytes;
                            nCamerasProtectedBytes += vsi.DiskSpaceUsed.ProtectedBytes;
                            nCamerasTotalBytes += vsi.DiskSpaceUsed.UsedBytes;
                        }
                    }
                }
            }
            CCameraCollection inactiveCameras = G.VideoFileManager.InactiveCamerasWithVideoDirectory;
            foreach (CCamera cam in inactiveCameras)
            {
                nCamerasFileCount += cam.VideoSegments.Count;
                nCamerasUnprotectedBytes += cam.VideoSegments.DiskSpaceUsed.UnprotectedBytes;
                nCamerasProtectedBytes += cam.VideoSegments.DiskSpaceUsed.ProtectedBytes;
                nCamerasTotalBytes += cam.VideoSegments.DiskSpaceUsed.UsedBytes;
            }
            ListViewItem.ListViewSubItemCollection subItemCollection = m_TotalsListViewItem.SubItems;
            if (null != subItemCollection)
            {
                double div = C.s64OneMB;
                subItemCollection[(int)DVListViewColumnIndex.FileCount].Text = string.Format(CultureInfo.CurrentCulture, "{0:n0}", nCamerasFileCount);
                subItemCollection[(int)DVListViewColumnIndex.Unprotected].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", nCamerasUnprotectedBytes / div);
                subItemCollection[(int)DVListViewColumnIndex.Protected].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", nCamerasProtectedBytes / div);
                subItemCollection[(int)DVListViewColumnIndex.TotalUsage].Text = string.Format(CultureInfo.CurrentCulture, "{0:n1}", nCamerasTotalBytes / div);
            }
            if (m_DriveInfo != null)
            {
                UpdateFreeSpaceTextBox(m_DriveInfo);
                UpdateCurrentUsageTextBoxesFromVideoFileMgr();
                UpdateDiscardDateTextBox();
            }
        }
        /// <summary>
        /// Move all the video files to a new directory. To do that, we also move all the old camera directories too, 
        /// even though they may not exist.
        /// </summary>
        /// <param name="strCurrentPath"></param>
        /// <param name="strNewPath"></param>
        /// <returns></returns>
        private bool MoveOldVideoFiles(string strCurrentPath, string strNewPath)
        {
            // Moves every top-level directory and file of the old root into the new root with one
            // shell move per pass, so the camera subdirectories keep their names. Returns false
            // for an empty path.
            if (String.IsNullOrEmpty(strCurrentPath) || String.IsNullOrEmpty(strNewPath))
            {
                return false;
            }
            DirectoryInfo di = new DirectoryInfo(strCurrentPath);
            if (di.Exists)
            {
                DirectoryInfo[] adi = di.GetDirectories();
                FileInfo[] afi = di.GetFiles();
                // When the old root is empty, nothing is moved and live video streaming is left
                // alone.
                if (adi.Length > 0 || afi.Length > 0) // there are some files and directories to move
                {
                    try
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Attempting to move the video files directory from {0} to {1}.", strCurrentPath, strNewPath), false);
                        //-- Turn off live video
                        G.CameraMgr.LiveVideoStreamingEnabled(false);

                        //--This move operation can fail in two ways: a hard error, such as a file being in use (like DLLs or EXEs when install is active),
                        //--or a user-canceled operation due to not-enough-space in destination directory or any other reason. Normally we show only a few
                        //--error codes in a dialog box to the user. But that's pretty unconsumable for public users. Instead we show a dialog,
                        //--allowing the user to continue moving residual files after fixing whatever problem happened. To use this, we need to construct
                        //--a search string that excludes files already moved.
                        bool bKeepTryingCopies = true;
                        // Each pass moves the entries in adi and afi. After a failure or a user
                        // abort, Retry re-reads the old root so the next pass carries only what
                        // was left behind; Cancel ends the loop.
                        while (bKeepTryingCopies)
                        {
                            bKeepTryingCopies = false;//--Unless the user tells us to, we don't want to loop.

                            //--Enumerate all directories and files to do the move.
                            StringBuilder sb = new StringBuilder();
                            foreach (DirectoryInfo subdi in adi)
                            {
                                // Reparse points, such as junctions and symbolic links, are left
                                // out of the move list.
                                if (subdi.Exists && (System.IO.FileAttributes.ReparsePoint != (subdi.Attributes & System.IO.FileAttributes.ReparsePoint)))
                                {
                                    sb.Append((subdi.FullName + '\0'));
                                }
                            }
                            foreach (FileInfo fi in afi)
                            {
                                if (fi.Exists && (System.IO.FileAttributes.ReparsePoint != (fi.Attributes & System.IO.FileAttributes.ReparsePoint)))
                                {
                                    sb.Append((fi.FullName + '\0'));
                                }
                            }
                            // pFrom is a list of paths, each ending in a null character, with one
                            // more null closing the list, as SHFileOperation requires. pTo carries
                            // the same double terminator.
                            sb.Append('\0');//tail string with another null
                            Shell32.SHFILEOPSTRUCT shFileOpStruct = new Shell32.SHFILEOPSTRUCT();
                            // The shell's progress and error windows are parented to whichever of
                            // this form or the main form is visible, or to no window at all.
                            if (this.Visible)
                            {
                                shFileOpStruct.hwnd = this.Handle;
                            }
                            else if (G.MainForm.Visible)
                            {
                                shFileOpStruct.hwnd = G.MainForm.Handle;
                            }
                            else
                            {
                                shFileOpStruct.hwnd = IntPtr.Zero;
                            }
                            shFileOpStruct.wFunc = Shell32.FileOpFunction.FO_MOVE;
                            shFileOpStruct.pFrom = sb.ToString();
                            shFileOpStruct.pTo = strNewPath + '\0' + '\0';
                            // These flags tell the shell to create folders without asking and to
                            // answer its confirmation prompts with yes, so the move proceeds
                            // without questions once it starts.
                            shFileOpStruct.fFlags = Shell32.FileOpFlags.FOF_NOCONFIRMMKDIR | Shell32.FileOpFlags.FOF_NOCONFIRMATION;
                            shFileOpStruct.lpszProgressTitle = Properties.Resources.VideoFileManager_MovingVideoDirectory;

							// The visible windows are disabled only while SHFileOperation blocks
							// this thread, and s_moveInProgress is raised around that same call.
							if (G.MainForm.Visible)
							{
                                G.MainForm.Enabled = false;
                            }
                            if (this.Visible)
                            {
                                this.Enabled = false;
                            }
                            s_moveInProgress = true;
                            int retVal = Shell32.SHFileOperation(ref shFileOpStruct);
                            s_moveInProgress = false;
                            //--Restore enablings for main window and disk usage window.
                            if (this.Visible)
                            {
                                this.Enabled = true;
                            }
                            if (G.MainForm.Visible)
                            {
                                G.MainForm.Enabled = true;
                            }
                            // A nonzero return or fAnyOperationsAborted means at least part of the
                            // content was not moved. The abort flag chooses between the cancelled
                            // wording and the error wording.
                            if (0 != retVal || shFileOpStruct.fAnyOperationsAborted)
                            {
                                string caption = string.Empty;
                                string text = string.Empty;
                                MessageBoxIcon icon;
                                if (shFileOpStruct.fAnyOperationsAborted)
                                {
                                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "User intentionally cancelled the move of video files from {0} to {1}", strCurrentPath, strNewPath), true);

                                    caption = Properties.Resources.DiskUsageForm_OperationCancelled;
                                    text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_YouHaveCancelledMovingYourVideoFilesBeforeTheOperationWasCompleted);
                                    icon = MessageBoxIcon.Question;
                                }
                                else
                                {
                                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Failed to move the video files directory from {0} to {1}. Error {2}", strCurrentPath, strNewPath, retVal), true);

                                    caption = Properties.Resources.VideoFileManager_FailedToMoveVideoDirectory;
                                    text = Properties.Resources.VideoFileManager_ErrorMovingOneOrMoreVideoFilesOrDirectories;
                                    icon = MessageBoxIcon.Error;
                                }
                                IWin32Window theParent = this;
                                if (!Visible && G.MainForm.Visible)
                                {
                                    theParent = G.MainForm;
                                }
                                else
                                {
                                    theParent = null;
                                }
                                DialogResult ret = MessageBox.Show(theParent, text, caption, MessageBoxButtons.RetryCancel, icon);
                                if (DialogResult.Retry == ret)
                                {
                                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Retrying to move remaining files in video file directory from {0} to {1}.", strCurrentPath, strNewPath), false);
                                    bKeepTryingCopies = true;//--User agreed to try again for remaining stuff. We toggle again to accomplish that.
                                    adi = di.GetDirectories();
                                    afi = di.GetFiles();
                                }
                                else
                                {
                                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cancelling trying to move remaining files in video file directory from {0} to {1}.", strCurrentPath, strNewPath), false);
                                    bKeepTryingCopies = false; //--Already false. Just reinforcing.
                                }
                            }
                            else
                            {
                                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Successfully moved the video files directory from {0} to {1}.", strCurrentPath, strNewPath), false);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Failed to move the video files directory from {0} to {1}. {2}", strCurrentPath, strNewPath, x.Message), true);
                        //--Don't show exception to customers.
                    }
                    finally
                    {
                        //-- Turn on live video
                        G.CameraMgr.LiveVideoStreamingEnabled(true);

                        // Live video is switched back on whatever happened in the loop, and in
                        // Search mode the timelines are invalidated so they are redrawn.
                        if (G.MainForm.DvssMode == DvssModes.Search)
                        {
                            G.TimeLine.InvalidateTimelines();
                        }
                    }
                }
            }
            return true;
        }

        #region Context Menu Management

        /// <summary>
        /// The totals row is deselected first, so it never counts as part of the selection. With
        /// nothing else selected, the menu is cancelled, which guarantees that PopulateContextMenu
        /// sees at least one selected row.
        /// </summary>
        private void contextMenuStripForCameras_Opening(object sender, CancelEventArgs e)
        {
            m_TotalsListViewItem.Selected = false;
            contextMenuStripForCameras.Items.Clear();
            if (m_ListView_DiskUsageDetails.SelectedItems.Count < 1)
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            PopulateContextMenu();
        }
        /// <summary>
        /// In either case, we know that at least one item is currently selected in the list view.
        /// We only display either merge or rebuild menu items depending on what camera types are selected.
        /// </summary>
        private void PopulateContextMenu()
        {
            // Items are rebuilt on every opening in this order: Rebuild, Merge, Delete, then
            // Activate or Remove. Each adder sets its own enabled state from the current
            // selection.
            AddRebuildMenuItem();
            AddMergeMenuItem();
            AddDeleteMenuItem();
            AddActivateMenuItem();
        }

        /// <summary>
        /// Only allow Activation if all selected cameras are inactive, and removal if all selected cameras are active.
        /// </summary>
        private void AddActivateMenuItem()
        {
            // Selected cameras are split by membership in ActiveCamerasWithVideoDirectory. All
            // inactive offers Activate, disabled once 16 camera objects exist. All active offers
            // Remove. A mix, or no camera rows, shows Activate disabled.
            ToolStripMenuItem fileMenu = new ToolStripMenuItem();
            CCameraCollection activateCams = new CCameraCollection();
            CCameraCollection removeCams = new CCameraCollection();
            foreach (ListViewItem item in m_ListView_DiskUsageDetails.SelectedItems)
            {
                if (item.Tag is CCamera)
                {
                    CCamera cam = item.Tag as CCamera;
                    if (G.VideoFileManager.ActiveCamerasWithVideoDirectory.Contains(cam))//--Active cameras can be removed.
                    {
                        removeCams.Add(cam);
                    }
                    else
                    {
                        activateCams.Add(cam);
                    }
                }
            }
            if (activateCams.Count > 0 && removeCams.Count == 0)
            {
                fileMenu.Text = Properties.Resources.DiskUsageForm_Activate;
                fileMenu.ToolTipText = Properties.Resources.DiskUsageForm_ActivateToolTip;
                if (G.CameraMgr.u8NumCameraObjects >= 16)
                {
                    fileMenu.Enabled = false;
                }
                else
                {
                    fileMenu.Enabled = true;
                    fileMenu.Tag = activateCams;
                    fileMenu.Click += new EventHandler(activateMenuItem_Click);
                }
            }
            else if (activateCams.Count == 0 && removeCams.Count > 0)
            {
                fileMenu.Text = Properties.Resources.Menu_RightClick_CameraImage_RemoveCamera;
                fileMenu.ToolTipText = Properties.Resources.Menu_RightClick_RemoveCamera_Tooltip;
                fileMenu.Enabled = true;
                fileMenu.Tag = removeCams;
                fileMenu.Click += new EventHandler(removeCameraMenuItem_Click);
            }
            else
            {
                //--Omit activate/deactivate functionality if mix selected.
                fileMenu.Text = Properties.Resources.DiskUsageForm_Activate;
                fileMenu.ToolTipText = Properties.Resources.DiskUsageForm_ActivateToolTip;
                fileMenu.Enabled = false;
            }
            contextMenuStripForCameras.Items.Add(fileMenu);
        }

        private void activateMenuItem_Click(object sender, EventArgs e)
        {
            // Each tagged inactive camera is re-added to the camera manager by its
            // strMacAddress_Camera value through GetOrAddCamera, and the attempt is logged; the
            // returned camera is not used.
            CCameraCollection cams = (sender as ToolStripMenuItem).Tag as CCameraCollection;
            foreach (CCamera cam in cams)
            {
                //--Operating on any of these will cause the camera to become active. Even just touching G.MainForm has an effect.
                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "User attempting to activate camera {0}...", cam.strMacAddress_Camera));
                CCamera camActive = G.CameraMgr.GetOrAddCamera(cam.strMacAddress_Camera);
            }
        }
        private void removeCameraMenuItem_Click(object sender, EventArgs e)
        {
            // After a single Yes for the whole set, each camera is removed by index and deleted
            // from the remote viewing site. Cameras with a negative index or already marked
            // deleted are skipped.
            CCameraCollection cams = (sender as ToolStripMenuItem).Tag as CCameraCollection;
            if (cams != null)
            {
                string strQ;
                if (cams.Count == 1)
                {
                    strQ = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Menu_RightClick_ConfirmRemoveCamera, cams[0].strCamNameNotNullOrEmpty);
                }
                else
                {
                    strQ = Properties.Resources.Menu_RightClick_ConfirmRemoveCameras;
                }
                DialogResult dr = G.MainForm.ShowModalMessageBox(strQ, Properties.Resources.Menu_RightClick_CameraImage_RemoveCamera, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dr == DialogResult.Yes)
                {
                    using (WaitCursor waitCursor = new SyriRen.Controls.WaitCursor())
                    {
                        foreach (CCamera cam in cams)
                        {
                            if (0 <= cam.s8Index && !cam.bIsDeleted)
                            {
                                G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "User requested removal of {0} ({1}) #{2}, /H{3}", cam.strCamNameNotNullOrEmpty, cam.strMacAddress_Camera, cam.s8CameraNumber, cam.s8Index));
                                G.CameraMgr.RemoveCamera(cam.s8Index);
                                // Send event to server to remove the camera from active web view
                                G.RemoteViewing.DeleteCameraFromActiveSite(cam.strMacAddress_Camera);
                            }
                        }
                    }
                }
            }
        }
        private void AddDeleteMenuItem()
        {
            // The Delete item is added disabled before the selection is checked, so it stays
            // visible but inert when the loop returns early on an active camera.
            ToolStripMenuItem fileMenu = new ToolStripMenuItem(Properties.Resources.DiskUsageForm_Delete);
            fileMenu.Enabled = false;
            fileMenu.ToolTipText = Properties.Resources.DiskUsageForm_DeleteToolTip;
            contextMenuStripForCameras.Items.Add(fileMenu);

            CCameraCollection cams = new CCameraCollection();
            foreach (ListViewItem item in m_ListView_DiskUsageDetails.SelectedItems)
            {
                CCamera cam = item.Tag as CCamera;
                if (G.VideoFileManager.ActiveCamerasWithVideoDirectory.Contains(cam))
                {
                    return;//--Cannot delete video files from active cameras here.
                }
                cams.Add(cam);
            }
            // Both sub-items share one collection, so either action covers every selected camera.
            fileMenu.Enabled = true;

            ToolStripMenuItem viewAllHistoryMenu = new ToolStripMenuItem(Properties.Resources.DiskUsageForm_Delete_OnlyUnprotected);
            viewAllHistoryMenu.Tag = cams;
            viewAllHistoryMenu.ToolTipText = Properties.Resources.DiskUsageForm_Delete_OnlyUnprotected_ToolTip;
            viewAllHistoryMenu.Click += new EventHandler(deleteOnlyUnprotectedMenuItem_Click);
            fileMenu.DropDown.Items.Add(viewAllHistoryMenu);

            ToolStripMenuItem deleteAllMenu = new ToolStripMenuItem(Properties.Resources.DiskUsageForm_Delete_All);
            deleteAllMenu.Tag = cams;
            deleteAllMenu.ToolTipText = Properties.Resources.DiskUsageForm_Delete_All_ToolTip;
            deleteAllMenu.Click += new EventHandler(deleteAllMenuItem_Click);
            fileMenu.DropDown.Items.Add(deleteAllMenu);
        }
        private void deleteAllMenuItem_Click(object sender, EventArgs e)
        {
            // When file deletion is password-protected, any result other than CorrectPwd ends the
            // action before anything is deleted.
            if (G.Password.AccessControlObject.ProtectFileDelete && CPassword.PwdAuthenticateResult.CorrectPwd != G.Password.AuthenticatePassword(Properties.Resources.PasswordAuthenticationReason_DeleteTheSelectedVideoFiles, true))
            {
                return;
            }
            // Each camera's nominal video directory is deleted through a shell prompt. The
            // directory lists are then refreshed and the list is rebuilt right away.
            CCameraCollection lCams = (sender as ToolStripMenuItem).Tag as CCameraCollection;
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (CCamera cam in lCams)
            {
                list.Add(G.VideoFileManager.GetNominalCameraVideoDirectory(cam));
            }
            bool bUserAborted;
            int result = Shell32.DeleteDirectoriesPromptUser(list, this, out bUserAborted);
            G.VideoFileManager.RefreshCamerasWithVideoDirectoryLists();
            m_listviewUpdateTimer.Change(0, Timeout.Infinite);
        }
        private void deleteOnlyUnprotectedMenuItem_Click(object sender, EventArgs e)
        {
            // After the password gate, a progress dialog deletes the unprotected files of the
            // tagged cameras, then an immediate list rebuild is scheduled.
            if (G.Password.AccessControlObject.ProtectFileDelete && CPassword.PwdAuthenticateResult.CorrectPwd != G.Password.AuthenticatePassword(Properties.Resources.PasswordAuthenticationReason_DeleteTheSelectedVideoFiles, true))
            {
                return;
            }

            VideoFileOperationDialog.CreateAndShowDialog_DeleteListOfCameraUnprotectedVideoFiles(this
                , MyBitmaps.CommandCenterIcon, Properties.Resources.DiskUsageForm_Delete, (sender as ToolStripMenuItem).Tag as CCameraCollection);
            m_listviewUpdateTimer.Change(0, Timeout.Infinite);
        }

        private void AddMergeMenuItem()
        {
            // The source camera is stored on the parent Merge item, so mergeMenuItem_Click can
            // reach it through OwnerItem, while each sub-item carries one target. Merge is enabled
            // only for a single selected inactive camera when at least one active camera exists,
            // with one sub-item per active camera.
            ToolStripMenuItem fileMenu = new ToolStripMenuItem(Properties.Resources.DiskUsageForm_Merge);
            fileMenu.Enabled = false;
            fileMenu.ToolTipText = Properties.Resources.DiskUsageForm_MergeToolTip;
            fileMenu.Tag = m_ListView_DiskUsageDetails.SelectedItems[0].Tag as CCamera;
            contextMenuStripForCameras.Items.Add(fileMenu);

            if (m_ListView_DiskUsageDetails.SelectedItems.Count != 1 || G.VideoFileManager.ActiveCamerasWithVideoDirectory.Count == 0)
            {
                return;//--Only can merge one inactive camera at a time, and there must be at least one active camera to merge it into.
            }
            if (!G.VideoFileManager.InactiveCamerasWithVideoDirectory.Contains(m_ListView_DiskUsageDetails.SelectedItems[0].Tag as CCamera))
            {
                return;//--Only inactive cameras may be merged into active ones.
            }
            fileMenu.Enabled = true;

            foreach (CCamera cam in G.VideoFileManager.ActiveCamerasWithVideoDirectory)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(cam.strCamNameNotNullOrEmpty);
                menuItem.Tag = cam;
                menuItem.Click += new EventHandler(mergeMenuItem_Click);
                fileMenu.DropDown.Items.Add(menuItem);
            }
        }
        private void mergeMenuItem_Click(object sender, EventArgs e)
        {
            // When DoVideoSegmentsIndicesOverlap reports an overlap, the merge stops before any
            // file moves. Otherwise the source folder's contents move into the target's folder.
            // The source folder is deleted only if the move returned 0 without a user abort, and
            // the target's index is then rebuilt.
            CCamera from = (sender as ToolStripMenuItem).OwnerItem.Tag as CCamera;
            CCamera to = (sender as ToolStripMenuItem).Tag as CCamera;
            string msg;
            if (VideoSegmentsIndex.DoVideoSegmentsIndicesOverlap(from.VideoSegments, to.VideoSegments))
            {
                msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DiskUsageForm_CamerasOverlapUnableToMerge, from.strCamNameNotNullOrEmpty, from.strMacAddress_Camera, to.strCamNameNotNullOrEmpty, to.strMacAddress_Camera);
                MessageBox.Show(this, msg, SyriRen.Werks.Properties.Resources.DiskUsageForm_OperationCancelled, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            bool bUserAborted = false;
            int retVal = Shell32.MoveAllSubdirectoriesAndFiles(G.VideoFileManager.GetNominalCameraVideoDirectory(from)
                , G.VideoFileManager.GetNominalCameraVideoDirectory(to), Shell32.FileOpFlags.FOF_NOCONFIRMMKDIR | Shell32.FileOpFlags.FOF_NOCONFIRMATION, this, out bUserAborted);
            if (0 == retVal && !bUserAborted)
            {
                Shell32.DeleteDirectoriesNoPrompt(new List<string>() { G.VideoFileManager.GetNominalCameraVideoDirectory(from) }, this, out bUserAborted);
            }
            G.VideoFileManager.RefreshCamerasWithVideoDirectoryLists();
            //--Rebuild the index of the camera the files were merged into.
            CCameraCollection lst = new CCameraCollection();
            lst.Add(to);
            VideoFileOperationDialog.CreateAndShowDialog_RebuildListOfCameraSegmentsIndex(this, MyBitmaps.CommandCenterIcon, Properties.Resources.DiskUsageForm_Merge, lst);
            m_listviewUpdateTimer.Change(0, Timeout.Infinite);
        }

        private void AddRebuildMenuItem()
        {
            // Every selected row's camera Tag is collected. An add that throws ArgumentException
            // is logged with the camera's strMacAddress_Camera and skipped. The Rebuild item is
            // always enabled.
            CCameraCollection cams = new CCameraCollection();
            foreach (ListViewItem item in m_ListView_DiskUsageDetails.SelectedItems)
            {
                try
                {
                    cams.Add(item.Tag as CCamera);
                }
                catch (ArgumentException)
                {
                    G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}, exception adding duplicate tag {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, (item.Tag as CCamera).strMacAddress_Camera));
                }
            }
            ToolStripMenuItem rebuildMenuItem = new ToolStripMenuItem(Properties.Resources.DiskUsageForm_Rebuild);
            rebuildMenuItem.Tag = cams;
            rebuildMenuItem.ToolTipText = Properties.Resources.DiskUsageForm_Rebuild_ToolTip;
            rebuildMenuItem.Click += new EventHandler(rebuildMenuItem_Click);
            contextMenuStripForCameras.Items.Add(rebuildMenuItem);
        }
        /// <summary>
        /// Rebuilds the segment indexes of the collected cameras in a progress dialog, then
        /// schedules an immediate list rebuild.
        /// </summary>
        private void rebuildMenuItem_Click(object sender, EventArgs args)
        {
            CCameraCollection cams = (sender as ToolStripMenuItem).Tag as CCameraCollection;
            VideoFileOperationDialog.CreateAndShowDialog_RebuildListOfCameraSegmentsIndex(this, MyBitmaps.CommandCenterIcon, Properties.Resources.DiskUsageForm_RebuildingVideoLists, cams);
            m_listviewUpdateTimer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Clicking the sorted column again toggles the order, while a new column, or any click
        /// after a descending sort, starts ascending. Example: clicking column 3 three times gives
        /// ascending, descending, ascending. Rows are sorted within their groups, so the groups
        /// keep their places.
        /// </summary>
        private void m_ListView_DiskUsageDetails_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (SortOrder.Descending == m_ListView_DiskUsageDetails.Sorting || e.Column != m_previouslySortedColumn)
            {
                m_ListView_DiskUsageDetails.Sorting = SortOrder.Ascending;
            }
            else
            {
                m_ListView_DiskUsageDetails.Sorting = SortOrder.Descending;
            }
            m_ListView_DiskUsageDetails.BeginUpdate();
            SortGroupsBasedOnColumn(e.Column);
            m_ListView_DiskUsageDetails.EndUpdate();

            SetSortIcons(e.Column);
            m_previouslySortedColumn = e.Column;
        }

        private delegate void Delegate_SortGroupsBasedOnColumn(int columnToSortAgainst);
        /// <summary>
        /// Sorts the rows of each group separately, so active, inactive and totals rows stay in
        /// their own groups. It is used by header clicks and by every rebuild.
        /// </summary>
        private void SortGroupsBasedOnColumn(int columnToSortAgainst)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Delegate_SortGroupsBasedOnColumn(SortGroupsBasedOnColumn), new object[] { columnToSortAgainst });
                return;
            }
            foreach (ListViewGroup group in m_ListView_DiskUsageDetails.Groups)
            {
                SortGroupItemsByIndex(group, columnToSortAgainst, m_ListView_DiskUsageDetails.Sorting);
            }
        }

        private void SortGroupItemsByIndex(ListViewGroup group, int column, SortOrder sortOrder)
        {
            // Rows are copied, sorted with ListViewItemComparer on the given column and order,
            // detached from the group and re-added in sorted order. Setting Group to null detaches
            // a row, and RemoveAt runs only if the row is still counted, so the loop ends either
            // way.
            ListViewItem[] items = new ListViewItem[group.Items.Count];
            for (int i = 0; i < group.Items.Count; i++)
            {
                items[i] = group.Items[i];
            }
            Array.Sort(items, new ListViewItemComparer(column, sortOrder));
            while (group.Items.Count > 0)
            {
                ListViewItem lvi = group.Items[0];
                lvi.Group = null;
                if (group.Items.Count > 0)
                {
                    group.Items.RemoveAt(0);
                }
            }
            foreach (ListViewItem item in items)
            {
                group.Items.Add(item);
            }
        }

        /// <summary>
        /// Win32 list-view and header-control message and flag values used to read and write a
        /// column header's format and show its sort arrow.
        /// </summary>
        private const uint LVM_GETHEADER = 0x101F;
        private const uint HDM_GETITEMA = 0x120B;
        private const uint HDM_SETITEMA = 0x120C;
        private const uint HDI_FORMAT = 0x0004;
        private const int HDF_SORTDOWN = 0x0200;
        private const int HDF_SORTUP = 0x0400;

        /// <summary>
        /// Clears the arrow on the sorted column: it gets the header handle, reads the item's
        /// format with HDI_FORMAT as the mask, clears both arrow bits and writes the format back.
        /// It then resets m_previouslySortedColumn so the next rebuild does not re-sort. It does
        /// nothing when no sort is active.
        /// </summary>
        private void ClearSortIcon()
        {
            if (m_previouslySortedColumn != -1)
            {
                User32.HDITEM header = new User32.HDITEM();
                IntPtr pControl = new IntPtr(m_previouslySortedColumn);
                IntPtr hHeader = User32.SendMessage(m_ListView_DiskUsageDetails.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

                header.mask = HDI_FORMAT;
                User32.SendListViewHeaderItemMessage(hHeader, HDM_GETITEMA, pControl, ref header);
                header.fmt = (header.fmt & ~(HDF_SORTDOWN | HDF_SORTUP));
                User32.SendListViewHeaderItemMessage(hHeader, HDM_SETITEMA, pControl, ref header);

                m_previouslySortedColumn = -1;
            }
        }

        /// <summary>
        /// Removes the arrows from a different, previously sorted column, then sets the new
        /// column's arrow from Sorting: up for ascending, down for descending, clearing the
        /// opposite bit. It runs before the caller updates m_previouslySortedColumn, which is how
        /// it finds the old column.
        /// </summary>
        private void SetSortIcons(int newSortColumn)
        {
            User32.HDITEM header;
            IntPtr pControl;
            IntPtr hHeader = User32.SendMessage(m_ListView_DiskUsageDetails.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            IntPtr pNewSortColumn = new IntPtr(newSortColumn);
            IntPtr pPreviouslySortedColumn = new IntPtr(m_previouslySortedColumn);
            if (m_previouslySortedColumn != -1 && m_previouslySortedColumn != newSortColumn)
            {
                header = new User32.HDITEM();
                header.mask = HDI_FORMAT;
                User32.SendListViewHeaderItemMessage(hHeader, HDM_GETITEMA, pPreviouslySortedColumn, ref header);
                header.fmt = (header.fmt & ~(HDF_SORTDOWN | HDF_SORTUP));
                User32.SendListViewHeaderItemMessage(hHeader, HDM_SETITEMA, pPreviouslySortedColumn, ref header);
            }
            header = new User32.HDITEM();
            header.mask = HDI_FORMAT;
            User32.SendListViewHeaderItemMessage(hHeader, HDM_GETITEMA, pNewSortColumn, ref header);
            if (SortOrder.Ascending == m_ListView_DiskUsageDetails.Sorting)
            {
                header.fmt = header.fmt & ~HDF_SORTDOWN;
                header.fmt = header.fmt | HDF_SORTUP;
            }
            else
            {
                header.fmt = header.fmt & ~HDF_SORTUP;
                header.fmt = header.fmt | HDF_SORTDOWN;
            }
            User32.SendListViewHeaderItemMessage(hHeader, HDM_SETITEMA, pNewSortColumn, ref header);
        }
        #endregion
        #endregion
    }
}
