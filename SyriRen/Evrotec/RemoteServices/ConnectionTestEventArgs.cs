namespace SyriRen.Evrotec.RemoteServices;

public class ConnectionTestEventArgs : RegisterEventArgs
{
	private bool _videoOpen;

	private int _videoPort;

	private bool _firewallDetected;

	private bool _firewallConfigured;

	/// <summary>
	/// Unlike the port and firewall flags, VideoOpen can still change after construction.
	/// </summary>
	public bool VideoOpen
	{
		get
		{
			return _videoOpen;
		}
		set
		{
			_videoOpen = value;
		}
	}

	public int VideoPort => _videoPort;

	public bool FirewallDetected => _firewallDetected;

	public bool FirewallConfigured => _firewallConfigured;

	/// <summary>
	/// The response is converted by numeric value into WerksService.ResponseType, so both enums
	/// need the same value for each member.
	/// </summary>
	public ConnectionTestEventArgs(SyriRen.Werks.RemoteServices.com.selnevik.services_3.ConnectionTest.ResponseType response, bool canceled, bool firewallDetected, bool firewallConfigured, int videoPort, bool videoOpen)
		: base((SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.ResponseType)response, canceled)
	{
		_videoOpen = videoOpen;
		_videoPort = videoPort;
		_firewallDetected = firewallDetected;
		_firewallConfigured = firewallConfigured;
	}
}
