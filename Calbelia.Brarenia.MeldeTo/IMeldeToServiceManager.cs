using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Service Manager interface.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("762FB53E-6A54-4e47-B4D6-3CB36D2330A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToServiceManager
    {
        /// <summary>
        /// Adds service to repository.  If the service is already in repository, this assignment will replace it.
        /// </summary>
        /// <param name="serviceId">Service identifier.</param>
        /// <param name="service">Service instance.</param>
        void AddService(string serviceId, IMeldeToService service);

        /// <summary>
        /// Find service in repository.
        /// </summary>
        /// <param name="serviceId">Service identifier.</param>
        /// <returns>Service, if found, null otherwise..</returns>
        IMeldeToService FindService(string serviceId);

        /// <summary>
        /// List of Services currently in the repository.
        /// </summary>
        IMeldeToInterfaceList_IMeldeToService Services
        {
            // This list and ServiceIds describe the same repository contents.
            get;
        }

        /// <summary>
        /// List of Service Ids currently in the repository.
        /// </summary>
        IMeldeToStringList ServiceIds
        {
            get;
        }

        /// <summary>
        /// RemoveService from repository.
        /// </summary>
        /// <param name="serviceId">Service identifier.</param>
        void RemoveService(string serviceId);
    }
}
