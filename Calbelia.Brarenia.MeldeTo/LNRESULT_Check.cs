namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Success codes keep the high bit clear, so LNR_S_FALSE and the other LNR_S_ values succeed too.
    /// </summary>
    public static class LNRESULT_Check
    {
        public static bool Succeeded(LNRESULT result)
        {
            return (((uint)result & 0x80000000) == 0);
        }

        public static bool Failed(LNRESULT result)
        {
            return (!Succeeded(result));
        }
    }
}
