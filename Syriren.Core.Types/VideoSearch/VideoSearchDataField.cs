using System.Collections.Generic;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// A search field with its type and values: as a criterion, the values a result must have; as
    /// a field description, the options a client may choose from (each a label and a value) and
    /// how it sorts.
    /// </summary>
    public class VideoSearchDataField : VideoSearchField
    {
        private readonly List<string> m_values = new List<string>();
        private readonly List<KeyValuePair<string, string>> m_options = new List<KeyValuePair<string, string>>();
        private readonly VideoSearchFieldSort m_sort = new VideoSearchFieldSort();

        public FieldType Type { get; set; }

        public string Label { get; set; }

        public bool Required { get; set; }

        public List<string> Values
        {
            get { return m_values; }
        }

        public List<KeyValuePair<string, string>> Options
        {
            get { return m_options; }
        }

        public VideoSearchFieldSort Sort
        {
            get { return m_sort; }
        }
    }
}
