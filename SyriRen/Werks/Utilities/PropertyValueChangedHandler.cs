namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Handles a change of a property value of type <typeparamref name="T"/>.
    /// </summary>
    public delegate void PropertyValueChangedHandler<T>(object sender, PropertyValueChangedEventArgs<T> e);
}
