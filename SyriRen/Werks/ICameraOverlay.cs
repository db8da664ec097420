/*
 * Controls what is drawn over a camera image: border color and visibility, overlay text, and
 * whether motion zones are shown, with change events for text alignment and color.
 */
namespace SyriRen.Werks
{
    using System.Drawing;

    public interface ICameraOverlay
    {
        event CCamera.CameraOverlayTextAlignmentChangedEvent OnCameraOverlayTextAlignmentChanged;

        event CCamera.CameraOverlayTextColorChangedEvent OnCameraOverlayTextColorChanged;

        void Overlay_UpdateBorder(System.Drawing.Color borderColor, bool enabled);
        void Overlay_SetText(string overlayText);
        void Overlay_ForceDrawAllMotionZones(bool forceDrawAll);
        void Overlay_HideMotionZones(bool hide);
        void RefreshOverlay(DvssModes mode);
    }
}
