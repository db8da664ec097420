/*
 * Creates and starts named threads through two core routines, one for ThreadStart and one for
 * ParameterizedThreadStart. The public wrappers call them with a background or foreground flag.
 * The IfNull variants take a caller-owned Thread field by ref and start a thread only while that
 * field is null, so repeated calls start at most one thread per field. Every start happens while
 * holding the shared G.Lock_ThreadCreation lock.
 */
using System;
using System.Threading;
using System.Globalization;

namespace SyriRen.Werks.Utilities
{
    public class ThreadHelpers
    {
        /// <summary>
        /// A fresh null local passed to the core routine always passes its only-if-null check, so a
        /// non-null action always starts a thread, which is returned.
        /// </summary>
        public static Thread StartNewBackgroundThread(ThreadStart action, string descriptiveName = null)
        {
            Thread result = null;
            StartNewThreadCore(action, ref result, true, descriptiveName);
            return result;
        }

        public static Thread StartNewBackgroundParameterizedThread(ParameterizedThreadStart action, Object state)
        {
            Thread result = null;
            // No name is passed here, so the thread gets the generated Target.Method name.
            StartNewParameterizedThreadCore(action, state, ref result, true);
            return result;
        }

        public static Thread StartNewBackgroundParameterizedSpecNamedThread(ParameterizedThreadStart action, Object state, string descriptiveName = null)
        {
            Thread result = null;
            StartNewParameterizedThreadCore(action, state, ref result, true, descriptiveName);
            return result;
        }

        /// <summary>
        /// Returns false without starting anything when thread already holds a value. The existing
        /// thread is not checked for being alive, so a finished thread blocks new starts until the
        /// field is set back to null.
        /// </summary>
        public static bool StartNewBackgroundThreadIfNull(ThreadStart action, ref Thread thread, string descriptiveName = null)
        {
            var result = StartNewThreadCore(action, ref thread, true, descriptiveName);
            return result;
        }

        public static bool StartNewBackgroundThreadIfNull(ParameterizedThreadStart action, Object state, ref Thread thread, string descriptiveName = null)
        {
            var result = StartNewParameterizedThreadCore(action, state, ref thread, true, descriptiveName);
            return result;
        }

        public static Thread StartNewForegroundThread(ThreadStart action, string descriptiveName = null)
        {
            Thread result = null;
            StartNewThreadCore(action, ref result, false, descriptiveName);
            return result;
        }

        /// <summary>
        /// Takes user-provided or auto-generated thread name
        /// </summary>
        /// <param name="descriptiveName"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private static string GetThreadMethodName(string descriptiveName, MulticastDelegate action)
        {
            // With no usable name, Target.Method is used. For a static method Target is null, so
            // the declaring type name stands in, e.g. "Poller.Run". For an instance method,
            // Target's ToString text is used.
            if (string.IsNullOrWhiteSpace(descriptiveName))
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", action.Target ?? action.Method.DeclaringType.Name, action.Method.Name);
            return descriptiveName.ToString(CultureInfo.InvariantCulture);
        }

        private static bool StartNewThreadCore(ThreadStart action, ref Thread thread, bool background, string descriptiveName = null)
        {
            if (action == null) throw new ArgumentNullException("action");
            // The Thread is built before the CompareExchange so the ref field is claimed
            // atomically. If another caller filled it first, this new Thread is dropped unstarted.
            var newThread = new Thread(action);
            if (Interlocked.CompareExchange(ref thread, newThread, null) != null) 
                return false;
            newThread.IsBackground = background;
            newThread.Name = GetThreadMethodName(descriptiveName, action);
            var lockTaken = false;
            try
            {
                // The ref lockTaken overload lets the finally release the lock only if it was
                // actually acquired. Start runs inside the lock, so thread starts are serialised
                // with any other holder of G.Lock_ThreadCreation.
                Monitor.Enter(G.Lock_ThreadCreation, ref lockTaken); //Avoid Marshaling During Computer Lock
                newThread.Start();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(G.Lock_ThreadCreation);
            }
            return true;
        }

        private static bool StartNewParameterizedThreadCore(ParameterizedThreadStart action, Object state, ref Thread thread, bool background, string descriptiveName = null)
        {
            if (action == null) throw new ArgumentNullException("action");
            var newThread = new Thread(action);
            // Same claim-then-start rule as the ThreadStart routine; a lost race returns false and
            // the new Thread never starts.
            if (Interlocked.CompareExchange(ref thread, newThread, null) != null)
                return false;
            newThread.IsBackground = background;
            newThread.Name = GetThreadMethodName(descriptiveName, action);
            var lockTaken = false;
            try
            {
                Monitor.Enter(G.Lock_ThreadCreation, ref lockTaken); //Avoid Marshaling During Computer Lock
                // state is handed to the thread's delegate as its single argument.
                newThread.Start(state);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(G.Lock_ThreadCreation);
            }
            return true;
        }
    }
}
