/*
 * Exposes one search result row whose field values can be read as a string list or map, reached by
 * field index or name, or converted through typed accessors for numbers, booleans, dates,
 * durations and binary buffers. Members are vtable slots in declaration order, so inserting or
 * reordering any member here misroutes every later call.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
	[ComImport, ComVisible(false), Guid("FBA4319E-6B2A-4cf3-8B0D-27BAE8C2D6F1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToMediaRecordingSearchResultItem
	{
		IMeldeToMediaRecordingSearchFieldCollection SearchFields { get; }
		IMeldeToStringList Values { get; }
		IMeldeToStringMap ValuesAsMap { get; }

		/// <summary>
		/// Each indexer is a get/set slot pair; the second one selects the field by its name
		/// instead of its position.
		/// </summary>
		string this[Int32 fieldIndex] { get; set;}

		string this[string fieldName] { get; set;}

		/// <summary>
		/// Every typed accessor comes as a ByIndex and ByName get/set group for one type, laid out
		/// type by type from Int32 through Boolean.
		/// </summary>
		Int32 GetInt32ValueByIndex(Int32 fieldIndex);
		void SetInt32ValueByIndex(Int32 fieldIndex, Int32 value);
		Int32 GetInt32ValueByName(string fieldName);
		void SetInt32ValueByName(string fieldName, Int32 value);
		UInt32 GetUInt32ValueByIndex(Int32 fieldIndex);
		void SetUInt32ValueByIndex(Int32 fieldIndex, UInt32 value);
		UInt32 GetUInt32ValueByName(string fieldName);
		void SetUInt32ValueByName(string fieldName, UInt32 value);
		Int64 GetInt64ValueByIndex(Int32 fieldIndex);
		void SetInt64ValueByIndex(Int32 fieldIndex, Int64 value);
		Int64 GetInt64ValueByName(string fieldName);
		void SetInt64ValueByName(string fieldName, Int64 value);
		UInt64 GetUInt64ValueByIndex(Int32 fieldIndex);
		void SetUInt64ValueByIndex(Int32 fieldIndex, UInt64 value);
		UInt64 GetUInt64ValueByName(string fieldName);
		void SetUInt64ValueByName(string fieldName, UInt64 value);
		Single GetFloatValueByIndex(Int32 fieldIndex);
		/// <summary>
		/// Float and double setters also take a format char, marshaled as one byte by the U1
		/// attribute, and a precision count; the getters take neither.
		/// </summary>
		void SetFloatValueByIndex(Int32 fieldIndex, Single value, [MarshalAs (UnmanagedType.U1)]char format, Int32 precision);
		Single GetFloatValueByName(string fieldName);
		void SetFloatValueByName(string fieldName, Single value, [MarshalAs (UnmanagedType.U1)]char format, Int32 precision);
		Double GetDoubleValueByIndex(Int32 fieldIndex);
		void SetDoubleValueByIndex(Int32 fieldIndex, Double value, [MarshalAs (UnmanagedType.U1)]char format, Int32 precision);
		Double GetDoubleValueByName(string fieldName);
		void SetDoubleValueByName(string fieldName, Double value, [MarshalAs (UnmanagedType.U1)]char format, Int32 precision);
		[return: MarshalAs (UnmanagedType.U1)]bool GetBooleanValueByIndex(Int32 fieldIndex);
		void SetBooleanValueByIndex(Int32 fieldIndex, [MarshalAs (UnmanagedType.U1)]bool value);
		[return: MarshalAs (UnmanagedType.U1)]bool GetBooleanValueByName(string fieldName);
		void SetBooleanValueByName(string fieldName, [MarshalAs (UnmanagedType.U1)]bool value);

		// Not all times have a defined timezone. When includesTimeZone is true, the specified dateTime is considered a local
		// time, so do not interpret the passed in value as UTC time.
		void GetDateTimeValueByIndex(Int32 fieldIndex, out CALENDAR_TIME dateTime, out Int32 timeZoneOffsetInMinutes, [MarshalAs (UnmanagedType.U1)]out bool includesTimeZone);
		void SetDateTimeValueByIndex(Int32 fieldIndex, CALENDAR_TIME dateTime, Int32 timeZoneOffsetInMinutes, Boolean includesTimeZone);
		void GetDateTimeValueByName(string fieldName, out CALENDAR_TIME dateTime, out Int32 timeZoneOffsetInMinutes, [MarshalAs (UnmanagedType.U1)]out bool includesTimeZone);
		void SetDateTimeValueByName(string fieldName, CALENDAR_TIME dateTime, Int32 timeZoneOffsetInMinutes, [MarshalAs (UnmanagedType.U1)]bool includesTimeZone);
		/// <summary>
		/// These return only a CALENDAR_TIME, with no offset or time zone flag, unlike the DateTime
		/// get and set calls above.
		/// </summary>
		CALENDAR_TIME GetUtcDateTimeValueByIndex(Int32 fieldIndex);
		CALENDAR_TIME GetUtcDateTimeValueByName(string fieldName);


		REFERENCE_TIME GetDurationValueByIndex(Int32 fieldIndex);
		void SetDurationValueByIndex(Int32 fieldIndex, REFERENCE_TIME duration);
		REFERENCE_TIME GetDurationValueByName(string fieldName);
		void SetDurationValueByName(string fieldName, REFERENCE_TIME duration);

		/// <summary>
		/// Binary data comes back as a raw pointer plus a length through out parameters, so the
		/// caller copies it out, for example with Marshal.Copy into a byte array of valueLength
		/// elements.
		/// </summary>
		void GetBase64BinaryValueByIndex(Int32 fieldIndex, out nint value, out int valueLength);
		void SetBase64BinaryValueByIndex(Int32 fieldIndex, nint value, Int32 valueLength);
		void GetBase64BinaryValueByName(string fieldName, out nint value, out int valueLength);
		void SetBase64BinaryValueByName(string fieldName, nint value, Int32 valueLength);

		/// <summary>
		/// BinHex calls take the same pointer and length arguments as the Base64 calls, in the same
		/// get/set, by index and by name order.
		/// </summary>
		void GetBinHexBinaryValueByIndex(Int32 fieldIndex, out nint value, out int valueLength);
		void SetBinHexBinaryValueByIndex(Int32 fieldIndex, nint value, Int32 valueLength);
		void GetBinHexBinaryValueByName(string fieldName, out nint value, out int valueLength);
		void SetBinHexBinaryValueByName(string fieldName, nint value, Int32 valueLength);
	}
}
