using System;
using System.Collections.Generic;

using SyriRen.Werks.CommonTypes;

namespace SyriRen.Werks.Site
{
    /// <summary>
    /// An interface to all sites status collection.
    /// </summary>
    public interface IAllSitesStatusCollection : ICollection<ISiteStatus>
    {
        /// <summary>
        /// Creates a new instance of ISiteStatus.
        /// </summary>
        /// <returns>A new instance of ISiteStatus.</returns>
        ISiteStatus CreateNew();

        /// <summary>
        /// Adds a new instance of ISiteStatus to the collection.
        /// </summary>
        /// <returns></returns>
        ISiteStatus AddNew();
    }

    /// <summary>
    /// An interface defining a model of all sites known to the current user.  This model is permanent and need not be opened or closed before
    /// using its methods.
    /// </summary>
    public interface IAllSitesStatusModel
    {
        /// <summary>
        /// Refresh the collection of sites.  When this call completes it will name the new collection of
        /// sites in an @see{IAllSiteCollection} that is returned to the caller.
        /// </summary>
        /// <returns></returns>
        ICancellableAsyncResult<IAllSitesStatusCollection> GetAllSitesStatusAsync(Action<IAllSitesStatusCollection, Exception> gotSitesCallback);
    }
}
