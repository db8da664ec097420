using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for collection of search results (in form of one or more
    /// camera/mediadescriptor pairs) that can be operated on and harvested into
    /// collections of results items.
    /// 
    /// Used primarily to define types of results from searches and for transferring
    /// entire collections (camera/mediadescriptor pairs AND their associations) from
    /// one service to another.  Provides sorting and extraction of result set
    /// and search fieldsets as well.
    /// 
    /// As currently implemented, not really intended to be edited.  Setting may yield
    /// undefined behavior.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("33B344BF-39DB-4335-8AC4-2FD5496A98AB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchSortableResults
    {

        /// <summary>
        /// Count of matching results.
        /// </summary>
        int Count
        {
            // Valid GetItem indexes run from zero to Count minus one.
            get;
        }

        /// <summary>
        /// Get a match at 'index'.
        /// </summary>
        /// <param name="index">Zero-based index of desired search result.</param>
        /// <param name="camera">Resulting camera, if search exception not thrown.</param>
        /// <param name="mediaRecording">Resulting mediarecording if search successful.</param>
        void GetItem(
            int index,
            out IMeldeToCamera camera,
            out IMeldeToMediaRecording mediaRecording);

        /// <summary>
        /// Add a new matching item.
        /// </summary>
        /// <param name="camera">Matching camera to add.</param>
        /// <param name="mediaRecording">Matching mediarecording to add.</param>
        /// <returns>Index of newly added result pair.</returns>
        int AddNew(
            IMeldeToCamera camera,
            IMeldeToMediaRecording mediaRecording);

        /// <summary>
        /// Sort the search results.
        /// </summary>
        /// <param name="sortCriteria">Interface of MeldeToMediaRecordingSearchFieldCollection.</param>
        void Sort(
            IMeldeToMediaRecordingSearchFieldCollection sortCriteria);

        /// <summary>
        /// Extracts Search Results Item based on parameters. This is the bread and therefore
        /// most frequently used method for me.  And I get the data in a way I want it out,
        /// which sometimes means multiple searches/harvests needed against same set, for
        /// formatting 1st 100 differently.
        /// 
        /// Result fields of camera and mediadescriptor are specified by the search fields
        /// param and and rows by the results set.
        /// </summary>
        /// <param name="searchableCameras">All cameras; used to fulfill Search Req</param>
        /// <param name="resultSetRequest"> Specifies resutls subset requirements</param>
        /// <param name="searchFieldsRequest">Specifies output fields requests.  This object
        /// is the only mechanism to get data for particular fields in the output</param>
        /// <param name="criteriaFieldsRequest">Specifies matching occurred, returned items
        /// will have same match count as input</param>
        /// <param name="resultSetResponse">IN CASE THE REQUEST COULD NOT BE FULFILLED,
        /// this parameter contains one which indicates what result set was actually used
        /// to generate the results</param>
        /// <param name="searchFieldsResponse">OUT CASE THE REQUEST COULD NOT BE FULFILLED,
        /// this parameter contains one which indicates what search fields were actually used
        /// to generate the results</param>
        /// <returns></returns>
        IMeldeToMediaRecordingSearchResultItemCollection ExtractResultItems(
            IMeldeToStringToInterfaceMap_IMeldeToCamera searchableCameras,
            IMeldeToMediaRecordingSearchResultSet resultSetRequest,
            IMeldeToMediaRecordingSearchFieldCollection searchFieldsRequest,
            IMeldeToMediaRecordingSearchFieldCollection criteriaFieldsRequest,
            out IMeldeToMediaRecordingSearchResultSet resultSetResponse,
            out IMeldeToMediaRecordingSearchFieldCollection searchFieldsResponse);
    }
}
