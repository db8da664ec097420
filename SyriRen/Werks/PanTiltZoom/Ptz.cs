/*
 * Holds a camera's pan-tilt-zoom state as read once at construction, with its rectangles and sizes
 * converted to System.Drawing types. Private setters keep each value fixed afterwards, so an
 * instance stays the same even if the camera moves later.
 */
namespace SyriRen.Werks.PanTiltZoom
{
    using System.Drawing;
    using Calbelia.Brarenia.MeldeTo;

    public class Ptz
    {
        /// <summary>
        /// Every property of ptz is read here. PtzPresenter builds this on a background worker so
        /// these reads stay off the UI thread, and the stored Camera lets the completion handler
        /// check whether the result still belongs to the selected camera.
        /// </summary>
        public Ptz(IMeldeToCameraVideoPtz ptz, ICamera camera)
        {
            this.Camera = camera;
            this.ControlEnabled = ptz.ControlEnabled;
            this.CurrentPosition = ptz.CurrentPosition.ToRectangle();
            this.FullExtent = ptz.FullExtent.ToRectangle();
            this.HomePosition = ptz.HomePosition.ToRectangle();
            this.MaxZoomIn = ptz.MaxZoomIn.ToSize();
            this.MaxZoomOut = ptz.MaxZoomOut.ToSize();
        }

        public ICamera Camera
        {
            get;
            private set;
        }

        public bool ControlEnabled
        {
            get;
            private set;
        }

        public Rectangle CurrentPosition
        {
            get;
            private set;
        }

        public Rectangle FullExtent
        {
            get;
            private set;
        }

        public Rectangle HomePosition
        {
            get;
            private set;
        }

        public Size MaxZoomIn
        {
            get;
            private set;
        }

        public Size MaxZoomOut
        {
            get;
            private set;
        }
    }
}
