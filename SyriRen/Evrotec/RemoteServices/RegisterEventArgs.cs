/*
 * Base event data for registration-style remote calls, holding a WerksService response code and a
 * cancel flag. The fields are protected so derived types can assign them directly, and both are
 * also publicly settable.
 */
using System;

namespace SyriRen.Evrotec.RemoteServices;

public class RegisterEventArgs : EventArgs
{
	protected SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.ResponseType _response;

	protected bool _canceled;

	public bool Canceled
	{
		get
		{
			return _canceled;
		}
		set
		{
			_canceled = value;
		}
	}

	public SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.ResponseType Response
	{
		get
		{
			return _response;
		}
		set
		{
			_response = value;
		}
	}

	public RegisterEventArgs(SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.ResponseType response, bool canceled)
	{
		_response = response;
		_canceled = canceled;
	}
}
