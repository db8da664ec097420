/*
 * String helpers fixed to the invariant culture, so formatted numbers and dates do not change with
 * the user's regional settings.
 */
using System;
using System.Globalization;

namespace SyriRen.Werks.Utilities
{
    public static class InvariantStringExtensions
    {
        public static String FormatAsInvariant(this String message, params object[] args)
        {
            var result = string.Format(CultureInfo.InvariantCulture, message, args);
            return result;
        }

        public static String ToInvariant(this String text)
        {
            // String.ToString(IFormatProvider) returns the same string, and a null text throws
            // NullReferenceException.
            var result = text.ToString(CultureInfo.InvariantCulture);
            return result;
        }
    }
}
