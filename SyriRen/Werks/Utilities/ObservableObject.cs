namespace SyriRen.Werks.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Reflection;


    public abstract class ObservableObject : INotifyPropertyChanged, IDisposable
    {
        #region Private variables

        private const int notificationDisabled = 0;
        private const int notificationEnabled = 1;
        private const string Error_Msg = "{0} is not a public property of {1}";
        private const string Error_SuspendNotification = "Nested SuspendNotification is not supported";
        private const string Error_ResumeNotification = "ResumeNotification without first calling SuspendNotification is not supported";

        private long m_disposed;
        /// <summary>
        /// Handlers of the PropertyChanged event
        /// </summary>
        private PropertyChangedEventHandler m_propertyChanged;
        private int objectState = notificationEnabled;

        private static ISynchronizeInvoke m_syncInvoke = null;
        private static Func<ISynchronizeInvoke> getSyncInvoke = () =>
        {
            m_syncInvoke = G.MainForm;
            getSyncInvoke = () => { return m_syncInvoke; };
            return m_syncInvoke;
        };
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        protected ObservableObject()
        {
        }

        #region Events
        /// <summary>
        /// This event will be raised when one of the property is changed.
        /// This event can be used to propagate the change between object, usefull in MVC pattern
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler original = this.m_propertyChanged;
                PropertyChangedEventHandler current;

                do
                {
                    current = original; // this gets us the *current* value of m_propertyChanged
                    PropertyChangedEventHandler updated =
                        (PropertyChangedEventHandler)Delegate.Combine(current, value);
                    original =
                        Interlocked.CompareExchange<PropertyChangedEventHandler>(
                            ref this.m_propertyChanged, updated, current);

                } while (original != current);
            }

            remove
            {
                PropertyChangedEventHandler original = this.m_propertyChanged;
                PropertyChangedEventHandler current;

                do
                {
                    current = original;
                    PropertyChangedEventHandler updated =
                        (PropertyChangedEventHandler)Delegate.Remove(current, value);
                    original =
                        Interlocked.CompareExchange<PropertyChangedEventHandler>(
                            ref this.m_propertyChanged, updated, current);

                } while (original != current);
            }
        }
        #endregion

        #region Properties that can be accessed from derived class
        /// <summary>
        /// This method disables triggering the event on property changed for further global state change
        /// </summary>
        public void SuspendNotification()
        {
            if (Interlocked.CompareExchange(ref this.objectState, notificationDisabled, notificationEnabled) != notificationEnabled)
            {
                throw new InvalidOperationException(Error_SuspendNotification);
            }

        }

        /// <summary>
        /// This method enables triggering the property changed event
        /// </summary>
        public void ResumeNotification()
        {
            if (Interlocked.CompareExchange(ref this.objectState, notificationEnabled, notificationDisabled) != notificationDisabled)
            {
                throw new InvalidOperationException(Error_ResumeNotification);
            }
        }

        /// <summary>
        /// Indicates the status of the property changed event notification from this object
        /// </summary>
        public bool IsNotificationEnabled
        {
            get
            {
                return Thread.VolatileRead(ref this.objectState) == notificationEnabled;
            }
        }
        #endregion

        #region Virtual method that are provided for the derived class
        /// <summary>
        /// Called after a property change has been processed
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Raises the PropertyChanged event to those who are subscribed to
        /// </summary>
        /// <param name="propertyName">
        /// The property name (case-sensitive) that changed. This should be the name of a
        /// public CLR property on the subscriber.
        /// </param>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (Thread.VolatileRead(ref this.objectState) == notificationDisabled)
            {
                return;
            }
            var handler = this.m_propertyChanged;
            if (handler != null)
            {
                if (getSyncInvoke().InvokeRequired)
                {
                    getSyncInvoke().Invoke(new PropertyChangedEventHandler(handler), new object[] { this, new PropertyChangedEventArgs(propertyName) });
                    
                }
                else
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            OnPropertyChanged(propertyName);
        }


        /// <summary>
        /// Looks up the public instance property with the given name
        /// </summary>
        /// <param name="propertyName">
        /// The property name (case-sensitive) whose information is needed. This should be the name of a
        /// public CLR property on this object.
        /// </param>
        [System.Diagnostics.Conditional("DEBUG")]
        private void VerifyProperty(string propertyName)
        {
            Type objType = this.GetType();
            objType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        }
        #endregion

        #region Methods that are provided with the functionality for setting and changing the field values
        /// <summary>
        /// Sets the field with the new value and raise the events if its value has changed
        /// </summary>
        /// <param name="field">
        /// Reference to the field
        /// </param>
        /// <param name="value">
        /// New value of type string which needs to be set
        /// </param>
        /// <param name="propNames">
        /// Property names on this object that may have changed.
        /// </param>
        /// <returns>
        /// True if value in field is changed, otherwise false
        /// </returns>
        protected bool CheckAndNotifyIfValueChanged(ref string @field, string value, params string[] propNames)
        {
#if DEBUG
            foreach (string propName in propNames)
            {
                this.VerifyProperty(propName);
            }
#endif
            if (string.CompareOrdinal(@field, value) != 0)
            {
                @field = value;

                foreach (string propName in propNames)
                {
                    this.RaisePropertyChangedEvent(propName);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the field with the new value and raise the events if its value has changed
        /// </summary>
        /// <typeparam name="T">
        /// It just needs to be a comparable type. It doesnt have to be a number.
        /// </typeparam>
        /// <param name="field">
        /// Reference to the field
        /// </param>
        /// <param name="value">
        /// New value which needs to be set
        /// </param>
        /// <param name="propNames">
        /// Property names on this object that may have changed.
        /// </param>
        /// <returns>
        /// True if value in field is changed, otherwise false
        /// </returns>
        protected bool CheckAndNotifyIfValueChanged<T>(ref T @field, T value, params string[] propNames) where T : struct, IComparable<T>
        {
#if DEBUG
            if (propNames == null)
            {
                throw new ArgumentException("propNames cannot be null");
            }

            foreach (string propName in propNames)
            {
                this.VerifyProperty(propName);
            }
#endif
            if (@field.CompareTo(value) != 0)
            {
                @field = value;

                foreach (string propName in propNames)
                {
                    this.RaisePropertyChangedEvent(propName);
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Sets the field with the new value and raise the events if its value has changed
        /// </summary>
        /// <typeparam name="T">
        /// Value type of the field whose state values needs to be changed for
        /// </typeparam>
        /// <param name="field">
        /// Reference to the field
        /// </param>
        /// <param name="value">
        /// New value which needs to be set
        /// </param>
        /// <param name="propNames">
        /// Property names on this object that may have changed.
        /// </param>
        /// <returns>
        /// True if state of the field is updated, false if it remains unchanged
        /// </returns>
        protected bool CheckAndNotifyIfEnumValueChanged<T>(ref T @field, T value, params string[] propNames) where T : struct, IComparable
        {
#if DEBUG
            foreach (string propName in propNames)
            {
                this.VerifyProperty(propName);
            }
#endif
            if (!@field.Equals(value))
            {
                @field = value;

                foreach (string propName in propNames)
                {
                    this.RaisePropertyChangedEvent(propName);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the field with the new value and raise the events if its value has changed
        /// </summary>
        /// <typeparam name="T">
        /// Type of the reference field
        /// </typeparam>
        /// <param name="field">
        /// Reference to the field
        /// </param>
        /// <param name="value">
        /// New value of the field
        /// </param>
        /// <param name="propNames">
        /// Property names on this object that may have changed.
        /// </param>
        /// <returns>
        /// True if reference is updated, false if it remains as it is
        /// </returns>
        protected bool CheckAndNotifyIfObjectChanged<T>(ref T @field, T value, params string[] propNames) where T : class
        {
#if DEBUG
            foreach (string propName in propNames)
            {
                this.VerifyProperty(propName);
            }
#endif
            if (@field != value)
            {
                @field = value;

                foreach (string propName in propNames)
                {
                    this.RaisePropertyChangedEvent(propName);
                }

                return true;
            }

            return false;
        }
        #endregion

        #region Dispose Methods for object cleanup
        /// <summary>
        /// Releases the subscribers and cleans up the object once.
        /// </summary>
        public void Dispose()
        {
            // Interlocked makes sure that it is thread safe
            if (Interlocked.CompareExchange(ref this.m_disposed, 1, 0) == 0)
            {
                // This is just to make sure
                this.m_propertyChanged = null;
                this.Dispose(true);

                // This object will be cleaned up by the Dispose method.
                // Therefore, you should call GC.SuppressFinalize to
                // take this object off the finalization queue
                // and prevent finalization code for this object
                // from executing a second time.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Property to check that this object is disposed off or not.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return (Interlocked.Read(ref this.m_disposed) == 1);
            }
        }

        /// <summary>
        /// Derived classes override this method to release their resources.
        /// </summary>
        /// <param name="disposing">
        /// True when called from Dispose.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
