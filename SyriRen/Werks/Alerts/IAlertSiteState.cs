namespace SyriRen.Werks.Alerts
{
    /// <summary>
    /// The e-mail alert settings of a site as the online service keeps them: frequency, motion
    /// filter, recipients and cameras.
    /// </summary>
    public interface IAlertSiteState
    {
        int AlertFrequencyMin { get; }
        int AlertFrequencyMax { get; }
        int AlertFrequency { get; set; }

        int MotionFilterMin { get; }
        int MotionFilterMax { get; }
        int MotionFilter { get; set; }

        IAlertRecipientCollection Recipients { get; set; }
        void ClearRecipients();
        void AddRecipient(string name, string email, AlertAttachmentType attachmentType);

        IAlertCameraCollection Cameras { get; set; }
        void ClearCameras();
        void AddCamera(string name, string macAddress, int number, bool isEnabled, string scheduleId);
    }
}
