namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// The title and description shown for an accordion section.
    /// </summary>
    public class SectionData
    {
        public SectionData(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public string Title { get; set; }
        public string Description { get; set; }
    }
}
