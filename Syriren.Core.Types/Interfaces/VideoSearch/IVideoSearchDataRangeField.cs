namespace Syriren.Core.Interfaces.VideoSearch
{
    /// <summary>
    /// A search field bounded by an inclusive range, read and written as text. A bound that is not
    /// set reads as null.
    /// </summary>
    public interface IVideoSearchDataRangeField
    {
        string MinInclusiveToString();

        string MaxInclusiveToString();

        void SetMinInclusiveFromString(string value);

        void SetMaxInclusiveFromString(string value);
    }
}
