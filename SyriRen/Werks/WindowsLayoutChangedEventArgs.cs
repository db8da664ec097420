namespace SyriRen.Werks
{
  /// <summary>
  /// WindowsLayoutChangedEventArgs extends <see cref="T:SyriRen.Werks.PropertyValueChangedEventArgs`1"/> with
  /// <see cref="ImageLayoutStyle"/> values to be used for Windows Layout changes (<see cref="T:SyriRen.Werks.GarlanixViewCamCtrl"/> API and events).
  /// </summary>
  public class WindowsLayoutChangedEventArgs : PropertyValueChangedEventArgs<ImageLayoutStyle>
  {
    /// <summary>
    /// The property name is "ImagesLayout"; handlers must match this string rather than the class
    /// name.
    /// </summary>
    public const string PropName = "ImagesLayout";
    public WindowsLayoutChangedEventArgs(ImageLayoutStyle oldWindowsCount,ImageLayoutStyle newWindowsCount)
      : base(PropName, oldWindowsCount, newWindowsCount)
    {
    }
  }
}
