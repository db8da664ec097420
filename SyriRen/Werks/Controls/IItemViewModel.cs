using System;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// The data of one item of a list view; items are matched by <see cref="ID"/>.
    /// </summary>
    public interface IItemViewModel : IEquatable<IItemViewModel>
    {
        string ID { get; }

        IItemViewModel Clone();

        void Refresh(IItemViewModel other, bool fullRefresh = false);
    }
}
