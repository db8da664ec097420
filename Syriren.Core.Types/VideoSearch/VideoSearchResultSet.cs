namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// Paging of search results. A request sets Max (page size) and where the page starts: Index,
    /// or After or Before a video id (an empty Before asks for the last page). A reply sets Count
    /// (all matches), the ids of the First and Last video returned and FirstIndex.
    /// </summary>
    public class VideoSearchResultSet
    {
        public string After { get; set; }

        public string Before { get; set; }

        public int? Count { get; set; }

        public string First { get; set; }

        public int? FirstIndex { get; set; }

        public int? Index { get; set; }

        public string Last { get; set; }

        public int? Max { get; set; }

        /// <summary>
        /// True once any paging value is set.
        /// </summary>
        public bool Enabled
        {
            get { return After != null || Before != null || Count.HasValue || First != null || FirstIndex.HasValue || Index.HasValue || Last != null || Max.HasValue; }
        }
    }
}
