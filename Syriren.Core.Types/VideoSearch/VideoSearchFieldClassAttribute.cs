using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// The search field class that holds fields of a FieldType member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VideoSearchFieldClassAttribute : Attribute
    {
        public VideoSearchFieldClassAttribute(Type fieldClass)
        {
            FieldClass = fieldClass;
        }

        public Type FieldClass { get; private set; }
    }
}
