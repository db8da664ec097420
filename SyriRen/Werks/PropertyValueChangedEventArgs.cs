using System.ComponentModel;

namespace SyriRen.Werks
{
  /// <summary>
  /// Holds the type <typeparamref name="T"/> of the old and new values of a changed property. Use to extend <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> with values.
  /// </summary>
  /// <typeparam name="T">The type of the stored values</typeparam>
  public class PropertyValueChangedEventArgs<T> : PropertyChangedEventArgs
  {
      /// <summary>
      /// Initializes a new instance of the <see cref="PropertyValueChangedEventArgs&lt;T&gt;"/> class.
      /// </summary>
      /// <param name="propertyName">Name of the property these <paramref name="oldValue"/> and <paramref name="newValue"/> belong to.</param>
      /// <param name="oldValue">The old value of the property.</param>
      /// <param name="newValue">The new value of the property.</param>        
      public PropertyValueChangedEventArgs(string propertyName, T oldValue, T newValue)
          : base(propertyName)
      {
          // The setters are private, so the values are fixed after construction.
          this.OldValue = oldValue;
          this.NewValue = newValue;
      }


      /// <summary>
      /// Gets the old value of the property.
      /// </summary>
      /// <value>The old value of the property.</value>
      public T OldValue { get; private set; }


      /// <summary>
      /// Gets the new value of the property.
      /// </summary>
      /// <value>The new value of the property.</value>
      public T NewValue { get; private set; }
  }
}
