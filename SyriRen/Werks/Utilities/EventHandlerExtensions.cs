/*
 * Extension methods that invoke an event delegate only when it has subscribers, so a null event
 * field is a silent no-op instead of a NullReferenceException. The delegate arrives as an
 * argument, so the null check and the call use the same reference even if a subscriber detaches in
 * between.
 */
using System;
namespace SyriRen.Werks.Utilities
{
    public static class EventHandlerExtensions
    {
        public static void RaiseChanged(this EventHandler handler, object sender, EventArgs args)
        {
            if (handler != null)
                handler(sender, args); 
        }

        public static void RaiseChanged<TArgs>(this EventHandler<TArgs> handler, object sender, TArgs args)
            where TArgs : EventArgs
        {
            if (handler != null)
                handler(sender, args);
        }

        /// <summary>
        /// The PropertyValueChangedEventArgs object is built only when a handler exists, so nothing
        /// is allocated when there are no listeners.
        /// </summary>
        public static void RaisePropertyChanged<TArgs>(this EventHandler<PropertyValueChangedEventArgs<TArgs>> handler, object sender, string propertyName, TArgs oldValue, TArgs newValue)
        {
            if (handler != null)
                handler(sender, new PropertyValueChangedEventArgs<TArgs>(propertyName, oldValue, newValue));
        }

        public static void RaisePropertyChanged<TArgs>(this PropertyValueChangedHandler<TArgs> handler, object sender, string propertyName, TArgs oldValue, TArgs newValue)
        {
            if (handler != null)
                handler(sender, new PropertyValueChangedEventArgs<TArgs>(propertyName, oldValue, newValue));
        }
    }
}
