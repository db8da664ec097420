/*
 * Holds a right-click menu for one camera's status indicator, handed out through RCMenu, with a
 * click handler that ignores any sender other than a MenuItem before it looks up the camera.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks
{
    public class CMenu_RightClick_CamStatusIndicator
    {
        ContextMenu m_PopUpMenu; // must insure that this is the only object that can have a menu open - use verbose names
        int m_s32CamNum;
        int[] m_s32MenuItemEnumLookup = new int[50];

        public CMenu_RightClick_CamStatusIndicator(int s32CamNum)
        {
        }
        public ContextMenu RCMenu
        {
            get
            {
                return m_PopUpMenu;
            }
        }
        public void PopUp_Clicked(object sender, EventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }
            else
            {
                MenuItem item = (MenuItem)sender;
            }
            MenuItem theMenuItem = (MenuItem)sender;

            // The stored camera number is narrowed to sbyte for the lookup, so only numbers from
            // -128 to 127 keep their value.
            CCamera theCamera = G.CameraMgr.CameraNumber2Camera((sbyte)m_s32CamNum);
        }
        private enum MyMenuItems
        {
            ChangeAlertSettings
        };

    }
}
