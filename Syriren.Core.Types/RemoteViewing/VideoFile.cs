namespace Syriren.Core.Types.RemoteViewing
{
    /// <summary>
    /// A video kept in the site's online storage, known by its video id.
    /// </summary>
    public class VideoFile
    {
        public string Id { get; set; }
    }
}
