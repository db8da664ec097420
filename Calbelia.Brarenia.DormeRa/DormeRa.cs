/******************************************************************************
Contents:
    MeldeTo Client COM C# definitions
******************************************************************************/
using System; 
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices; 
using System.Security; 

namespace Calbelia.Brarenia.DormeRa {
    using IMeldeToSettings = Calbelia.Brarenia.MeldeTo.IMeldeToSettings;
	using IMeldeToStringList = Calbelia.Brarenia.MeldeTo.IMeldeToStringList;
	using IMeldeToStringMap = Calbelia.Brarenia.MeldeTo.IMeldeToStringMap;
	using IMeldeToServiceManager = Calbelia.Brarenia.MeldeTo.IMeldeToServiceManager;
    
    using OnlineConnectionStatus = Calbelia.Brarenia.MeldeTo.OnlineConnectionStatus;
    using OnlineStatus = Calbelia.Brarenia.MeldeTo.OnlineStatus;
    using OnlineStreamingStatus = Calbelia.Brarenia.MeldeTo.OnlineStreamingStatus;

    using IMeldeToLiveMediaStreamParameters = Calbelia.Brarenia.MeldeTo.IMeldeToLiveMediaStreamParameters;
    using IMeldeToLiveImageParameters = Calbelia.Brarenia.MeldeTo.IMeldeToLiveImageParameters;
    using IMeldeToCameraVideoSettings = Calbelia.Brarenia.MeldeTo.IMeldeToCameraVideoSettings;
    using IMeldeToCameraVideoMotionDetection = Calbelia.Brarenia.MeldeTo.IMeldeToCameraVideoMotionDetection;
    using IMeldeToCameraVideoFaceDetection = Calbelia.Brarenia.MeldeTo.IMeldeToCameraVideoFaceDetection;
    using IMeldeToCameraVideoPtz = Calbelia.Brarenia.MeldeTo.IMeldeToCameraVideoPtz;
    using IMeldeToCameraAudioSettings = Calbelia.Brarenia.MeldeTo.IMeldeToCameraAudioSettings;
    using IMeldeToCameraAudioSoundDetection = Calbelia.Brarenia.MeldeTo.IMeldeToCameraAudioSoundDetection;
    using IMeldeToCameraAlertSettings = Calbelia.Brarenia.MeldeTo.IMeldeToCameraAlertSettings;
    using IMeldeToCameraWasatchSettings = Calbelia.Brarenia.MeldeTo.IMeldeToCameraWasatchSettings;

    using ISample = Calbelia.Brarenia.MeldeTo.ISample;
	using IMeldeToDevice = Calbelia.Brarenia.MeldeTo.IMeldeToDevice;
	using IMeldeToInterfaceList_IMeldeToDevice = Calbelia.Brarenia.MeldeTo.IMeldeToInterfaceList_IMeldeToDevice;
	using IMeldeToInterfaceList_IMediaSource = Calbelia.Brarenia.MeldeTo.IMeldeToInterfaceList_IMediaSource;
	using IMeldeToStringToInterfaceMap_IMeldeToDevice = Calbelia.Brarenia.MeldeTo.IMeldeToStringToInterfaceMap_IMeldeToDevice;
	using IMeldeToStringToInterfaceMap_IMeldeToMediaFormat = Calbelia.Brarenia.MeldeTo.IMeldeToStringToInterfaceMap_IMeldeToMediaFormat;
	using IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod = Calbelia.Brarenia.MeldeTo.IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod;
	using MeldeToControlConnectionState = Calbelia.Brarenia.MeldeTo.MeldeToControlConnectionState;
	using MeldeToSecurityKeyMatchResult = Calbelia.Brarenia.MeldeTo.MeldeToSecurityKeyMatchResult;
	using IMeldeToNetworkInterfaceHomePlug = Calbelia.Brarenia.MeldeTo.IMeldeToNetworkInterfaceHomePlug;
	using IMeldeToMediaRecordingIndex = Calbelia.Brarenia.MeldeTo.IMeldeToMediaRecordingIndex;
	using LogLevel = Calbelia.Brarenia.MeldeTo.LogLevel;
	using TimeSource = Calbelia.Brarenia.MeldeTo.TimeSource;
	using LNRESULT = Calbelia.Brarenia.MeldeTo.LNRESULT;
	using CALENDAR_TIME = Calbelia.Brarenia.MeldeTo.CALENDAR_TIME;
	

