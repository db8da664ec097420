using System;

namespace SyriRen.Werks.CommonTypes
{
    /// <summary>
    /// An asynchronous request that can be cancelled; its state is of type <typeparamref name="T"/>.
    /// </summary>
    public interface ICancellableAsyncResult<T> : IAsyncResult, IDisposable
    {
        new T AsyncState { get; }

        bool IsCanceled { get; }

        void Cancel();
    }
}
