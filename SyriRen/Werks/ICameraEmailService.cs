/*
 * Sends camera material by mail: a single JPEG frame, a whole segment file, or an excerpt of a
 * segment limited by a maximum duration and a maximum size. Each call takes an email reason, a
 * comment and a choice of recipient list.
 */
namespace SyriRen.Werks
{
    using System;

    public interface ICameraEmailService
    {
        bool EmailFrame(string videoId, CCamera.EmailReason Reason, string strJpegFileName, DateTime dtFrameTime, string strPreComment, CMail.RecipientsType RecipientsListToUse);
        void EmailVideoSegmentExcerpt(string videoId, CCamera.EmailReason Reason, string fullFilePath, DateTime dtSegmentStartTime, long s64MaxDur_100NSec, long s64MaxSize_Bytes, string strPreComment, CMail.RecipientsType WhichRecipients);
        /// <summary>
        /// Only EmailVideoSegment has a DeleteAttachmentWhenDone option; the other two methods take
        /// no such flag.
        /// </summary>
        bool EmailVideoSegment(string videoId, CCamera.EmailReason Reason, string strSegmentFileName, DateTime dtSegmentStartTime, string strPreComment, CMail.RecipientsType RecipientsListToUse, bool DeleteAttachmentWhenDone);
    }
}
