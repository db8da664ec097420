/*
 * Drives the video-storage page of the first-run wizard. It picks a video folder, checks its
 * drive, measures the space already used there, and shows a pie chart and a gigabyte slider for
 * the disk quota. Setting VideoPath, or turning AllowVideoTransfer on, runs validation
 * (ValidatePath), which fills the drive and free-space fields. HandlePathChanged then tallies
 * existing usage and rebuilds the chart and slider range. Moving the slider (AllocationValue)
 * resizes the chart slices and chooses the warning text. Initialize must run first to load stored
 * settings, and TryCommit writes the settings back through G.VideoFileManager.
 */
using System;
using System.Linq;
using System.Text;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Properties;
using System.Globalization;
using SyriRen.Controls;
using SyriRen.Controls.PieChart;
using System.IO;
using System.Drawing;
using Syriren.Core.Types;
using SyriRen.Interop;
using SyriRen.Logging;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// View model whose properties raise change events for binding; all byte tallies below are in
    /// bytes, while the slider works in whole-gigabyte positions.
    /// </summary>
    public class DiskQuota : Utilities.ObservableObject
    {
        /// <summary>
        /// Smallest and largest tick counts tried by CalculateTickSize when spacing slider ticks.
        /// </summary>
        private const int MinSliderTicksCount = 5;
        private const int MaxSliderTicksCount = 20;

        /// <summary>
        /// Receives the pie slices built in UpdatePieChartAndTrackBarForNewDiskUsageValues.
        /// </summary>
        private IDiskQuotaView m_view;

        private bool m_allowVideoTransfer = false;
        private bool m_keepVideoNoLongerThanSoManyDays = false;
        /// <summary>
        /// Number of days of video to keep; it is only stored as a quota on commit when
        /// KeepVideoNoLongerThanSoManyDays is true.
        /// </summary>
        private int m_dayQuota;
        private bool m_isValid = false;
        private bool m_isBusy;
        private string m_videoPath;
        private int m_allocationMinimum;
        private int m_allocationMaximum;
        private int m_allocationTickFrequency;
        private int m_allocationValue;
        private string m_totalDiskMessage;
        private string m_warningMessage;
        private bool m_hasWarningMessage;
        private bool m_isPieChartValid;

        // Colors for the pie chart
        System.Drawing.Color PieColor_NonWerks = C.Color_CalbeliaGray6;
        /// <summary>
        /// The Werks slice turns from the teal colour to red when the chosen quota is smaller than
        /// the video already on disk.
        /// </summary>
        System.Drawing.Color PieColor_Werks_NoWarning = C.Color_CalbeliaTealAccent;
        System.Drawing.Color PieColor_Werks_Warning = System.Drawing.Color.Red;
        System.Drawing.Color PieColor_FreeSpace = C.Color_CalbeliaGray1;

        /// <summary>
        /// Set only after ValidatePath succeeds; UpdateDiskAllocationGui does nothing while it is
        /// null.
        /// </summary>
        private System.IO.DriveInfo m_diChosenDrive = null;
        /// <summary>
        /// A quota in bytes that, when its slider position is larger, is preferred over the
        /// existing-usage position; the restore handler resets it to zero.
        /// </summary>
        private long m_s64DiskQuotaFromRestore = 0;

        // Chart items for the pie chart
        private PieChartItem m_chartExistingNonWerksFiles;
        /// <summary>
        /// The Werks and free-space slices are recreated on each path change, and their weights and
        /// texts are then changed in place as the slider moves.
        /// </summary>
        private PieChartItem m_chartWerksFiles;
        private PieChartItem m_chartFreeSpaceAboveWerks;

        /// <summary>
        /// Bytes used by existing Werks video in the chosen folder, as reported by
        /// VideoFileManager.
        /// </summary>
        private long m_s64ExistingWerksFiles_Bytes = 0;
        /// <summary>
        /// Derived as total size minus free space minus existing Werks bytes, so it covers
        /// everything else on the drive.
        /// </summary>
        private long m_s64ExistingNonWerksFiles_Bytes = 0;
        /// <summary>
        /// Quota in bytes for the current slider position; this is the value saved on commit.
        /// </summary>
        private long m_s64TotalWerksAlloc_Bytes = 0;
        /// <summary>
        /// AvailableFreeSpace of the chosen drive, captured in ValidatePath.
        /// </summary>
        private long m_s64FreeSpace_Bytes = 0;
        /// <summary>
        /// Slider scale set by SetSliderMinMax: the minimum is 0, the maximum is existing Werks
        /// bytes plus free space, and the step is one GB.
        /// </summary>
        private long m_s64SliderMax_Bytes = 0;
        private long m_s64SliderMin_Bytes = 0;
        private long m_s64SliderStep_Bytes = 0;

        public DiskQuota(IDiskQuotaView view)
        {
            m_view = view;
        }

        public void Initialize()
        {
            IsValid = false;
            IsPieChartValid = false;
            // The stored day quota doubles as the on/off switch: a value above zero means
            // retention is on, and otherwise the field defaults to 30 days.
            AllowVideoTransfer = G.VideoFileManager.Enabled;
            KeepVideoNoLongerThanSoManyDays = (G.VideoFileManager.DayQuota > 0);
            DayQuota = G.VideoFileManager.DayQuota > 0 ? G.VideoFileManager.DayQuota : 30;

            // Initial state of controls
            wpSetupWerksVideoStorage_Init();

            // Check current state of the Root Video Directory
            if (!G.VideoFileManager.Enabled && String.IsNullOrEmpty(G.VideoFileManager.RootVideoDirectory))
            {
                // Propose a default Video Directory, there is no attribute in XML config, or its corrupted.
                VideoPath = G.VideoFileManager.RecommendedVideoDirectory;
                // Only a first run forces transfer on here; on later runs the stored Enabled value
                // set above is kept.
                if (!G.MainForm.bFirstRunWizardComplete)
                {
                    // this is a first load dont want the pre-notification checkbox not checked
                    AllowVideoTransfer = true;
                }
            }
            else if (G.VideoFileManager.Enabled) // if Root Video Drive is enabled
            {
                // An enabled but invalid stored root still loads its path and quota so the user
                // can see them, and the long warning is shown.
                if (!G.VideoFileManager.IsRootVideoDirectoryValid)
                {
                    VideoPath = G.VideoFileManager.RootVideoDirectory;
                    // HandlePathChanged has just run from the VideoPath setter, so the slider step
                    // is set when the path validated. When it did not, the step is still zero and
                    // Bytes2SliderPos returns 0.
                    AllocationValue = Bytes2SliderPos(G.VideoFileManager.DiskQuotaBytes);
                    DisplayWarningMessage(Resources.VideoFileManager_VideoDirectoryNotValid_Long);
                }
                else
                {
                    VideoPath = G.VideoFileManager.RootVideoDirectory;
                    AllocationValue = Bytes2SliderPos(G.VideoFileManager.DiskQuotaBytes);
                    CheckDayQuotaForWarning();
                }
            }
            else // if Root Video Drive is disabled
            {
                VideoPath = G.VideoFileManager.RootVideoDirectory;
                AllocationValue = Bytes2SliderPos(G.VideoFileManager.DiskQuotaBytes);
                CheckDayQuotaForWarning();
            }
        }

        /// <summary>
        /// Public entry to the same reset the restore button uses: it clears the path and
        /// re-selects the recommended folder.
        /// </summary>
        public void RestoreRecommendedSettings()
        {
            m_Button_RestoreRecommendedSettings_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Enabled and DayQuota are written before any check, so they are stored even when the
        /// storage step below returns false.
        /// </summary>
        public bool TryCommit()
        {
            // Save link settings
            G.VideoFileManager.Enabled = AllowVideoTransfer;
            // -1 is stored as the day quota when retention is off, which Initialize reads back as
            // "off" because it is not above zero.
            G.VideoFileManager.DayQuota = (KeepVideoNoLongerThanSoManyDays ? DayQuota : -1);
            // Returns true without checks when transfer is off; otherwise the path is revalidated,
            // created if needed, and saved.
            return m_wpSetupWerksVideoStorage_CloseFromNext();
        }

        // Allow WPF binding

        public bool AllowVideoTransfer
        {
            get
            {
                return m_allowVideoTransfer;
            }
            set
            {
                if (m_allowVideoTransfer != value)
                {
                    m_allowVideoTransfer = value;
                    RaisePropertyChangedEvent("AllowVideoTransfer");
                    // Turning transfer on re-runs validation and space tallying for the current
                    // path; turning it off only clears the warning.
                    if (value)
                    {
                        HandlePathChanged();
                    }
                    else
                    {
                        DisplayWarningMessage(string.Empty);  
                    }
                }
            }
        }

        /// <summary>
        /// Changing the flag re-evaluates the day-quota warning before listeners hear of the
        /// change.
        /// </summary>
        public bool KeepVideoNoLongerThanSoManyDays
        {
            get { return m_keepVideoNoLongerThanSoManyDays; }
            set 
            {
                if (m_keepVideoNoLongerThanSoManyDays != value)
                {
                    m_keepVideoNoLongerThanSoManyDays = value;
                    CheckDayQuotaForWarning();
                    RaisePropertyChangedEvent("KeepVideoNoLongerThanSoManyDays");
                }
            }
        }

        /// <summary>
        /// Warns when retention is on and the oldest recorded segment is older than DayQuota days.
        /// For example, with a DayQuota of 30, a segment started 45 days ago triggers the warning.
        /// In every other case WarningMessage is cleared, which also removes any other warning
        /// shown at that moment.
        /// </summary>
        private void CheckDayQuotaForWarning()
        {
            if (KeepVideoNoLongerThanSoManyDays)
            {
                CCamera rcam;
                VideoSegment r = G.VideoFileManager.FindEarliestVideoSegment(true, out rcam);

                // A null result means no recorded segment was found, so there is nothing to warn
                // about.
                if (r != null && r.StartTime < DateTime.Now - TimeSpan.FromDays(DayQuota))
                {
                    this.DisplayWarningMessage(string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.FRW_DiscardFileWarnningDayQuota, DayQuota, DateTime.Now - TimeSpan.FromDays(DayQuota)));
                    return;
                }
            }

            WarningMessage = string.Empty;
        }

        /// <summary>
        /// Each change re-checks the oldest segment against the new number of days.
        /// </summary>
        public int DayQuota
        {
            get { return m_dayQuota; }
            set
            {
                if(m_dayQuota != value)
                {
                    m_dayQuota = value;
                    CheckDayQuotaForWarning();
                    RaisePropertyChangedEvent("DayQuota");
                }
            }
        }

        public bool IsValid
        {
            get { return m_isValid; }
            set
            {
                if(m_isValid != value)
                {
                    m_isValid = value;
                    RaisePropertyChangedEvent("IsValid");
                }
            }
        }

        public bool IsBusy
        {
            get { return m_isBusy; }
            set
            {
                if(m_isBusy != value)
                {
                    m_isBusy = value;
                    RaisePropertyChangedEvent("IsBusy");
                }
            }
        }

        /// <summary>
        /// The comparison is case-insensitive and uses the raw value, while the stored value is
        /// normalized. Disk usage is only re-tallied when the drive root changes, so moving between
        /// folders on the same drive keeps the current tally.
        /// </summary>
        public string VideoPath
        {
            get
            {
                return m_videoPath;
            }
            set
            {
                if (!String.Equals(m_videoPath, value, StringComparison.OrdinalIgnoreCase))
                {
                    string oldPath = m_videoPath;
                    m_videoPath = NormalizePath(value);
                    // Because the restore handler and the init step empty m_videoPath first, and
                    // an empty path is not rooted, IsDriveEqual returns false and the next
                    // assignment always revalidates.
                    if (!IsDriveEqual(oldPath, m_videoPath))
                    {
                        HandlePathChanged();
                    }
                    RaisePropertyChangedEvent("VideoPath");
                }
            }
        }

        /// <summary>
        /// Two null paths count as equal, and one null path counts as different. An unrooted path
        /// such as an empty string never matches.
        /// </summary>
        private bool IsDriveEqual(string path1, string path2)
        {
            if ((null == path1 && null != path2) ||
                (null == path2 && null != path1))
            {
                return false;
            }
            if (null == path1)
            {
                // Both are null
                return true;
            }
            if (!System.IO.Path.IsPathRooted(path1) ||
                !System.IO.Path.IsPathRooted(path2))
            {
                return false;
            }

            // Roots are compared with case-sensitive string equality, so "c:\" and "C:\" count as
            // different drives and trigger a re-tally.
            return System.IO.Path.GetPathRoot(path1).Equals(System.IO.Path.GetPathRoot(path2));
        }

        public int AllocationMinimum
        {
            get { return m_allocationMinimum; }
            set
            {
                if (m_allocationMinimum != value)
                {
                    m_allocationMinimum = value;
                    RaisePropertyChangedEvent("AllocationMinimum");
                }
            }
        }

        public int AllocationMaximum
        {
            get { return m_allocationMaximum; }
            set
            {
                if (m_allocationMaximum != value)
                {
                    m_allocationMaximum = value;
                    RaisePropertyChangedEvent("AllocationMaximum");
                }
            }
        }

        public int AllocationTickFrequency
        {
            get { return m_allocationTickFrequency; }
            set
            {
                if (m_allocationTickFrequency != value)
                {
                    m_allocationTickFrequency = value;
                    RaisePropertyChangedEvent("AllocationTickFrequency");
                }
            }
        }

        /// <summary>
        /// Slider position in whole gigabytes from the slider minimum; each change recalculates the
        /// chart slices and warnings.
        /// </summary>
        public int AllocationValue
        {
            get { return m_allocationValue; }
            set
            {
                if(m_allocationValue != value)
                {
                    m_allocationValue = value;
                    RaisePropertyChangedEvent("AllocationValue");
                    UpdateDiskAllocationGui();
                }
            }
        }

        public string TotalDiskMessage
        {
            get { return m_totalDiskMessage; }
            set
            {
                if (m_totalDiskMessage != value)
                {
                    m_totalDiskMessage = value;
                    RaisePropertyChangedEvent("TotalDiskMessage");
                }
            }
        }

        /// <summary>
        /// Every warning goes through here, so the last call wins, and HasWarningMessage always
        /// follows whether the text is empty.
        /// </summary>
        public string WarningMessage
        {
            get { return m_warningMessage; }
            set
            {
                if (m_warningMessage != value)
                {
                    m_warningMessage = value;
                    RaisePropertyChangedEvent("WarningMessage");

                    // A warning message must also set HasWarningMessage
                    HasWarningMessage = !String.IsNullOrEmpty(m_warningMessage);
                }
            }
        }

        public bool HasWarningMessage
        {
            get { return m_hasWarningMessage; }
            set
            {
                if (m_hasWarningMessage != value)
                {
                    m_hasWarningMessage = value;
                    RaisePropertyChangedEvent("HasWarningMessage");
                }
            }
        }

        public bool IsPieChartValid
        {
            get { return m_isPieChartValid; }
            set
            {
                if (m_isPieChartValid != value)
                {
                    m_isPieChartValid = value;
                    RaisePropertyChangedEvent("IsPieChartValid");
                }
            }
        }

        //
        // functions called to action
        //
        /// <summary>
        ///  On-change function for the form entering
        /// </summary>
        private void wpSetupWerksVideoStorage_Init()
        {
            // Resetting m_videoPath directly skips the setter, so no validation runs yet; it also
            // ensures the next VideoPath assignment is treated as a drive change.
            AllocationMinimum = 1;
            AllocationMaximum = 199; // Just an initial value, should be updated by proper Pie that happens right after.
            WarningMessage = string.Empty;
            m_videoPath = string.Empty;
        }

        /// <summary>
        ///  On-change function for a new destination
        ///  Examines existing video files, pie chart and master slider.
        /// </summary>
        private void HandlePathChanged()
        { 
            // IsValid is cleared first so a failed validation leaves the page invalid;
            // IsPieChartValid follows the validation result.
            IsValid = false;
            if (!ValidatePath())
            {
                IsPieChartValid = false;
                return;
            }

            IsPieChartValid = true;

            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "FRW starting tally of existing disk space used on {0}", m_videoPath), false);
            IsBusy = true;
            // Grab existing Werks files. This is based on NvrDatabase.xml files under video folder. Separated to get_Size in VideoFileManager.
            StorageSpace ss = VideoFileManager.DetectCandidateVideoDirectoryExistingDiskUsage(m_videoPath);
            // ValidatePath has just set m_diChosenDrive and the free-space field, so these
            // subtractions need it to have succeeded. For example, a 1000 GB drive with 400 GB
            // free and 100 GB of Werks video leaves 500 GB of other files.
            m_s64ExistingWerksFiles_Bytes = ss.UsedBytes;
            m_s64ExistingNonWerksFiles_Bytes = m_diChosenDrive.TotalSize - m_s64FreeSpace_Bytes - m_s64ExistingWerksFiles_Bytes;

            TotalDiskMessage = string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.DiskTotalFormat, strFormattedGBytes(m_diChosenDrive.TotalSize));

            G.MsgToEventLog(string.Format("FRW found {0} total on {1}", strFormattedGBytes(m_s64ExistingWerksFiles_Bytes), m_videoPath), false);
            // Rebuilds the slices and slider range from the figures just gathered, and may itself
            // fall back to the recommended folder.
            UpdatePieChartAndTrackBarForNewDiskUsageValues();
            IsValid = true;
            IsBusy = false;
        }

        /// <summary>
        /// Builds the three slices from drive-size fractions, then sizes the slider and picks a
        /// starting position. The start is the largest of three positions, each clamped to the
        /// slider range: the one that keeps all existing Werks video, the restored quota, and 20%
        /// of the range.
        /// </summary>
        private void UpdatePieChartAndTrackBarForNewDiskUsageValues()
        {
            // Examine the existing new Werks files
            double fWeightNotWerks = (double)m_s64ExistingNonWerksFiles_Bytes / (double)m_diChosenDrive.TotalSize;
            double fWeightWerks = (double)m_s64ExistingWerksFiles_Bytes / (double)m_diChosenDrive.TotalSize;
            double fWeightFreeSpace = (double)m_s64FreeSpace_Bytes / (double)m_diChosenDrive.TotalSize;
            m_chartExistingNonWerksFiles = new PieChartItem(fWeightNotWerks, PieColor_NonWerks, string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.DiskUsedFormat, strFormattedGBytes(m_s64ExistingNonWerksFiles_Bytes)), FirstRunWizardResources.DiskUsedTooltip);
            m_chartFreeSpaceAboveWerks = new PieChartItem(fWeightFreeSpace, PieColor_FreeSpace, FirstRunWizardResources.FRW_PieChart_Free_Title, FirstRunWizardResources.DiskFreeTooltip); // These will get updated in the next steps
            // The slice order here is the order passed to the view: other files, free space, then
            // Werks.
            m_chartWerksFiles = new PieChartItem(fWeightWerks, PieColor_Werks_NoWarning, FirstRunWizardResources.FRW_PieChart_Werks_Title, FirstRunWizardResources.DiskVideoTooltip); // These will get updated in the next steps

            // Update the pie chart rendering
            m_view.SetStorageGraphItems(new PieChartItem[] { m_chartExistingNonWerksFiles, m_chartFreeSpaceAboveWerks, m_chartWerksFiles});

            // Prepare to set up the quantized slider
            SetSliderMinMax();
            // Check drive capacity 1st
            if (m_s64SliderMax_Bytes <= C.s64FreeSpaceLowerLimit)
            {
                // The slider top is existing Werks bytes plus free space; if that is no more than
                // the free-space floor, the drive is rejected. The reset then triggers a nested
                // full validation of the recommended folder.
                this.DisplayWarningMessage(string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.FRW_PieChart_NoEnoughSpace, m_diChosenDrive.Name));
                m_Button_RestoreRecommendedSettings_Click(null, null); //Due to error message box popups, this function ensures a valid status.
                return;
            }

            // Points to safe place within the quantized slider
            int n32SliderValueThatWouldNotExpunge = Bytes2SliderPos(m_s64ExistingWerksFiles_Bytes);
            // Bytes2SliderPos rounds down. For example, 10.5 GB of existing video gives position
            // 10, which maps back to 10 GB, so the position is raised to 11 to avoid a quota below
            // what is already stored.
            if (SliderPos2Bytes(n32SliderValueThatWouldNotExpunge) < m_s64ExistingWerksFiles_Bytes)
            {
                // Overcome quantization error
                if (n32SliderValueThatWouldNotExpunge < AllocationMaximum)
                {
                    n32SliderValueThatWouldNotExpunge++;
                }
            }
            // If disk quota returned from backup looks bigger and safer than existing werks disk usage, resume it.
            int n32SliderRestoreFromRecord = Bytes2SliderPos(m_s64DiskQuotaFromRestore);
            // Integer truncation of 20% of the maximum; for example, a maximum of 200 gives
            // position 40.
            int n32Slider20PercentOfRange = (int)(0.2 * this.AllocationMaximum);
            int n32LargestAllocation = n32SliderValueThatWouldNotExpunge;
            if (n32SliderRestoreFromRecord > n32LargestAllocation) 
            { 
                n32LargestAllocation = n32SliderRestoreFromRecord; 
            }
            // If that's found to be too small, pick 20% of the total video range
            if (n32Slider20PercentOfRange > n32LargestAllocation) 
            { 
                n32LargestAllocation = n32Slider20PercentOfRange; 
            }

            // Out-of-range positions are ignored, so the slider keeps its previous value. Setting
            // AllocationValue only redraws when the value actually changes, so the call below
            // forces a redraw in either case.
            if (n32LargestAllocation <= this.AllocationMaximum && n32LargestAllocation >= this.AllocationMinimum)
            {
                AllocationValue = n32LargestAllocation; // This also triggers UpdateDiskAllocationGui();
            }
            
            IsBusy = false;

            UpdateDiskAllocationGui();
            return;
        }

        /// <summary>
        /// Clears the warning, then checks in order: the folder is supported, the drive can be
        /// opened, the drive type is supported, and there is enough free space. Each failure sets
        /// its own warning and returns false. On success it stores the drive and sets a provisional
        /// slider maximum of whole free gigabytes, which SetSliderMinMax later replaces.
        /// </summary>
        private bool ValidatePath()
        {
            DriveInfo drive = null;
            DisplayWarningMessage(string.Empty);

            string sCause = string.Empty;
            if (!VideoFileManager.IsDirectorySupportedForVideoDirectory(m_videoPath, out sCause))
            {
                DisplayWarningMessage(sCause);
                return false;
            }

            try
            {
                // DriveInfo takes the root of the given path. An ArgumentException here means the
                // root does not name a usable drive letter.
                drive = new System.IO.DriveInfo(m_videoPath);
            }
            catch (ArgumentException) 
            {
                // Most likely the drive doesn't exist yet.
                string sMsg = string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.FRW_InvalidPathWarnning, Path.GetPathRoot(m_videoPath));
                DisplayWarningMessage(sMsg);
                return false;
            }

            if (!VideoFileManager.IsDriveSupportedForVideoDirectory(drive, out sCause))
            {
                DisplayWarningMessage(sCause + FirstRunWizardResources.FRW_SelectADifferentDrive);
                return false;
            }

            m_s64FreeSpace_Bytes = drive.AvailableFreeSpace;
            // Below the free-space floor, the page falls back to the recommended folder. The
            // equality check prevents a loop when the recommended folder itself is short of space.
            if (m_s64FreeSpace_Bytes < C.s64FreeSpaceLowerLimit)
            {
                DisplayWarningMessage(string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.FRW_NoSpaceAndSelectDifferentDrive, strFormattedGBytes(m_s64FreeSpace_Bytes)));
                // Falls back to the recommended folder unless that folder is already the chosen
                // one. Because that handler empties m_videoPath
                // first, the fallback path always goes through full validation again.
                if (!String.Equals(m_videoPath, NormalizePath(G.VideoFileManager.RecommendedVideoDirectory), StringComparison.OrdinalIgnoreCase))
                {
                    m_Button_RestoreRecommendedSettings_Click(null, null); //Due to error message box popups, this function ensures a valid status.
                }
                return false;
            }

            m_diChosenDrive = drive;

            // Convert.ToInt32 throws OverflowException when the quotient does not fit in an int.
            int n32ScaleCapacity = Convert.ToInt32(m_s64FreeSpace_Bytes / C.s64OneGB);
            // Sane limit: < 2^31
            this.AllocationMaximum = n32ScaleCapacity;

            return true;
        }

        /// <summary>
        /// Position to bytes: minimum plus position times the step, with a floor of 100 MB. For
        /// example, position 0 with a minimum of 0 gives 0 bytes, which is raised to 100 MB. The
        /// multiplication is done in long because the step is a long.
        /// </summary>
        private long SliderPos2Bytes(int s32SliderPos)
        {
            long s64Bytes = m_s64SliderMin_Bytes + s32SliderPos * m_s64SliderStep_Bytes;
            if (s64Bytes < 100 * C.s64OneMB) 
            { 
                s64Bytes = 100 * C.s64OneMB; 
            }
            return s64Bytes;
        }

        /// <summary>
        /// Bytes to position with integer division, which rounds toward zero. It returns 0 while no
        /// step has been set, which is the case before the first successful path change.
        /// </summary>
        private int Bytes2SliderPos(long s64Bytes)
        {
            if (m_s64SliderStep_Bytes < 1) { return 0; }
            int n32SliderPos = (int)((s64Bytes - m_s64SliderMin_Bytes) / m_s64SliderStep_Bytes); 
            return n32SliderPos;
        }

        /// <summary>
        /// Recomputes the slices from the slider. The Werks slice is the full quota, and the free
        /// slice is the total minus other files minus the quota. For example, on a 1000 GB drive
        /// with 500 GB of other files, 100 GB existing and a 300 GB quota, the slices are 0.3 Werks
        /// and 0.2 free, beside the fixed 0.5. Negative weights are clamped to zero.
        /// </summary>
        private void UpdateDiskAllocationGui()
        {
            // Nothing is drawn until a path has validated and the slices exist; before that,
            // slider changes only store the value.
            if (m_diChosenDrive != null && m_chartWerksFiles != null)
            {
                m_s64TotalWerksAlloc_Bytes = SliderPos2Bytes(this.AllocationValue);
                // Existing Newdle files are found under drive = m_s64ExistingWerksFiles_Bytes
                long s64AdditionalNewdleToReserve = m_s64TotalWerksAlloc_Bytes - m_s64ExistingWerksFiles_Bytes;

                // Algebraically equal to total size minus other files minus the full quota,
                // because the existing Werks bytes cancel out.
                long s64FreeAboveNewdle = m_diChosenDrive.TotalSize - m_s64ExistingNonWerksFiles_Bytes - m_s64ExistingWerksFiles_Bytes - s64AdditionalNewdleToReserve;

                double fNewdle = (double)m_s64TotalWerksAlloc_Bytes / (double)m_diChosenDrive.TotalSize;
                double fFreeAboveNewdle = (double)s64FreeAboveNewdle / (double)m_diChosenDrive.TotalSize;

                if (m_s64TotalWerksAlloc_Bytes < C.s64FreeSpaceLowerLimit)
                {
                    DisplayWarningMessage(FirstRunWizardResources.FRW_NeedMoreDiskSpace);
                }
                else
                {
                    DisplayWarningMessage(string.Empty);
                }

                // New pie values
                if (fNewdle > 0) { m_chartWerksFiles.Weight = fNewdle; }
                else { m_chartWerksFiles.Weight = 0; }
                if (fFreeAboveNewdle > 0) { m_chartFreeSpaceAboveWerks.Weight = fFreeAboveNewdle; }
                else { m_chartFreeSpaceAboveWerks.Weight = 0; }

                DisplayWarningMessage(string.Empty);
                string sRoot = m_diChosenDrive.Name;

                char sRootPrefix = sRoot[0];
                m_chartFreeSpaceAboveWerks.Text = string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.DiskFreeFormat, strFormattedGBytes(s64FreeAboveNewdle));
                m_chartWerksFiles.Text = string.Format(CultureInfo.CurrentCulture, FirstRunWizardResources.DiskVideoFormat, strFormattedGBytes(m_s64TotalWerksAlloc_Bytes));

                // The warning that stays visible is the one chosen in this final branch, since
                // each later call replaces the earlier ones. A quota below existing usage turns
                // the slice red and warns that files will be discarded. Otherwise, a quota below
                // the recommended minimum asks for more space.
                if (m_s64TotalWerksAlloc_Bytes < m_s64ExistingWerksFiles_Bytes)
                {
                    // The color only needs to be specified once
                    m_chartWerksFiles.Color = PieColor_Werks_Warning;
                    DisplayWarningMessage(FirstRunWizardResources.FRW_DiscardFileWarnning);
                }
                else
                {
                    // The color only needs to be specified once
                    m_chartWerksFiles.Color = PieColor_Werks_NoWarning;
                    if (m_s64TotalWerksAlloc_Bytes < C.s64DiskSpace_MinRecommended)
                    {
                        DisplayWarningMessage(FirstRunWizardResources.FRW_NeedMoreDiskSpace);
                    }
                    else
                    {
                        DisplayWarningMessage(string.Empty);
                    }
                }
            }
        }

        private void DisplayWarningMessage(string msg)
        {
            WarningMessage = msg;
        }

        /// <summary>
        /// Emptying m_videoPath before the assignment makes the setter see a drive change, so the
        /// recommended folder is always fully revalidated. The restored quota is also zeroed, so it
        /// no longer influences the starting slider position.
        /// </summary>
        private void m_Button_RestoreRecommendedSettings_Click(object sender, EventArgs e)
        {
            m_s64DiskQuotaFromRestore = 0;
            m_videoPath = string.Empty;
            VideoPath = G.VideoFileManager.RecommendedVideoDirectory;
        }

        /// <summary>
        /// Expands drive-only input into a folder path. For example, "D" becomes "D:\" and "D:"
        /// becomes "D:\", and any path ending in ":\" then gets the default video folder name
        /// appended. Other paths are only trimmed.
        /// </summary>
        private string NormalizePath(string path)
        {
            string strNewVideoPath = path.Trim();
            if (1 == strNewVideoPath.Length)
            {
                strNewVideoPath += ":\\";
            }
            else if (2 == strNewVideoPath.Length && strNewVideoPath.EndsWith(":"))
            {
                strNewVideoPath += "\\";
            }
            if (strNewVideoPath.EndsWith(":\\"))
            {
                strNewVideoPath += G.VideoFileManager.DefaultVideoFolderName;
            }
            return strNewVideoPath;
        }

        /// <summary>
        /// Creates the folder and returns false on failure, with a warning chosen by the exception
        /// type. Access denial and over-long paths get specific texts, and anything else gets the
        /// generic "check your entry" text.
        /// </summary>
        public bool CreateVideoPath(string strNewPath)
        {
            DisplayWarningMessage(string.Empty);
            bool success = true;

            try
            {
                DirectoryInfo dirInfo = Directory.CreateDirectory(strNewPath);
                if (dirInfo == null)
                {
                    success = false;
                    string strErrorMessage = GetDirectoryCreationErrorMessage(strNewPath, Resources.VideoFileManager_CheckYourEntryForErrorsAndTryAgain);
                    DisplayWarningMessage(strErrorMessage);
                }
            }
            catch (UnauthorizedAccessException)
            {
                success = false;
                string strErrorMessage = GetDirectoryCreationErrorMessage(strNewPath, Resources.VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory);
                DisplayWarningMessage(strErrorMessage);
            }
            catch (System.IO.PathTooLongException)
            {
                success = false;
                string strErrorMessage = GetDirectoryCreationErrorMessage(strNewPath, Resources.VideoFileManager_ThePathIsTooLong_PleaseTryAgainWithAShorterPath);
                DisplayWarningMessage(strErrorMessage);
            }
            catch (Exception)
            {
                success = false;
                string strErrorMessage = GetDirectoryCreationErrorMessage(strNewPath, Resources.VideoFileManager_CheckYourEntryForErrorsAndTryAgain);
                DisplayWarningMessage(strErrorMessage);
            }

            return success;
        }

        /// <summary>
        /// Produces the "could not be created" sentence followed by the reason in parentheses. The
        /// reason string is itself passed as the format string, with no arguments.
        /// </summary>
        private string GetDirectoryCreationErrorMessage(string directoryName, string reasonAndRecommendation)
        {
            //The directory {0} could not be created.(Your account does not have the required permissions to create or access the directory. Try choosing a different destination directory.)
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.CurrentCulture, Resources.VideoFileManager_TheDirectory0CouldNotBeCreated_Format, directoryName);
            sb.AppendFormat(CultureInfo.CurrentCulture, "(");
            sb.AppendFormat(CultureInfo.CurrentCulture, reasonAndRecommendation);
            sb.AppendFormat(CultureInfo.CurrentCulture, ")");
            return sb.ToString();
        }

        /// <summary>
        /// The quota is always written. The root folder is only replaced, and the segment indexes
        /// only reloaded, when the path differs by ordinal case-sensitive comparison.
        /// </summary>
        private void SaveDiskQuotaInfo()
        {
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "FRW setting disk quota to {0}", Shlwapi.StrFormatByteSize(m_s64TotalWerksAlloc_Bytes)), false);
            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "FRW setting video directory to {0}", m_videoPath), false);

            // Save folder settings.
            G.VideoFileManager.DiskQuotaBytes = m_s64TotalWerksAlloc_Bytes;

            if (m_videoPath != G.VideoFileManager.RootVideoDirectory)
            {
                G.VideoFileManager.RootVideoDirectory = m_videoPath;
                G.VideoFileManager.LoadAllSegmentsIndexes(null);
            }
        }

        /// <summary>
        /// Commit step for the page: validate again, then make sure the folder exists. A folder
        /// that already exists is accepted without a permission test. A newly created one must pass
        /// TestRootVideoDirectoryPermissions before anything is saved.
        /// </summary>
        private bool m_wpSetupWerksVideoStorage_CloseFromNext()
        {
            if (!AllowVideoTransfer)
            {
                return true;
            }

            if (!ValidatePath()) // Last sanity check
            {
                return false;
            }

            DisplayWarningMessage(string.Empty);

            bool bDone = false;

            // bDone carries the result of each stage in turn: exists, then created, then
            // permissions passed. Only a final true reaches SaveDiskQuotaInfo.
            bDone = System.IO.Directory.Exists(m_videoPath);
            if (!bDone)
            {
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "FRW is creating new video root path {0}", m_videoPath), false);
                bDone = CreateVideoPath(m_videoPath);

                if (bDone)
                {
                    bDone = VideoFileManager.TestRootVideoDirectoryPermissions(m_videoPath);
                    if (!bDone)
                    {
                        string strErrorMessage = GetDirectoryCreationErrorMessage(m_videoPath, Resources.VideoFileManager_YourAccountDoesNotHaveTheRequiredPermissionToCreateOrAccessTheDirectory);
                        DisplayWarningMessage(strErrorMessage);
                    }
                }
            }

            if (bDone)
            {
                SaveDiskQuotaInfo();
                G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "FRW, leaving Setup Werks Video Storage page", m_videoPath), false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Formats bytes as gigabytes. Below 1 GB it uses two decimals, below 100 GB one decimal,
        /// and otherwise none, so 42.37 GB shows as 42.4 and 512.6 GB shows as 513. Math.Round uses
        /// round-half-to-even by default.
        /// </summary>
        private string strFormattedGBytes(long s64Bytes)
        {
            int n_show_decimal_m_s64DiskQuotaFromRestore = 1;
            if (s64Bytes < C.s64OneGB) { n_show_decimal_m_s64DiskQuotaFromRestore = 2; }
            else if (s64Bytes < 100 * C.s64OneGB) { n_show_decimal_m_s64DiskQuotaFromRestore = 1; }
            else { n_show_decimal_m_s64DiskQuotaFromRestore = 0; }

            double f_GB = (double)s64Bytes / (double)C.s64OneGB;
            double rounded = Math.Round(f_GB, n_show_decimal_m_s64DiskQuotaFromRestore);
            string ssRounded = String.Format(System.Globalization.CultureInfo.CurrentCulture, FirstRunWizardResources.FRW_ffGB_Rounded, rounded);

            return ssRounded;
        }

        /// <summary>
        /// The slider can reach existing Werks usage plus free space, because space already held by
        /// Werks video can be reused. Positions are whole gigabytes from 1 up to at least 1. For
        /// example, 100 GB existing and 400 GB free gives a maximum of 500.
        /// </summary>
        private void SetSliderMinMax()
        {
            m_s64SliderMin_Bytes = 0;
            m_s64SliderMax_Bytes = m_s64ExistingWerksFiles_Bytes + m_s64FreeSpace_Bytes;
            m_s64SliderStep_Bytes = C.s64OneGB;

            AllocationMinimum = 1;
            int FullRangeCapacity = (int)(m_s64SliderMax_Bytes / C.s64OneGB);
            if (FullRangeCapacity < AllocationMinimum) { FullRangeCapacity = AllocationMinimum; }
            this.AllocationMaximum = FullRangeCapacity;

            // The tick spacing is computed from the span between minimum and maximum, not from the
            // maximum alone.
            AllocationTickFrequency = CalculateTickSize(this.AllocationMaximum - AllocationMinimum, MinSliderTicksCount, MaxSliderTicksCount);
        }

        /// <summary>
        /// Calculates a reasonable tick size for a slider of the given range.
        /// </summary>
        /// <param name="allocationRange">Is equal to maximum - minimum of the slider.</param>
        /// <param name="minTicks">The smallest tick count tried.  If the range
        /// is less than this number, then a tick size of 1 is returned.</param>
        /// <param name="maxTicks">The largest tick count tried.</param>
        /// <returns>The calculated tick size.</returns>
        /// <remarks>Every second tick count from minTicks to maxTicks is tried.
        /// If one divides the range evenly, its tick size is returned at once;
        /// otherwise the tick size with the smallest share of "phantom" range
        /// beyond the end of the slider is chosen.
        /// </remarks>
        public static int CalculateTickSize(int allocationRange,  int minTicks, int maxTicks)
        {
            // Worked example with a range of 99 and ticks 5 to 20. At ts=5, 99/5 gives 19, which
            // is not exact, so 20 ticks leave a phantom of (100-99)/20 = 0.05 and 20 becomes the
            // candidate. At ts=7 the phantom is 0.4, so the candidate stays. At ts=9, 9×11 = 99 is
            // exact, so 11 is returned.
            int tickSize = 1;
            if (allocationRange < minTicks)
            {
                return tickSize;
            }

            Double phantomMin = 1.000;
            // The loop variable advances by two each pass, so with 5 and 20 it tries 5, 7 and so
            // on up to 19.
            for (int ts = minTicks; ts <= maxTicks; ts++, ts++)
            {
                // Logic to calculate the phantom ticks.
                int numberOfTicks = allocationRange / ts;
                if (numberOfTicks*ts == allocationRange)
                {
                    return numberOfTicks;
                }
                else
                {
                    numberOfTicks++;
                    // Phantom is the overshoot past the range, divided by the rounded-up quotient.
                    // The starting minimum of 1.0 means any candidate with a smaller share
                    // replaces the default of 1.
                    Double phantom = (double)((numberOfTicks * ts) - allocationRange) / ((double)numberOfTicks);
                    if (phantom < phantomMin)
                    {
                        phantomMin = phantom;
                        tickSize = numberOfTicks;
                    }
                }
            }
            return tickSize;
        }
    }
}
