using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToSdCardControlServiceEventSource. 
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("5C1A8823-288C-4b16-B32E-532E289C5183")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToSdCardControlServiceEventSource
    {
        /// <summary>
        /// Adds new event handler.
        /// </summary>
        /// <param name="eventHandler">eventHandler</param>
        void AddEventHandler(
            IMeldeToSdCardControlServiceEventHandler eventHandler);
        
        /// <summary>
        /// Removes event handler.
        /// </summary>
        /// <param name="eventHandler">eventHandler</param>
        void RemoveEventHandler(
            IMeldeToSdCardControlServiceEventHandler eventHandler);
    }
}
