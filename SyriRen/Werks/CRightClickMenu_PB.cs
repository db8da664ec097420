/*
 * Builds the right-click menu for the playback view of one camera and carries out the action
 * picked on a video segment or the current frame. The constructor fixes which segment index and
 * segment the menu acts on, taking the caller's values or else the camera's current playback, and
 * tags every item with a MenuItem_PB value. Holding Control while the menu is built adds extra
 * items, one of them only when an ASFView path is found in the registry. PopUp_Clicked reads the
 * tag, looks the camera up again and uses the stored segment only when both segment and index are
 * known. DeleteSegmentIfAllowed wraps a segment delete in password, confirmation and error
 * handling.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriRen.Controls;
using SyriRen.Logging;
using SyriRen.Werks.Properties;
using SyriRen.Werks.RecordedVideo;
using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks {
    public class CRightClickMenu_PB { // right click menu for Playback Form
        ContextMenu m_popUpMenu; // must insure that this is the only object that can have a menu open - use verbose names
        int m_s32CamNum;
        /// <summary>
        /// Segment the menu acts on; set once in the constructor and may stay null.
        /// </summary>
        VideoSegment m_segment;
        /// <summary>
        /// Segment index used to turn m_segment into a file path; set once in the constructor and
        /// may stay null.
        /// </summary>
        IVideoSegments m_segmentsIndex;
        /// <summary>
        /// Full path to asfview.exe; set only when Control was held at construction and the
        /// registry command yields a path.
        /// </summary>
        string m_strAsfViewPathString;

        /// <summary>
        /// Passes null for both segment arguments, so the segment and index come from the camera's
        /// current playback if it has one.
        /// </summary>
        public CRightClickMenu_PB(int s32CamNum, bool bDisplayFullMenu)
            : this(s32CamNum, bDisplayFullMenu, null, null)
        {

        }

        public CRightClickMenu_PB(int s32CamNum, bool bDisplayFullMenu, IVideoSegments segmentsIndex, VideoSegment segment) : base() {
            CCamera theCamera = G.CameraMgr.CameraNumber2Camera((sbyte)s32CamNum);
            m_s32CamNum = s32CamNum;

            m_popUpMenu = new ContextMenu();
            MenuItem item = null;

            // The caller's index wins; otherwise the camera's VideoSegments is used, but only
            // while the camera has a PlaybackSegment, else the index stays null.
            if (segmentsIndex != null)
            {
                m_segmentsIndex = segmentsIndex;
            }
            else if (theCamera != null && theCamera.PlaybackSegment != null)
            {
                m_segmentsIndex = theCamera.VideoSegments;
            }

            // The caller's segment wins; otherwise the camera's PlaybackSegment is taken once an
            // index exists. Calling with (3, true) therefore yields camera 3's VideoSegments and
            // its PlaybackSegment.
            if (segment != null)
            {
                m_segment = segment;
            }
            else if (m_segmentsIndex != null)
            {
                m_segment = theCamera.PlaybackSegment;
            }

            item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_ProtectVideoSegment, PopUp_Clicked);
            item.Tag = MenuItem_PB.ProtectVideoSegment;
            // With no known segment the item keeps its default Enabled state of true; otherwise
            // Protect is offered only for an unprotected segment.
            if (m_segment != null)
            {
                item.Enabled = !m_segment.IsProtected;
            }

            item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_UnprotectVideoSegment, PopUp_Clicked);
            item.Tag = MenuItem_PB.UnprotectVideoSegment;
            // The mirror of Protect: offered only for a protected segment when one is known.
            if (m_segment != null)
            {
                item.Enabled = m_segment.IsProtected;
            }

            item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_DeleteVideoSegment, PopUp_Clicked);
            item.Tag = MenuItem_PB.DeleteVideoSegment;

            // if the displayFullMenu flag is set display the items for the camera image snapshots, otherwise only display the items for video
            if (bDisplayFullMenu)
            {
                // A "-" caption adds a separator line; separators get no Tag and no click handler.
                m_popUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));
                item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_PrintCurrentFrame, PopUp_Clicked);
                item.Tag = MenuItem_PB.PrintCurrentFrame;

                item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_SaveCurrentFrame, PopUp_Clicked);
                item.Tag = MenuItem_PB.SaveCurrentFrame;

                item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_SaveCurrentSegment, PopUp_Clicked);
                item.Tag = MenuItem_PB.SaveCurrentSegment;

                item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_SendEmail, PopUp_Clicked);
                item.Tag = MenuItem_PB.SendEmail;
            }
            else
            {
                // The short menu keeps only Save Current Segment after the separator.
                m_popUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));
                item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_SaveCurrentSegment, PopUp_Clicked);
                item.Tag = MenuItem_PB.SaveCurrentSegment;
            }

            // These are some extra options that we hide behind the Control key
            if (Control.ModifierKeys == Keys.Control)
            {
                // ModifierKeys is read once, when the menu object is built, and must equal Control
                // alone, so Ctrl with Shift or Alt adds none of these items.
                m_popUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));
                item = m_popUpMenu.MenuItems.Add(Resources.Menu_PlayUsingExternalPlayer, PopUp_Clicked);
                item.Tag = MenuItem_PB.PlayUsingExternalPlayer;
                item = m_popUpMenu.MenuItems.Add(Resources.Menu_OpenContainingFolder, PopUp_Clicked);
                item.Tag = MenuItem_PB.OpenContainingFolder;

                RegistryKey RegistryKeyRoot = Registry.ClassesRoot;
                string subkey = @"Applications\ASFView.exe\shell\open\command";
                // OpenSubKey returns null when the key does not exist, and then no ASFView item is
                // added.
                RegistryKey asfViewKey = RegistryKeyRoot.OpenSubKey(subkey);
                if (asfViewKey != null) {
                    // tease out the path from the key value
                    string pathString = (string) asfViewKey.GetValue("");
                    // GetValue("") reads the key's default value, the command line used to open
                    // files with ASFView.
                    if (pathString != null && pathString.Length > 0) {
                        // The search is case-sensitive, so only a lowercase asfview.exe in the
                        // command is found; with no match no ASFView item is added.
                        int index = pathString.IndexOf("asfview.exe");
                        if (index >= 0) {
                            // Keeps the command up to the end of the exe name and then drops a
                            // leading quote: "\"C:\Tools\asfview.exe\" \"%1\"" becomes
                            // "\"C:\Tools\asfview.exe" and then C:\Tools\asfview.exe.
                            m_strAsfViewPathString = pathString.Substring(0, index + "asfview.exe".Length);
                            if (m_strAsfViewPathString != null) {
                                m_strAsfViewPathString = m_strAsfViewPathString.TrimStart("\"".ToCharArray());

                                // The item is added only when the file exists, so OpenWithAsfView
                                // can only be clicked after m_strAsfViewPathString was set.
                                if (File.Exists(m_strAsfViewPathString)) {
                                    item = m_popUpMenu.MenuItems.Add(Resources.Menu_OpenWithASFView, PopUp_Clicked);
                                    item.Tag = MenuItem_PB.OpenWithAsfView;
                                }
                            }
                        }
                    }
                }
            }
            

            // Properties always closes the menu, after a separator, whatever else was added.
            m_popUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));
            item = m_popUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_Properties, PopUp_Clicked);
            item.Tag = MenuItem_PB.VideoSegmentProperties;
        }

        public ContextMenu RCMenu {
            get {
                return m_popUpMenu;
            }
        }

        public void PopUp_Clicked(object sender, EventArgs e) {
            if (!(sender is MenuItem)) {
                return;
            }
            else {
                MenuItem item = (MenuItem)sender;
            }
            MenuItem theMenuItem = (MenuItem)sender;

            CCamera theCamera = G.CameraMgr.CameraNumber2Camera((sbyte)m_s32CamNum);
            // The stored segment is used only when both it and its index are known; otherwise the
            // actions fall back to the camera's current PlaybackSegment.
            bool bUseClassVariables = ((m_segment != null) && (m_segmentsIndex != null));

            // Every clickable item got a Tag right after it was added, so the unboxing cast back
            // to MenuItem_PB matches the value set in the constructor.
            MenuItem_PB menuItemId = (MenuItem_PB)theMenuItem.Tag;

            switch (menuItemId)
            {
                case MenuItem_PB.ProtectVideoSegment:
                    #region Protect
                    if (theCamera != null)
                    {
                        // The segment is picked at click time, so the fallback is the camera's
                        // PlaybackSegment as it is now, not when the menu opened.
                        VideoSegment segment = bUseClassVariables ? m_segment : theCamera.PlaybackSegment;
                        // A false return means the protect flag was not changed; the error message
                        // then shows the segment's start time, the camera name and its MAC
                        // address.
                        bool retval = theCamera.VideoSegments.SetVideoSegmentIsProtected(segment, true);
                        if (!retval)
                        {
                            G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Resources.VideoFileManager_ErrorProtect, segment.StartTime, theCamera.strCamNameNotNullOrEmpty, theCamera.strMacAddress_Camera),
                                Resources.Error,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                    }
                    #endregion
                    break;

                case MenuItem_PB.UnprotectVideoSegment:
                    #region Unprotect
                    if (theCamera != null)
                    {
                        VideoSegment segment = bUseClassVariables ? m_segment : theCamera.PlaybackSegment;
                        // Same path as Protect with false; failure gets its own unprotect error
                        // text.
                        bool retval = theCamera.VideoSegments.SetVideoSegmentIsProtected(segment, false);
                        if (!retval)
                        {
                            G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Resources.VideoFileManager_ErrorUnprotect, segment.StartTime, theCamera.strCamNameNotNullOrEmpty, theCamera.strMacAddress_Camera),
                                Resources.Error,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                    }
                    #endregion
                    break;

                case MenuItem_PB.DeleteVideoSegment:
                    #region Delete Video
                    if (theCamera != null)
                    {
                        VideoSegment segment = bUseClassVariables ? m_segment : theCamera.PlaybackSegment;
                        // Passing true makes DeleteSegmentIfAllowed ask for confirmation after any
                        // password check.
                        DeleteSegmentIfAllowed(true, theCamera, segment);
                    }

                    // refresh the disk usage form if it's visible
                    if (G.DiskUsageForm.Visible)
                    {
                        // Invalidate repaints the disk usage form; this runs even when the camera
                        // is missing or the delete was declined.
                        G.DiskUsageForm.Invalidate();
                    }
                    #endregion
                    break;

                case MenuItem_PB.PrintCurrentFrame:
                    #region Print
                    if (theCamera != null)
                    {
                        theCamera.PromptToPrintCurrentImage(G.MainForm);
                    }
                    #endregion
                    break;

                case MenuItem_PB.SaveCurrentFrame:
                    #region Save Frame
                    if (theCamera != null)
                    {
                        theCamera.PromptToSaveCurrentImage(G.MainForm);
                    }
                    #endregion
                    break;

                case MenuItem_PB.SaveCurrentSegment:
                    #region Save Segment
                    if (theCamera != null)
                    {
                        theCamera.PromptToSaveCurrentSegment(G.MainForm);
                    }
                    #endregion
                    break;

                case MenuItem_PB.SendEmail:
                    #region Email
                    if (theCamera != null)
                    {
                        // Email settings are checked first; the send form opens only when
                        // validation reports NoErrors, otherwise a message box says setup is
                        // incomplete.
                        if (G.Mail.ValidateEmailValues(CMail.RecipientsType.SendToRecipients, false) == CMail.EmailSetupResult.NoErrors)
                        {
                            CSendVideoToRecipientForm form = new CSendVideoToRecipientForm(theCamera, null);
                            // Shown modally with the main form as owner, so the handler returns
                            // only after the form closes.
                            form.ShowDialog(G.MainForm);
                        }
                        else
                        {
                            G.MainForm.ShowModalMessageBox(Resources.Menu_EMailSetupIncomplete_Msg, Resources.Menu_EMailSetupIncomplete_Title,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                    #endregion
                    break;

                case MenuItem_PB.PlayUsingExternalPlayer:
                    #region Open Windows Media Player (or another external player)
                    // Needs both stored values to build a file path; without them goto default
                    // ends the case with no action.
                    if (!bUseClassVariables)
                    {
                        goto default;
                    }
                    
                    // Attempt to play the file using System.Diagnostics.Process in a try-catch because this is rather fragile
                    string filename = m_segmentsIndex.FullFilePathFromVideoSegment(m_segment);
                    
                    try
                    {
                        // Starting a file name opens it with the program the system associates
                        // with its type; any failure is logged with the file name instead of being
                        // shown.
                        System.Diagnostics.Process.Start(filename);
                    }
                    catch (Exception ioEx)
                    {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Exception in PlayUsingWmPlayer menu handler, Filename=\"{0}\",\r\nException={1}", filename, ioEx), true);
                    }
                    #endregion
                    break;

                case MenuItem_PB.OpenContainingFolder:
                    #region Open Windows Explorer and select the file
                    if (!bUseClassVariables)
                    {
                        goto default;
                    }
                    string strFullPath = m_segmentsIndex.FullFilePathFromVideoSegment(m_segment);
                    
                    // A path that no longer exists on disk ends the case silently.
                    if (!File.Exists(strFullPath))
                    {
                        goto default;
                    }
                    // The /select, argument opens the folder in Explorer with the file
                    // highlighted.
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + strFullPath);
                    #endregion
                    break;

                case MenuItem_PB.OpenWithAsfView:
                    #region Open the video file in ASFView
                    if (!bUseClassVariables)
                    {
                        goto default;
                    }
                    string FileToPlay = m_segmentsIndex.FullFilePathFromVideoSegment(m_segment);
                    // A null path ends the case through default with no action.
                    if (FileToPlay == null)
                    {
                        goto default;
                    }

                    // Quoting keeps a path with spaces as one argument to ASFView.
                    FileToPlay = "\"" + FileToPlay + "\"";

                    try
                    {
                        // m_strAsfViewPathString is set here because this item is added only after
                        // the path was found and the file existed.
                        System.Diagnostics.Process.Start(m_strAsfViewPathString, FileToPlay);
                    }
                    catch (Exception ex)
                    {
                        G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture, "Exception in OpenWithAsfView menu handler, Filename=\"{0}\",\r\nException={1}", FileToPlay, ex), true);
                    }

                    #endregion
                    break;

                case MenuItem_PB.VideoSegmentProperties:
                    #region Properties
                    // This is shown modeless. The form reads the camera's segments when it loads,
                    // so like the other actions it needs theCamera.
                    if (theCamera == null)
                    {
                        goto default;
                    }
                    // Camera and Segment are set in the initializer, after the constructor runs
                    // and before Show, with the same segment choice as the other actions.
                    VideoSegmentPropertiesForm form_props = new VideoSegmentPropertiesForm(null)
                    {
                        Camera = theCamera,
                        Segment = bUseClassVariables ? m_segment : theCamera.PlaybackSegment,
                    };
                    // Show returns at once; the form stays open with the main form as owner while
                    // the user keeps working.
                    form_props.Show(G.MainForm);
                    #endregion
                    break;

                // Online
                case MenuItem_PB.ProtectAndUploadVideoSegment:
                    break;
                case MenuItem_PB.OnlineVideoStorageCheckOnlineStorage:
                    break;
                case MenuItem_PB.OnlineVideoStorageLogin:
                    break;
                case MenuItem_PB.OnlineVideoStorageSubscribeNow:
                    break;
                case MenuItem_PB.OnlineVideoStorageRenew:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Static so other forms can delete segments through the same rules; a null segment or
        /// camera returns without doing anything. The steps run in order: a password check when a
        /// private password protects file deletes, then the optional Yes/No prompt, then the
        /// delete. With no protecting password and prompt false the segment is deleted at once.
        /// </summary>
        public static void DeleteSegmentIfAllowed(bool prompt, ICamera camera, VideoSegment segment)
        {
            if (segment == null || camera == null)
            {
                return;
            }

            bool doTheWork = true;

            if ((G.Password != null) && G.Password.bUsingPrivatePassword && G.Password.AccessControlObject.ProtectFileDelete)
            {
                // Anything but CorrectPwd, including a cancelled entry, stops the delete before
                // the user is asked to confirm.
                CPassword.PwdAuthenticateResult retval = G.Password.AuthenticatePassword(Resources.PasswordAuthenticationReason_DeleteTheSelectedVideoFiles, true);
                if (retval != CPassword.PwdAuthenticateResult.CorrectPwd)
                {
                    doTheWork = false;
                }
            }

            if (doTheWork)
            {
                if (prompt)
                {
                    DialogResult dr = G.MainForm.ShowModalMessageBox(Resources.VideoFileManager_DeleteTheSelectedVideoFile, Resources.VideoFileManager_OKToDelete,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    // Any answer other than Yes leaves the segment in place.
                    if (dr != DialogResult.Yes)
                    {
                        doTheWork = false;
                    }
                }
            }

            if (doTheWork)
            {
                try
                {
                    // The success log line follows the delete, so it is written only when Delete
                    // returns without throwing.
                    camera.VideoSegments.Delete(segment, MediaRecordingDeleteReason.UserAction);
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, segment {1:s} ({2}) deleted by user, /H{3}",
                        camera.s8CameraNumber, segment.StartTime, segment.FileName, camera.s8Index), false);
                }
                catch (Exception ex)
                {
                    // Every exception is logged with its details first; then the type decides what
                    // the user sees.
                    G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, unexpected exception when user attempted to delete file {1}, /H{2}, {3}",
                        camera.s8CameraNumber, segment.FileName, camera.s8Index, ex), true);

                    // A cancelled operation gets no message box beyond the log entry.
                    if (!(ex is OperationCanceledException))
                    {
                        if (ex is NotSupportedException)
                        {
                            // NotSupportedException leads to a message telling the user to
                            // unprotect the segment before deleting it.
                            G.MainForm.ShowModalMessageBox(Resources.VideoFileManager_MustUnprotectSegmentBeforeItCanBeDeleted, Resources.Error,
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        }
                        else if (ex is System.Collections.Generic.KeyNotFoundException)
                        {
                            // A segment not found in the index and an InvalidOperationException
                            // are only logged, with no message to the user.
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, user attempted to delete file, not found in segments array, {1}, /H{2}",
                                camera.s8CameraNumber, segment.FileName, camera.s8Index), true);
                        }
                        else if (ex is InvalidOperationException)
                        {
                            G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "Cam {0}, null parameter found in call to DeleteVideoSegment for file {1}, /H{2}",
                                camera.s8CameraNumber, segment.FileName, camera.s8Index), true);
                        }
                        else
                        {
                            // Any other exception gets a general error box naming the segment's
                            // start time, the camera name and its MAC address.
                            G.MainForm.ShowModalMessageBox(string.Format(CultureInfo.CurrentCulture, Resources.VideoFileManager_ErrorDelete, segment.StartTime, camera.strCamNameNotNullOrEmpty, camera.strMacAddress_Camera),
                                Resources.Error,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                        }
                    }
                }
            }
        }

        // use this ENUM value to determine which item in the menu was clicked on
        private enum MenuItem_PB
        {
            /// <summary>
            /// Each menu item carries one of these values in its Tag and PopUp_Clicked casts it
            /// back, so the values only have to match within a running menu.
            /// </summary>
            ProtectVideoSegment,
            ProtectAndUploadVideoSegment,
            UnprotectVideoSegment,
            DeleteVideoSegment,
            OnlineVideoStorageCheckOnlineStorage,
            OnlineVideoStorageLogin,
            OnlineVideoStorageSubscribeNow,
            OnlineVideoStorageRenew,
            PrintCurrentFrame,
            SaveCurrentFrame,
            SaveCurrentSegment,
            SendEmail,
            PlayUsingExternalPlayer,
            OpenContainingFolder,
            OpenWithAsfView,
            VideoSegmentProperties,
        };
    }
}