	//=============================================================================
	public static class ServiceIds
	{
		/// <summary>
		/// Keep this identifier identical on both sides: any lookup by service id compares this
		/// exact string.
		/// </summary>
		public const string DORMERASECURITY_SERVICEID = "MeldeTo:Client:Service:Security";
	}


	/// <summary>
	/// The values cross COM as plain integers, so the numbers must match the native enumeration.
	/// </summary>
	public enum ChangeSecurityKeyMode
	{
		LocalAndRemote						= 0,
		LocalOnly							= 1,
		HpgpNetworkSecurityKey				= 2,
		/// <summary>
		/// This is an alias with the same value as LocalOnly (1), so the two names cannot be told
		/// apart at run time. A switch cannot list both as separate cases, because C# rejects
		/// duplicate case values.
		/// </summary>
		ChangeEncryptionPassword			= LocalOnly
	}

	/// <summary>
	/// Numbering starts at 1, so default(DeviceLostReason), which is 0, has no name here.
	/// </summary>
	public enum DeviceLostReason
	{
		RemoveDeviceByUser					= 1,
		BootDeviceByUPnP					= 2
	}

	/// <summary>
	/// Members without an explicit value count up from Background. This gives Background = 1,
	/// Restart = 2, Force = 3 and DeviceIdAndNetworkAddress = 4.
	/// </summary>
	public enum DeviceSearchType
	{
		Background							= 1,
		/// <summary>
		/// Inserting a member anywhere before DeviceIdAndNetworkAddress would shift every later
		/// number and change what the native side receives.
		/// </summary>
		Restart,
		Force,
		DeviceIdAndNetworkAddress,

		/// <summary>
		/// The aliases below reuse the four base values. For example, SearchByAddress and Ids both
		/// send 4. Enum.ToString on a shared value may return any of its names. Default here means
		/// Background (1), which differs from default(DeviceSearchType), which is 0.
		/// </summary>
		Default								= Background,
		BackgroundSearch					= Background,
		NewCamerasSearch					= Background,
		RestartSearch						= Restart,
		ExistingCamerasCheck				= Force,
		SearchByAddress						= DeviceIdAndNetworkAddress,
		Ids									= DeviceIdAndNetworkAddress
	}


	/// <summary>
	/// Describes a client object that lives on the native side. Because it uses
	/// InterfaceIsIUnknown, each method and each property accessor takes one vtable slot in the
	/// order declared here, so the native definition sets the order. Reordering, inserting or
	/// removing members would make calls land on the wrong native function. ComVisible(false) keeps
	/// this managed definition from being exported to COM by this assembly.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("3AA07E6B-E0B0-43d3-963E-2DCC7DCD202C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRa
	{
		/// <summary>
		/// This call has no PreserveSig, so a failing native result is turned into a managed
		/// exception by the runtime rather than returned. The same holds for every void member of
		/// these interfaces.
		/// </summary>
		void										Load(
														/*in*/ IMeldeToSettings				configurationSettings, 
														/*in*/ IMeldeToSettings				userSettings 
													);
		void										Unload(
													);
		/// <summary>
		/// Each property uses one get slot, and one set slot when it has a setter, in the vtable
		/// order described above.
		/// </summary>
		IMeldeToSettings							ConfigurationSettings{ get; }
		IMeldeToSettings							UserSettings { get; }
		string										InstanceUniqueId { get; }

		IMeldeToServiceManager						ServiceManager { get; }
		/// <summary>
		/// This returns the device manager defined below, which stores devices and nested managers
		/// under string ids.
		/// </summary>
		IDormeRaDeviceManager					DeviceManager{ get; }

		void										LogMessage( 
														/*in */ string category,
														/*in */ LogLevel logLevel, 
														/*in */ string message
													);

        /// <summary>
        /// Strings on these COM interfaces marshal as BSTR by default. The marshaller converts each
        /// returned BSTR into a managed string and frees the native copy.
        /// </summary>
        string										CurrentUICulture { get; set; }
        IMeldeToStringList							AvailableUICultures { get; }
        string										CurrentFormatCulture { get; set; }
        IMeldeToStringList							AvailableFormatCultures { get; }
        IMeldeToStringMap							Properties { get; }
        
        TimeSource                                  DeviceTimeSource { get; set; }
	}

