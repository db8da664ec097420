using System.Collections.Generic;

namespace Syriren.Core.Types
{
    /// <summary>
    /// A resolution a camera accepts, as display name and value, with the bit rates allowed at it
    /// (each a display name and value).
    /// </summary>
    public class AllowedResolution
    {
        private readonly List<KeyValuePair<string, string>> m_allowedBitRates = new List<KeyValuePair<string, string>>();

        public AllowedResolution(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public List<KeyValuePair<string, string>> AllowedBitRates
        {
            get { return m_allowedBitRates; }
        }
    }
}
