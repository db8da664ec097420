/*
 * Lists the fields a video search can use. Each field is tagged with the FieldType that decides
 * how its value is handled and with the label shown for it.
 */
using Syriren.Core.Attributes;



namespace Syriren.Core.Types.VideoSearch
{
    public enum FieldName
	{
		/// <summary>
		/// Camera is searched as a multi-select list of MAC addresses rather than as free text.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.ListMultiType)]
		[VideoSearchFieldLabel("Mac Address")]
		Camera						= 0,
		/// <summary>
		/// CameraName is matched as free text, while Camera above selects from a list of MAC
		/// addresses.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.StringType)]
		[VideoSearchFieldLabel("Camera Name")]
		CameraName					= 1,
		[VideoSearchFieldTypeEnum(FieldType.StringType)]
		[VideoSearchFieldLabel("Video Clip ID")]
		Id							= 2,
		[VideoSearchFieldTypeEnum(FieldType.DateTimeType)]
		[VideoSearchFieldLabel("Start Time")]
        StartTime					= 3,
		/// <summary>
		/// Duration and AmountOfMotion both use DurationType, so a motion amount is handled as a
		/// time span rather than a count.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.DurationType)]
		[VideoSearchFieldLabel("Duration")]
		Duration					= 4,
		[VideoSearchFieldTypeEnum(FieldType.DurationType)]
		[VideoSearchFieldLabel("Amount Of Motion")]
		AmountOfMotion				= 5,
		/// <summary>
		/// The ratio is a float, so it can hold fractional values unlike AmountOfMotion.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.FloatType)]
		[VideoSearchFieldLabel("Amount Of Motion Ratio")]
		AmountOfMotionRatio			= 6,
		/// <summary>
		/// LongType gives file sizes a 64-bit range, so sizes past Int32 limits still fit.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.LongType)]
		[VideoSearchFieldLabel("File Size")]
		FileSize					= 7,
		[VideoSearchFieldTypeEnum(FieldType.FloatType)]
		[VideoSearchFieldLabel("Bytes Per Second")]
		BytesPerSecond				= 8,
		[VideoSearchFieldTypeEnum(FieldType.BooleanType)]
		[VideoSearchFieldLabel("Protected")]
		Protected					= 9,
		[VideoSearchFieldTypeEnum(FieldType.BooleanType)]
		[VideoSearchFieldLabel("Triggered Alert")]
		TriggeredAlert				= 10,
		[VideoSearchFieldTypeEnum(FieldType.BooleanType)]
		[VideoSearchFieldLabel("Pending Download")]
		PendingDownload				= 11,
		[VideoSearchFieldTypeEnum(FieldType.StringType)]
		[VideoSearchFieldLabel("Title")]
		Title						= 12,
		/// <summary>
		/// The thumbnail is binary image data carried as base64 text.
		/// </summary>
		[VideoSearchFieldTypeEnum(FieldType.Base64BinaryType)]
		[VideoSearchFieldLabel("Thumbnail")]
		Thumbnail                   = 13
	}
}