	/// <summary>
	/// Keeps devices under string ids and can also hold other managers of the same interface under
	/// their own ids, so managers can form a tree. It also starts and stops device searches.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("10572FE2-5B0A-4afc-AFD3-8C43A85F37D9")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaDeviceManager
	{
		void 										AddDevice(
														/* in */ string				deviceId,
														/* in */ IMeldeToDevice		device
													);

        IMeldeToDevice                              FindDevice(
														/* in */ string				deviceId
                                                    );
		IMeldeToInterfaceList_IMeldeToDevice		Devices{ get; }

		void										RemoveDevice(
														/* in */ string				deviceId
													);

        /// <summary>
        /// A search type passed here travels as its integer value. For example,
        /// ExistingCamerasCheck reaches the native side as Force (3).
        /// </summary>
        void										StartDeviceSearch(
														/*in*/ DeviceSearchType searchType, 
														/*in*/ IMeldeToStringList discoveryIds 
													);

        void										StopDeviceSearch(
														/*in*/ DeviceSearchType searchType, 
														/*in*/ IMeldeToStringList discoveryIds 
													);

        /// <summary>
        /// A nested manager is added under its own id, separate from device ids. The nested
        /// managers are listed through DeviceManagers, using the list interface at the end of this
        /// file.
        /// </summary>
        void										AddDeviceManager(
														/*in*/ string				deviceManagerId,
														/*in*/ IDormeRaDeviceManager clientDeviceManager
													);

        IDormeRaDeviceManager					FindDeviceManager(
														/* in */ string				deviceManagerId
                                                    );
		IMeldeToInterfaceList_IDormeRaDeviceManager	DeviceManagers{ get; }

		void										RemoveDeviceManager(
														/* in */ string				deviceManagerId
													);
	}
	
	/// <summary>
	/// Four notifications, none of which carry arguments. The handler learns only which lifecycle
	/// step was reported.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("B04ECA7E-F9EF-4f7c-982A-2460AA530C25")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaEventHandler
	{
		void ClientLoading(
					);

		void ClientLoaded(
					);

		void ClientUnloading(
					);

		void ClientUnloaded(
					);
	}

	/// <summary>
	/// Connects to a recorder core, identified by a discovery id and a network address, and exposes
	/// its devices as a map keyed by string.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("A8335B3F-D2CD-406d-A2C0-6F6D794AE24E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaNvrCore
	{
		string										DiscoveryId
													{ 
													    get; 
													}

		string										NetworkAddress
													{ 
													    get; 
													}

		IMeldeToStringToInterfaceMap_IMeldeToDevice	Devices
													{
														get;
													}

		/// <summary>
		/// A property typed object marshals as a VARIANT by default, so the native value reaches
		/// managed code wrapped in whatever type the VARIANT holds.
		/// </summary>
		object										ClientControlConnection
													{
														get;
													}

		/// <summary>
		/// Reads ten values in one native call. The two bools are marked U1 because COM's default
		/// bool is a 2-byte VARIANT_BOOL, while the native side writes a 1-byte value. Without the
		/// attribute the marshaller would read the wrong size.
		/// </summary>
		void										GetOnlineConfiguration(
															[MarshalAs(UnmanagedType.U1)] out bool isConfigured, 
															[MarshalAs(UnmanagedType.U1)] out bool isOnlineEnabled, 
															out string serviceConfigUrl, 
															out OnlineConnectionStatus onlineConnectionStatus, 
															out OnlineStatus onlineStatus, 
															out OnlineStreamingStatus onlineStreamingStatus, 
															out string displayUsername, 
															out string deviceUsername, 
															out Guid siteId, 
															out string siteName 
													    );

		/// <summary>
		/// Only the settings a caller can set are passed in. The connection and streaming statuses
		/// returned by GetOnlineConfiguration have no counterpart here. Because siteId is passed by
		/// ref, the native side receives a pointer to the GUID, and any change it writes is seen by
		/// the caller after the call.
		/// </summary>
		void										SetOnlineConfiguration(
															[MarshalAs(UnmanagedType.U1)] bool isOnlineEnabled, 
															string serviceConfigUrl, 
															string displayUsername, 
															string deviceUsername, 
															string devicePassword, 
															ref Guid siteId, 
															string siteName 
													    );
	}

