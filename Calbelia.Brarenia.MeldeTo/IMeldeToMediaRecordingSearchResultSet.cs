using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{

    /// <summary>
    /// Allows restricting the search result set to the minimum required for implementing
    /// a UI, such as a search results grid.  Specify only non-default properties to
    /// affect result set size.
    /// </summary>
    [ComImport]
    [Guid("998E589F-1FC5-48fe-BA65-7D02D78E9160")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    public interface IMeldeToMediaRecordingSearchResultSet
    {
        /// <summary>
        /// Gets a value indicating whether or not the result set is enabled.
        /// </summary>
        bool IsEnabled
        {
            // U1 marshals the native one-byte bool. Without it the marshaller reads a four-byte
            // BOOL, and the upper bytes would decide the result.
            [return : MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// Specifies the identifier of the first entry in the desired result set.
        /// If empty (the default) the result set starts with first entry in the
        /// collection.  Per the doc comments to the <see cref="Index"/> property,
        /// if the specified entry does not exist, no error indication is likely to
        /// be forthcoming.
        /// </summary>
        string After
        {
            // An empty string leaves the result set starting at the first entry.
            get;
            set;
        }

        /// <summary>
        /// Specifies the identifier of the last entry in the desired result set.
        /// If empty (the default) the result set ends with last entry in the collection.
        /// Per the doc comments to the <see cref="Index"/> property, if the specified
        /// entry does not exist, no error indication is likely to be forthcoming.
        /// 
        /// Only one of the <see cref="First"/>, <see cref="FirstIndex"/> properties
        /// should used.  The first is an identifier; the second is a position in the set
        /// of matching results.
        /// </summary>
        string Before
        {
            // An empty string leaves the result set ending at the last entry.
            get;
            set;
        }

        /// <summary>
        /// The number of results to return regardless of the maximum specified.  Not
        /// all properties will have an effect on the result set size.
        /// 
        /// If fewer than the count of entrie are found, the actual count is likely to
        /// be less than that specified by this property.  No error indication is
        /// likely to be forthcoming.
        /// </summary>
        int Count
        {
            // When fewer entries match, the returned set is simply shorter than this count, and no
            // error is raised.
            get;
            set;
        }

        /// <summary>
        /// Specifies the identifier of the first entry in the desired result set.
        /// If empty (the default) the result set starts with first entry in the
        /// collection.
        /// 
        /// Only one of the <see cref="First"/>, <see cref="FirstIndex"/> properties
        /// should used.  The first is an identifier; the second is a position in the set
        /// of matching results.
        /// </summary>
        string First
        {
            // This takes an entry identifier, whereas FirstIndex takes a position. Set only one of
            // the two.
            get;
            set;
        }

        /// <summary>
        /// Specifies the position of the first entry in the desired results set.
        /// 
        /// Only one of the <see cref="First"/>, <see cref="FirstIndex"/> properties
        /// should used.  The first is an identifier; the second is a position in the set
        /// of matching results.
        /// 
        /// If this property makes sense it should be used only in conjunction with the 
        /// <see cref="First"/> or <see cref="Last"/> properties.
        /// </summary>
        int FirstIndex
        {
            // This is a position among the matching results, not an identifier.
            get;
            set;
        }

        /// <summary>
        /// A position, relative to the beginning, at which to start results in a results set.
        /// If not positive, the whole results set is returned (Subject to <see cref="Count"/>
        /// and <see cref="Max"/>)
        /// At the moment, this is defined to be the position from the beginning at which to 
        /// search.  It may be amended to relative from front or end, depending upon sign,
        /// where postive is from beginning and negative from end.
        /// 
        /// Frequently not implemented; currently not implemented by the File System
        /// Metdata Provider.
        /// </summary>
        int Index
        {
            // A value that is not positive returns the whole set, still limited by Count and Max.
            get;
            set;
        }

        /// <summary>
        /// Specifes the identifier of the last entry in a desired result set.
        /// 
        /// Only one of the <see cref="First"/>, <see cref="FirstIndex"/> properties
        /// should used.  The first is an identifier; the second is a position in the set
        /// of matching results.
        /// </summary>
        string Last
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum number of results to return regardless of the count and size
        /// requested.  Not all properties will have an effect on the result set size.
        /// </summary>
        int Max
        {
            // Max caps the size of the returned set whatever Count asks for.
            get;
            set;
        }

    }
}
