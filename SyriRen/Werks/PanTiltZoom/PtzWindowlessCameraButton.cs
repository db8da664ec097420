/*
 * A check button drawn in a PtzControls owner that stands for one camera number. Its text is the
 * number given at construction, and its image is drawn one pixel in from the left edge and centred
 * vertically. SetCameraAndUpdateState binds a camera. A non-null camera enables the button and
 * sets a tooltip from its name, and null disables it and clears the tooltip.
 */
namespace SyriRen.Werks.PanTiltZoom
{
    using System.Drawing;
    using System.Globalization;
    using SyriRen.Werks.Wasatch;
    using SyriRen.Werks.Controls;

    public class PtzWindowlessCameraButton : SyriRen.Werks.Controls.Windowless.WindowlessCheckButton
    {
        PtzControls m_ptzOwner;
        CCamera m_camera;
        sbyte m_cameraNumber;
        
        public PtzWindowlessCameraButton(PtzControls owner, sbyte cameraNumber)
            :
            base(owner)
        {
            m_ptzOwner = owner;
            m_cameraNumber = cameraNumber;
            this.Text = cameraNumber.ToString(CultureInfo.CurrentCulture);
            this.ImageAlign = ContentAlignment.MiddleLeft;
        }

        public CCamera Camera
        {
            get { return m_camera; }
        }

        public sbyte CameraNumber
        {
            get { return m_cameraNumber; }
        }

        public void SetCameraAndUpdateState(CCamera camera, sbyte cameraNumber)
        {
            m_camera = camera;
            // The stored number is replaced, but Text keeps the number set in the constructor.
            m_cameraNumber = cameraNumber;
            if (camera != null)
            {
                this.Enabled = true;
                this.ToolTipText = string.Format(CultureInfo.CurrentCulture,
                    PtzControlResources.PtzToolTip_CameraButtonFormat, camera.strCamNameNotNullOrEmpty);
            }
            else
            {
                this.Enabled = false;
                this.ToolTipText = null;
            }
        }

        protected override Point GetDrawImageLocation(Image image)
        {
            // Integer division centres the image and rounds down. Example: Top 10, Height 25 and
            // an image 16 high give y = 10 + 9/2 = 14.
            return new Point(this.Left + 1, this.Top + ((this.Height - image.Height) / 2));
        }
    }
}
