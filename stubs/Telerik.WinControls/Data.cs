// Stand-in for the Telerik WinForms controls: change notices of the controls' collections.
using System;
using System.Collections;

namespace Telerik.WinControls.Data
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Reset,
        Batch,
        ItemChanged
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

    /// <summary>
    /// For ItemChanged, NewItems holds the changed item and PropertyName the property that changed.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems, string propertyName)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
            PropertyName = propertyName;
        }

        public NotifyCollectionChangedAction Action { get; private set; }

        public IList NewItems { get; private set; }

        public IList OldItems { get; private set; }

        public string PropertyName { get; private set; }
    }
}
