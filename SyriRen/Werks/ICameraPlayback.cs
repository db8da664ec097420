/*
 * Recorded-video side of a camera: the segment being played, its playback state and time, ending
 * playback, and saving, printing or turning the current image into a JPEG.
 */
namespace SyriRen.Werks
{
    using System.Windows.Forms;
    using SyriRen.Werks.RecordedVideo;

    public interface ICameraPlayback
    {
        void PromptToSaveCurrentSegment(Control dialogOwner);
        void PromptToSaveCurrentImage(Control dialogOwner);
        void PromptToPrintCurrentImage(Control dialogOwner);
        string CreateJpegFromCurrentImage(uint quality);
        void Playback_TerminateSegmentPlayback();
        void Playback_SetTime(long p);

        bool bEnabled_Playback { get; set; }
        VideoSegment PlaybackSegment { get; set; }
        CCamera.PlaybackState PB_State { get; set; }
    }
}
