namespace SyriRen.Werks.Alerts {
    /// <summary>
    /// The kinds of notification window background.
    /// </summary>
    public enum NotificationWindowBackgroundType {
        IndoorMotionDetected,
        OutdoorMotionDetected,
        SpyMotionDetected,
        Indoor,
        Outdoor,
        Spy,
        WerksGeneral,
        WerksProblem,
        Problem
    }
}
