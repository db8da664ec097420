/*
 * Shows the selected camera's name on a combo button whose drop-down is a CamerasMenu. The
 * selected CameraInfo is kept in Tag, and the button listens to that one camera's PropertyChanged
 * so a rename updates its text. Selecting another camera moves the subscription over. Disposal
 * releases the two bitmaps loaded in the constructor.
 */
using System.ComponentModel;
using System.Drawing;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Settings;

namespace SyriRen.Werks.PanTiltZoom
{
    public class PtzCamerasComboButton : WindowlessComboButton<CameraInfo>
    {
        public PtzCamerasComboButton(IWindowlessHost owner)
            : base(owner, new CamerasMenu())
        {
            this.AutoOutline = false;
            this.TextAlign = ContentAlignment.MiddleCenter;

            ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.CamerasComboButton.png", false);
            ImageChecked = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.CamerasComboButton_Checked.png", false);

            TextNormalColor = Color.White;
            TextHotColor = C.Color_CalbeliaTealAccent;
            TextPressedColor = C.Color_CalbeliaTealAccent;

            PressedOffsetY = 1;
        }

        protected override void HandleMenuItemSelected(CameraInfo info)
        {
            // Unsubscribe from the previous selection before Tag is replaced, or renames of a
            // camera no longer shown would still change this button's text.
            var lastInfo = this.Tag as CameraInfo;
            if (lastInfo != null)
            {
                lastInfo.PropertyChanged -= OnCameraInfoChanged;
            }

            base.HandleMenuItemSelected(info);
            this.Tag = info;
            // Selecting null disables the button and blanks its text.
            Enabled = (info != null);

            if (Enabled)
            {
                info.PropertyChanged += OnCameraInfoChanged;
                Text = info.Name;
            }
            else
            {
                Text = "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ImageNormal.Dispose();
                ImageNormal = null;
                ImageChecked.Dispose();
                ImageChecked = null;
            }
            base.Dispose(disposing);
        }

        void OnCameraInfoChanged(object sender, PropertyChangedEventArgs e)
        {
            CameraInfo info = (CameraInfo)sender;
            // Only Name matters here; other property changes leave the text alone.
            if (e.PropertyName == CameraInfo.Property.Name)
            {
                Text = info.Name;
            }
        }
    }

}
