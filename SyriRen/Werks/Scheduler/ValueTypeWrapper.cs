using System;
using System.ComponentModel;

namespace SyriRen.Werks.Scheduler
{
    /// <summary>
    /// Value type wrapper to help use a value in a non destructive manner
    /// </summary>
    public class ValueTypeWrapper<T> : INotifyPropertyChanged where T: struct, IComparable<T>
    {
        private T m_Value;

        public T Value
        {
            get { return m_Value; }
            // Listeners are notified on every set, even when the value is unchanged.
            set {
                m_Value = value;
                // Local copy stops another thread's unsubscribe from nulling the event between the
                // check and the call.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this,new PropertyChangedEventArgs("Value"));
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
