using System;
using System.ComponentModel;
using Syriren.Core.Attributes;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// Reads the attributes of FieldName and FieldType: a field's type and label, a type's XML name,
    /// field class and converter.
    /// </summary>
    public static class VideoSearchEnumHelpers
    {
        public static string GetXmlTypeForFieldType(FieldType fieldType)
        {
            XmlTypeForFieldTypeAttribute attribute = EnumAttributeHelper.GetAttribute<XmlTypeForFieldTypeAttribute>(fieldType);
            return attribute == null ? null : attribute.XmlType;
        }

        /// <summary>
        /// Null when no FieldType has this XML name.
        /// </summary>
        public static FieldType? GetFieldTypeFromXmlType(string xmlType)
        {
            foreach (FieldType fieldType in Enum.GetValues(typeof(FieldType)))
            {
                if (GetXmlTypeForFieldType(fieldType) == xmlType)
                {
                    return fieldType;
                }
            }
            return null;
        }

        /// <summary>
        /// The FieldName with this name, ignoring case; null when there is none.
        /// </summary>
        public static FieldName? GetFieldNameFromName(string name)
        {
            FieldName fieldName;
            if (name != null && Enum.TryParse(name, true, out fieldName) && Enum.IsDefined(typeof(FieldName), fieldName))
            {
                return fieldName;
            }
            return null;
        }

        public static FieldType GetFieldType(FieldName fieldName)
        {
            return EnumAttributeHelper.GetAttribute<VideoSearchFieldTypeEnumAttribute>(fieldName).FieldType;
        }

        public static string GetLabel(FieldName fieldName)
        {
            VideoSearchFieldLabelAttribute attribute = EnumAttributeHelper.GetAttribute<VideoSearchFieldLabelAttribute>(fieldName);
            return attribute == null ? null : attribute.Label;
        }

        public static Type GetFieldClass(FieldType fieldType)
        {
            return EnumAttributeHelper.GetAttribute<VideoSearchFieldClassAttribute>(fieldType).FieldClass;
        }

        /// <summary>
        /// Null for the types without a converter (names only, lists).
        /// </summary>
        public static TypeConverter GetTypeConverter(FieldType fieldType)
        {
            TypeConverterAttribute attribute = EnumAttributeHelper.GetAttribute<TypeConverterAttribute>(fieldType);
            return attribute == null ? null : (TypeConverter)Activator.CreateInstance(Type.GetType(attribute.ConverterTypeName, true));
        }
    }
}
