/*
 * Fills a windowless drop-down menu with one PtzCamerasMenuButton per CameraInfo. Adding a row
 * subscribes to the camera's PropertyChanged and stores the camera in the button's Tag. Removing a
 * row unsubscribes and disposes the camera, so the menu owns the CameraInfo objects it is given.
 */
using System.ComponentModel;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Settings;

namespace SyriRen.Werks.PanTiltZoom
{
    public class CamerasMenu : WindowlessHostMenu<CameraInfo>
    {
        public CamerasMenu()
            : base(245)
        {
        }

        protected override WindowlessButton CreateButton()
        {
            return new PtzCamerasMenuButton(this);
        }

        protected override void UpdateMenuControl(WindowlessButton button, CameraInfo info)
        {
            SetProperties((PtzCamerasMenuButton)button, info);
        }

        protected override void AddMenuControl(WindowlessButton item, CameraInfo info)
        {
            info.PropertyChanged += OnCameraInfoChanged;
            SetProperties((PtzCamerasMenuButton)item, info);
        }

        protected override void RemoveMenuControl(WindowlessButton item, CameraInfo info)
        {
            info.PropertyChanged -= OnCameraInfoChanged;
            // The menu disposes each camera it drops, so a caller must not reuse that CameraInfo
            // afterwards.
            info.Dispose();
            item.Tag = null;
        }

        void SetProperties(PtzCamerasMenuButton button, CameraInfo info)
        {
            button.Tag = info;
            button.Text = info.Name;
            button.Checked = false;
        }

        void OnCameraInfoChanged(object sender, PropertyChangedEventArgs e)
        {
            var info = (CameraInfo)sender;
            var button = (PtzCamerasMenuButton)InfoToButton(info);

            if (e.PropertyName == CameraInfo.Property.Name)
            {
                button.Text = info.Name;
            }

            // Redrawn on every property change, not only Name, since the row's icon and text
            // colour depend on IsDetected and DeviceType.
            button.Invalidate();
        }
    }
}
