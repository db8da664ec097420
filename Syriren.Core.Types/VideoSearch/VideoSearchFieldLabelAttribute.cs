using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// The label a search client shows for a FieldName member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VideoSearchFieldLabelAttribute : Attribute
    {
        public VideoSearchFieldLabelAttribute(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }
}
