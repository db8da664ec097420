using System;
using System.Security.Permissions;

namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Generic type for an observable value.
    /// It calls the RaisePropertyChangedEvent whenever the value is changed.
    /// </summary>
    public class ObservableValueProperty<T> : ObservableObject
                                        where T:struct, IComparable<T>
    {
        private T m_PropertyValue;

        /// <summary>
        /// Property name, read only
        /// </summary>
        public string Name
        {
            // The raised change notification always names "Value", matching the property below,
            // whatever instance is changed.
            get { return "Value"; }
        }

        /// <summary>
        /// This is the main member of the object, accessible through property, and when it is changed it calls
        /// RaisePropertyChangedEvent.
        /// </summary>
        public T Value
        {
            [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
            get
            {
                return m_PropertyValue;
            }
            // Only a value that compares unequal is stored, so assigning the current value again
            // raises no event.
            [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
            set
            {
                // we use the Comparer here instead of == as it allows us to work with floats and
                // ensure maximum backwards compatibility with old .NET version
                if (m_PropertyValue.CompareTo(value) != 0)
                {
                    m_PropertyValue = value;
                    // The field is updated before the event is raised so handlers that read Value
                    // see the new value.
                    RaisePropertyChangedEvent(Name);
                }
            }
        }
    }
}
