using System.Collections.Generic;

namespace SyriRen.Werks.CommonTypes
{
    /// <summary>
    /// Controller that allows notify registered <see cref="IObjectCreateDestroyObserver"/>s 
    /// when some object is created/destroyed.
    /// <remarks>For example when showing some object such events can be used to make
    /// some synch initializations before show main window.</remarks>
    /// </summary>
    public class ObjectCreateDestroyObserversController : IObjectCreateDestroyObserver
    {
        #region IObjectCreateDestroyObserver methods
        /// <summary>
        /// Only objects that implement IObjectCreateDestroyObserver are kept; any other object
        /// passes through unregistered, so the call can wrap creation inline.
        /// </summary>
        public T RegisterObserver<T>(T obj) where T : class
        {
            var objectCreateDestroyObserver = obj as IObjectCreateDestroyObserver;
            if (objectCreateDestroyObserver != null)
            {
                m_notifyObjects.Add(objectCreateDestroyObserver);
            }
            return obj;
        }

        public void NotifyObjectCreated(object sender, bool initialized = true)
        {
            // Observers are notified in registration order; an exception from one stops the rest
            // from being notified.
            for (var i = 0; i < m_notifyObjects.Count; i++)
            {
                m_notifyObjects[i].NotifyObjectCreated(sender, initialized);
            }
        }

        public void NotifyObjectDestroying(object sender)
        {
            for (var i = 0; i < m_notifyObjects.Count; i++)
            {
                m_notifyObjects[i].NotifyObjectDestroying(sender);
            }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Registering the same observer twice adds it twice, so it is notified twice per event.
        /// </summary>
        private IList<IObjectCreateDestroyObserver> m_notifyObjects = new List<IObjectCreateDestroyObserver>();
        #endregion
    }
}
