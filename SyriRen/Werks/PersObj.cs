namespace SyriRen.Werks
{
    /// <summary>
    /// The objects whose state the persistence file holds; a record starts with the object's name.
    /// </summary>
    public enum PersObj
    {
        MainForm,
        CameraMgr,
        Camera,
        WindowMgr,
        Password,
        Email,
        VideoFileManager,
        AlertsManager,
        AlertSounds,
        CalbeliaAlertOnline,
        OnlineSite,
        OnlineSiteCamera,
        MessageService,
        UpdateService,
        SetupCtrlForm,
        SetupCtrlForm_Aux,
        SaveImage,
        DefaultDevicesToAllow
    }
}
