namespace Syriren.Core.Interfaces
{
    /// <summary>
    /// A camera's settings as a remote viewer reads and changes them. A null front panel or alerts
    /// value means the setting is not given.
    /// </summary>
    public interface ICamera : IRegisterCamera
    {
        bool Mirror { get; set; }

        bool Invert { get; set; }

        string Resolution { get; set; }

        int FrameRate { get; set; }

        int BitRate { get; set; }

        bool? EnableStatusLed { get; set; }

        bool? EnableMotionLed { get; set; }

        bool? EnableBacklight { get; set; }

        bool EnableMotionDetection { get; set; }

        int MotionSensitivity { get; set; }

        bool? AlertsEnabled { get; set; }

        int MinAlertMotion { get; set; }

        int MaxAlertFrequency { get; set; }

        string AlertAction { get; set; }
    }
}
