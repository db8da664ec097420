namespace SyriRen.Werks
{
  /// <summary>
  /// DvssModeChangingEventArgs extends <see cref="T:SyriRen.Werks.PropertyValueChangingEventArgs`1"/> with
  /// <see cref="T:SyriRen.Werks.DvssModes"/> values to be used for cancellable DVSS mode changes in the <see cref="T:SyriRen.Werks.GarlanixViewCamCtrl"/> API and events.
  /// </summary>
  public class DvssModeChangingEventArgs : PropertyValueChangingEventArgs<DvssModes>
  {                                                       
    /// <summary>
    /// This must stay equal to DvssModeChangedEventArgs.PropName so the changing and changed events
    /// name the same property.
    /// </summary>
    public const string PropName = "DvssMode";

    public DvssModeChangingEventArgs(DvssModes oldMode, DvssModes newMode)
      : base(PropName, oldMode, newMode)
    {
    }

  }
}
