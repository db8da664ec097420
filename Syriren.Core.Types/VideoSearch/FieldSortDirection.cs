namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// ASC is 0, so a default-initialised direction sorts ascending.
    /// </summary>
    public enum FieldSortDirection
	{
		ASC		= 0,
		DESC	= 1,
		/// <summary>
		/// Other names callers use for the two directions.
		/// </summary>
		Ascending	= ASC,
		Descending	= DESC,
		eSortForward	= ASC,
		eSortReverse	= DESC,
	}
}
