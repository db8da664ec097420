namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A view that shows one <see cref="IItemViewModel"/>.
    /// </summary>
    public interface IItemView
    {
        IItemViewModel Model { get; set; }
    }
}
