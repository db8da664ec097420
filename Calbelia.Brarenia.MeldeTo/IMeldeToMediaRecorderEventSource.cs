/*
 * Lets callers add and remove recorder event handlers, and read or set the two motion-alert
 * thresholds as REFERENCE_TIME values. The Get call returns both values through out parameters, in
 * the same order as the Set arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComImport, Guid("BC142FC8-06D8-4884-90B8-ED2105DA2C63"), ComVisible(false), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecorderEventSource
    {
        void AddEventHandler(IMeldeToMediaRecorderEventHandler eventHandler);
        void RemoveEventHandler(IMeldeToMediaRecorderEventHandler eventHandler);
        void GetMotionDetectedAlertOptions([Out] out REFERENCE_TIME minimumMotion, [Out] out REFERENCE_TIME maximumFrequency);
        void SetMotionDetectedAlertOptions(REFERENCE_TIME minimumMotion, REFERENCE_TIME maximumFrequency);
    }
}
