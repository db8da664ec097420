/*
 * A single shared placeholder camera with default values. The private constructor makes Instance
 * the only one, so callers can compare against it by reference.
 */
using System.Windows.Forms;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Controls
{
    public class NullCameraInfo : CameraInfo
    {
        NullCameraInfo()
            : base()
        {
        }

        /// <summary>
        /// NullCameraInfo instance.
        /// </summary>
        public static readonly NullCameraInfo Instance = new NullCameraInfo();
    }
}