	[ComImport]
	[ComVisible(false)]
	[Guid("2B7A5A7F-A630-47ce-B92B-F6BDCEF985FF")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaNvrCoreEventHandler
	{
		/// <summary>
		/// Carries both the old and the new state, so a handler can react to particular transitions
		/// without keeping its own copy of the previous state.
		/// </summary>
		void										ConnectionStateChanged( 
														/*in*/ IDormeRaNvrCore nvrCore, 
														/*in*/ string networkAddress, 
														/*in*/ MeldeToControlConnectionState oldState, 
														/*in*/ MeldeToControlConnectionState newState 
		                                                );
	}


	/// <summary>
	/// Holds the security key and the user credentials that the client applies, and can change them
	/// locally or on devices through a device-id filter.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("D838DB18-BCD8-4200-BBD6-0E358C8EA6F0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaSecurityService
	{
		string										ServiceId { get; }

		string										ServiceName { get; }

		void										Start(
														);

		void										Stop(
														);
		
		string										SecurityKey
													{ 
														get;
														set; 
													}

		/// <summary>
		/// PreserveSig makes the native status come back as the LNRESULT return value instead of
		/// being thrown. Callers must inspect it themselves.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		LNRESULT									ChangeSecurityKey(
														/*in*/ ChangeSecurityKeyMode changeMode, 
														/*in*/ string newSecurityKey, 
														/*in*/ IMeldeToStringList deviceIdFilter 
													);

		string										DefaultSecurityKey
													{ 
													    get; 
													}

		/// <summary>
		/// U1 on the getter's return value matches a 1-byte native bool, for the same reason as in
		/// GetOnlineConfiguration.
		/// </summary>
		bool										UsingDefaultSecurityKey
													{ 
														[return: MarshalAs(UnmanagedType.U1)]
													    get; 
													}
		MeldeToSecurityKeyMatchResult				SecurityKeyMatchesLocalHardware
													{ 
													    get; 
													}
		/// <summary>
		/// Returns a raw native pointer and a length. The marshaller neither copies nor frees the
		/// memory behind the IntPtr, so the caller reads it using the returned length, for example
		/// with Marshal.Copy(hashPassword, buffer, 0, hashPasswordLength).
		/// </summary>
		void										ReadSecurityKeyFromLocalHardware(
														out IntPtr hashPassword, 
														out int hashPasswordLength 
													);

		/// <summary>
		/// Both out strings come back as BSTRs that the marshaller converts and frees.
		/// </summary>
		void										GetCurrentCredentials(
														out string username, 
														out string password 
													);

		void										SetCurrentCredentials(
														/*in*/ string username, 
														/*in*/ string password 
													);

		/// <summary>
		/// Like ChangeSecurityKey, a failure is reported through the returned LNRESULT rather than
		/// an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		LNRESULT									ChangeUserPassword(
														/*in*/ string username, 
														/*in*/ string oldPassword, 
														/*in*/ string newPassword, 
														/*in*/ IMeldeToStringList deviceIdFilter 
													);

		void										GetDefaultCredentials(
														out string username, 
														out string password 
													);

		bool										UsingDefaultCredentials
													{ 
														[return: MarshalAs(UnmanagedType.U1)]
														get;
													}

		/// <summary>
		/// The getter and the setter are separate vtable methods, so each needs its own U1
		/// attribute. The return attribute covers reading and the param attribute covers writing.
		/// </summary>
		bool										AcceptAllDefaultCredentialDevices
													{ 
														[return: MarshalAs(UnmanagedType.U1)]
														get;
														[param: MarshalAs(UnmanagedType.U1)]
														set; 
													}

