/*
 * Declares file-naming constants and P/Invoke entry points into WelreRexMedia.dll for building
 * media formats, delivery methods, stream-source requests, recordings and recording searches. Most
 * imports report an LNRESULT status and hand back the created object through an out parameter that
 * COM interop wraps as the named managed interface. Several imports take objects made by others:
 * formats and a delivery method go into live stream parameters, single device or file requests go,
 * in lists, into the plural requests, and a search field collection goes into a result item
 * collection. The file-extension import is the only one with a managed wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo.Interop
{
	/// <summary>
	/// Declares no members, so it is used only as a type.
	/// </summary>
	public class WelreRexHomePLug
	{
	}

	/// <summary>
	/// Every member is const or static and is reached through the type name. Each file-name format
	/// string pairs with the search pattern of the same kind. For example, NewFileFormatString
	/// formatted with "1000" and "mp4" gives "LMN S1000 E.mp4", which NewFileSearchPattern matches.
	/// CameraDirectorySearchPattern matches a name such as "Front (1)" but not "Front".
	/// </summary>
	public class WelreRexMedia
	{
        /// <summary>
        /// Search pattern used to find camera directories using the Directory.GetDirectories method
        /// Filters for names with a bracket in them, so that all other directories are ignored
        /// </summary>
        public const string CameraDirectorySearchPattern = @"* (*)";

        /// <summary>
        /// Prefix string for legacy video file names that look like: LMR S{...} D{...} A{...} F{...} E.{fileExtension}
        /// </summary>
        public const string FilePrefix = @"LMR";

        /// <summary>
        /// Search pattern used to find files with with the Directory.GetFiles method
        /// </summary>
        public const string FileSearchPattern = @"LMR S* E.*";

        /// <summary>
        /// Format string used to create legacy video file names with five parameters,
        /// the last of which is the file extension
        /// </summary>
        public const string FileFormatString = @"LMR S{0} D{1} A{2} F{3} E.{4}";

        /// <summary>
        /// Prefix string for file names that look like: LMN S{startTime} E.{fileExtension}
        /// used for file names without thumbnails
        /// </summary>
        public const string NewFilePrefix = @"LMN";

        /// <summary>
        /// Search pattern used to find files without thumbnails with the Directory.GetFiles method
        /// </summary>
        public const string NewFileSearchPattern = @"LMN S* E.*";

        /// <summary>
        /// Format string used to create new files without thumbnails with the following parameters:
        ///     startTime (as numeric string)
        ///     fileExtension
        /// </summary>
        public const string NewFileFormatString = @"LMN S{0} E.{1}";

        /// <summary>
        /// Prefix string for thumbnail file names that look like: LMT S{startTime} E.{fileExtension}
        /// </summary>
        public const string ThumbnailPrefix = @"LMT";

        /// <summary>
        /// Search pattern used to find thumbnail files with the Directory.GetFiles method
        /// </summary>
        public const string ThumbnailSearchPattern = @"LMT S* E.*";

        /// <summary>
        /// Format string used to create new thumbnail files with the following parameters:
        ///     startTime (as numeric string)
        ///     fileExtension
        /// </summary>
        public const string ThumbnailFormatString = @"LMT S{0} E.{1}";

        /// <summary>
        /// Prefix string for full frame file names that look like: LMF S{startTime} E.{fileExtension}
        /// </summary>
        public const string FullFramePrefix = @"LMF";

        /// <summary>
        /// Search pattern used to find full frame files with the Directory.GetFiles method
        /// </summary>
        public const string FullFrameSearchPattern = @"LMF S* E.*";

        /// <summary>
        /// Format string used to create new full frame files with the following parameters:
        ///     startTime (as numeric string)
        ///     fileExtension
        /// </summary>
        public const string FullFrameFormatString = @"LMF S{0} E.{1}";

		#region Media Format and Delivery Method Functions
		/// <summary>
		/// Delivery methods keyed by string. UnmanagedType.Interface on the out parameter makes
		/// interop wrap the returned COM pointer as
		/// IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaDeliveryMethodMap")]
		public static extern LNRESULT CreateMeldeToMediaDeliveryMethodMap(
			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod deliveryMethods
		);

		/// <summary>
		/// Same objects as the map above, but in an indexed list. Lists of this element kind are
		/// what the request and stream-parameter functions accept.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaDeliveryMethodList")]
		public static extern LNRESULT CreateMeldeToMediaDeliveryMethodList(
			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToInterfaceList_IMeldeToMediaDeliveryMethod deliveryMethods
		);

		/// <summary>
		/// The id is marshaled as a null-terminated UTF-16 string because of LPWStr, so no CharSet
		/// setting on DllImport affects it.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaDeliveryMethod")]
		public static extern LNRESULT CreateMeldeToMediaDeliveryMethod(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string deliveryMethodId,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaDeliveryMethod deliveryMethod
		);

		/// <summary>
		/// The value comes back as a BSTR. The marshaler converts it to a managed string and frees
		/// the native BSTR, so callers receive only the string.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "ExtractDeliveryMethodDataItem")]
		public static extern LNRESULT ExtractDeliveryMethodDataItem(
			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToLiveMediaStreamParameters parameters,

			[MarshalAs(UnmanagedType.LPWStr), In()]
				string dataItemName,

			[MarshalAs(UnmanagedType.BStr), Out()]
				out string value
		);

		/// <summary>
		/// The string-keyed counterpart for media formats, mirroring the delivery-method map above.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatMap")]
		public static extern LNRESULT CreateMeldeToMediaFormatMap(
			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToStringToInterfaceMap_IMeldeToMediaFormat mediaFormats
		);

		/// <summary>
		/// List of media formats. A list of this type is the mediaFormats argument of
		/// CreateMeldeToLiveMediaStreamParameters.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatList")]
		public static extern LNRESULT CreateMeldeToMediaFormatList(
			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToInterfaceList_IMeldeToMediaFormat mediaFormats
		);

		/// <summary>
		/// The resolution is passed by ref, so the native side receives a pointer to a MeldeToSize
		/// rather than the struct itself. The data rate is described by a kind plus target, minimum
		/// and maximum values, all Int32.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatVideo")]
		public static extern LNRESULT CreateMeldeToMediaFormatVideo(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[In()]
				ref MeldeToSize currentVideoResolution,

			[In()]
			    Int32 keyFrameInterval,

			[In()]
				DataRateType dataRateType,

			[In()]
				Int32 dataRateTarget,

			[In()]
				Int32 dataRateMinimum,

			[In()]
				Int32 dataRateMaximum,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatVideo mediaFormat
		);

		/// <summary>
		/// This takes the same arguments as CreateMeldeToMediaFormatVideo, except that a MIME
		/// type replaces the format id.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatVideoByMimeType")]
		public static extern LNRESULT CreateMeldeToMediaFormatVideoByMimeType(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatMimeType,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[In()]
				ref MeldeToSize currentVideoResolution,

			[In()]
				int keyFrameInterval,

			[In()]
				DataRateType dataRateType,

			[In()]
				Int32 dataRateTarget,

			[In()]
				Int32 dataRateMinimum,

			[In()]
				Int32 dataRateMaximum,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatVideo mediaFormat
		);

		/// <summary>
		/// Adds raw SPS and PPS buffers as IntPtr plus byte lengths. The marshaler does not copy or
		/// pin them, so the memory must stay valid and unmoved for the duration of the call.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatVideoH264")]
		public static extern LNRESULT CreateMeldeToMediaFormatVideoH264(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[In()]
				ref MeldeToSize currentVideoResolution,

			[In()]
				Int32 keyFrameInterval,

			[In()]
				DataRateType dataRateType,

			[In()]
				Int32 dataRateTarget,

			[In()]
				Int32 dataRateMinimum,

			[In()]
				Int32 dataRateMaximum,

			[In()]
				IntPtr spsInfo,

			[In()]
				Int32 spsInfoLength,

			[In()]
				IntPtr ppsInfo,

			[In()]
				Int32 ppsInfoLength,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatVideo mediaFormat
		);

		/// <summary>
		/// Replaces the key-frame interval and the four data-rate arguments with a single
		/// jpegQuality value.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatVideoMJPEG")]
		public static extern LNRESULT CreateMeldeToMediaFormatVideoMJPEG(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[In()]
				ref MeldeToSize currentVideoResolution,

			[In()]
				Int32 jpegQuality,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatVideo mediaFormat
		);

		/// <summary>
		/// Audio takes sample and channel counts in place of a resolution and key-frame interval;
		/// the data-rate arguments match the video functions.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatAudio")]
		public static extern LNRESULT CreateMeldeToMediaFormatAudio(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,


			[In()]
				Int32 sampleCount,

			[In()]
				Int32 channelCount,

			[In()]
				DataRateType dataRateType,

			[In()]
				Int32 dataRateTarget,

			[In()]
				Int32 dataRateMinimum,

			[In()]
				Int32 dataRateMaximum,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatAudio mediaFormat
		);

		/// <summary>
		/// Same argument order as CreateMeldeToMediaFormatAudio except that the first string is a
		/// MIME type instead of a format id.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatAudioByMimeType")]
		public static extern LNRESULT CreateMeldeToMediaFormatAudioByMimeType(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatMimeType,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,


			[In()]
				Int32 sampleCount,

			[In()]
				Int32 channelCount,

			[In()]
				DataRateType dataRateType,

			[In()]
				Int32 dataRateTarget,

			[In()]
				Int32 dataRateMinimum,

			[In()]
				Int32 dataRateMaximum,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatAudio mediaFormat
		);

		/// <summary>
		/// Only a format id and a sample spacing are given, and the result is typed as
		/// IMeldeToMediaFormatMetaData.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatMetaData")]
		public static extern LNRESULT CreateMeldeToMediaFormatMetaData(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatMetaData mediaFormat
		);

		/// <summary>
		/// Takes nothing but the id and returns the base IMeldeToMediaFormat interface.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatIdOnly")]
		public static extern LNRESULT CreateMeldeToMediaFormatIdOnly(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormat mediaFormat
		);

		/// <summary>
		/// Like the id-only form but keyed by MIME type and with a sample spacing; it also returns
		/// the base interface.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatMimeTypeBasic")]
		public static extern LNRESULT CreateMeldeToMediaFormatMimeTypeBasic(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatMimeType,

			[In()]
				REFERENCE_TIME	timeBetweenSamples,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormat mediaFormat
		);

		/// <summary>
		/// Unlike the other format functions, this one takes both an id and a MIME type. The
		/// resolution goes by ref and the quality by value.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaFormatImage")]
		public static extern LNRESULT CreateMeldeToMediaFormatImage(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatId,

			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaFormatMimeType,

			[In()]
				ref MeldeToSize imageResolution,

			[In()]
				Int32 quality,

			[MarshalAs(UnmanagedType.Interface), Out()]
				out IMeldeToMediaFormatImage mediaFormat
		);


		/// <summary>
		/// Joins a stream id, a list from CreateMeldeToMediaFormatList and a delivery method from
		/// CreateMeldeToMediaDeliveryMethod into one parameters object. That object is what
		/// ExtractDeliveryMethodDataItem later reads.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToLiveMediaStreamParameters")]
		public static extern LNRESULT CreateMeldeToLiveMediaStreamParameters(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string streamId,

			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToInterfaceList_IMeldeToMediaFormat mediaFormats,

			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToMediaDeliveryMethod deliveryMethod,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToLiveMediaStreamParameters interfacePointer
		);

		/// <summary>
		/// Takes a stream function, an interval and a list of per-device requests, each built by
		/// CreateMeldeToDeviceMediaStreamSourceRequest. The result reaches the caller through the
		/// out parameter.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToDeviceMediaStreamSourcesRequest")]
		public static extern LNRESULT CreateMeldeToDeviceMediaStreamSourcesRequest(
			[In()]
				MediaStreamFunction streamFunction,

			[In()]
				Int32 intervalSeconds,

			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToInterfaceList_IMeldeToDeviceMediaStreamSourceRequest devices,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToDeviceMediaStreamSourcesRequest interfacePointer
		);

		/// <summary>
		/// The per-device element for the list above. It carries its own interval next to the
		/// device id.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToDeviceMediaStreamSourceRequest")]
		public static extern LNRESULT CreateMeldeToDeviceMediaStreamSourceRequest(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string deviceUniqueId,

			[In()]
				Int32 intervalSeconds,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToDeviceMediaStreamSourceRequest interfacePointer
		);

		/// <summary>
		/// This hands the new request back through an out result parameter.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToFileMediaStreamSourcesRequest")]
		public static extern LNRESULT CreateMeldeToFileMediaStreamSourcesRequest(
			[In()]
				MediaStreamFunction streamFunction,

			[In()]
				Int32 intervalSeconds,


			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToInterfaceList_IMeldeToFileMediaStreamSourceRequest files,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToFileMediaStreamSourcesRequest interfacePointer
		);

		/// <summary>
		/// The per-file element takes only a media id. Stream function and interval are supplied
		/// once, on the plural file request.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToFileMediaStreamSourceRequest")]
		public static extern LNRESULT CreateMeldeToFileMediaStreamSourceRequest(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string mediaId,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToFileMediaStreamSourceRequest interfacePointer
		);

		/// <summary>
		/// Builds the plural device request straight from one IMeldeToDevice object, with no stream
		/// function, interval or list argument.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToDeviceMediaStreamSourcesSingleDeviceRequest")]
		public static extern LNRESULT CreateMeldeToDeviceMediaStreamSourcesSingleDeviceRequest(
			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToDevice device,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToDeviceMediaStreamSourcesRequest interfacePointer
			);
		
		/// <summary>
		/// Here MeldeToSize and MeldeToRectangle are passed by value, so copies of the structs go
		/// onto the call, unlike the by-ref resolution in the format functions.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToLiveImageParameters")]
		public static extern LNRESULT CreateMeldeToLiveImageParameters(
			[In()]
				MeldeToSize resolution,

			[In()]
				Int32 quality,

            [MarshalAs(UnmanagedType.LPWStr), In()]
                string mimeType,

            [In()]
                MeldeToRectangle ptzPosition,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToLiveImageParameters interfacePointer
			);

		#endregion // Media Format and Delivery Method Functions

		/// <summary>
		/// Each bool carries UnmanagedType.U1 and so is sent as one byte. Without it, P/Invoke
		/// would send a four-byte Win32 BOOL, shifting every argument that follows. Durations are
		/// REFERENCE_TIME values named in 100 ns units, and the file size is a 64-bit long.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecording")]
		public static extern LNRESULT CreateMeldeToMediaRecording(
			[In()]
				CALENDAR_TIME startTime,
			
			[In()]
				Int32 timeZoneOffsetInMinutes,

			[In()]
				REFERENCE_TIME durationIn100ns, 

			[In()]
				REFERENCE_TIME amountOfMotionIn100ns, 

			[In()]
				long fileSizeInBytes,

			[MarshalAs(UnmanagedType.U1), In()]
				 bool isProtected,

			[MarshalAs(UnmanagedType.U1), In()]
				bool hasThumbnail,

			[MarshalAs(UnmanagedType.U1), In()]
				bool triggeredEmailAlert,

			[MarshalAs(UnmanagedType.U1), In()]
				bool isUploadedOnline,

			[MarshalAs(UnmanagedType.U1), In()]
				bool isStartTimeTrusted,

			[MarshalAs(UnmanagedType.U1), In()]
				bool pendingDownload,
			
			[In()]
				MediaRecordingType mediaRecordingType,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecording mediaRecording
			);

		/// <summary>
		/// A single uint flags value takes the place of the six bools and the recording type, and
		/// there is no time-zone offset. The bit layout of flags is decided on the native side.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingFromPersistence")]
		public static extern LNRESULT CreateMeldeToMediaRecordingFromPersistence(
			[In()]
				CALENDAR_TIME startTime,

			[In()]
				REFERENCE_TIME durationIn100ns,

			[In()]
				REFERENCE_TIME amountOfMotionIn100ns,

			[In()]
				long fileSizeInBytes,
			
			[In()]
				uint flags,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecording mediaRecording
			);

		/// <summary>
		/// Identical to CreateMeldeToMediaRecordingFromPersistence except for the
		/// timeZoneOffsetInMinutes argument after startTime.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingFromPersistenceWithTimeZone")]
		public static extern LNRESULT CreateMeldeToMediaRecordingFromPersistenceWithTimeZone(
			[In()]
				CALENDAR_TIME startTime,

			[In()]
				Int32 timeZoneOffsetInMinutes,

			[In()]
				REFERENCE_TIME durationIn100ns,

			[In()]
				REFERENCE_TIME amountOfMotionIn100ns,

			[In()]
				long fileSizeInBytes,
			
			[In()]
				uint flags,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecording mediaRecording
			);

		/// <summary>
		/// Takes only start time, offset and duration, with no motion, size, flags or recording
		/// type.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingForSearchReference")]
		public static extern LNRESULT CreateMeldeToMediaRecordingForSearchReference(
			[In()]
				CALENDAR_TIME startTime,

			[In()]
				Int32 timeZoneOffsetInMinutes,

			[In()]
				REFERENCE_TIME durationIn100ns,
			
			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecording mediaRecording
			);

		/// <summary>
		/// Takes start time, offset and recording type, without any durations or size.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingForExtension")]
		public static extern LNRESULT CreateMeldeToMediaRecordingForExtension(
			[In()]
				CALENDAR_TIME startTime,
			
			[In()]
				Int32 timeZoneOffsetInMinutes,

			[In()]
				MediaRecordingType mediaRecordingType,
			
			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecording mediaRecording
		);
			
		/// <summary>
		/// Declared as returning IntPtr rather than string, so the marshaler does not try to free
		/// the returned buffer as it would for a string return. Callers should go through
		/// GetMediaRecordingFileExtension.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "GetMediaRecordingFileExtensionW")]
		public static extern IntPtr GetMediaRecordingFileExtensionW(
			[In()]
				MediaRecordingType mediaRecordingType
		);

		/// <summary>
		/// Managed wrapper for GetMediaRecordingFileExtensionW that turns the returned pointer into
		/// a string.
		/// </summary>
		public static string GetMediaRecordingFileExtension(MediaRecordingType mediaRecordingType)
		{
            // PtrToStringUni copies UTF-16 characters up to the terminating null into a new
            // string. If the native call returns IntPtr.Zero, the result is null.
            return (Marshal.PtrToStringUni(GetMediaRecordingFileExtensionW(mediaRecordingType)));
		}

		/// <summary>
		/// Takes no inputs and only hands back a new result set.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingSearchResultSet")]
		public static extern LNRESULT CreateMeldeToMediaRecordingSearchResultSet(
			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecordingSearchResultSet resultSet
		);

		/// <summary>
		/// This maps a search field type to its XML type name.
		/// ConvertMeldeToMediaRecordingSearchXmlTypeToFieldType maps in the other direction.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "ConvertMeldeToMediaRecordingSearchFieldTypeToXmlType")]
		public static extern LNRESULT ConvertMeldeToMediaRecordingSearchFieldTypeToXmlType(
			[In()]
				MediaRecordingSearchFieldType fieldType,

			[MarshalAs(UnmanagedType.BStr), Out()] 
				out string xmlType
		);
			
		/// <summary>
		/// The XML type name goes in as LPWStr, and the enum comes back as a plain out value of its
		/// underlying integer type.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "ConvertMeldeToMediaRecordingSearchXmlTypeToFieldType")]
		public static extern LNRESULT ConvertMeldeToMediaRecordingSearchXmlTypeToFieldType(
			[MarshalAs(UnmanagedType.LPWStr), In()]
				string xmlType,

			[Out()] 
				out MediaRecordingSearchFieldType fieldType
		);
		
		/// <summary>
		/// Creates one search field object of the given MediaRecordingSearchFieldType.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingSearchField")]
		public static extern LNRESULT CreateMeldeToMediaRecordingSearchField(
			[In()]
				MediaRecordingSearchFieldType fieldType,
			
			[MarshalAs(UnmanagedType.Interface), Out()] 
			out IMeldeToMediaRecordingSearchField field
		);

		/// <summary>
		/// The collection type created here is the one
		/// CreateMeldeToMediaRecordingSearchResultItemCollection needs as its input.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingSearchFieldCollection")]
		public static extern LNRESULT CreateMeldeToMediaRecordingSearchFieldCollection(
			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecordingSearchFieldCollection searchFields
		);

		/// <summary>
		/// Requires a field collection, for example one from
		/// CreateMeldeToMediaRecordingSearchFieldCollection, before the result item collection can
		/// be made.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingSearchResultItemCollection")]
		public static extern LNRESULT CreateMeldeToMediaRecordingSearchResultItemCollection(
			[MarshalAs(UnmanagedType.Interface), In()]
				IMeldeToMediaRecordingSearchFieldCollection resultFields,

			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecordingSearchResultItemCollection resultItems
		);
		
		/// <summary>
		/// Takes no inputs and returns a new sortable results object through the out parameter.
		/// </summary>
		[DllImport("WelreRexMedia.dll", EntryPoint = "CreateMeldeToMediaRecordingSearchSortableResults")]
		public static extern LNRESULT CreateMeldeToMediaRecordingSearchSortableResults(
			[MarshalAs(UnmanagedType.Interface), Out()] 
				out IMeldeToMediaRecordingSearchSortableResults sortableResults
		);


    }
}
