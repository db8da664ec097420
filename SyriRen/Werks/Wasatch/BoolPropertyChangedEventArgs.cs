using System;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// An EventArgs derived class designed to be used as the arguments to event handlers that represent 
    /// a bool member changing.  Contains the values of the before and after values.
    /// </summary>
    public class BoolPropertyChangedEventArgs : EventArgs
    {
        private bool m_oldValue;
        private bool m_newValue;

        /// <summary>
        /// No check that the two values differ; an event raised with equal values still reaches
        /// handlers, which should compare OldValue and NewValue when that matters.
        /// </summary>
        public BoolPropertyChangedEventArgs(bool oldValue, bool newValue)
        {
            m_oldValue = oldValue;
            m_newValue = newValue;
        }

        public bool OldValue
        {
            get { return m_oldValue; }
        }

        public bool NewValue
        {
            get { return m_newValue; }
        }
    }
}