		IMeldeToNetworkInterfaceHomePlug			NetworkInterfaceHomePlug { get; }
	}


	/// <summary>
	/// Represents a single camera. It offers identity and descriptive properties, live streaming
	/// and image capture, and a getter for each settings area. It also links back to the recorder
	/// core it belongs to.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("B7DB707A-6F50-4fe5-B1C5-9FF206FC1B06")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDormeRaWasatchCameraDevice
	{
		string                                      DeviceUniqueId { get; }
		string	                                    DevicePrimaryNetworkAddress { get; }

		string                                      DeviceName { 
			get; 
			set; }
		string                                      DeviceType { get; }
		string                                      DeviceProductId { get; }

		//=============================================================================
		// Retrieves the product name for a certain UI culture.
		//=============================================================================
		string										DeviceProductName(
															string uiCulture 
														);

		string                                      DeviceSoftwareVersion { get; }
		CALENDAR_TIME                               DeviceSoftwareVersionReleaseDate { get; }
		string                                      DeviceHardwareVersion { get; }
		CALENDAR_TIME                               DeviceHardwareVersionReleaseDate { get; }
    
		string                                      DeviceDescription	{ 
			get;
			set;
		}
		string                                      DeviceLocation { 
			get; 
			set;
		}

		/// <summary>
		/// Both accessors carry U1 so that the bool is one byte in each direction.
		/// </summary>
		bool                                        DeviceEnabled { 
			[return: MarshalAs(UnmanagedType.U1)]
			get;
			[param: MarshalAs(UnmanagedType.U1)] 
			set; 
		}

		bool                                        DeviceDetected { 
			[return: MarshalAs(UnmanagedType.U1)]            
			get; 
		}

		//=============================================================================
		void                                        GetAvailableLiveMediaStreamsInfo(	
															out IMeldeToStringToInterfaceMap_IMeldeToMediaFormat       mediaFormats,
															out IMeldeToStringToInterfaceMap_IMeldeToMediaDeliveryMethod	deliveryMethods 
														);

        /// <summary>
        /// The request goes in and the parameters actually applied come back in parametersResponse.
        /// The return value lists the media sources for the stream.
        /// </summary>
        IMeldeToInterfaceList_IMediaSource          StartLiveMediaStream(
															/*in*/  IMeldeToLiveMediaStreamParameters   parametersRequest, 
															out IMeldeToLiveMediaStreamParameters   parametersResponse 
														);

        /// <summary>
        /// LPWStr overrides the default BSTR, so the native side receives a plain null-terminated
        /// UTF-16 string.
        /// </summary>
        void                                        StopLiveMediaStream(
															/* in, size_is(1+wcslen(wstrStreamID)), unique */
															[MarshalAs(UnmanagedType.LPWStr)]string streamID
														);
    
		/// <summary>
		/// Follows the same request and response pattern as StartLiveMediaStream, but returns one
		/// captured sample instead of a list of sources.
		/// </summary>
		ISample                                     CaptureLiveImage(	/*in*/ IMeldeToLiveImageParameters   parametersRequest,
																		/*out*/ out IMeldeToLiveImageParameters parametersResponse	);

		IMeldeToMediaRecordingIndex                 MediaRecordingIndex { get; }
  
		IMeldeToCameraVideoSettings                 VideoSettings { get; }
		IMeldeToCameraVideoMotionDetection          VideoMotionDetection { get; }
		IMeldeToCameraVideoFaceDetection            VideoFaceDetection { get; }
		IMeldeToCameraVideoPtz                      VideoPtz { get; }
		IMeldeToCameraAudioSettings                 AudioSettings { get; }
		IMeldeToCameraAudioSoundDetection           AudioSoundDetection { get; }
		IMeldeToCameraAlertSettings                 AlertSettings { get; }
		IMeldeToCameraWasatchSettings               WasatchSettings { get; }

		/// <summary>
		/// Marshals as a VARIANT, as IDormeRaNvrCore.ClientControlConnection does.
		/// </summary>
		object										ClientControlConnection
													{ 
													    get;
    }
  
		/// <summary>
		/// Returns the recorder core that this camera is reached through.
		/// </summary>
		IDormeRaNvrCore                       NvrCoreClient { get; }
  		
	}

	/// <summary>
	/// A native list of device managers used by IDormeRaDeviceManager.DeviceManagers. Like the
	/// other interfaces, its slot order is fixed by the native side.
	/// </summary>
	[ComImport]
	[ComVisible(false)]
	[Guid("09B3FA91-8E07-4d07-B507-0CA46A8AFE0D")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMeldeToInterfaceList_IDormeRaDeviceManager
	{
		int Count
		{
			get;
		}

		/// <summary>
		/// The indexer is seen by COM as an Item property with separate get and put slots. Its
		/// index uses the same numbering as Insert and RemoveAt.
		/// </summary>
		IDormeRaDeviceManager this[ int index ]
		{
			get;
			set;
		}

		void Add( IDormeRaDeviceManager interfacePointer );
		/// <summary>
		/// Appends every entry of another list of the same type in a single call.
		/// </summary>
		void AddList( IMeldeToInterfaceList_IDormeRaDeviceManager list );
		void Insert( int index, IDormeRaDeviceManager interfacePointer );
		void Remove( IDormeRaDeviceManager interfacePointer );
		void RemoveAt( int index );
		void Clear();
	}
}
