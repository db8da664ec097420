/*
 * Completion callbacks for delegates started with BeginInvoke. Each method expects the delegate
 * itself to have been passed as the BeginInvoke state object. It casts AsyncState back to the
 * matching Action or Func shape, calls EndInvoke to finish the call and pick up its result or
 * exception, then closes the wait handle. Failures are written to the Werks event log and
 * swallowed unless the caller asks for a rethrow.
 */
using System;
using System.Reflection;
using SyriRen.Logging;

namespace SyriRen.Werks.Utilities
{
    public static class DelegateAsyncHelpers
    {
        #region Action

        public static void OnEndAction(IAsyncResult ar, bool rethrowException = false)
        {
            // This cast is outside the try, so a state object that is not exactly this delegate
            // type throws InvalidCastException unlogged. The generic overloads need the same type
            // arguments that were used at BeginInvoke.
            Action handler = (Action)ar.AsyncState;
            try
            {
                // EndInvoke rethrows any exception raised inside the delegate, and that goes to
                // the catch below; in that case the wait handle is not closed here.
                handler.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
            }
            catch (Exception exc)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodInfo.GetCurrentMethod(), exc);
                // A bare throw keeps the original stack trace of the failure.
                if (rethrowException) throw;
            }
        }

        public static void OnEndAction<T>(IAsyncResult ar, bool rethrowException = false)
        {
            Action<T> handler = (Action<T>)ar.AsyncState;
            try
            {
                handler.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
            }
            catch (Exception exc)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodInfo.GetCurrentMethod(), exc);
                if (rethrowException) throw;
            }
        }

        public static void OnEndAction<T1, T2>(IAsyncResult ar, bool rethrowException = false)
        {
            Action<T1, T2> handler = (Action<T1, T2>)ar.AsyncState;
            try
            {
                handler.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
            }
            catch (Exception exc)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodInfo.GetCurrentMethod(), exc);
                if (rethrowException) throw;
            }
        }

        #endregion

        #region Function

        public static TResult OnEndFunction<TResult>(IAsyncResult ar, bool rethrowException = false)
        {
            Func<TResult> handler = (Func<TResult>)ar.AsyncState;
            // When a failure is logged and swallowed, the caller gets default(TResult), for
            // example null or 0. That cannot be told apart from a real result with the same value.
            TResult result = default(TResult);
            try
            {
                result = handler.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
            }
            catch (Exception exc)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodInfo.GetCurrentMethod(), exc);
                if (rethrowException) throw;
            }
            return result;
        }

        /// <summary>
        /// TParam only has to match the Func shape used at BeginInvoke; the argument value itself
        /// is not needed to end the call.
        /// </summary>
        public static TResult OnEndFunction<TParam, TResult>(IAsyncResult ar, bool rethrowException = false)
        {
            Func<TParam, TResult> handler = (Func<TParam, TResult>)ar.AsyncState;
            TResult result = default(TResult);
            try
            {
                result = handler.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
            }
            catch (Exception exc)
            {
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodInfo.GetCurrentMethod(), exc);
                if (rethrowException) throw;
            }
            return result;
        }


        #endregion
    }
}
