using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using SyriRen.Logging;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.ViewModels
{
    /// <summary>
    /// Base implementation of a settings view model.
    /// Tracks whether the model is loaded/dirty
    /// and provides asynchronous loading/saving
    /// </summary>
    public abstract class SettingsViewModel : ObservableObject, ISettingsViewModel, IComponent
    {
        /// <summary>
        /// Internal implementation of <see cref="AsyncCompletedEventArgs"/> 
        /// </summary>
        protected class SettingsLoadedEventArgs : AsyncCompletedEventArgs
        {
            public SettingsLoadedEventArgs(Exception error, bool cancelled, object userState)
                : base(error, cancelled, userState)
            {
            }

            /// <summary>
            /// Optionl enhancement to <see cref="AsyncCompletedEventArgs"/> 
            /// that permits operations to store data that needs to be used at 
            /// the post operation stage without losing track of it, and hence,
            /// without requiring additional fields on this class.
            /// For example the load from model operations stores the setting data 
            /// here so that it can be used in the LoadFromModelCompleted method.
            /// </summary>
            public object Info { get; set; }
        }

        /// <summary>
        /// Contains the delegates to execute upon operation completion or errors
        /// </summary>
        public class Handlers
        {
            /// <summary>
            /// Call back to call when an operation has successfully 
            /// and completely finished
            /// </summary>
            public Action OnSuccess { get; set; }

            /// <summary>
            /// Call back to call when an operation has failed
            /// </summary>
            public Action<Exception> OnError { get; set; }
        }

        private bool m_isLoaded;
        private bool m_isBusy;
        private bool m_isDirty;

        #region Properties

        /// <summary>
        /// Gets whether the view model has been
        /// successfully loaded from the settings
        /// </summary>
        public bool IsLoaded
        {
            get { return m_isLoaded; }
            private set
            {
                CheckAndNotifyIfValueChanged(ref m_isLoaded, value, "IsLoaded");
            }
        }

        /// <summary>
        /// Gets whether the view model is still busy
        /// loading or saving
        /// </summary>
        public bool IsBusy
        {
            get { return m_isBusy; }
            private set
            {
                CheckAndNotifyIfValueChanged(ref m_isBusy, value, "IsBusy");
            }
        }

        /// <summary>
        /// Gets whether the view model contains
        /// changes that need to be saved
        /// </summary>
        public bool IsDirty
        {
            get { return m_isDirty; }
            protected set
            {
                CheckAndNotifyIfValueChanged(ref m_isDirty, value, "IsDirty");
            }
        }

        #endregion

        /// <summary>
        /// Throws a <see cref="CameraNotAvailableException"/> 
        /// unless the camera has been detected and is ready
        /// </summary>
        protected static void VerifyCameraAvailable(CCamera camera)
        {
            // Any state other than DetectedAndReady throws, including a camera that is detected
            // but not yet ready.
            if (camera.DiscoveryState != CCamera.DiscovState.DetectedAndReady)
            {
                throw new CameraNotAvailableException();
            }
        }

        /// <summary>
        /// Commences loading the view model from the settings
        /// </summary>
        /// <param name="onSuccess">The delegate to invoke when the operation completes without error</param>
        /// <param name="onError">The delegate to invoke when the operation completes with an error</param>
        public void LoadFromModelAsync(Action onSuccess, Action<Exception> onError)
        {
            // A call made while a load or save is running is dropped, and its callbacks are never
            // invoked.
            if (IsBusy)
            {
                return;
            }
            // Set on the calling thread before the worker starts, so a second call is rejected at
            // once. Clearing IsLoaded disables any control whose Enabled is bound to it, such as
            // CameraResetSettings.
            IsBusy = true;
            IsLoaded = false;
            // Runs synchronously on the calling thread; LoadFromModel itself runs later on a
            // thread-pool thread.
            LoadingFromModel();
            // Initiate the async call. 
            // 1) Supply the delegate to call when completed and any user state object
            var asyncOp = AsyncOperationManager.CreateOperation(
                new Handlers
                {
                    OnSuccess = onSuccess,
                    OnError = onError
                });
            // 2) Invoke the worker method asynchronously
            Action<AsyncOperation> worker = LoadFromModelWorker;
            // CreateOperation captures the caller's SynchronizationContext, so completion is
            // posted back to the UI thread when started from there. The worker is passed as state
            // so OnEndInvoke can end the call.
            worker.BeginInvoke(asyncOp, OnEndInvoke, worker);
        }

        /// <summary>
        /// Loading of the view model from the settings
        /// </summary>
        /// <param name="asyncOp"></param>
        private void LoadFromModelWorker(AsyncOperation asyncOp)
        {
            // WARNING: This call executes on a different thread.
            // This method is NOT THREAD SAFE!
            Exception error = null;
            object data = null;
            Stopwatch timer = Stopwatch.StartNew();
            // Exceptions are captured rather than thrown on the worker thread; they reach OnError
            // through eventArgs.Error.
            try
            {
                data = LoadFromModel();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Debug, 
                "{0}.LoadFromModelWorker finished after {1} ms, err:{2}", this, timer.ElapsedMilliseconds, error);
            timer.Stop();
            timer = null;
            // Post the completion back to the thread that started the operation.
            var eventArgs = new SettingsLoadedEventArgs(error, false, asyncOp.UserSuppliedState)
            {
                Info = data
            };
            // Completion is posted on success and failure alike, so IsBusy is always cleared.
            asyncOp.PostOperationCompleted(LoadFromModelCompletedWrapper, eventArgs);
        }

        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        private void LoadFromModelCompletedWrapper(object operationState)
        {
            try
            {
                // Exceptions from the completion are swallowed only if the view model was disposed
                // while the load ran, for example after the page closed.
                LoadFromModelCompleted(operationState);
            }
            catch
            {
                // ignore errors when disposed
                if (!IsDisposed)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// When overridden by a derived class, handles the completed load 
        /// and notifies the client
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        protected virtual void LoadFromModelCompleted(object operationState)
        {
            AsyncCompletedEventArgs eventArgs = operationState as AsyncCompletedEventArgs;
            var handlers = eventArgs.UserState as Handlers;
            // Flags are updated before the callbacks run, so callbacks see the final state.
            IsDirty = false;
            IsBusy = false;

            // IsLoaded becomes true only on success; after an error it stays false.
            if (eventArgs.Error == null)
            {
                IsLoaded = true;
                if (handlers.OnSuccess != null)
                {
                    handlers.OnSuccess();
                }
            }
            else
            {
                if (handlers.OnError != null)
                {
                    handlers.OnError(eventArgs.Error);
                }
            }
        }

        /// <summary>
        /// Commences saving the view model to the settings
        /// </summary>
        /// <param name="onSuccess">The delegate to invoke when the operation completes without error</param>
        /// <param name="onError">The delegate to invoke when the operation completes with an error</param>
        public void SaveToModelAsync(Action onSuccess, Action<Exception> onError)
        {
            // With no changes there is nothing to save, and a call made while a load or save is
            // running is dropped; callbacks are not invoked.
            if (!IsDirty || IsBusy)
            {
                return;
            }
            // Returning false aborts before any flag changes, so the model stays dirty.
            if (!SavingToModel())
            {
                return;
            }
            // Cleared up front so edits made while the save runs can mark the model dirty again.
            // IsDirty, IsBusy and SavingToModel gate a save.
            IsDirty = false;
            IsBusy = true;
            IsLoaded = false;
            // Initiate the async call. 
            // 1) Supply the delegate to call when completed and any user state object
            var asyncOp = AsyncOperationManager.CreateOperation(
                new Handlers
                {
                    OnSuccess = onSuccess,
                    OnError = onError
                });
            // 2) Invoke the worker method asynchronously
            Action<AsyncOperation> worker = SaveToModelWorker;
            worker.BeginInvoke(asyncOp, OnEndInvoke, worker);

        }

        /// <summary>
        /// When overridden in a base class, provides the chance to
        /// prepare for saving to settings model.
        /// For example, can be used check proposed settings against constraints,
        /// and if not valid, display an error.
        /// </summary>
        /// <returns></returns>
        protected virtual bool SavingToModel()
        {
            return true;
        }

        /// <summary>
        /// Saving of the view model to the settings
        /// </summary>
        /// <param name="asyncOp"></param>
        private void SaveToModelWorker(AsyncOperation asyncOp)
        {
            // WARNING: This call executes on a different thread.
            // This method is NOT THREAD SAFE!
            Exception error = null;
            object data = null;
            Stopwatch timer = Stopwatch.StartNew();
            try
            {
                SaveToModel();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            FormatInvariantLogger.WriteInvariant(G.WerksEventLog, LogLevel.Debug, 
                "{0}.SaveToModelWorker finished after {1} ms, err:{2}", this, timer.ElapsedMilliseconds, error);
            timer.Stop();
            timer = null;
            // Post the completion back to the thread that started the operation.
            var eventArgs = new SettingsLoadedEventArgs(error, false, asyncOp.UserSuppliedState)
            {
                Info = data
            };
            // Posted without the disposed-state guard used for loads.
            asyncOp.PostOperationCompleted(SaveToModelCompleted, eventArgs);
        }

        /// <summary>
        /// When overridden by a derived class, notifes the client of the completed operation 
        /// </summary>
        protected virtual void SaveToModelCompleted(object operationState)
        {
            var eventArgs = operationState as SettingsLoadedEventArgs;
            var handlers = eventArgs.UserState as Handlers;
            // IsLoaded is restored whatever the outcome.
            IsBusy = false;
            IsLoaded = true;
            if (eventArgs.Error == null)
            {
                // Both callbacks are invoked without a null check, so saves need non-null
                // onSuccess and onError.
                handlers.OnSuccess();
            }
            else
            {
                // Restored so the unsaved changes can be saved again.
                IsDirty = true;
                handlers.OnError(eventArgs.Error);
            }
        }

        /// <summary>
        /// When overridden in a base class, loads the view model from the settings
        /// </summary>
        protected abstract object LoadFromModel();

        /// <summary>
        /// When overridden in a base class, provides the view model with the opportunity 
        /// to perform any work on the UI thread required *in advance* of loading settings model; 
        /// otherwise the call to LoadFromModel occurs on a background thread.
        /// </summary>
        protected virtual void LoadingFromModel()
        {
        }

        /// <summary>
        /// When overridden in a base class, saves the view model to the settings
        /// </summary>
        protected abstract void SaveToModel();

        /// <summary>
        /// Marks the view model as neither loaded nor dirty
        /// </summary>
        public void Reset()
        {
            // IsBusy is left as is, so a running load or save still completes and sets the flags
            // again.
            IsLoaded = false;
            IsDirty = false;
        }

        /// <summary>
        /// See <see cref="IDisposable"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposed is raised only on explicit disposal and before base cleanup, so listeners
            // still see a usable object.
            if (disposing)
            {
                // notify that we're Disposed
                var handlers = Disposed;
                if (handlers != null)
                {
                    handlers(this, EventArgs.Empty);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raised when the object is disposed
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Invoked when an async operation is complete
        /// </summary>
        /// <param name="ar"></param>
        protected static void OnEndInvoke(IAsyncResult ar)
        {
            DelegateAsyncHelpers.OnEndAction<AsyncOperation>(ar, false);
        }

        #region IComponent

        /// <summary>
        /// Gets or sets the <see cref="ISite"/> associated with the <see cref="IComponent"/>.
        /// </summary>
        public ISite Site { get; set; }

        #endregion IComponent

        /// <summary>
        /// Return a textual representation of the object
        /// </summary>
        public override string ToString()
        {
            // Reads the fields directly so formatting raises no change notifications.
            return string.Format("{0} [Loaded:{1} Dirty:{2} Busy:{3}]",
                GetType().Name,
                m_isLoaded.ToString(),
                m_isDirty.ToString(),
                m_isBusy.ToString());
        }
    }
}
