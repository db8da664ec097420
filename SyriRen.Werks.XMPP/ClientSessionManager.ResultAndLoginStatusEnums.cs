using Syriren.Core.Attributes;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// Result codes shared with the handlers. Success is listed first, so it is the zero value and
	/// the default.
	/// </summary>
	public enum VideoSearchFieldsResult
	{
		Success,
		UnexpectedError,
	}

	public enum VideoSearchQueryResult
	{
		Success,
		UnexpectedError,
		CameraWithMacAddressNotFound,
		BadQuery,
	}

	public enum VideoSearchCamerasResult
	{
		Success,
		UnexpectedError,
		CameraWithMacAddressNotFound,
		NoSearchableCamerasFound,
	}

	/// <summary>
	/// The camera result enums use CameraUnexpectedError where the others use UnexpectedError, so
	/// code mapping between them must match names exactly.
	/// </summary>
	public enum CameraSetSettingsResult
	{
		Success,
		CameraUnexpectedError,
		CameraWithMacAddressNotFound,
		CameraNotDetected,
	}

	public enum CameraGetSettingsResult
	{
		Success,
		CameraUnexpectedError,
		CameraWithMacAddressNotFound,
		CameraNotDetected,
	}

	public enum AlertsModeSetResult
	{
		Success,
		NullOrEmptyArgumentException,
		InvalidModeException,
		UnexpectedError,
	}

	public enum AlertsModeGetResult
	{
		Success,
		UnexpectedError,
	}

	/// <summary>
	///This enum is used to denote the state of the 
	///XMPP connection as far as login state.
	/// </summary>
	public enum LoginStatus
	{
		/// <summary>
		/// Each attribute pairs a resource key with fallback text, for the long and short forms of
		/// the status shown to the user.
		/// </summary>
		[Description("LoginStatus_Disconnected_Description", "Commander is currently disconnected from remote viewing.")]
		[ShortDescription("LoginStatus_Disconnected_ShortDescription", "Disconnected")]
		Disconnected,
		[Description("LoginStatus_AttemptingConnection_Description", "Commander is attempting to enable remote viewing.")]
		[ShortDescription("LoginStatus_AttemptingConnection_ShortDescription", "Attempting Connection")]
		AttemptingConnection,
		[Description("LoginStatus_Connected_Description", "Commander is connected and available for remote viewing.")]
		[ShortDescription("LoginStatus_Connected_ShortDescription", "Connected")]
		Connected,
		[Description("LoginStatus_Disconnecting_Description", "Commander is disconnecting from remote viewing.")]
		[ShortDescription("LoginStatus_Disconnecting_ShortDescription", "Disconnecting")]
		Disconnecting,
		/// <summary>
		/// Signed in to the online service, the XMPP session for the active site not yet logged in:
		/// the login is still under way.
		/// </summary>
		[Description("LoginStatus_AttemptingConnection_Description", "Commander is attempting to enable remote viewing.")]
		[ShortDescription("LoginStatus_AttemptingConnection_ShortDescription", "Attempting Connection")]
		Online,
		/// <summary>
		/// The names the remote viewing manager uses for the same states during the online login.
		/// </summary>
		LoggingIn = AttemptingConnection,
		OnlineReady = Connected,
		LoggedIn = Connected,
		NotLoggedIn = Disconnected,
		ShuttingDown = Disconnecting,
		Offline = Disconnected,
	}
}
