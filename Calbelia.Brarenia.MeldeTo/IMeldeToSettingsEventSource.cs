using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToSettingsEventSource.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("80D7F292-3F18-4e07-8F62-319557A32643")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSettingsEventSource
    {
        /// <summary>
        /// Adds new event handler.
        /// </summary>
        /// <param name="eventHandler">eventHandler</param>
        void AddEventHandler(
            IMeldeToSettingsEventHandler eventHandler);

        /// <summary>
        /// Removes event handler.
        /// </summary>
        /// <param name="eventHandler">eventHandler</param>
        void RemoveEventHandler(
            IMeldeToSettingsEventHandler eventHandler);
    }
}
