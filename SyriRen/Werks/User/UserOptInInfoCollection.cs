/*
 * An ordered, index-accessible list of UserOptInInfo that meets IUserOptInInfoCollection with
 * inherited Collection<T> behaviour.
 */
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace SyriRen.Werks.User
{
    public class UserOptInInfoCollection : Collection<UserOptInInfo>, IUserOptInInfoCollection
    {
        #region ctor

        public UserOptInInfoCollection()
        { 
        }

        /// <summary>
        /// Collection&lt;T&gt;(IList&lt;T&gt;) wraps the given list instead of copying it, so
        /// changes through either object show in both.
        /// </summary>
        public UserOptInInfoCollection(IList<UserOptInInfo> listToCopy)
            : base(listToCopy)
        {
        }

        #endregion 
    }
}
