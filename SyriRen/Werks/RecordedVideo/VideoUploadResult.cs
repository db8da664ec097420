/*
 * Lists the codes an upload can end with. Each member but Unknown carries a Description attribute
 * with a key string and a default English text.
 */
using Syriren.Core.Attributes;

namespace SyriRen.Werks.RecordedVideo
{
    /// <summary>
    /// The result code the upload server puts in the value attribute of a failure message.
    /// </summary>
    public enum VideoUploadResult
    {
        /// <summary>
        /// Unknown is 0, the enum's default value, so an unset or unparsed field reads as Unknown.
        /// The members after it take 1 to 9 in order (Success 1, ErrorQuotaExceeded 9), so
        /// inserting a member renumbers every member after it.
        /// </summary>
        Unknown = 0,
        [Description("VideoUploadResult_Success_Description", "The video was uploaded.")]
        Success,
        [Description("VideoUploadResult_ErrorAuthentication_Description", "The server could not verify your account.")]
        ErrorAuthentication,
        [Description("VideoUploadResult_ErrorDBFailure_Description", "The server could not record the video.")]
        ErrorDBFailure,
        [Description("VideoUploadResult_ErrorDuplicateClip_Description", "This video has already been uploaded.")]
        ErrorDuplicateClip,
        [Description("VideoUploadResult_ErrorFileIO_Description", "The server could not store the video file.")]
        ErrorFileIO,
        [Description("VideoUploadResult_ErrorGeneral_Description", "The server could not accept the video.")]
        ErrorGeneral,
        [Description("VideoUploadResult_ErrorMissingFileComponent_Description", "Part of the upload was missing.")]
        ErrorMissingFileComponent,
        [Description("VideoUploadResult_ErrorNoAvailableSpace_Description", "There is no space left for videos on the server.")]
        ErrorNoAvailableSpace,
        [Description("VideoUploadResult_ErrorQuotaExceeded_Description", "The video would exceed your storage quota.")]
        ErrorQuotaExceeded
    }
}
