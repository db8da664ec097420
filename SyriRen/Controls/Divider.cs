namespace SyriRen.Controls
{
    /// <summary>
    /// An etched horizontal line across the control: a <see cref="DividerLabel"/> without caption.
    /// </summary>
    public class Divider : DividerLabel
    {
    }
}
