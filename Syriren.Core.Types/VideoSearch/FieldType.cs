/*
 * Names the value kinds a video search field can hold. Attributes on each member link the kind to
 * the field class built for it and to the XML type name written for it. For most kinds they also
 * give the TypeConverter that turns text into a value.
 */
using System;
using System.ComponentModel;



namespace Syriren.Core.Types.VideoSearch
{
    public enum FieldType
	{
		/// <summary>
		/// FieldNameOnly has no TypeConverter and uses the base VideoSearchField class, so it is
		/// written as nameOnly.
		/// </summary>
		[VideoSearchFieldClass(typeof(VideoSearchField))]
		[XmlTypeForFieldType("nameOnly")]
		FieldNameOnly	= 0,	
		/// <summary>
		/// Every XmlTypeForFieldType name except nameOnly and list-multi matches an XML Schema
		/// built-in type name.
		/// </summary>
		[TypeConverter(typeof(StringConverter))]
		[XmlTypeForFieldType("string")]
		[VideoSearchFieldClass(typeof(VideoSearchDataField))]
		StringType		= 1,
		/// <summary>
		/// Range kinds use VideoSearchDataRangeField over a nullable type, so either bound can hold
		/// no value.
		/// </summary>
		[TypeConverter(typeof(VideoSearchDateTimeConverter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<DateTime?>))]
		[XmlTypeForFieldType("dateTime")]
		DateTimeType	= 2,
		[TypeConverter(typeof(VideoSearchDurationConverter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<TimeSpan?>))]
		[XmlTypeForFieldType("duration")]
		DurationType	= 3,
		[TypeConverter(typeof(Int32Converter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<Int32?>))]
		[XmlTypeForFieldType("int")]
		IntType			= 4,
		[TypeConverter(typeof(UInt32Converter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<UInt32?>))]
		[XmlTypeForFieldType("unsignedInt")]
		UIntType		= 5,
		[TypeConverter(typeof(Int64Converter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<Int64?>))]
		[XmlTypeForFieldType("long")]
		LongType		= 6,
		[TypeConverter(typeof(UInt64Converter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<UInt64?>))]
		[XmlTypeForFieldType("unsignedLong")]
		ULongType		= 7,
		[TypeConverter(typeof(SingleConverter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<Single?>))]
		[XmlTypeForFieldType("float")]
		FloatType		= 8,
		[TypeConverter(typeof(DoubleConverter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataRangeField<Double?>))]
		[XmlTypeForFieldType("double")]
		DoubleType		= 9,
		/// <summary>
		/// Boolean and base64 kinds use VideoSearchDataField, like StringType, rather than a range
		/// field.
		/// </summary>
		[TypeConverter(typeof(VideoSearchBoolConverter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataField))]
		[XmlTypeForFieldType("boolean")]
		BooleanType		= 10,
		[TypeConverter(typeof(VideoSearchBase64Converter))]
		[VideoSearchFieldClass(typeof(VideoSearchDataField))]
		[XmlTypeForFieldType("base64Binary")]
		Base64BinaryType = 11,
		/// <summary>
		/// ListMultiType has no TypeConverter, and the Camera member of FieldName is the one field
		/// that uses it.
		/// </summary>
		[VideoSearchFieldClass(typeof(VideoSearchDataField))]
		[XmlTypeForFieldType("list-multi")]
		ListMultiType		= 12
   }
}
