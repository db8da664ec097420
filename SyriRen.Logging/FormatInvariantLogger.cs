/*
 * Extension methods on ILog that build a composite-format message with the invariant culture and
 * pass it to the matching Write overload. A null logger makes each of them do nothing. Further
 * helpers write an unexpected exception and build "Type.Method" names from reflection data.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace SyriRen.Logging
{
    public static class FormatInvariantLogger
    {
        /// <summary>
        /// With a null logger the formatting is skipped entirely, so a malformed format string only
        /// throws when a logger exists.
        /// </summary>
        public static void WriteInvariant(this ILog logger, string message, params object[] args)
        {
            if (logger != null)
                logger.Write(string.Format(CultureInfo.InvariantCulture, message, args));
        }

        public static void WriteInvariant(this ILog logger, LogLevel level, string message, params object[] args)
        {
            if (logger != null)
                logger.Write(level, string.Format(CultureInfo.InvariantCulture, message, args));
        }

        public static void WriteInvariantWithCategory(this ILog logger, string category, string message, params object[] args)
        {
            if (logger != null)
                logger.Write(category, string.Format(CultureInfo.InvariantCulture, message, args));
        }

        public static void WriteInvariantWithCategory(this ILog logger, LogLevel level, string category, string message, params object[] args)
        {
            if (logger != null)
                logger.Write(level, category, string.Format(CultureInfo.InvariantCulture, message, args));
        }

        /// <summary>
        /// Writes at Info rather than Error, so DebuggerLog adds no "* " marker. The method
        /// argument must be non-null, and the exception is rendered through its ToString, stack
        /// trace included.
        /// </summary>
        public static void WriteUnexpectedError(this ILog logger, MethodBase method, Exception ex)
        {
            WriteInvariant(logger, LogLevel.Info, ">>>> Unexpected exception in {0}.{1}\r\n{2}",
                method.DeclaringType.Name, method.Name, ex);
        }

        /// <summary>
        /// Returns null for a null method and otherwise uses the declaring type's short name,
        /// without its namespace.
        /// </summary>
        public static string GetFullName(this MethodBase method)
        {
            if (method != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                    method.DeclaringType.Name, method.Name);
            }
            return null;
        }
    }
}
