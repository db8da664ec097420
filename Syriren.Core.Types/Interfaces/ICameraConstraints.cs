using System.Collections.Generic;
using Syriren.Core.Types;

namespace Syriren.Core.Interfaces
{
    /// <summary>
    /// The values a camera's settings may take. Each option is a display name and a value.
    /// </summary>
    public interface ICameraConstraints
    {
        int MaxNameLength { get; set; }

        int MotionSensitivityMin { get; set; }

        int MotionSensitivityMax { get; set; }

        int MinAlertMotionMin { get; set; }

        int MinAlertMotionMax { get; set; }

        string MinAlertMotionUnits { get; set; }

        int MaxAlertFrequencyMin { get; set; }

        int MaxAlertFrequencyMax { get; set; }

        string MaxAlertFrequencyUnits { get; set; }

        AllowedResolutionCollection AllowedResolutions { get; }

        List<KeyValuePair<string, string>> AllowedFrameRates { get; }

        List<KeyValuePair<string, string>> AlertActions { get; }
    }
}
