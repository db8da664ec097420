/*
 * Lists each camera number that maps to a camera in a grid, lets the user pick a firmware version
 * per camera and tick it for update, and passes the chosen camera-and-file pairs to a
 * FirmwareUpdateManager that runs them on a worker thread. Load builds the manager and its file
 * lists first, then adds one row per camera; each add fires RowsAdded, which fills the version
 * drop-down and default choice, and UpdateDynamicValuesOnRow recomputes name, current version,
 * colour and status whenever discovery state, the tick box or the chosen version changes. The
 * Update button freezes the grid by detaching those handlers, may offer to archive videos for
 * cameras crossing the 3.0.173 version line, and starts the update. Progress and completion events
 * are marshalled onto the UI thread with BeginInvoke. CleanUpForExit ends both outcomes: success
 * closes the form, failure reattaches the handlers and rebuilds every row.
 */
using System;
using System.Drawing;
using System.Security;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace SyriRen.Werks
{
    public partial class FirmwareUpdateForm_All : Form
    {
        /// <summary>
        /// Cameras whose update moves them from below m_NTFSFirmwareUpdateVersion to at or above
        /// it; filled by the Update click and emptied in the finally block after the archive
        /// prompt's Yes branch.
        /// </summary>
        private CCameraCollection m_camerasToArchiveVideosFrom = new CCameraCollection();
        /// <summary>
        /// Three shared style objects applied to whole rows by SetCellStyles; the constructor makes
        /// Discovered black, NotDiscovered light gray and Updating red.
        /// </summary>
        private DataGridViewCellStyle m_CellStyle_Discovered;
        private DataGridViewCellStyle m_CellStyle_NotDiscovered;
        private DataGridViewCellStyle m_CellStyle_Updating;
        /// <summary>
        /// Null until Load creates it, and set back to null only on a successful CleanUpForExit; an
        /// aborted update keeps it so rows can be rebuilt from its file lists.
        /// </summary>
        private FirmwareUpdateManager m_fum;
        /// <summary>
        /// Signature used by CleanUpForExit to re-post itself onto the UI thread with its bool
        /// argument.
        /// </summary>
        private delegate void Delegate_Bool(bool b);
        /// <summary>
        /// Version line for the archive prompt: a camera at 2.9.0 going to 3.0.173 crosses it,
        /// while one already at 3.0.173 going to 3.0.180 does not.
        /// </summary>
        private readonly System.Version m_NTFSFirmwareUpdateVersion = new System.Version("3.0.173");

        public FirmwareUpdateForm_All()
        {
            // Raised before any controls exist and cleared only in FormClosing, so it spans the
            // form's whole open lifetime.
            CFirmwareUpdateCheck.bUpdateFormActive = true;
            InitializeComponent();
            this.Icon = MyBitmaps.CommandCenterIcon;
            m_Label_Instructions.Text = Properties.Resources.FirmwareUpdateForm_All_Msg;

            m_CellStyle_Discovered = new DataGridViewCellStyle();
            m_CellStyle_NotDiscovered = new DataGridViewCellStyle();
            m_CellStyle_Updating = new DataGridViewCellStyle();
            m_fum = null;
            m_CellStyle_NotDiscovered.ForeColor = Color.LightGray;
            m_CellStyle_Discovered.ForeColor = Color.Black;
            m_CellStyle_Updating.ForeColor = Color.Red;
            // RowsAdded and CurrentCellDirtyStateChanged are detached during an update and
            // reattached on abort; the click and editing-control handlers stay attached for the
            // form's life.
            m_DataGridView.RowsAdded += m_DataGridView_RowsAdded;
            m_DataGridView.CurrentCellDirtyStateChanged += m_DataGridView_CurrentCellDirtyStateChanged;
            m_DataGridView.CellContentClick += m_DataGridView_CellContentClick;
            m_DataGridView.EditingControlShowing += m_DataGridView_EditingControlShowing;
            // The camera manager is global and outlives this form, so FormClosing must detach this
            // handler or it would keep firing on a closed form.
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            m_Label_PleaseWaitMessage.Text = String.Empty;
        }

        /// <summary>
        /// Order matters here: the manager's file lists must exist before any row is added, because
        /// each Rows.Add runs m_DataGridView_RowsAdded, which asks m_fum for the files of that
        /// row's camera.
        /// </summary>
        private void FirmwareUpdateForm_All_Load(object sender, EventArgs e)
        {
            // This does the actual work of auto-populating the firmware file lists
            m_fum = new FirmwareUpdateManager();
            m_fum.PopulateAvailableFileLists();

            // Grid height is the header plus six rows plus 2; with a 23-pixel header and 22-pixel
            // rows that is 23 + 132 + 2 = 157.
            const int numRowsAllowedWithoutExtendingFormHeight = 6;
            m_DataGridView.Height = m_DataGridView.ColumnHeadersHeight + (m_DataGridView.RowTemplate.Height * numRowsAllowedWithoutExtendingFormHeight) + 2;
            // Camera numbers run from 1 to C.s8MaxSyriRenCams inclusive; numbers with no camera
            // get no row, so row index and camera number need not match.
            for (sbyte camNum = 1; camNum <= C.s8MaxSyriRenCams; camNum++)
            {
                var camera = G.CameraMgr.CameraNumber2Camera(camNum);
                if (camera != null)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    // Tag must be set before Rows.Add, because the RowsAdded handler casts it to
                    // CCamera straight away; GetRowForCamera later finds rows by this same
                    // reference.
                    row.Tag = camera; // Save camera in the row, so we can get it back later
                    m_DataGridView.Rows.Add(row);
                }
            }
            // With 9 camera rows this is 3, so MaximumSize grows by three row heights; with 6 or
            // fewer nothing changes, and Rows[0] is only read when the count exceeds 6.
            int numMissingRows = m_DataGridView.Rows.Count - numRowsAllowedWithoutExtendingFormHeight;
            if (numMissingRows > 0)
            {
                // Form will need to be extended down to show all rows, so bump up the MaximumSize
                int width = this.MaximumSize.Width;
                int height = this.Height + (m_DataGridView.Rows[0].Height * numMissingRows);
                this.MaximumSize = new Size(width, height);
            }
            // Called directly with null arguments to widen columns for their headers and give
            // Status the leftover width once the rows exist.
            FirmwareUpdateForm_All_ClientSizeChanged(null, null);
        }

        /// <summary>
        /// Keeps a row's tick box and status in step when a camera is found or lost; it is ignored
        /// while an update runs so the worker's progress text is not overwritten.
        /// </summary>
        private void CameraMgr_OnAnyCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
        {
            if (CFirmwareUpdateCheck.bUpdateInProgress)
            {
                return;
            }
            if (InvokeRequired)
            {
                // The event can be raised off the UI thread, so the handler re-posts itself with
                // the same arguments and returns through the else branch.
                BeginInvoke(new CCameraMgr.AnyCameraDiscoveryStatusChangedEvent(CameraMgr_OnAnyCameraDiscoveryStatusChanged), new object[] { sender, e });
            }
            else
            {
                var camera = sender as CCamera;
                var row = GetRowForCamera(camera);
                if (row != null)
                {
                    SelectCheckboxIfNotLatest(row);
                    UpdateDynamicValuesOnRow(row.Index);
                }
                else
                {
                    // A camera with no row is only logged with its number, MAC and index; no row
                    // is created for it.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, error in firmware update form, camera not found in datagridview list, MAC {1}, /H{2}", camera.s8CameraNumber, camera.strMacAddress_Camera, camera.s8Index), true);
                }
            }
        }

        /// <summary>
        /// Sets the tick box for a detected camera (ready or disabled) from
        /// IsCandidateForFirmwareUpdate, and clears it for any other discovery state.
        /// </summary>
        private void SelectCheckboxIfNotLatest(DataGridViewRow row)
        {
            if (row == null)
                return;
            var camera = (CCamera)row.Tag;
            if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady || camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
            {
                // Camera found - check to see if its firmware version is different from what we have available
                row.Cells["SelectedForUpdate"].Value = camera.IsCandidateForFirmwareUpdate();
            }
            else
            {
                // Camera wasn't found, deselect it from form update
                row.Cells["SelectedForUpdate"].Value = false;
            }
            // Pushes the new value into the active editing control, so a tick box currently in
            // edit shows the change at once.
            m_DataGridView.RefreshEdit();
        }

        /// <summary>
        /// Same as SelectCheckboxIfNotLatest but compares against the version the user chose:
        /// current "3.0.170" with chosen "3.0.173" ticks the box, and equal text clears it.
        /// </summary>
        private void SelectCheckboxIfNotThisVersion(DataGridViewRow row, string version)
        {
            if (row == null)
                return;
            var camera = (CCamera)row.Tag;
            if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady || camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
            {
                // Camera found - check to see if its firmware version is different from what we have available
                row.Cells["SelectedForUpdate"].Value = !(string.Compare(camera.GetFwVersion().ToString(), version)  == 0);
            }
            else
            {
                // Camera wasn't found, deselect it from form update
                row.Cells["SelectedForUpdate"].Value = false;
            }
            m_DataGridView.RefreshEdit();
        }

        /// <summary>
        /// A DataGridView normally keeps an edited cell dirty until the user leaves it; committing
        /// here makes the new value visible to UpdateDynamicValuesOnRow straight away.
        /// </summary>
        private void m_DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (CFirmwareUpdateCheck.bUpdateInProgress)
            {
                return;
            }
            // CurrentCellDirtyStateChanged: If the changed cell is the check box or version dropdown, commit the change, so that
            //   it'll immediately modify the dynamic fields (i.e. status)
            if (sender is DataGridView)
            {
                var dgv = sender as DataGridView;
                int rowIndex = -1;
                // For a tick box only the status needs recomputing after the commit.
                if (dgv.CurrentCell is DataGridViewCheckBoxCell)
                {
                    var cell = dgv.CurrentCell as DataGridViewCheckBoxCell;
                    rowIndex = cell.RowIndex;
                    m_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
                else if (dgv.CurrentCell is DataGridViewComboBoxCell)
                {
                    var cell = dgv.CurrentCell as DataGridViewComboBoxCell;
                    rowIndex = cell.RowIndex;
                    var row = dgv.Rows[rowIndex];
                    if (row != null)
                    {
                        m_DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        SelectCheckboxIfNotThisVersion(row, row.Cells["NewRev"].Value.ToString());
                    }
                }
                // rowIndex stays -1 for any other cell type, so edits elsewhere leave the row
                // untouched.
                if (rowIndex >= 0)
                    UpdateDynamicValuesOnRow(rowIndex);
            }
        }

        /// <summary>
        /// Forwards to the dirty-state handler, so both runtimes share one commit and refresh path.
        /// </summary>
        private void m_DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Mono never raises CurrentCellDirtyStateChanged. A click or space on the checkbox
            // arrives here once the checkbox has toggled.
            if (m_DataGridView.CurrentCell is DataGridViewCheckBoxCell)
                m_DataGridView_CurrentCellDirtyStateChanged(sender, e);
        }

        /// <summary>
        /// The grid reuses one ComboBox for every version cell and raises this event each time
        /// editing starts.
        /// </summary>
        private void m_DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // All version cells share one reused combo box, so it is hooked once.
            var comboBox = e.Control as ComboBox;
            if (comboBox != null)
            {
                // Removing first makes the add idempotent: removing a handler that was never
                // attached does nothing, so at most one subscription ever exists.
                comboBox.SelectedIndexChanged -= m_ComboBox_SelectedIndexChanged;
                comboBox.SelectedIndexChanged += m_ComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Reacts to a new list choice without waiting for the cell to lose focus.
        /// </summary>
        private void m_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Starting an edit empties the list and then selects the cell's own value, so only
            // another item is a version picked by the user.
            var comboBox = (ComboBox)sender;
            // The grid is passed as sender so the handler's "sender is DataGridView" test succeeds
            // whatever sender the combo box supplied.
            if (comboBox.SelectedItem != null && !comboBox.SelectedItem.Equals(m_DataGridView.CurrentCell.Value))
                m_DataGridView_CurrentCellDirtyStateChanged(m_DataGridView, e);
        }

        /// <summary>
        /// Also called directly by CleanUpForExit with a null sender to rebuild each row after an
        /// aborted update; only e.RowIndex is read.
        /// </summary>
        private void m_DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // RowsAdded: Called each time a camera row is added to the table. Here we calculate the available rev list
            //   for each type of camera, and calculate default values for the static columns only
            var row = m_DataGridView.Rows[e.RowIndex];
            var camera = (CCamera)row.Tag;
            row.Cells["CamNum"].Value = camera.s8CameraNumber;

            // Access the camera type and a list of files appropriate for this camera
            var deviceType = camera.DeviceType;
            // The drop-down offers only files matching this camera, as chosen by the manager.
            var availFileList = m_fum.GetAvailFilesList(camera);

            // Populate drop-down list with the all available revs for a given camera group
            var fwComboBox = (DataGridViewComboBoxCell)row.Cells["NewRev"];
            foreach (var file in availFileList)
            {
                fwComboBox.Items.Add(file.FirmwareVersion.ToString());
            }

            // Place the "default" (latest) rev in the cell
            FirmwareUpdateFile latestFile = G.FirmwareUpdateCheck.LatestFirmwareUpdateFiles[deviceType];
            if (latestFile != null)
            {
                if (availFileList.Contains(latestFile))
                {
                    fwComboBox.Value = latestFile.FirmwareVersion.ToString();
                }
                else
                {
                    fwComboBox.Value = string.Empty;
                }
            }
            else
            {
                // undefined latest rev, don't allow the user to specify a rev
                fwComboBox.Items.Clear();
                fwComboBox.Items.Add(Properties.Resources.None);
                fwComboBox.Value = Properties.Resources.None;
                row.ReadOnly = true;
            }

            // The initial tick follows IsCandidateForFirmwareUpdate, independent of which version
            // the cell defaults to.
            row.Cells["SelectedForUpdate"].Value = camera.IsCandidateForFirmwareUpdate();

            UpdateDynamicValuesOnRow(e.RowIndex);
        }

        /// <summary>
        /// Assigns the same style object to all seven cells; since the objects are shared between
        /// rows, editing one instance would recolour every row using it.
        /// </summary>
        private void SetCellStyles(DataGridViewRow r, DataGridViewCellStyle s)
        {
            r.Cells["CamNum"].Style = s;
            r.Cells["CamName"].Style = s;
            r.Cells["CamType"].Style = s;
            r.Cells["CurrentRev"].Style = s;
            r.Cells["NewRev"].Style = s;
            r.Cells["SelectedForUpdate"].Style = s;
            r.Cells["Status"].Style = s;
        }

        /// <summary>
        /// Refreshes every column that depends on live camera state; called after row creation,
        /// tick or version changes, and discovery events.
        /// </summary>
        private void UpdateDynamicValuesOnRow(int row)
        {
            var r = m_DataGridView.Rows[row];
            var camera = (CCamera)r.Tag;
            if (camera != null)
            {
                r.Cells["CamName"].Value = camera.strAssignedName;
                r.Cells["CamType"].Value = FirmwareDeviceTypeUtil.DeviceTypeFriendlyName(camera.DeviceType);
                r.Cells["CurrentRev"].Value = camera.GetFwVersion().ToString();

                // A camera that is neither ready nor detected-but-disabled is greyed, unticked and
                // given the not-detected status, and the rest of the status logic is skipped.
                if (camera.DiscoveryState != CCamera.DiscovState.DetectedAndReady && 
                    camera.DiscoveryState != CCamera.DiscovState.DetectedButDisabled)
                {
                    // Not discovered, row is grayed-out, no status, can't be selected for update
                    r.Cells["Status"].Value = Properties.Resources.FirmwareUpdateForm_Status_CameraNotDetected;
                    r.Cells["SelectedForUpdate"].Value = false;
                    SetCellStyles(r, m_CellStyle_NotDiscovered);
                    m_DataGridView.RefreshEdit();
                    return;
                }

                // A row whose version cell reads "None" in any letter case is locked here as well,
                // matching the lock set in RowsAdded.
                if (String.Compare((string)r.Cells["NewRev"].Value, Properties.Resources.None, true, CultureInfo.CurrentCulture) == 0)
                {
                    r.ReadOnly = true;
                }

                // If we reach here, it's discovered, so paint it black and calculate status
                SetCellStyles(r, m_CellStyle_Discovered);
                // This is true when the camera is not a candidate for update, which is why the
                // branches below treat it as the downgrade or reload case.
                bool bSelectedForUpdate = !(bool)(camera.IsCandidateForFirmwareUpdate());
                // FormattedValue is read instead of Value so an unset tick box counts as false.
                bool bUserHasCheckBoxSelected = (bool)(r.Cells["SelectedForUpdate"].FormattedValue);
                bool bCurrentVsNewVersionMatch = 
                    (String.Compare(r.Cells["CurrentRev"].Value.ToString(), r.Cells["NewRev"].Value.ToString(), true, CultureInfo.CurrentCulture) == 0);
                string status = String.Empty;
                // Status order: unticked gives not-selected; ticked and not a candidate gives
                // downgrade when versions differ or reload when they match; ticked and a candidate
                // gives update. A non-candidate at "3.0.173" with "3.0.173" chosen and ticked
                // shows reload.
                if (!bUserHasCheckBoxSelected)
                {
                    status = Properties.Resources.FirmwareUpdateForm_NotSelectedForUpdate;
                }
                else if (bSelectedForUpdate && !bCurrentVsNewVersionMatch)
                {
                    status = Properties.Resources.FirmwareUpdateForm_DowngradeSelected;
                }
                else if (bSelectedForUpdate && bCurrentVsNewVersionMatch)
                {
                    status = Properties.Resources.FirmwareUpdateForm_ReloadSelected;
                }
                else
                {
                    status = Properties.Resources.FirmwareUpdateForm_UpdatedSelected;
                }

                r.Cells["Status"].Value = status;
            }
        }

        /// <summary>
        /// Runs the whole update hand-off on the UI thread; the actual flashing happens on a
        /// separate thread started at the end.
        /// </summary>
        private void m_Button_Update_Click(object sender, EventArgs e)
        {
            try
            {
                // Assure that at least one row was manually selected to be updated
                bool bAtLeastOneSelected = false;
                // The selection check comes before any state change, so with nothing ticked the
                // form is left exactly as it was.
                for (int i = 0; i < m_DataGridView.Rows.Count; i++)
                {
                    var r = m_DataGridView.Rows[i];
                    if (r != null && (bool)(r.Cells["SelectedForUpdate"].FormattedValue))
                    {
                        bAtLeastOneSelected = true;
                        break;
                    }
                }
                if (!bAtLeastOneSelected)
                {
                    string str = Properties.Resources.FirmwareUpdateForm_MissSelection_Msg;
                    MessageBox.Show(str, Properties.Resources.FirmwareUpdateForm_MissSelection_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                m_DataGridView.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                var instructionText = Properties.Resources.FirmwareUpdateForm_PleaseWaitText;
                m_Label_PleaseWaitMessage.Text = instructionText;

                bool bOKToProceedWithUpdate = true;
                bool bCamerasToArchiveFound = false;

                // Don't allow manual handling of selection and update values anymore
                m_DataGridView.RowsAdded -= m_DataGridView_RowsAdded;
                m_DataGridView.CurrentCellDirtyStateChanged -= m_DataGridView_CurrentCellDirtyStateChanged;
                G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_OnAnyCameraDiscoveryStatusChanged;
          
                // Only ticked rows whose camera is detected are considered.
                for (int i = 0; i < m_DataGridView.Rows.Count; i++)
                {
                    var r = m_DataGridView.Rows[i];
                    if (r != null && (bool)(r.Cells["SelectedForUpdate"].FormattedValue))
                    {
                        var camera = (CCamera)r.Tag;
                        if (camera != null)
                        {
                            if (camera.DiscoveryState == CCamera.DiscovState.DetectedAndReady || 
                                camera.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
                            {
                                System.Version currentVersion = camera.GetFwVersion();
                                // A target that is not a dotted number (empty, or "None") has no
                                // file, so only that camera is skipped.
                                System.Version targetVersion;
                                // Version.TryParse rejects an empty cell or "None", so only that
                                // camera is skipped and the others still proceed.
                                if (!System.Version.TryParse((string)r.Cells["NewRev"].FormattedValue, out targetVersion))
                                    continue;

                                // A camera crossing the version line is queued for the optional
                                // video archive before its update is added.
                                if (currentVersion < m_NTFSFirmwareUpdateVersion &&
                                    targetVersion >= m_NTFSFirmwareUpdateVersion)
                                {
                                    // user is updating a camera from FAT to NTFS firmware and might want to archive before updating NTFS firmware
                                    bCamerasToArchiveFound = true;
                                    m_camerasToArchiveVideosFrom.Add(camera);
                                }

                                FirmwareDeviceType deviceType = camera.DeviceType;
                                string strVersion = (string)r.Cells["NewRev"].Value;
                                // A ticked row with no matching file is passed over here;
                                // GetFileForVersion logs it.
                                FirmwareUpdateFile file = GetFileForVersion(deviceType, strVersion);
                                if (file != null)
                                {
                                    // Regardless of what's in the table, we are updating to what the user has chosen
                                    this.m_fum.AddUpdate(camera, file);
                                    SetCellStyles(r, m_CellStyle_Updating);
                                }
                            }
                        }
                    }
                }

                // The archive offer is only made when some camera crosses the version line and the
                // video root directory is valid; otherwise the update proceeds directly.
                if (bCamerasToArchiveFound && G.VideoFileManager.IsRootVideoDirectoryValid)
                {
                    DialogResult result;
                    DialogResult resultArchive = DialogResult.None;

                    result = MessageBox.Show(Properties.Resources.NTFSFirmwareUpdateDialog_UpdateChoices, Properties.Resources.NTFSFirmwareUpdateDialog_CameraFirmwareUpdate,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
                    // Yes archives first, No updates without archiving, and Cancel ends the form
                    // without updating.
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // Archive the videos of the affected cameras before updating
                            CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive = true;
                            G.CameraMgr.LiveVideoStreamingEnabled(false);

                            using (FirmwareUpdateArchiveVideoProgressForm fuAVPform = new FirmwareUpdateArchiveVideoProgressForm(m_camerasToArchiveVideosFrom))
                            {
                                fuAVPform.ShowDialog(this);
                                resultArchive = fuAVPform.DialogResult;
                            }

                            // Cancelling the archive dialog ends the form without starting any
                            // update.
                            if (resultArchive == DialogResult.Cancel)
                            {
                                bOKToProceedWithUpdate = false;
                                // End Firmware Update Form
                                CleanUpForExit(true);
                                Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // An archive failure is logged, the update does not start, and the
                            // form is restored for another attempt.
                            G.WerksEventLog.Write(SyriRen.Logging.LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
                                "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType,
                                MethodBase.GetCurrentMethod().Name, ex));
                            bOKToProceedWithUpdate = false;
                            CleanUpForExit(false);
                        }
                        finally
                        {
                            m_camerasToArchiveVideosFrom.Clear();
                            CFirmwareUpdateCheck.bNTFSFirmwareUpdateFormActive = false;
                            G.CameraMgr.LiveVideoStreamingEnabled(true);
                        }

                    }
                    else if (result == DialogResult.Cancel)
                    {
                        bOKToProceedWithUpdate = false;
                        // End Firmware Update Form
                        CleanUpForExit(true);
                        Close();
                    }
                }

                // Reached on the No branch, after a completed archive, or when no archive prompt
                // was needed.
                if (bOKToProceedWithUpdate)
                {
                    // Locking the columns, both buttons and the control box keeps the user from
                    // closing the form or changing choices while the worker runs.
                    m_DataGridView.Columns["SelectedForUpdate"].ReadOnly = true;
                    m_DataGridView.Columns["NewRev"].ReadOnly = true;
                    m_Button_Update.Enabled = false;
                    m_Button_Close.Enabled = false;
                    ControlBox = false;
                    // Start update...
                    m_fum.OnProgressStatusUpdate += fum_OnProgressStatusUpdate;
                    m_fum.OnOneCameraUpdateComplete += fum_OnOneCameraUpdateComplete;
                    m_fum.OnAllCameraUpdatesComplete += m_fum_OnAllCameraUpdatesComplete;
                    Thread thread = new Thread(m_fum.BeginUpdates);
                    thread.Name = string.Format(CultureInfo.InvariantCulture, "m_fum.BeginUpdates");
                    // Thread starts are serialized with the rest of the program through this
                    // shared lock.
                    lock (G.Lock_ThreadCreation)
                        thread.Start();
                    CFirmwareUpdateCheck.bAlreadyUpdatedOnce = true;
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(SyriRen.Logging.LogLevel.Error, string.Format(CultureInfo.InvariantCulture, 
                    "Unexpected exception in {0}.{1}:\r\n{2}", MethodBase.GetCurrentMethod().DeclaringType, 
                    MethodBase.GetCurrentMethod().Name, ex));
                CleanUpForExit(false);
            }
        }

        /// <summary>
        /// Success closes the form and failure restores it; CleanUpForExit marshals itself if this
        /// event arrives off the UI thread.
        /// </summary>
        private void m_fum_OnAllCameraUpdatesComplete(object sender, FirmwareUpdateManager.AllCameraUpdatesCompleteEventArgs e)
        {
            CleanUpForExit(e.bAllSuccess);
        }

        /// <summary>
        /// Returns a finished camera's row from red to the normal black style.
        /// </summary>
        private void fum_OnOneCameraUpdateComplete(object sender, FirmwareUpdateManager.OneCameraUpdateCompleteEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { fum_OnOneCameraUpdateComplete(sender, e); }));
                return;
            }
            var camera = e.CamUpdateInfo.camera;
            if (camera != null)
            {
                var row = GetRowForCamera(camera);
                SetCellStyles(row, m_CellStyle_Discovered);
            }
        }

        /// <summary>
        /// One event may carry statuses for several cameras; each message goes into its camera's
        /// Status cell.
        /// </summary>
        private void fum_OnProgressStatusUpdate(object sender, FirmwareUpdateManager.StatusEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate { fum_OnProgressStatusUpdate(sender, e); }));
                return;
            }
            var statusList = e.GetStatus();
            if (statusList.Count > 0)
            {
                foreach (var status in statusList)
                {
                    var camera = status.camera;
                    string statusMsg = status.statusMsg;
                    if (camera != null)
                    {
                        var row = GetRowForCamera(camera);
                        row.Cells["Status"].Value = statusMsg;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search for the first file whose version text equals strVersion exactly; returns
        /// null and logs when none matches.
        /// </summary>
        private FirmwareUpdateFile GetFileForVersion(FirmwareDeviceType deviceType, string strVersion)
        {
            // Return the file from the file list with the matching version number
            FirmwareUpdateFile theFile = null;
            var fileList = m_fum.GetAvailFilesList(deviceType);
            foreach (var file in fileList)
            {
                if (file != null && (string.Compare(file.FirmwareVersion.ToString(), strVersion) == 0))
                {
                    theFile = file;
                    break;
                }
            }
            if (theFile == null)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "GetFileForVersion returning null file, device type {0}, version {1}", deviceType, strVersion), true);
            }
            return theFile;
        }
        
        /// <summary>
        /// Single exit point for both update outcomes and for aborts from the Update click; it
        /// first moves itself onto the UI thread.
        /// </summary>
        private void CleanUpForExit(bool bSuccess)
        {
            
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Delegate_Bool(CleanUpForExit), new object[] { bSuccess });
                return;
            }
            // Streaming is re-enabled on both paths, undoing any pause made for archiving.
            G.CameraMgr.LiveVideoStreamingEnabled(true);

            // On success the manager is released and a non-Windows firewall check is started,
            // reporting through the main form, before the form closes.
            if (bSuccess)
            {
                if (m_fum != null)
                {
                    m_fum.OnProgressStatusUpdate -= fum_OnProgressStatusUpdate;
                    m_fum.OnOneCameraUpdateComplete -= fum_OnOneCameraUpdateComplete;
                    m_fum.OnAllCameraUpdatesComplete -= m_fum_OnAllCameraUpdatesComplete;
                }
                m_fum = null;

                var firewallTest = new CFirewallTest();
                if (firewallTest != null)
                {
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Checking for firewall problems after firmware update"), false);
                    firewallTest.OnNonWindowsFirewallTestEvent += G.MainForm.PostFirmwareUpdate_OnNonWindowsFirewallTestEvent;
                    firewallTest.RunNonWindowsFirewallTests();
                }
                Close();
                return; // Form will be disposed, all resources will be destroyed ...
            }
                // Firmware updates are aborted!
            if (m_fum != null)
            {
                m_fum.OnProgressStatusUpdate -= fum_OnProgressStatusUpdate;
                m_fum.OnOneCameraUpdateComplete -= fum_OnOneCameraUpdateComplete;
                m_fum.OnAllCameraUpdatesComplete -= m_fum_OnAllCameraUpdatesComplete;
                m_fum.ClearUpdates();
            }
            
            m_Button_Close.Enabled = true;
            m_Button_Update.Enabled = true;
            ControlBox = true;
            m_Label_PleaseWaitMessage.Text = String.Empty;
            Cursor = System.Windows.Forms.Cursors.Default;
            m_DataGridView.Cursor = System.Windows.Forms.Cursors.Default;
            // Reattaches the three handlers detached in the Update click, so the grid responds to
            // edits and discovery again.
            m_DataGridView.RowsAdded += m_DataGridView_RowsAdded;
            m_DataGridView.CurrentCellDirtyStateChanged += m_DataGridView_CurrentCellDirtyStateChanged;
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            m_DataGridView.Columns["SelectedForUpdate"].ReadOnly = false;
            m_DataGridView.Columns["NewRev"].ReadOnly = false;
            // Reruns the row builder for each row so versions, ticks, styles and status are
            // rebuilt from current camera state.
            foreach (DataGridViewRow row in m_DataGridView.Rows)
            {
                if (row != null)
                    m_DataGridView_RowsAdded(null, new DataGridViewRowsAddedEventArgs(row.Index, m_DataGridView.Rows.Count));
            }
            m_DataGridView.RefreshEdit();
        }

        /// <summary>
        /// Matches by reference to the CCamera stored in each row's Tag; returns null when no row
        /// holds that camera.
        /// </summary>
        private DataGridViewRow GetRowForCamera(CCamera camera)
        {
            DataGridViewRow theRow = null;
            foreach (DataGridViewRow row in m_DataGridView.Rows)
            {
                if (row.Tag == camera)
                {
                    theRow = row;
                    break;
                }
            }
            return theRow;
        }

        /// <summary>
        /// Widens a column, and the form by the same amount, when the column is narrower than its
        /// header text plus a 10-pixel margin.
        /// </summary>
        private void IncreaseFormWidthByColumn(string columnName)
        {
            // this adjusts the views width according to the header text of the specified column
            // actually width of datagridview can be extended by this method

            // resultingIncreaseAmount is how much we increase the width of the grid (and indirectly, the window) to allow for 
            // the column width being less than the length of the header text
            int resultingIncreaseAmount=0;
            int headerTextWidth = 0;
            int buffer = 10;
            using (Graphics graphics = this.CreateGraphics())
           {
             headerTextWidth = (int) graphics.MeasureString(this.m_DataGridView.Columns[columnName].HeaderText, Font).Width;
           }
            // With a 80-pixel header and a 60-pixel column the increase is 80 + 10 - 60 = 30.
            if (this.m_DataGridView.Columns[columnName].Width < headerTextWidth + buffer)
            {
                resultingIncreaseAmount = headerTextWidth + buffer - this.m_DataGridView.Columns[columnName].Width;
                // The widening is applied only if the form stays strictly below MaximumSize.Width;
                // with a maximum of 0 this test never passes and nothing widens.
                if (this.Width + resultingIncreaseAmount < this.MaximumSize.Width)
                {

                    m_DataGridView.Columns[columnName].Width += resultingIncreaseAmount;
                    this.Width += resultingIncreaseAmount;
                    // also increase the width of the label text
                    this.m_Label_Instructions.MaximumSize = new Size(m_Label_Instructions.MaximumSize.Width + resultingIncreaseAmount,
                        m_Label_Instructions.MaximumSize.Height);
                }
            }
        }


        /// <summary>
        /// Run from Load and on every client-size change; the -999 starting values show in the log
        /// which widths were read before a failure.
        /// </summary>
        private void FirmwareUpdateForm_All_ClientSizeChanged(object sender, EventArgs e)
        {
            // This code will cause the column widths to change to fit the entire datagridview's width.
            // The Status column gets all the extra space, but will not get
            // preferential treatment if there is not enough space to widen it.

            int w1 = -999;
            int w2 = -999;
            int w3 = -999;
            int w4 = -999;
            int w5 = -999;
            int w6 = -999;
            int w7 = -999;

            try
            {
                // The code below takes care of case when a column header is wider than the body...
                // However, first we need to make sure the table is resized so that the column width can be adjusted to fit
                // headers.
                this.IncreaseFormWidthByColumn("CamNum");
                this.IncreaseFormWidthByColumn("CamName");
                this.IncreaseFormWidthByColumn("CamType");
                this.IncreaseFormWidthByColumn("CurrentRev");
                this.IncreaseFormWidthByColumn("NewRev");
                this.IncreaseFormWidthByColumn("SelectedForUpdate");
                this.IncreaseFormWidthByColumn("Status");
               
               
                w1 = m_DataGridView.Width;
                w2 = m_DataGridView.Columns["CamNum"].Width;
                w3 = m_DataGridView.Columns["CamName"].Width;
                w4 = m_DataGridView.Columns["CamType"].Width;
                w5 = m_DataGridView.Columns["CurrentRev"].Width;
                w6 = m_DataGridView.Columns["NewRev"].Width;
                w7 = m_DataGridView.Columns["SelectedForUpdate"].Width;
                // With a 700-pixel grid and other columns of 40, 150, 120, 80, 90 and 70, Status
                // gets 700 - 550 - 3 = 147; a remainder of zero or less leaves Status as it is.
                int remainder = w1 - w2 - w3 - w4 - w5 - w6 - w7 - 3; // 3 extra off to leave more space
                if (remainder > 0)
                    m_DataGridView.Columns["Status"].Width = remainder;
            }
            catch (Exception ex)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Exception in FirmwareUpdateForm_All_ClientSizeChanged, w1={0}, w2={1}, w3={2}, w4={3}, w5={4}, w6={5}, w7={6}, {7}", w1,w2,w3,w4,w5,w6,w7, ex.Message), true);
            }
        }

        /// <summary>
        /// Detaches the handlers tied to grid editing and to the global camera manager, and clears
        /// the flag raised in the constructor.
        /// </summary>
        private void FirmwareUpdateForm_All_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_DataGridView.CurrentCellDirtyStateChanged -= m_DataGridView_CurrentCellDirtyStateChanged;
            G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraMgr_OnAnyCameraDiscoveryStatusChanged;
            CFirmwareUpdateCheck.bUpdateFormActive = false;
        }
    }
}
