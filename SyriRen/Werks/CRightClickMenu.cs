/*
 * Builds the right-click menu for one camera image and carries out the action the user picks from
 * it. The constructor adds the items in a fixed order and records, for each item's Index, which
 * CamButtonMenuItem it stands for in m_s32MenuItemEnumLookup. PopUp_Clicked reads that table with
 * the clicked item's Index to choose the action, so both the order of the adds and the table
 * entries must stay in step. Print and save are enabled only while the camera is DetectedAndReady,
 * and removal only while it is not.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using SyriRen.Logging;
using SyriRen.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Settings;

namespace SyriRen.Werks {
    public class CRightClickMenu {
        ContextMenu m_PopUpMenu; // must insure that this is the only object that can have a menu open - use verbose names
        int m_s32CamNum;
        /// <summary>
        /// Maps a menu item's Index to its CamButtonMenuItem value. The constructor fills indices 0
        /// to 8, and the separator slots 3 and 6 keep 0, which is harmless because separators have
        /// no click handler.
        /// </summary>
        int[] m_s32MenuItemEnumLookup = new int[50];

        public CRightClickMenu(int s32CamNum) {
            m_s32CamNum = s32CamNum;
            m_PopUpMenu = new ContextMenu();

            CCamera theCamera = G.CameraMgr.CameraNumber2Camera((sbyte)s32CamNum);

            // The empty ContextMenu already exists here, so for an unknown camera number RCMenu
            // returns a menu with no items rather than null.
            if (theCamera == null) {
                return;
            }

            // Read once at construction; the enabled states set below do not follow later changes
            // in the camera's discovery state.
            bool bCameraStatus = (theCamera.DiscoveryState == CCamera.DiscovState.DetectedAndReady);
            MenuItem item = null;

            // Camera Settings ...
            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_CameraSettings, PopUp_Clicked);
            // Index is the item's position in the menu, so this first item is 0, motion detection
            // 1 and email 2, and each slot records which action that position means.
            m_s32MenuItemEnumLookup[item.Index] = (int)CamButtonMenuItem.SetupCamera;

            // Setup Motion Detection ...
            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_MotionDetectionSetup, PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int)CamButtonMenuItem.SetupMotionDetection;

            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_EmailSetup, PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int)CamButtonMenuItem.SetupEmail;

            // A "-" caption makes a separator line; it still takes a position (3 here, 6 for the
            // second one), which is why the later items start at 4 and 7.
            m_PopUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));

            // Print ...
            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_PrintCurrentFrame + "...", PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int) CamButtonMenuItem.PrintCurrentFrame;
            item.Enabled = bCameraStatus;

            // Save ...
            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_SaveCurrentFrame + "...", PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int) CamButtonMenuItem.SaveCurrentFrame;
            item.Enabled = bCameraStatus;

            m_PopUpMenu.MenuItems.Add(String.Format(CultureInfo.InvariantCulture, "-"));

            // Remove the Camera ...
            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightClick_CameraImage_RemoveCamera, PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int) CamButtonMenuItem.RemoveCamera;
            // Enabled only when the camera is not ready, the opposite of print and save above.
            item.Enabled = !bCameraStatus;

            item = m_PopUpMenu.MenuItems.Add(Resources.Menu_RightCilck_CameraImage_ChangeCameraOrder, PopUp_Clicked);
            m_s32MenuItemEnumLookup[item.Index] = (int) CamButtonMenuItem.ChangeCameraOrder;
        }

        public ContextMenu RCMenu {
            get {
                return m_PopUpMenu;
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

            // The camera is looked up again on each click, so the action uses whatever camera
            // holds this number now, not the one seen when the menu was built.
            CCamera theCamera = G.CameraMgr.CameraNumber2Camera((sbyte)m_s32CamNum);
            string theMACaddress = G.CameraMgr.CameraNumber2MacAddress((sbyte)m_s32CamNum);

            // Index is turned back into the action through the table: clicking Print, at Index 4,
            // reads slot 4, which holds PrintCurrentFrame (3).
            switch (m_s32MenuItemEnumLookup[theMenuItem.Index])
            {
                case (int)CamButtonMenuItem.SetupCamera: // Setup Camera ...
                    {
                        G.Settings.ShowDialog(SettingsPageId.Camera, theCamera.s8CameraNumber);
                    }
                    break;

                case (int)CamButtonMenuItem.SetupMotionDetection: // Setup Motion Detection ...
                    {
                        G.Settings.ShowDialog(SettingsPageId.Motion, theCamera.s8CameraNumber);
                    }
                    break;

                case (int)CamButtonMenuItem.SetupEmail: // Setup Email ...
                    break;

                case (int)CamButtonMenuItem.PrintCurrentFrame: // Print Current Image ...
                    {
                        if (theCamera != null) {
                            theCamera.PromptToPrintCurrentImage(G.MainForm);
                        }
                    }
                    break;

                case (int)CamButtonMenuItem.SaveCurrentFrame: // Save Current Image ...
                    {
                        if (theCamera != null) {
                            theCamera.PromptToSaveCurrentImage(G.MainForm);
                        }
                    }
                    break;

                case (int)CamButtonMenuItem.RemoveCamera: // Remove Camera ...
                    {
                        string strPrompt = string.Format(CultureInfo.CurrentCulture, Resources.Menu_RightClick_ConfirmRemoveCamera, theCamera.strCamNameNotNullOrEmpty);
                        DialogResult dr = G.MainForm.ShowModalMessageBox(strPrompt, Resources.Menu_RightClick_CameraImage_RemoveCamera,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        // Only a Yes answer removes anything. The log entry is written first, then
                        // the camera is removed from the manager by its s8Index and from the
                        // remote viewing site by its MAC address.
                        if (dr == DialogResult.Yes) {
                            // The using block disposes the WaitCursor when the removal steps
                            // finish or throw.
                            using (new WaitCursor()) {
                                G.WerksEventLog.Write(LogLevel.Info, String.Format(CultureInfo.InvariantCulture,
                                    "User requested removal of {0} ({1}) #{2}, /H{3}", theCamera.strCamNameNotNullOrEmpty, theCamera.strMacAddress_Camera, theCamera.s8CameraNumber, theCamera.s8Index));
                                G.CameraMgr.RemoveCamera(theCamera.s8Index);
                                G.RemoteViewing.DeleteCameraFromActiveSite(theCamera.strMacAddress_Camera);
                            }
                        }
                    }
                    break;

                case (int)CamButtonMenuItem.ChangeCameraOrder: // Change Camera Order...
                    {
                        G.CameraMgr.ChangeCameraNumber(theCamera, 0);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stored as int in m_s32MenuItemEnumLookup and compared as int in the switch; both sides
        /// go through this enum, so the table stays consistent if values are added or reordered.
        /// </summary>
        private enum CamButtonMenuItem {
            SetupCamera,
            SetupMotionDetection,
            SetupEmail,
            PrintCurrentFrame,
            SaveCurrentFrame,
            RemoveCamera,
            ChangeCameraOrder
        };

    }
}
