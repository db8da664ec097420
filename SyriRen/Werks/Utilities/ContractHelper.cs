namespace SyriRen.Werks.Utilities
{
    public static class ContractHelper
    {
        /// <summary>
        /// Checks for any null references, including parameter position while throwing an exception.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static void ThrowExceptionIfAnyNull(params object[] args)
        {
            // The index is the zero-based position in args. For example,
            // ThrowExceptionIfAnyNull(a, null) reports "Argument #1".
            int index = -1;
            if ((index = NullChecker.IndexOfNullObject(args)) >= 0)
                throw new System.ArgumentNullException(string.Format("Argument #{0} is Null!", index));
        }
    }
}
