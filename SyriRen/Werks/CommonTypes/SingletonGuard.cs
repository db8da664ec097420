using System;
using System.Globalization;
using System.Threading;

namespace SyriRen.Werks.CommonTypes
{
    /// <summary>
    /// SingletonGuard helper that counts the locks taken on a singleton of type <typeparamref name="T"/>.
    /// User code must look like:
    /// using(SingletonGuard{MySingletonClass}.TryLock()){... New singleton lifetime ...}
    /// 
    /// [how to use]
    /// - upon Dispose of the "SingletonGuard" the lock is released.
    /// </summary>
    public struct SingletonGuard<T> : IDisposable
    {
        /// <summary>
        /// Count of active locks.
        /// </summary>
        private static long s_instanceLockCount;

        /// <summary>
        /// /* must be non-mutable */, used to prevent usage of default ctor
        /// </summary>
        private readonly bool m_trueConstructorUsed;

        /// <summary>
        /// /* must be non-mutable */, lock count right after this guard was created
        /// </summary>
        private readonly long m_thisInstanceNumber;

        /// <summary>
        /// Non-zero once the guard has been disposed.
        /// </summary>
        private int m_disposeRequests;

        /// <summary>
        /// Create new instance and take a lock on the singleton.
        /// </summary>
        /// <param name="fakeParam">Fake overload-trick param.</param>
        public SingletonGuard(bool fakeParam = false)
        {
            m_trueConstructorUsed = true;
            // The lock number is the count right after this guard's increment, e.g. the first live
            // guard gets 1 and a second overlapping one gets 2.
            m_thisInstanceNumber = Interlocked.Increment(ref s_instanceLockCount);
            m_disposeRequests = 0;
        }

        /// <summary>
        /// Creates a new guard.
        /// </summary>
        public static SingletonGuard<T> TryLock()
        {
            // Goes through the parameterised constructor so the guard is marked as truly
            // constructed and actually counts a lock.
            return new SingletonGuard<T>(false);
        }

        /// <summary>
        /// Current lock count.
        /// </summary>
        public static long LockCount
        {
            get { return Interlocked.Read(ref s_instanceLockCount); }
        }

        /// <summary>
        /// Verifies that the singleton is locked by any guard of this type.
        /// This query is not bound to the current instance.
        /// </summary>
        public static bool LockedByOther
        {
            get { return Interlocked.Read(ref s_instanceLockCount) > 0; }
        }

        /// <summary>
        /// Verifies that the singleton is locked by this very instance of guard.
        /// </summary>
        public bool LockedByThis
        {
            get
            {
                AssertNonDefaultConstructor();
                // True only for the guard that raised the count from 0 to 1, i.e. the first holder
                // while no other guard was live.
                return m_thisInstanceNumber == 1;
            }
        }

        /// <summary>
        /// Release the lock (only once).
        /// </summary>
        public void Dispose()
        {
            // A default(SingletonGuard) never took a lock, so disposing it throws instead of
            // decrementing the shared count.
            AssertNonDefaultConstructor();

            // CompareExchange lets only the first Dispose decrement; later calls on the same
            // instance leave the count alone. Being a struct, a copy has its own flag, so
            // disposing both a copy and the original decrements twice.
            if (m_trueConstructorUsed
                && Interlocked.CompareExchange(ref m_disposeRequests, 1, 0) == 0)
            {
                // Decrement current instance count
                Interlocked.Decrement(ref s_instanceLockCount);
            }
        }

        /// <summary>
        /// Text visualization of the debug "SingletonGuard".
        /// </summary>
        /// <returns>Text form of the instance.</returns>
        public override string ToString()
        {
            var instanceName = typeof(T).Name;
            return string.Format(CultureInfo.InvariantCulture,
                                 "'{0}' exists {1} lock(s)",
                                 instanceName,
                                 Interlocked.Read(ref s_instanceLockCount).ToString());
        }

        /// <summary>
        /// Guards members that rely on a lock taken in the constructor; the default constructor
        /// leaves the flag false.
        /// </summary>
        private void AssertNonDefaultConstructor()
        {
            if (!m_trueConstructorUsed)
            {
                throw new InvalidOperationException("Invalid constructor used! Expected non-default!");
            }
        }
    }
}
