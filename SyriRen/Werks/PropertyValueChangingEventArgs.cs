namespace SyriRen.Werks
{
  /// <summary>
  /// Holds cancellable old and new values 
  /// of a changing property. Use <see cref="Cancel"/> property to allow or deny property changes.
  /// </summary>
  /// <typeparam name="T">The type of the stored property values.</typeparam>
  public class PropertyValueChangingEventArgs<T> : PropertyValueChangedEventArgs<T>
  {
      /// <summary>
      /// Initializes a new instance of the <see cref="PropertyValueChangingEventArgs&lt;T&gt;"/> class.
      /// </summary>
      /// <param name="propertyName">Name of the property these <paramref name="oldValue"/> and <paramref name="newValue"/> belong to.</param>
      /// <param name="oldValue">The old value of the property.</param>
      /// <param name="newValue">The new value of the property.</param>        
      public PropertyValueChangingEventArgs(string propertyName, T oldValue, T newValue)
          : base(propertyName, oldValue, newValue)
      {
          // The change is allowed by default; any handler can set Cancel to true to deny it. The
          // code that raises the event must read Cancel after all handlers have run.
          this.Cancel = false;
      }

      /// <summary>
      /// Gets or sets a value indicating whether the property change operation should be cancelled.
      /// </summary>
      /// <value><c>true</c> if property change operation should be cancelled, otherwise - <c>false</c>.</value>
      public bool Cancel { get; set; }
    }
}
