using System;
using System.Globalization;
using System.Threading;

namespace SyriRen.Werks.Diagnostics 
{
    /// <summary>Manages the swapping in and out of cultures since this isn't actually exposed in the Framework otherwise</summary>
    internal class CultureSwitch : IDisposable
    {
        // Storing these off so they can be restored when we're finished
        CultureInfo _oldCulture;
        /// <summary>
        /// Values are restored in Dispose, so the switch must be created and disposed on the same
        /// thread.
        /// </summary>
        CultureInfo _oldUICulture;
        private bool _disposed;

        // This just sets the Culture/UI culture to the same language
        public CultureSwitch(CultureInfo cultureToSwapTo)
        {
            SwitchCultures(cultureToSwapTo, cultureToSwapTo);
        }

        // This sets the culture and UI culture
        public CultureSwitch(CultureInfo cultureToSwapTo, CultureInfo uiCultureToSwapTo)
        {
            SwitchCultures(cultureToSwapTo, uiCultureToSwapTo);
        }
        private void SwitchCultures(CultureInfo cultureToSwapTo, CultureInfo uiCultureToSwapTo)
        {
            // Cache the old value
            _oldCulture = Thread.CurrentThread.CurrentCulture;
            // Both values are captured before either is changed, so Dispose restores the exact
            // prior pair.
            _oldUICulture = Thread.CurrentThread.CurrentUICulture;
            
            // Neutral cultures cause the sort band to break (because apparently comparisons involving them don't do a direct match)
            if (cultureToSwapTo.IsNeutralCulture)
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(cultureToSwapTo.Name);
            else
                Thread.CurrentThread.CurrentCulture = cultureToSwapTo;

            // The UI culture may stay neutral; only the formatting culture is made specific.
            Thread.CurrentThread.CurrentUICulture = uiCultureToSwapTo;
        }

        public void Dispose()
        {
            // Restores only once, so a second Dispose cannot overwrite cultures changed in
            // between.
            if (!_disposed)
            {
                // Restore the desired values
                Thread.CurrentThread.CurrentCulture = _oldCulture;
                Thread.CurrentThread.CurrentUICulture = _oldUICulture;
            }

            _disposed = true;
        }
    }
}
