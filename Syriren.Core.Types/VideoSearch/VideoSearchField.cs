namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// A search field known by name only, as in the list of fields a search asks to get back.
    /// </summary>
    public class VideoSearchField
    {
        public string Name { get; set; }
    }
}
