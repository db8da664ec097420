/*
 * Carries the outcome of an account-related remote call to event handlers: an error, a cancel
 * flag, the service's account response and which step of the account flow the event reports. All
 * four values can be set after construction, so a handler may also adjust them.
 */
using System;

namespace SyriRen.Evrotec.RemoteServices;

public class CreateAccountEventArgs : EventArgs
{
	/// <summary>
	/// Undefined (0) is what the parameterless constructor assigns.
	/// </summary>
	public enum EventTypes
	{
		Undefined = 0,
		AuthTicket = 1,
		AccountAvailability = 2,
		AccountCreation = 3,
		AccountValidity = 4
	}

	private Exception _error;

	private bool _canceled;

	private SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.AccountResponse _result;

	private EventTypes _eventType;

	public Exception Error
	{
		get
		{
			return _error;
		}
		set
		{
			_error = value;
		}
	}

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

	public SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.AccountResponse Result
	{
		get
		{
			return _result;
		}
		set
		{
			_result = value;
		}
	}

	public EventTypes EventType
	{
		get
		{
			return _eventType;
		}
		set
		{
			_eventType = value;
		}
	}

	/// <summary>
	/// A default-built instance reports Success with no error and an Undefined event type, so any
	/// other outcome must be set through the properties afterwards.
	/// </summary>
	public CreateAccountEventArgs()
	{
		_error = null;
		_canceled = false;
		_result = SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.AccountResponse.Success;
		_eventType = EventTypes.Undefined;
	}

	public CreateAccountEventArgs(Exception error, bool canceled, SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService.AccountResponse result, EventTypes eventType)
	{
		_error = error;
		_canceled = canceled;
		_result = result;
		_eventType = eventType;
	}
}
