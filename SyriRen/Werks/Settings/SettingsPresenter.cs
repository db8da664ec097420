/*
 * Runs a modal settings dialog made of accordion sections of settings pages, sitting between a
 * view built for each showing by the injected factory and the pages' view-models. Each ShowDialog
 * call checks privileges, builds the seven sections and picks a start page. It then shows the view
 * modally and afterwards tears down the sections, the SD card subscription and the view, so m_view
 * is non-null only during that span and most handlers skip UI work when it is null. Section
 * changes, item changes, closing and exit all pass through HandleNavigation, which prompts to save
 * a dirty page and lets an asynchronous commit finish the move. Camera list, SD card and video
 * directory events rebuild the cameras, motion and storage items while the dialog is open, and
 * SaveState and RestoreState persist the dialog location and the audio disclaimer answer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Settings.Controls;
using SyriRen.Werks.Settings.Pages;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// Also serves as the audio disclaimer gate handed to every camera settings page, so the
    /// acceptance flag outlives each showing even though the pages are rebuilt every time.
    /// </summary>
    public class SettingsPresenter : IAudioDisclaimer
    {
        private ISettingsViewFactory m_viewFactory;
        private ISettingsView m_view;
        /// <summary>
        /// Last dialog position, filled by RestoreState. ShowDialog reuses it only when it lies in
        /// some screen's working area; otherwise it is replaced by the view's own default location.
        /// </summary>
        private Point m_viewLocation;

        private ICameraCollection<CameraInfo> m_cameras;

        private List<AccordionSection> m_sections;
        /// <summary>
        /// Index into m_sections and index into that section's Items of the last selection. They
        /// survive between showings so SettingsPageId.Current can reopen where the user left off,
        /// and both start at 0.
        /// </summary>
        private int m_lastSection;
        private int m_lastSectionItem;
        /// <summary>
        /// Positions in the cameras section. They must match the order in which
        /// CreateCamerasSection adds its two fixed items; per-camera items follow at
        /// _camerasSectionFirstCameraOffset, so camera 1 is item 2.
        /// </summary>
        private const int _addFindIndex = 0;
        private const int _rebootResetIndex = 1;
        private const int _camerasSectionFirstCameraOffset = 2;
        private AccordionSection<AccordionSectionCameraItem> m_camerasSection;

        private AccordionSection<AccordionSectionCameraItem> m_motionSection;

        /// <summary>
        /// Reconcile the cameras and motion item arrays with the camera list through SoftUpdate.
        /// ExtractModel reads an item's camera, UpdateCameraItem refreshes an item, and a factory
        /// lambda builds new items.
        /// </summary>
        private readonly UIItemsListUpdater<AccordionSectionCameraItem, CameraInfo> m_camerasItemsUpdater;
        private readonly UIItemsListUpdater<AccordionSectionCameraItem, CameraInfo> m_motionItemsUpdater;

        private AccordionSection m_alertsSection;
        /// <summary>
        /// Each index constant in this group must match the position at which the matching Create
        /// method adds its item; reordering the items without changing the constant opens the wrong
        /// page.
        /// </summary>
        private const int _emailAlertsIndex = 0;
        private AccordionSection m_securitySection;
        private const int _onlineIndex = 0;

        private AccordionSection m_storageSection;
        private const int _computerStorageIndex = 0;
        private const int _cameraStorageIndex = 1;

        private AccordionSection m_diagnosticsSection;
        private const int _diagnosticsPowerlineIndex = 1;
        private const int _diagnosticsBandwidthIndex = 2;
        private AccordionSection m_generalSection;
        private const int _updatesIndex = 1;

        private AddFindSettings m_addFindSettings;
        private CameraResetSettings m_cameraResetSettings;

        /// <summary>
        /// Sub-object keys in SaveState records. string.Format writes an enum by its name, so the
        /// text holds names such as WinLoc_X rather than numbers.
        /// </summary>
        private enum PersSubObj
        {
            WinLoc_X, WinLoc_Y, Visible, CustomColor, DisplayMotDetRects, AudioDisclaimerAccepted
        }

        private bool m_audioDisclaimerAccepted;

        /// <summary>
        /// Starts as ready, so the storage items show no SD error overlay until
        /// InitializeSDCardCheck reads the real state.
        /// </summary>
        private bool m_isSdCardReady = true;
        private VideoFileManager m_videoFileManager;
        private bool m_videoDirectoryError;
        private readonly IMainForm m_mainForm;
        private readonly ICameraManager m_cameraManager;

        /// <summary>
        /// Passes no video file manager, so VideoDirectoryError stays false and the computer
        /// storage item never gets the disk error overlay.
        /// </summary>
        public SettingsPresenter(ISettingsViewFactory viewFactory, ICameraCollection<CameraInfo> cameras)
            : this(viewFactory, cameras, null, G.MainForm, G.CameraMgr)
        {
        }

        public SettingsPresenter(ISettingsViewFactory viewFactory, ICameraCollection<CameraInfo> cameras, VideoFileManager videoFileManager, IMainForm mainForm = null, ICameraManager cameraManager = null)
        {
            m_viewFactory = viewFactory;

            m_cameras = cameras;
            if (m_camerasItemsUpdater == null)
            {
                // Camera items get a CameraSettings page that receives this presenter as its
                // IAudioDisclaimer, so enabling audio on any camera goes through CanEnableAudio
                // below.
                m_camerasItemsUpdater = new UIItemsListUpdater<AccordionSectionCameraItem, CameraInfo>(
                   ExtractModel,
                   UpdateCameraItem,
                   (model) => new AccordionSectionCameraItem(model.Name, new CameraSettings(model.Number, (IAudioDisclaimer)this), model.Number + 1, model),
                   null);
            }

            if (m_motionItemsUpdater == null)
            {
                m_motionItemsUpdater = new UIItemsListUpdater<AccordionSectionCameraItem, CameraInfo>(
                    ExtractModel,
                    UpdateCameraItem,
                    (model) => new AccordionSectionCameraItem(model.Name, new MotionSettings(model.Number), model.Number - 1, model),
                    null);
            }

            // Stays subscribed for the presenter's lifetime; Cameras_ListChanged ignores the
            // events while no dialog is showing.
            m_cameras.ListChanged += Cameras_ListChanged;

            m_videoFileManager = videoFileManager;
            if (m_videoFileManager != null)
            {
                m_videoFileManager.EnabledChanged += VideoFileManager_EnabledChanged;
                m_videoFileManager.IsRootVideoDirectoryValidChanged += VideoFileManager_IsRootVideoDirectoryValidChanged;

                // During construction m_storageSection and m_view are still null, so this only
                // records the flag; UpdateStorageSection applies the overlay when the storage
                // section is built.
                CheckForVideoDirectoryError();
            }

            m_mainForm = mainForm ?? G.MainForm;
            m_cameraManager = cameraManager ?? G.CameraMgr;
        }

        public bool IsDialogVisible { get; set; }

        /// <summary>
        /// Chooses the start page from storage health. An SD card that is not ready takes
        /// precedence over a video directory error, and with neither the last viewed page is
        /// reopened. The SD state has to be read before the test, which is why
        /// InitializeSDCardCheck runs here.
        /// </summary>
        public void ShowDialog()
        {
            var page = SettingsPageId.Current;
            InitializeSDCardCheck();
            if (!SDCardReady)
            {
                page = SettingsPageId.CameraStorage;
            }
            else if (VideoDirectoryError)
            {
                page = SettingsPageId.ComputerStorage;
            }

            ShowDialog(page, 0);
        }

        public void ShowDialog(SettingsPageId page)
        {
            ShowDialog(page, 0);
        }

        /// <summary>
        /// Returns at once if the privilege check fails. The view is created, shown and disposed
        /// within this call, so section pages, page event wiring and m_view exist only while the
        /// modal loop runs.
        /// </summary>
        public void ShowDialog(SettingsPageId page, sbyte cameraNumber)
        {
            if (!CheckPassword())
            {
                return;
            }

            //  Force garbage collection in order to make sure that disposed objects/handles/etc. previously associated with this form are gone, before creating a new instance
            GCHelper.PerformFullCollection();

            // The using disposes the view after the modal loop. The page still hosted in its
            // Controls goes with it, and UninitializeSections disposes the others before that.
            using (m_view = m_viewFactory.CreateView())
            {
                m_view.Presenter = this;

                // The sections must exist before SetStartPage, which indexes into them.
                InitializeSections();

                SetStartPage(page, cameraNumber);

                // Keeps the saved location only if its top-left point lies in some screen's
                // working area. A position saved on a monitor that is no longer present falls back
                // to the view's default location, which is then stored for the next SaveState.
                var withinScreenBounds = false;
                foreach (var screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(m_viewLocation))
                    {
                        withinScreenBounds = true;
                        break;
                    }
                }
                if (withinScreenBounds)
                {
                    m_view.Location = m_viewLocation;
                }
                else
                {
                    m_viewLocation = m_view.Location;
                }

                // The finally clears the per-dialog state even if the modal loop throws, so
                // IsDialogVisible cannot stay true.
                try
                {
                    IsDialogVisible = true;
                    m_view.ShowDialog();
                }
                finally
                {
                    UninitializeSections();
                    UninitializeSDCardCheck();
                    IsDialogVisible = false;
                }
            }

            // Cleared after disposal so handlers such as Cameras_ListChanged and the storage
            // setters see that no dialog is open.
            m_view = null;

            //  Save the state of the main form
            m_mainForm.SaveState();

            //  Force garbage collection in order to make sure that disposed objects/handles/etc. previously associated with this form are gone
            GCHelper.PerformFullCollection();
        }

        private void InitializeSDCardCheck()
        {
            // Reads the current state once, then follows changes through the event until
            // UninitializeSDCardCheck removes the handler.
            SDCardReady = m_mainForm.IsSDCardReady;
            m_cameraManager.OnAnyCameraSDCardReadyChanged += CameraMgr_OnAnyCameraSDCardReadyChanged;
        }

        private void UninitializeSDCardCheck()
        {
            m_cameraManager.OnAnyCameraSDCardReadyChanged -= CameraMgr_OnAnyCameraSDCardReadyChanged;
        }

        private void InitializeSections()
        {
            // Sections are rebuilt with fresh pages on each showing. Their order here defines the
            // index stored in m_lastSection.
            m_sections = new List<AccordionSection>();
            m_sections.AddRange(new AccordionSection[]
                                    {
                                        m_camerasSection = CreateCamerasSection(),
                                        m_motionSection = CreateMotionSection(),
                                        m_alertsSection = CreateAlertsSection(),
                                        m_securitySection = CreateSecuritySection(),
                                        m_storageSection = CreateStorageSection(),
                                        m_diagnosticsSection = CreateDiagnosticsSection(),
                                        m_generalSection = CreateGeneralSection(),
                                    });

            m_view.Sections = m_sections;
        }

        private void UninitializeSections()
        {
            // The page currently in the view's Controls is skipped because disposing the view
            // disposes its child controls. Every other page was either never shown or was removed
            // by InitializePage, so it is disposed here.
            foreach (var section in m_sections)
            {
                foreach (var sectionItem in section.Items)
                {
                    var settingsPage = sectionItem.Page;
                    if (m_view != null && !m_view.Controls.Contains(settingsPage))
                    {
                        settingsPage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Public so pages can jump here through the m_setStart delegate wired in InitializePage.
        /// After selecting, both change handlers run so the title, description, remembered indexes
        /// and hosted page follow the new selection.
        /// </summary>
        public void SetStartPage(SettingsPageId page, sbyte cameraNumber)
        {
            // Clamps to the camera count, so a request for camera 5 with three cameras becomes 3.
            cameraNumber = (sbyte)Math.Min(cameraNumber, m_cameras.Count);

            AccordionSection section;
            switch (page)
            {
                case SettingsPageId.Current:
                    // The item index is clamped because a section's item count can shrink between
                    // showings. For example, remembered item 4 in a motion section now holding two
                    // items opens item 1.
                    section = m_sections[m_lastSection];
                    m_view.CurrentSection = section;
                    m_view.CurrentSectionItem = section.Items[Math.Min(m_lastSectionItem, section.Items.Length - 1)];
                    break;

                case SettingsPageId.AddFind:
                    m_view.CurrentSection = m_camerasSection;
                    m_view.CurrentSectionItem = m_camerasSection.Items[_addFindIndex];
                    break;

                case SettingsPageId.Alerts:
                    m_view.CurrentSection = m_alertsSection;
                    m_view.CurrentSectionItem = m_alertsSection.Items[_emailAlertsIndex];
                    break;

                case SettingsPageId.Camera:
                    m_view.CurrentSection = m_camerasSection;
                    // Camera items follow the two fixed items, so camera 3 maps to index 3 - 1 + 2
                    // = 4.
                    m_view.CurrentSectionItem = m_camerasSection.Items[cameraNumber - 1 + _camerasSectionFirstCameraOffset];
                    break;

                case SettingsPageId.ComputerStorage:
                    m_view.CurrentSection = m_storageSection;
                    m_view.CurrentSectionItem = m_storageSection.Items[_computerStorageIndex];
                    break;

                case SettingsPageId.CameraStorage:
                    m_view.CurrentSection = m_storageSection;
                    m_view.CurrentSectionItem = m_storageSection.Items[_cameraStorageIndex];
                    break;

                case SettingsPageId.Motion:
                    m_view.CurrentSection = m_motionSection;
                    // The motion section has no fixed items: camera 1 is index 0, and a camera
                    // number of 0 also maps to 0.
                    m_view.CurrentSectionItem = m_motionSection.Items[Math.Max(cameraNumber - 1, 0)];
                    break;

                case SettingsPageId.Online:
                    m_view.CurrentSection = m_securitySection;
                    m_view.CurrentSectionItem = m_securitySection.Items[_onlineIndex];
                    break;

                case SettingsPageId.PowerlineDiagnostics:
                    m_view.CurrentSection = m_diagnosticsSection;
                    m_view.CurrentSectionItem = m_diagnosticsSection.Items[_diagnosticsPowerlineIndex];
                    break;

                case SettingsPageId.BandwidthDiagnostics:
                    m_view.CurrentSection = m_diagnosticsSection;
                    m_view.CurrentSectionItem = m_diagnosticsSection.Items[_diagnosticsBandwidthIndex];
                    break;

                case SettingsPageId.Updates:
                    m_view.CurrentSection = m_generalSection;
                    m_view.CurrentSectionItem = m_generalSection.Items[_updatesIndex];
                    break;
            }

            CurrentSectionChanged();
            CurrentSectionItemChanged();
        }

        private static bool CheckPassword()
        {
            // The result of G.HasPrivileges decides whether the dialog opens at all.
            return G.HasPrivileges(Resources.PasswordAuthenticationReason_ShowTheSetupForm);
        }

        private AccordionSection<AccordionSectionCameraItem> CreateCamerasSection()
        {
            var data = new SectionData(Resources.Settings_CameraSettings_Title, Resources.Settings_CameraSettings_Description);
            var section = new AccordionSection<AccordionSectionCameraItem>(Resources.Settings_CameraSettings_TitleAlt, data, Resources.Settings_CameraSettings_Description);

            var items = new List<AccordionSectionCameraItem>();
            m_addFindSettings = new AddFindSettings();
            m_cameraResetSettings = new CameraResetSettings();
            // The fixed items carry NullCameraInfo so they line up with the two placeholder
            // entries that UpdateCameraSection puts ahead of the real cameras.
            items.Add(new AccordionSectionCameraItem(Resources.Settings_CameraSettings_AddFind, m_addFindSettings, _addFindIndex, NullCameraInfo.Instance));
            items.Add(new AccordionSectionCameraItem(Resources.Settings_CameraReset_SectionTitle, m_cameraResetSettings, _rebootResetIndex, NullCameraInfo.Instance));
            section.GenericItems = items.ToArray();

            UpdateCameraSection(section);
            return section;
        }

        private void UpdateCameraSection(AccordionSection<AccordionSectionCameraItem> accordionSection)
        {
            // The two placeholders come first so list positions match the item array: entries 0
            // and 1 stand for the fixed items, and camera k sits at k + 1.
            var cameraInfos = new List<CameraInfo>(m_cameras.Count + 2) { NullCameraInfo.Instance, NullCameraInfo.Instance };
            cameraInfos.AddRange(m_cameras);

            // When the items outnumber the entries, a camera has gone. The array is then cut back
            // to the two fixed items and SoftUpdate rebuilds the camera items. For example, four
            // items against three entries (two placeholders plus one camera) are resized to 2.
            if (CameraWasRemoved(accordionSection, cameraInfos))
            {
                var items = accordionSection.GenericItems;
                Array.Resize(ref items, 2);
                accordionSection.GenericItems = items;
            }

            accordionSection.GenericItems = m_camerasItemsUpdater.SoftUpdate(accordionSection.GenericItems, cameraInfos);
        }

        private bool CameraWasRemoved(AccordionSection<AccordionSectionCameraItem> accordionSection, IList<CameraInfo> cameraInfos)
        {
            // True only when items exist and there are more of them than model entries; a null
            // item array counts as no removal.
            return accordionSection.GenericItems != null && accordionSection.GenericItems.Length > cameraInfos.Count;
        }

        private AccordionSection<AccordionSectionCameraItem> CreateMotionSection()
        {
            var data = new SectionData(Resources.Settings_MotionSettings_Title, Resources.Settings_MotionSettings_Description);
            var section = new AccordionSection<AccordionSectionCameraItem>(Resources.Settings_MotionSettings_TitleAlt, data, Resources.Settings_MotionSettings_Description);

            UpdateMotionSection(section);
            return section;
        }

        private void UpdateMotionSection(AccordionSection<AccordionSectionCameraItem> accordionSection)
        {
            // Motion items map one to one to cameras, so a removal clears them all before
            // SoftUpdate rebuilds them from the list.
            if (CameraWasRemoved(accordionSection, (IList<CameraInfo>)m_cameras))
            {
                accordionSection.GenericItems = new AccordionSectionCameraItem[0];
            }

            var updatedItems = m_motionItemsUpdater.SoftUpdate(accordionSection.GenericItems, (IList<CameraInfo>)m_cameras);
            // With no cameras, a single placeholder item keeps index 0 valid for SetStartPage and
            // CurrentSectionItemChanged.
            if (updatedItems.Length == 0)
            {
                updatedItems = new AccordionSectionCameraItem[] { new AccordionSectionCameraItem(Resources.SetupControls_NoCamerasDetected, new NoCameras(), 0, NullCameraInfo.Instance) };
            }

            accordionSection.GenericItems = updatedItems;
        }

        private static CameraInfo ExtractModel(AccordionSectionCameraItem sectionItem)
        {
            // A null item yields a null model, which UpdateCameraItem treats as nothing to
            // refresh.
            return sectionItem == null ? null : sectionItem.CameraInfo;
        }

        /// <summary>
        /// Passes the new model to the CameraInfo already held by the item through Refresh instead
        /// of replacing the item, so the page attached to the item stays. Items with no camera are
        /// skipped.
        /// </summary>
        private static void UpdateCameraItem(AccordionSectionCameraItem sectionItem, CameraInfo model)
        {
            var sectionData = ExtractModel(sectionItem);
            if (sectionData != null)
            {
                sectionData.Refresh(model, false);
            }
        }

        private AccordionSection CreateAlertsSection()
        {
            var data = new SectionData(Resources.Settings_AlertSettings_Title, Resources.Settings_AlertSettings_Description);
            var section = new AccordionSection(Resources.Settings_AlertSettings_Title, data, Resources.Settings_AlertSettings_Description);

            var sectionIndex = 0;
            var items = new List<AccordionSectionItem>();
            // sectionIndex++ numbers the items in insertion order, starting at 0.
            items.Add(new AccordionSectionItem(Resources.Settings_AlertSettings_Schedule, new EmailAlertSettings(), Resources.Settings_AlertSettings_Schedule, Resources.Settings_AlertSettings_Schedule_Description, sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_AlertSettings_Desktop, new DesktopAlertSettings(), Resources.Settings_AlertSettings_Desktop, Resources.Settings_AlertSettings_Desktop_Description, sectionIndex++));
            section.Items = items.ToArray();
            return section;
        }

        private AccordionSection CreateSecuritySection()
        {
            var data = new SectionData(Resources.Settings_SecuritySettings_Title, Resources.Settings_SecuritySettings_Description);
            var section = new AccordionSection(Resources.Settings_SecuritySettings_Title, data, Resources.Settings_SecuritySettings_Description);

            var sectionIndex = 0;
            var items = new List<AccordionSectionItem>();
            items.Add(new AccordionSectionItem(Resources.Settings_SecuritySettings_Account, new AccountSettings(), sectionIndex++));
            section.Items = items.ToArray();
            return section;
        }

        private AccordionSection CreateStorageSection()
        {
            var data = new SectionData(Resources.Settings_StorageSettings_Title, Resources.Settings_StorageSettings_Description);
            var section = new AccordionSection(Resources.Settings_StorageSettings_Title, data, Resources.Settings_StorageSettings_Description);
            UpdateStorageSection(section);
            return section;
        }

        private void UpdateStorageSection(AccordionSection accordionSection)
        {
            var items = new List<AccordionSectionItem>();
            // Overlays flag the items: the disk error image when the video directory is in error,
            // the SD error image when the SD card is not ready, and none otherwise. Items and
            // pages are rebuilt on every call, so the storage pages are new after every state
            // change.
            var computerOverlay = !VideoDirectoryError ? null : Resources.DiskErrorOverlay;
            var cameraOverlay = !SDCardReady ? Resources.SDError : null;
            var sectionIndex = 0;
            items.Add(new AccordionSectionItem(Resources.Settings_StorageSettings_Computer, new ComputerStorageSettings(), computerOverlay, sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_StorageSettings_Camera, new CameraStorageSettings(), cameraOverlay, sectionIndex++));
            accordionSection.Items = items.ToArray();
        }

        private AccordionSection CreateDiagnosticsSection()
        {
            var data = new SectionData(Resources.Settings_Diagnostics_Title, Resources.Settings_Diagnostics_Description);
            var section = new AccordionSection(Resources.Settings_Diagnostics_Title, data, Resources.Settings_Diagnostics_Description);

            var sectionIndex = 0;
            var items = new List<AccordionSectionItem>();
            items.Add(new AccordionSectionItem(Resources.Settings_Diagnostics_General, new DiagnosticsSettings(), sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_Diagnostics_Powerline, new DiagnosticsPowerlineSettings(), sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_Diagnostics_Bandwidth, new DiagnosticsBandwidthSettings(), sectionIndex++));

            section.Items = items.ToArray();
            return section;
        }

        private AccordionSection CreateGeneralSection()
        {
            var data = new SectionData(Resources.Settings_GeneralSettings_Title, Resources.Settings_GeneralSettings_Description);
            var section = new AccordionSection(Resources.Settings_GeneralSettings_Title, data, Resources.Settings_GeneralSettings_Description);

            var sectionIndex = 0;
            var items = new List<AccordionSectionItem>();
            items.Add(new AccordionSectionItem(Resources.Settings_GeneralSettings_Startup, new StartupSettings(), sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_GeneralSettings_Updates, new UpdateSettings(), sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_GeneralSettings_Language, new LanguageSettings(), sectionIndex++));
            items.Add(new AccordionSectionItem(Resources.Settings_GeneralSettings_About, new About(), sectionIndex++));
            section.Items = items.ToArray();
            return section;
        }

        /// <summary>
        /// Returns true when exit can go ahead now: no view is visible, the page is clean, or the
        /// user discarded the changes. If the user chooses to save, the exit call is passed as the
        /// commit's success callback and false is returned.
        /// </summary>
        public bool CanExit()
        {
            if (m_view != null && m_view.Visible)
            {
                return !HandleNavigation(() => G.SystemTray.ExitApplication());
            }
            return true;
        }

        /// <summary>
        /// Returns true to cancel the close. If the page is dirty and the user saves, the close is
        /// repeated from the success callback; while the application is terminating, the view is
        /// also disposed and dropped there.
        /// </summary>
        public bool ViewClosing()
        {
            if (m_view == null)
            {
                return false;
            }

            return HandleNavigation(() =>
            {
                if (G.bAppTerminating)
                {
                    m_view.Close();
                    m_view.Dispose();
                    m_view = null;
                }
                else
                {
                    m_view.Close();
                }
            });
        }

        /// <summary>
        /// Forwards the key to the page on display, which needs an open view with a selected item.
        /// </summary>
        public bool HandleCmdKey(ref Message msg, Keys keyData)
        {
            return m_view.CurrentSectionItem.Page.HandleCmdKey(ref msg, keyData);
        }

        private void Cameras_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Item changes are skipped while the layout is frozen, but adds, removes and resets
            // are still applied.
            if (m_view == null || (G.WindowMgr.IsLayoutFrozen() && e.ListChangedType == ListChangedType.ItemChanged))
            {
                return;
            }

            if (m_camerasSection != null)
            {
                UpdateCameraSection(m_camerasSection);
            }

            if (m_motionSection != null)
            {
                UpdateMotionSection(m_motionSection);
            }

            // Re-hosts the current page when the visible section was rebuilt, since the selected
            // item's page may have been replaced.
            if (m_view.CurrentSection == (AccordionSection)m_camerasSection || m_view.CurrentSection == (AccordionSection)m_motionSection)
            {
                CurrentSectionItemChanged();
            }
        }

        /// <summary>
        /// The SDCardReady setter does the UI work through Invoke, so this handler needs no thread
        /// handling of its own.
        /// </summary>
        private void CameraMgr_OnAnyCameraSDCardReadyChanged(object sender, CCamera.SDCardEventArgs e)
        {
            SDCardReady = e.Ready;
        }

        private void VideoFileManager_EnabledChanged(object sender, EventArgs e)
        {
            CheckForVideoDirectoryError();
        }

        private void VideoFileManager_IsRootVideoDirectoryValidChanged(object sender, EventArgs e)
        {
            CheckForVideoDirectoryError();
        }

        /// <summary>
        /// The error is set only when a manager exists, recording is enabled and the root directory
        /// is invalid, so disabling recording clears it.
        /// </summary>
        private void CheckForVideoDirectoryError()
        {
            if (m_videoFileManager != null && m_videoFileManager.Enabled && !m_videoFileManager.IsRootVideoDirectoryValid)
            {
                VideoDirectoryError = true;
            }
            else
            {
                VideoDirectoryError = false;
            }
        }

        /// <summary>
        /// Acts only on a real change. While a dialog is open, Invoke runs the rebuild
        /// synchronously on the view's thread, so the caller waits until the storage items are
        /// rebuilt and, if the storage section is showing, its page is re-hosted.
        /// </summary>
        private bool VideoDirectoryError
        {
            get
            {
                return m_videoDirectoryError;
            }
            set
            {
                if (m_videoDirectoryError != value)
                {
                    m_videoDirectoryError = value;
                    if (m_storageSection != null && m_view != null)
                    {
                        m_view.Invoke(new Action(() =>
                        {
                            UpdateStorageSection(m_storageSection);
                            if (m_view.CurrentSection == (AccordionSection)m_storageSection)
                            {
                                CurrentSectionItemChanged();
                            }
                        }), new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as VideoDirectoryError: it acts on a change only and rebuilds the storage
        /// items through Invoke while the dialog is open.
        /// </summary>
        private bool SDCardReady
        {
            get
            {
                return m_isSdCardReady;
            }
            set
            {
                if (m_isSdCardReady != value)
                {
                    m_isSdCardReady = value;
                    if (m_storageSection != null && m_view != null)
                    {
                        m_view.Invoke(new Action(() =>
                        {
                            UpdateStorageSection(m_storageSection);
                            if (m_view.CurrentSection == (AccordionSection)m_storageSection)
                            {
                                CurrentSectionItemChanged();
                            }
                        }), new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true to cancel the view's own change. For a clean page, or when changes are
        /// discarded, it returns false without running the action; after a chosen save, the action
        /// makes the switch once the commit succeeds.
        /// </summary>
        public bool CurrentSectionChanging(AccordionSection newSection)
        {
            return HandleNavigation(() =>
                                        {
                                            m_view.CurrentSection = newSection;
                                            CurrentSectionChanged();
                                            CurrentSectionItemChanged();
                                        });
        }

        /// <summary>
        /// Sets the section title and description, and records the section's position so
        /// SettingsPageId.Current can restore it.
        /// </summary>
        public void CurrentSectionChanged()
        {
            var sectionData = m_view.CurrentSection.SectData;
            m_view.Title = sectionData.Title;
            m_view.Description = sectionData.Description;
            m_lastSection = m_sections.IndexOf(m_view.CurrentSection);
        }

        /// <summary>
        /// Same contract as CurrentSectionChanging, but it switches only the item within the
        /// current section.
        /// </summary>
        public bool CurrentSectionItemChanging(AccordionSectionItem newItem)
        {
            return HandleNavigation(() =>
                                        {
                                            m_view.CurrentSectionItem = newItem;
                                            CurrentSectionItemChanged();
                                        });
        }

        /// <summary>
        /// Hosts the selected page and lets a non-empty item title or description override the
        /// section text set by CurrentSectionChanged. The call order therefore matters: section
        /// first, then item.
        /// </summary>
        public void CurrentSectionItemChanged()
        {
            var newPage = m_view.CurrentSectionItem.Page;
            InitializePage(newPage);

            if (m_view.CurrentSection.Items != null)
            {
                if (!string.IsNullOrEmpty(m_view.CurrentSectionItem.Title))
                {
                    m_view.Title = m_view.CurrentSectionItem.Title;
                }

                if (!string.IsNullOrEmpty(m_view.CurrentSectionItem.Description))
                {
                    m_view.Description = m_view.CurrentSectionItem.Description;
                }

                // If the item is not found in the section, the previously remembered index is
                // kept.
                var index = Array.IndexOf(m_view.CurrentSection.Items, m_view.CurrentSectionItem);
                if (index >= 0)
                {
                    m_lastSectionItem = index;
                }
            }
        }

        /// <summary>
        /// Saves without closing; failures are reported through CommitPageError.
        /// </summary>
        public void CommitCurrentPage()
        {
            var page = m_view.CurrentSectionItem.Page;
            CommitPage(page, () => { });
        }

        /// <summary>
        /// A clean page closes at once. A dirty page closes only from the save's success callback,
        /// so a failed save leaves the dialog open with the error reported.
        /// </summary>
        public void CommitCurrentPageAndClose()
        {
            var page = m_view.CurrentSectionItem.Page;
            if (page.ViewModel.IsDirty)
            {
                CommitPage(page, () => { m_view.Close(); });
            }
            else
            {
                m_view.Close();
            }
        }

        public void RollbackCurrentPage()
        {
            var page = m_view.CurrentSectionItem.Page;
            RollbackPage(page);
        }

        /// <summary>
        /// Returns true when the caller must not proceed now. Yes starts a commit, returns true and
        /// runs onSaveCompleted later on success. No rolls back and returns false. Cancel returns
        /// true. A clean page returns false without prompting and without running onSaveCompleted.
        /// </summary>
        private bool HandleNavigation(Action onSaveCompleted)
        {
            var cancelNavigation = false;
            var pageSaveOrCancel = m_view.CurrentSectionItem.Page;
            if (pageSaveOrCancel.ViewModel.IsDirty)
            {
                switch (m_view.PromptToSaveChanges())
                {
                    case DialogResult.Yes:
                        CommitPage(pageSaveOrCancel, onSaveCompleted);
                        cancelNavigation = true;
                        break;
                    case DialogResult.No:
                        RollbackPage(pageSaveOrCancel);
                        break;
                    case DialogResult.Cancel:
                        cancelNavigation = true;
                        break;
                }
            }
            return cancelNavigation;
        }

        /// <summary>
        /// Swaps the hosted page: it removes the old page, unhooks its view-model, places the new
        /// page at the same spot, wires and starts loading the new view-model, and then adds the
        /// page.
        /// </summary>
        private void InitializePage(SettingsPage page)
        {
            var message = "Initializing settings page: " + page.GetType().Name;
            G.WerksEventLog.Write(LogLevel.Debug, message);
            Trace.WriteLine(message);

            // For the first page of a showing, no SettingsPage is hosted yet, so the view's
            // NullPage supplies the location.
            var priorPage = GetExistingPage();

            m_view.Controls.Remove(priorPage);

            var priorViewModel = priorPage.ViewModel;
            if (priorViewModel != null)
            {
                // Unhooking keeps the old page's dirty and busy changes from driving the view.
                priorViewModel.PropertyChanged -= viewModel_PropertyChanged;
            }

            page.Location = priorPage.Location;

            var nextViewModel = page.ViewModel;

            // Lets the page request a jump through SetStartPage.
            page.m_setStart = SetStartPage;
            nextViewModel.PropertyChanged += viewModel_PropertyChanged;
            // Loading is asynchronous with an empty success callback; failures go to
            // InitializePageError, which may be called off the UI thread.
            nextViewModel.LoadFromModelAsync(() => { }, InitializePageError);

            m_view.Controls.Add(page);
        }

        //  Note: This is the event handler for the property-changed event on the currently-displayed view-model.
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors the current view-model's IsDirty and IsBusy onto the view and ignores other
            // properties; nothing is mirrored once m_view is null.
            if (e.PropertyName == "IsDirty" && m_view != null)
            {
                m_view.Dirty = ((ISettingsViewModel)sender).IsDirty;
            }
            else if (e.PropertyName == "IsBusy" && m_view != null)
            {
                m_view.Busy = ((ISettingsViewModel)sender).IsBusy;
            }
        }

        /// <summary>
        /// Re-posts itself with BeginInvoke when called off the UI thread. Exceptions are matched
        /// by exact type, so a subclass of ModelException gets the generic load message instead of
        /// its UserMessage.
        /// </summary>
        private void InitializePageError(Exception e)
        {
            if (m_view.InvokeRequired)
            {
                m_view.BeginInvoke(new Action<Exception>(InitializePageError), new object[] { e });
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Information, "Error loading settings. " + e);
                if (e.GetType() == typeof (NotImplementedException))
                {
                    m_view.ReportError("This area of settings is not yet implemented.");
                }
                else if (e.GetType() == typeof (CameraNotAvailableException))
                {
                    m_view.ReportError(Resources.Settings_Error_Connect);
                }
                else if (e.GetType() == typeof (ModelException))
                {
                    m_view.ReportError(((ModelException)e).UserMessage);
                }
                else
                {
                    m_view.ReportError(Resources.Settings_Error_Load);
                }
            }
        }

        /// <summary>
        /// The save is asynchronous; onSuccess is passed through unchanged as the success callback.
        /// </summary>
        private void CommitPage(SettingsPage page, Action onSuccess)
        {
            var viewModel = page.ViewModel;
            viewModel.SaveToModelAsync(onSuccess, CommitPageError);
        }

        /// <summary>
        /// Uses the same thread handling and exact-type dispatch as InitializePageError, with the
        /// save message as the fallback.
        /// </summary>
        private void CommitPageError(Exception e)
        {
            if (m_view.InvokeRequired)
            {
                m_view.BeginInvoke(new Action<Exception>(CommitPageError), new object[] { e });
            }
            else
            {
                G.WerksEventLog.Write(LogLevel.Information, "Error saving settings. " + e);
                if (e.GetType() == typeof(NotImplementedException))
                {
                    m_view.ReportError("This area of settings is not yet implemented.");
                }
                else if (e.GetType() == typeof(CameraNotAvailableException))
                {
                    m_view.ReportError(Resources.Settings_Error_Connect);
                }
                else if (e.GetType() == typeof(ModelException))
                {
                    m_view.ReportError(((ModelException)e).UserMessage);
                }
                else
                {
                    m_view.ReportError(Resources.Settings_Error_Save);
                }
            }
        }

        /// <summary>
        /// Reset discards the page's unsaved edits; HandleNavigation uses this path when the user
        /// answers No.
        /// </summary>
        private void RollbackPage(SettingsPage page)
        {
            page.ViewModel.Reset();
        }

        /// <summary>
        /// Returns the first hosted SettingsPage. Only one is expected, because InitializePage
        /// removes the prior page before adding the next.
        /// </summary>
        private SettingsPage GetExistingPage()
        {
            foreach (var control in m_view.Controls)
            {
                var page = control as SettingsPage;
                if (page != null)
                {
                    return page;
                }
            }
            return m_view.NullPage;
        }

        /// <summary>
        /// Runs call directly on the UI thread; otherwise it posts call with BeginInvoke and does
        /// not wait.
        /// </summary>
        private void InvokeIfRequired(Action call)
        {
            if (m_view.InvokeRequired)
            {
                m_view.BeginInvoke(call, null);
            }
            else
            {
                call();
            }
        }

        /// <summary>
        /// Writes one colon-separated record per value, in the order RestoreState reads them back
        /// by position, and ends with a "/" line. For example, a location of (250, 80) gives
        /// records ending in ":WinLoc_X:250" and ":WinLoc_Y:80", and bools are written as True or
        /// False.
        /// </summary>
        public void SaveState(StreamWriter sw)
        {
            string line;

            line = string.Format(
                CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}",
                PersObj.SetupCtrlForm, 1, PersSubObj.WinLoc_X, m_viewLocation.X);
            sw.WriteLine(line);

            line = string.Format(
                CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}",
                PersObj.SetupCtrlForm, 1, PersSubObj.WinLoc_Y, m_viewLocation.Y);
            sw.WriteLine(line);

            line = string.Format(
                CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}",
                PersObj.SetupCtrlForm, 1, PersSubObj.Visible, false);
            sw.WriteLine(line);

            // Sixteen custom color records, all with the same fixed value, keep the record count
            // that RestoreState steps through.
            for (var cCustColor = 0; cCustColor < 16; cCustColor++)
            {
                line = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}:{1}:{2}:{3}",
                    PersObj.SetupCtrlForm, 1, PersSubObj.CustomColor, Color.FromArgb(0, 255, 255, 255).ToArgb());
                sw.WriteLine(line);
            }

            // audio disclaimer accepted
            line = string.Format(
                CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}",
                PersObj.SetupCtrlForm, 1, PersSubObj.AudioDisclaimerAccepted, m_audioDisclaimerAccepted);
            sw.WriteLine(line);

            sw.WriteLine("/");
        }

        /// <summary>
        /// Reads records in the same order SaveState writes them; a record that is missing or fails
        /// to parse leaves the default or current value in place.
        /// </summary>
        public void RestoreState(StreamReader sr)
        {
            string obj, ins, sub;
            var line = string.Empty;

            // The default X is the main form's horizontal midpoint minus 100. For example, a form
            // at X 100 that is 800 wide gives 100 + 400 - 100 = 400; Y defaults to 0.
            var xLoc = m_mainForm.Location.X + m_mainForm.Width / 2 - 100;
            if (CPers.GetParamsFromNextLine(sr, out obj, out ins, out sub, out line))
            {
                try
                {
                    xLoc = Convert.ToInt32(line, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }

            var yLoc = 0;
            if (CPers.GetParamsFromNextLine(sr, out obj, out ins, out sub, out line))
            {
                try
                {
                    yLoc = Convert.ToInt32(line, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }
            m_viewLocation = new Point(xLoc, yLoc);

            // The Visible and color records are parsed and the results discarded, so the reader
            // moves past them and stays aligned for the disclaimer record.
            if (CPers.GetParamsFromNextLine(sr, out obj, out ins, out sub, out line))
            {
                try
                {
                    Convert.ToBoolean(line, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }

            for (var cCustColor = 0; cCustColor < 16; cCustColor++)
            {
                if (CPers.GetParamsFromNextLine(sr, out obj, out ins, out sub, out line))
                {
                    try
                    {
                        Convert.ToInt32(line, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // audio disclaimer accepted
            if (CPers.CompareFileVersionToVersion(3, 0, 4) >= 0)
            {
                // The disclaimer record is read only when CompareFileVersionToVersion reports the
                // file at or above the given version; older files leave the flag unchanged.
                if (CPers.GetParamsFromNextLine(sr, out obj, out ins, out sub, out line))
                {
                    try
                    {
                        m_audioDisclaimerAccepted = Convert.ToBoolean(line, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Clears acceptance so the next CanEnableAudio call prompts again.
        /// </summary>
        public void ResetAudioDisclaimer()
        {
            m_audioDisclaimerAccepted = false;
        }

        bool IAudioDisclaimer.Accepted
        {
            get
            {
                return m_audioDisclaimerAccepted;
            }

            set
            {
                m_audioDisclaimerAccepted = value;
            }
        }

        /// <summary>
        /// Shows the warning with the legal text until the user accepts once. Answering No leaves
        /// the flag false and returns false, so the next attempt asks again; the answer is
        /// persisted by SaveState.
        /// </summary>
        bool IAudioDisclaimer.CanEnableAudio()
        {
            if (!m_audioDisclaimerAccepted)
            {
                var disclaimerResponse = ((IModalMessagesManager)m_mainForm).ShowModalMessageBox(
                    Resources.Settings_CameraSettings_EnableAudioMessage + "\n\n" + Resources.Settings_Legal,
                    Resources.Settings_CameraSettings_EnableAudioCaption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                m_audioDisclaimerAccepted = (disclaimerResponse == DialogResult.Yes);
            }
            return m_audioDisclaimerAccepted;
        }
    }
}
