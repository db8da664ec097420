namespace SyriRen.Werks
{
  /// <summary>
  /// DvssModeChangedEventArgs extends <see cref="T:SyriRen.Werks.PropertyValueChangedEventArgs`1"/> with
  /// <see cref="T:SyriRen.Werks.DvssModes"/> values to be used for DVSS mode changes in the <see cref="T:SyriRen.Werks.GarlanixViewCamCtrl"/> API and events.
  /// </summary>
  public class DvssModeChangedEventArgs : PropertyValueChangedEventArgs<DvssModes>
  {
    /// <summary>
    /// This shares the "DvssMode" name with DvssModeChangingEventArgs, so both the changing and
    /// changed events report the same property.
    /// </summary>
    public const string PropName = "DvssMode";

    /// <summary>
    /// Initializes a new instance of the <see cref="DvssModeChangedEventArgs"/> class.
    /// </summary>
    /// <param name="oldMode">The old mode.</param>
    /// <param name="newMode">The new mode.</param>
    public DvssModeChangedEventArgs(DvssModes oldMode, DvssModes newMode)
      : base(PropName, oldMode, newMode)
    {
    }

  }

}
