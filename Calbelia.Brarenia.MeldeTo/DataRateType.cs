/*
 * Declares an int-backed enum with no named members, so its values come only from casts.
 */
namespace Calbelia.Brarenia.MeldeTo
{
    public enum DataRateType : int
    {
    }
}
