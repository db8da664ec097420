namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// How a field may sort and how it is asked to: results sort by the fields with an Order, the
    /// lowest first; a field without a Direction sorts in its DefaultDirection.
    /// </summary>
    public class VideoSearchFieldSort
    {
        public bool Allowed { get; set; }

        public int? Order { get; set; }

        public FieldSortDirection? Direction { get; set; }

        public FieldSortDirection DefaultDirection { get; set; }
    }
}
