/*
 * Dispose helpers that never let a Dispose exception escape. Failures come back through an out
 * parameter, and the bool return says whether there was anything to dispose, not whether disposal
 * succeeded.
 */
using System;
using System.Collections.Generic;

namespace SyriRen.Werks.Utilities
{
    public static class DisposableExtensions
    {
        public static bool TryDispose(this IDisposable disposable)
        {
            Exception error;
            var result = TryDispose(disposable, out error);
            return result;
        }

        public static bool TryDispose(this IDisposable disposable, out Exception thrownError)
        {
            thrownError = null;
            // A null target returns false with no error. A non-null target returns true even when
            // Dispose threw.
            bool wasValid = (disposable != null);

            try
            {
                if (wasValid)
                    disposable.Dispose();
            }
            catch (Exception e)
            {
                thrownError = e;
            }
            return wasValid;
        }

        public static bool TryClearAndDisposeItems<T>(this ICollection<T> items) where T : IDisposable
        {
            Exception error;
            var result = TryClearAndDisposeItems(items, out error);
            return result;
        }

        public static bool TryClearAndDisposeItems<T>(this ICollection<T> items, out Exception thrownError) where T : IDisposable
        {
            thrownError = null;

            // A null or empty collection returns false and is left as it is.
            if (items == null || items.Count == 0)
                return false;

            Exception error = null;
            // The items are copied and the source is cleared before any Dispose runs, so the
            // collection ends up empty even if disposal fails partway through.
            var disposables = new List<IDisposable>((IEnumerable<IDisposable>)items);
            items.Clear();
            disposables.ForEach(item =>
            {
                try
                {
                    item.Dispose();
                }
                catch (Exception e)
                {
                    // Only the first exception is kept. Later items are still disposed, and their
                    // exceptions are dropped.
                    if (error == null)
                        error = e;
                }
            });
            disposables.Clear();
            thrownError = error;
            return true;
        }
    }
}
