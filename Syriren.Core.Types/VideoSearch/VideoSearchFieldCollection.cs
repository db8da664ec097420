using System;
using System.Collections.Generic;

namespace Syriren.Core.Types.VideoSearch
{
    /// <summary>
    /// The fields of a search request or reply. The new fields are added to the collection and
    /// returned so their values can be set.
    /// </summary>
    public class VideoSearchFieldCollection<T> : List<T> where T : VideoSearchField
    {
        /// <summary>
        /// The field with this name, or null.
        /// </summary>
        public T this[FieldName fieldName]
        {
            get { return Find(field => VideoSearchEnumHelpers.GetFieldNameFromName(field.Name) == fieldName); }
        }

        public T AddNew()
        {
            return Add(typeof(T));
        }

        /// <summary>
        /// Adds a field of the class that holds the type with this XML name (a range field for
        /// dates, durations and numbers); a name that no type has, or whose class is not a T,
        /// gives a plain T.
        /// </summary>
        public T AddNew(string xmlType)
        {
            FieldType? fieldType = VideoSearchEnumHelpers.GetFieldTypeFromXmlType(xmlType);
            Type fieldClass = fieldType.HasValue ? VideoSearchEnumHelpers.GetFieldClass(fieldType.Value) : typeof(T);
            T field = Add(typeof(T).IsAssignableFrom(fieldClass) ? fieldClass : typeof(T));
            VideoSearchDataField dataField = field as VideoSearchDataField;
            if (dataField != null && fieldType.HasValue)
            {
                dataField.Type = fieldType.Value;
            }
            return field;
        }

        /// <summary>
        /// Adds the field named fieldName with its type and label.
        /// </summary>
        public T AddNew(FieldName fieldName)
        {
            FieldType fieldType = VideoSearchEnumHelpers.GetFieldType(fieldName);
            T field = AddNew(VideoSearchEnumHelpers.GetXmlTypeForFieldType(fieldType));
            field.Name = fieldName.ToString();
            VideoSearchDataField dataField = field as VideoSearchDataField;
            if (dataField != null)
            {
                dataField.Label = VideoSearchEnumHelpers.GetLabel(fieldName);
            }
            return field;
        }

        public T AddNewNameOnlyField(FieldName fieldName)
        {
            T field = AddNew();
            field.Name = fieldName.ToString();
            return field;
        }

        private T Add(Type fieldClass)
        {
            T field = (T)Activator.CreateInstance(fieldClass);
            Add(field);
            return field;
        }
    }
}
