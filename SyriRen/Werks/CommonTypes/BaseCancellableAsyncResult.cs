using System;
using System.Threading;

namespace SyriRen.Werks.CommonTypes
{
  /// <summary>
  /// Async result that can be either completed or canceled, whichever happens first. Both states
  /// release waiters, and neither can be undone.
  /// </summary>
  public class BaseCancellableAsyncResult<T> : ICancellableAsyncResult<T>, IAsyncResult, IDisposable
  {
    #region Private Data Fields

    /// <summary>
    /// The state object of this asynchronous request
    /// </summary>
    private T m_asyncState = default(T);

    /// <summary>
    /// A handle for blocking if AsyncWaitHandle wasn't signalled.
    /// Only created by calls to AsyncWaitHandle.
    /// </summary>
    private ManualResetEvent m_waitHandle;

    /// <summary>
    /// The completed state of this asynchronous request
    /// </summary>
    private volatile bool m_isCompleted;

    /// <summary>
    /// Count of dispose requests.  We only
    /// take action on the first request.
    /// </summary>
    private Int32 m_disposeRequests;

    /// <summary>
    /// Count of cancel requests.  We only
    /// take action on the first request.
    /// </summary>
    private Int32 m_cancelRequests;

    #endregion

    #region Public methods

    /// <summary>
    /// See ICancellable.Cancel description
    /// </summary>
    public void Cancel()
    {
      // Only the first call acts, so concurrent or repeated cancels signal the handle once.
      if (Interlocked.Increment(ref m_cancelRequests) == 1)
      {
        // Release any threads waiting on this request to complete
        if (m_waitHandle != null)
          m_waitHandle.Set();
      }
    }

    #endregion

    #region ICancellableAsyncResult Member                   

    /// <summary>
    /// See ICancellable.IsCanceled description
    /// </summary>
    public bool IsCanceled
    {
      get
      {
        // VolatileRead makes a cancel from another thread visible without a lock.
        return (Thread.VolatileRead(ref m_cancelRequests) > 0);
      }
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Gets whether this object has been disposed
    /// </summary>
    public bool IsDisposed
    {
      get
      {
        return (Thread.VolatileRead(ref m_disposeRequests) > 0);
      }
    }

    #endregion

    #region IAsyncResult Members

    /// <summary>
    /// See IAsyncResult.AsyncState description
    /// </summary>
    public T AsyncState
    {
      get
      {
        return m_asyncState;
      }
      protected set
      {
        m_asyncState = value;
      }
    }
                        

    /// <summary>
    /// See IAsyncResult.AsyncWaitHandle description
    /// </summary>
    public WaitHandle AsyncWaitHandle
    {
      get
      {
        // Lazy create the event - saves overhead if operations
        // complete synchronously or don't need AsyncWaitHandle
        if (m_waitHandle == null)
        {
          // Two threads may both create an event here; CompareExchange keeps exactly one, and the
          // loser closes its own.
          ManualResetEvent event1 = new ManualResetEvent(false);
                          
          if (Interlocked.CompareExchange(ref m_waitHandle, event1, null) != null)
            event1.Close();

            
          // Cause immediate return if either IsCompleted or IsCanceled are already true
          else if (m_isCompleted || IsCanceled)
          {
            m_waitHandle.Set();
          }
        }

        return m_waitHandle;
      }
    }

    #endregion

    #region IAsyncResult Members

    object IAsyncResult.AsyncState
    {
      get { return m_asyncState; }
    }

    /// <summary>
    /// See IAsyncResult.CompletedSynchronously description
    /// </summary>
    public bool CompletedSynchronously
    {
      // Always false, so callers never skip waiting on the assumption of synchronous completion.
      get { return false; }
    }



    /// <summary>
    /// See IAsyncResult.IsCompleted description
    /// </summary>
    public bool IsCompleted
    {
      get
      {
        return m_isCompleted;
      }
      protected set
      {
        // Completion after a cancel is ignored, and setting false never un-completes the result.
        if (value && !m_isCompleted && !IsCanceled)
        {
          m_isCompleted = true;

          if (m_waitHandle != null)
            m_waitHandle.Set();
        }
      }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      // Only the first Dispose acts. An unfinished operation is canceled first, so waiters are
      // released before the handle is disposed.
      if (Interlocked.Increment(ref m_disposeRequests) == 1)
      {
        // Make sure operation is finished
        if (!m_isCompleted)
          Cancel();

        // Use dispose pattern to allow members to implement
        // there own cleanup. 
        Dispose(true);

        // This object will be cleaned up by the Dispose method.
        // Therefore, you should call GC.SupressFinalize to
        // take this object off the finalization queue 
        // and prevent finalization code for this object
        // from executing a second time.
        GC.SuppressFinalize(this);
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Clean-up WaitHandle
        Utilities.DisposableExtensions.TryDispose(m_waitHandle);
        // After disposal, AsyncWaitHandle would lazily create a fresh event.
        m_waitHandle = null;
      }
    }

    #endregion
  }
}
