/*
 * Tags a FieldName enum member with its FieldType, which VideoSearchEnumHelpers.GetFieldType reads
 * to give a field its type, XML type name and converter.
 */
using System;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// The FieldType of a FieldName member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VideoSearchFieldTypeEnumAttribute : Attribute
    {
        public VideoSearchFieldTypeEnumAttribute(FieldType fieldType)
        {
            FieldType = fieldType;
        }

        public FieldType FieldType { get; private set; }
    }
}
