namespace SyriRen.Werks.Utilities
{
    public static class NullChecker
    {
        /// <summary>
        /// Checks for a list of objects for null references
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool IsAllNotNull(params object[] args)
        {
            // True when no element is null, which includes a call with no arguments.
            var result = (IndexOfNullObject(args) == -1);
            return result;
        }

        /// <summary>
        /// Finds an index of first null reference
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int IndexOfNullObject(params object[] args)
        {
            // Returns the zero-based position of the first null, or -1 if there is none. The args
            // array itself must not be null.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == null)
                    return i;
            }

            return -1;
        }
    }
}
