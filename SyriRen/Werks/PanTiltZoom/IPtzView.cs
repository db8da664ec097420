using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings;

namespace SyriRen.Werks.PanTiltZoom
{
    /// <summary>
    /// An interface for the Ptz Controls manager.
    /// </summary>
    public interface IPtzView : ISynchronizeInvoke
    {
        /// <summary>
        /// Displays the passed in Ptz settings in the UI.
        /// </summary>
        /// <param name="ptz">The Ptz class instance holding Ptz settings to display.</param>
        void SetPreviewPtz(Ptz ptz);

        /// <summary>
        /// Sets the preview Ptz position.
        /// </summary>
        /// <param name="position">A RectangleF containing the x,y,width,height of the Ptz position in the normalized space (%).</param>
        void SetPreviewPtzPosition(RectangleF position);

        /// <summary>
        /// Populates the camera selector list with cameras passed in.
        /// </summary>
        /// <param name="dataSource">The data source to assign to the Camera selector UI control.</param>
        void SetCamerasDataSource(BindingList<CameraInfo> dataSource);

        /// <summary>
        /// Enables or disables the preview image.
        /// </summary>
        /// <param name="isEnabled">Pass true to show preview, false to hide.</param>
        void EnablePreview(bool isEnabled);

        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="text">Message box text.</param>
        /// <param name="caption">Message box caption.</param>
        /// <param name="buttons">Message box buttons select.</param>
        /// <param name="icon">Message box icon.</param>
        /// <returns>MessageBox result.</returns>
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        /// <summary>
        /// Shows a warning.
        /// </summary>
        /// <param name="message">Warning message.</param>
        void ShowWarning(string message);

        /// <summary>
        /// Clears a warning.
        /// </summary>
        void ClearWarning();

        /// <summary>
        /// Select camera number.
        /// </summary>
        /// <param name="value">Camera number</param>
        void SelectCameraNumber(sbyte value);
    }
}
