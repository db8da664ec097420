using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using EventSystemLib;
using SyriRen.Werks;
using SyriRen.Werks.Utilities;

namespace SyriRen.Interop
{

	#region ISensLogon

		/// <summary>
		/// ISensLogon - Implements ISensLogon, with events wrapper.
		/// COM GUID - {E59BA705-BC6B-49bd-A375-50127BE007F3}.
		/// </summary>
		[ ComVisible(false), System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None), Guid("E59BA705-BC6B-49bd-A375-50127BE007F3") ]
		public class SensLogon : SensEvents.ISensLogon
		{
			#region Static member variables

			/// <summary>
			/// Each notification method gets its own fixed subscription id so that unsubscribing
			/// can remove exactly the entries this class stored.
			/// </summary>
			private const string SubscriberId_Logon_Logon = "{8CB54D4A-D070-495f-B20E-D50F1818C884}";
			private const string SubscriberId_Logon_Logoff = "{D5D4F188-6923-4e53-B222-1AE3CCCCF7B4}";
			private const string SubscriberId_Logon_StartShell = "{90A4FBCA-328D-4d40-8DE4-63BA46F38945}";
			private const string SubscriberId_Logon_DisplayLock = "{6665A42B-5E70-4c29-9C56-6E2A6D9690FA}";
			private const string SubscriberId_Logon_DisplayUnlock = "{E94FDBE4-86C3-4643-A269-BE6D0294A6A5}";
			private const string SubscriberId_Logon_StartScreenSaver = "{0FFE8284-5D0A-43c0-B36E-9A92568915EC}";
			private const string SubscriberId_Logon_StopScreenSaver = "{E4F0942B-154F-444c-B315-06FE4A6D517D}";

			/// <summary>
			/// These names must equal the ISensLogon method names below, since COM+ invokes the
			/// subscriber method by this name.
			/// </summary>
			private const string MethodName_Logon_Logon = "Logon";
			private const string MethodName_Logon_Logoff = "Logoff";
			private const string MethodName_Logon_StartShell = "StartShell";
			private const string MethodName_Logon_DisplayLock = "DisplayLock";
			private const string MethodName_Logon_DisplayUnlock = "DisplayUnlock";
			private const string MethodName_Logon_StartScreenSaver = "StartScreenSaver";
			private const string MethodName_Logon_StopScreenSaver = "StopScreenSaver";
			
			#endregion

			#region Member variables
			bool m_disposed = false;				// for IDisposable
			EventSystemLib.IEventSystem m_eventSystem;			// COM+ Event System object
			#endregion
			
			#region Constructor and Destructor

			/// <summary>
			/// SensLogon Constructor.
			/// </summary> 
			public SensLogon()
			{
			}

			/// <summary>
			/// SensLogon Dispose.
			/// </summary> 
			public void Dispose() 
			{
				if ( ! m_disposed && m_eventSystem != null )
				{
					// Exceptions from unsubscribing are swallowed so Dispose still completes; it
					// can run from the finalizer, where a throw would be unhandled.
					try
					{
						UnsubscribeFromEvents();

					}
					catch ( Exception ){}
					m_eventSystem = null;
				}

				m_disposed = true;
				// The finalizer is suppressed whether or not anything was released, so Dispose is
				// the only cleanup once called.
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// SensLogon Destructor.
			/// </summary> 
			~SensLogon()
			{
				// Only disposes when Dispose has not already run.
				if ( ! m_disposed  ) {
					Dispose();
				}
			}
			#endregion

			#region SensLogon Delegates

			public delegate void SensLogonEventHandler(object sender, SensLogonEventArgs e);

			#endregion
			
			#region SensLogon Events
		
			/// <summary>
			/// OnLogon Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnLogon;

			/// <summary>
			/// OnLogoff Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnLogoff;

			/// <summary>
			/// OnStartShell Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnStartShell;

			/// <summary>
			/// OnDisplayLock Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnDisplayLock;

			/// <summary>
			/// OnDisplayUnlock Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnDisplayUnlock;

			/// <summary>
			/// OnStartScreenSaver Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnStartScreenSaver;

			/// <summary>
			/// OnStopScreenSaver Event Handler.
			/// </summary> 
			public event SensLogonEventHandler OnStopScreenSaver;

			#endregion

			#region SensLogon Subscription Methods

			/// <summary>
			/// SubscribeToEvents - Call this to subscribe to SensLogon.
			/// </summary> 
			public void SubscribeToEvents()
			{
				// If the cast yields null, no subscription is made and the object stays idle with
				// a null event system.
				m_eventSystem = new EventSystem() as EventSystemLib.IEventSystem;
				if ( m_eventSystem != null ) 
				{
					SubscribeToLogonEvent(SubscriberId_Logon_Logon, MethodName_Logon_Logon);
					SubscribeToLogonEvent(SubscriberId_Logon_Logoff, MethodName_Logon_Logoff);
					SubscribeToLogonEvent(SubscriberId_Logon_StartShell, MethodName_Logon_StartShell); 
					SubscribeToLogonEvent(SubscriberId_Logon_DisplayLock, MethodName_Logon_DisplayLock);
					SubscribeToLogonEvent(SubscriberId_Logon_DisplayUnlock, MethodName_Logon_DisplayUnlock); 
					SubscribeToLogonEvent(SubscriberId_Logon_StartScreenSaver, MethodName_Logon_StartScreenSaver);
					SubscribeToLogonEvent(SubscriberId_Logon_StopScreenSaver, MethodName_Logon_StopScreenSaver);	
				}
			}

			/// <summary>
			/// UnsubscribeFromEvents - Call this to unsubscribe from SensLogon.
			/// </summary> 
			public void UnsubscribeFromEvents()
			{
				if ( m_eventSystem != null ) 
				{
					UnsubscribeFromLogonEvent(SubscriberId_Logon_Logon);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_Logoff);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_StartShell);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_DisplayLock);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_DisplayUnlock);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_StartScreenSaver);
					UnsubscribeFromLogonEvent(SubscriberId_Logon_StopScreenSaver);
					// Release happens only after every Remove, since the removals go through this
					// object.
					System.Runtime.InteropServices.Marshal.ReleaseComObject(m_eventSystem);
				}
				// Cleared even when already null, so a second call is a no-op.
				m_eventSystem = null;
			}
		
			#endregion

			#region SensLogon Subscription Helper Methods

			/// <summary>
			/// SubscribeToLogonEvent - Helper function to subscribe to SensLogon Events.
			/// </summary> 
			public void SubscribeToLogonEvent(string id, string method)
			{
				// subscribe to the SENS LogonNotify event
				EventSystemLib.IEventSubscription objSubscription = new EventSubscription() as EventSystemLib.IEventSubscription;		// create a new subscription
				if (objSubscription != null ) 
				{
					objSubscription.PublisherID = "{5FEE1BD6-5B9B-11D1-8DD2-00AA004ABD5E}"; // CATID_SensEvents
					// This event class id selects the ISensLogon notifications; it must match the
					// interface this class implements or the named methods will not be found.
					objSubscription.EventClassID = "{D5978630-5B9F-11D1-8DD2-00AA004ABD5E}"; //CLSID_SENSLogon
					objSubscription.SubscriptionID = id;
					objSubscription.SubscriptionName = string.Format(CultureInfo.InvariantCulture, "Subscription to SENS {0} event", method);
					objSubscription.methodName = method;  // notify method on the subscriber
					// COM+ calls back into this object through the ISensLogon interface, so the
					// method named above must exist here with the matching signature.
					objSubscription.SubscriberInterface = this;
					
					// Store is keyed on SubscriptionID, so the fixed ids mean a repeated subscribe
					// targets the same stored entry rather than adding a new one under a fresh id.
					m_eventSystem.Store("EventSystem.EventSubscription", objSubscription);
				}
			}

			/// <summary>
			/// UnsubscribeFromLogonEvent - Helper function to unsubscribe to SensLogon Events.
			/// </summary> 
			public void UnsubscribeFromLogonEvent(string id)
			{
				int r = 0;
				// Removal is by query string on SubscriptionID, so the id must be the same text
				// passed to SubscribeToLogonEvent. The count of removed entries is written to r
				// and not used.
				m_eventSystem.Remove("EventSystem.EventSubscription", string.Format(CultureInfo.InvariantCulture, "SubscriptionID={0}", id), out r);
			}
			#endregion
		
			#region SensLogon Interface methods

			/// <summary>
			/// Logon - OnLogon method used by COM+ to raise OnLogon event.
			/// </summary> 
			public void Logon(string bstrUserName)
			{
				// Raised asynchronously so the COM+ callback returns without waiting on handlers;
				// failures are reported through G.WerksEventLog.
				EventHelper.FireEventAsync(OnLogon, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// Logoff - OnLogoff method used by COM+ to raise OnLogoff event.
			/// </summary> 
			public void Logoff(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnLogoff, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// StartShell - OnStartShell method used by COM+ to raise OnStartShell event.
			/// </summary> 
			public void StartShell(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnStartShell, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// DisplayLock - OnDisplayLock method used by COM+ to raise OnDisplayLock event.
			/// </summary> 
			public void DisplayLock(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnDisplayLock, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// DisplayUnlock - OnDisplayUnlock method used by COM+ to raise OnDisplayUnlock event.
			/// </summary> 
			public void DisplayUnlock(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnDisplayUnlock, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// StartScreenSaver - OnStartScreenSaver method used by COM+ to raise OnStartScreenSaver event.
			/// </summary> 
			public void StartScreenSaver(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnStartScreenSaver, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}

			/// <summary>
			/// StopScreenSaver - OnStopScreenSaver method used by COM+ to raise OnStopScreenSaver event.
			/// </summary> 
			public void StopScreenSaver(string bstrUserName)
			{
				EventHelper.FireEventAsync(OnStopScreenSaver, this, new SensLogonEventArgs(bstrUserName), G.WerksEventLog);
			}
		
			#endregion

			#region SensLogonEventArgs Class

			/// <summary>
			/// SensLogonEventArgs.
			/// </summary> 
			public class SensLogonEventArgs : EventArgs
			{
				protected string m_userName;

				public SensLogonEventArgs(string userName)
				{
					m_userName = userName;
				}

				public string UserName
				{
					get {return m_userName;}
				}

			}
			#endregion
		}
		#endregion
		
	#region ISensLogon2 Event Implemenation

	/// <summary>
	/// ISensLogon2 - Implements ISensLogon2, with events wrapper.
	/// COM GUID - {73B3E2C7-7264-45e4-A7BF-45840AE5D4EC}.
	/// </summary>
	[ ComVisible(false), System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None), Guid("73B3E2C7-7264-45e4-A7BF-45840AE5D4EC") ]
	public class SensLogon2 : SensEvents.ISensLogon2
	{
		#region Static member Variables
		
		/// <summary>
		/// Fixed subscription ids, one per ISensLogon2 method, so that unsubscribing can remove
		/// exactly the entries this class stored.
		/// </summary>
		private const string SubscriberId_Logon2_Logon = "{7C5289E6-B070-4009-BDEA-C7B270CF6B9B}";
		private const string SubscriberId_Logon2_Logoff = "{3F45416B-A2BA-4113-BC66-C3DAF7FFCC17}";
		private const string SubscriberId_Logon2_SessionDisconnect = "{BC28D77B-A767-4b57-B034-F627C17A2E99}";
		private const string SubscriberId_Logon2_SessionReconnect = "{AC2C2F72-2CF3-4682-97A9-72FB7F01DEE8}";
		private const string SubscriberId_Logon2_PostShell = "{FFFEF6F4-BA5F-4568-B284-635956F8A860}";

		/// <summary>
		/// These names must equal the ISensLogon2 method names below, since COM+ invokes the
		/// subscriber method by this name.
		/// </summary>
		private const string MethodName_Logon2_Logon = "Logon";
		private const string MethodName_Logon2_Logoff = "Logoff";
		private const string MethodName_Logon2_SessionDisconnect = "SessionDisconnect";
		private const string MethodName_Logon2_SessionReconnect = "SessionReconnect";
		private const string MethodName_Logon2_PostShell = "PostShell";
		#endregion
		
		#region Member variables
		bool m_disposed = false;				// for IDisposable
		EventSystemLib.IEventSystem m_eventSystem;			// COM+ Event System object
		#endregion
		
		#region Constructor and Destructor

		/// <summary>
		/// SensLogon2 Constructor.
		/// </summary> 
		public SensLogon2()
		{
		}

		/// <summary>
		/// SensLogon2 Dispose.
		/// </summary> 
		public void Dispose() 
		{
			if ( ! m_disposed && m_eventSystem != null )
			{

				// Exceptions from unsubscribing are swallowed so Dispose still completes and the
				// event system is still released; it can run from the finalizer.
				try
				{
					UnsubscribeFromEvents();
				}
				catch ( Exception )
				{
					try
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(m_eventSystem);
					}
					catch ( Exception ){}
				}
				m_eventSystem = null;
			}

			m_disposed = true;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// SensLogon2 Destructor.
		/// </summary> 
		~SensLogon2()
		{
			if ( ! m_disposed  ) {
				Dispose();
			}
		}
		#endregion
		
		#region SensLogon2 Delegates

		public delegate void SensLogon2EventHandler(object sender, SensLogon2EventArgs e);
		#endregion

		#region SensLogon2 Events

		/// <summary>
		/// OnLogon Event Handler.
		/// </summary> 
		public event SensLogon2EventHandler OnLogon;

		/// <summary>
		/// OnLogoff Event Handler.
		/// </summary> 
		public event SensLogon2EventHandler OnLogoff;

		/// <summary>
		/// OnSessionDisconnect Event Handler.
		/// </summary> 
		public event SensLogon2EventHandler OnSessionDisconnect;

		/// <summary>
		/// OnSessionReconnect Event Handler.
		/// </summary> 
		public event SensLogon2EventHandler OnSessionReconnect;

		/// <summary>
		/// OnPostShell Event Handler.
		/// </summary> 
		public event SensLogon2EventHandler OnPostShell;

		#endregion
		
		#region SensLogon2 Subscription Methods
		
		/// <summary>
		/// SubscribeToEvents - Call this to subscribe to SensLogon2.
		/// </summary> 
		public void SubscribeToEvents()
		{
			m_eventSystem = new EventSystem() as EventSystemLib.IEventSystem;
			if ( m_eventSystem != null ) 
			{
				SubscribeToLogon2Event(SubscriberId_Logon2_Logon, MethodName_Logon2_Logon);
				SubscribeToLogon2Event(SubscriberId_Logon2_Logoff, MethodName_Logon2_Logoff);
				SubscribeToLogon2Event(SubscriberId_Logon2_SessionDisconnect, MethodName_Logon2_SessionDisconnect);
				SubscribeToLogon2Event(SubscriberId_Logon2_SessionReconnect, MethodName_Logon2_SessionReconnect);
				SubscribeToLogon2Event(SubscriberId_Logon2_PostShell, MethodName_Logon2_PostShell);
			}
		}

		/// <summary>
		/// UnsubscribeFromEvents - Call this to unsubscribe from SensLogon2.
		/// </summary> 
		public void UnsubscribeFromEvents()
		{
			if ( m_eventSystem != null ) 
			{
				UnsubscribeFromLogonEvent(SubscriberId_Logon2_Logon);
				UnsubscribeFromLogonEvent(SubscriberId_Logon2_Logoff);
				UnsubscribeFromLogonEvent(SubscriberId_Logon2_SessionDisconnect);
				UnsubscribeFromLogonEvent(SubscriberId_Logon2_SessionReconnect);
				UnsubscribeFromLogonEvent(SubscriberId_Logon2_PostShell);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_eventSystem);
			}
			m_eventSystem = null;
		}


		#endregion

		#region SensLogon2 Subscription Helper Methods
		
		/// <summary>
		/// SubscribeToLogon2Event - Helper function to subscribe to SensLogon2 Events.
		/// </summary> 
		private void SubscribeToLogon2Event(string id, string method)
		{
			// subscribe to the SENS LogonNotify event
			EventSystemLib.IEventSubscription objSubscription = new EventSubscription() as EventSystemLib.IEventSubscription;		// create a new subscription
			if (objSubscription != null ) 
			{
				objSubscription.PublisherID = "{5FEE1BD6-5B9B-11D1-8DD2-00AA004ABD5E}"; // CATID_SensEvents
				// This event class id selects the ISensLogon2 notifications, which carry a session
				// id; it differs from the ISensLogon class id in a single digit.
				objSubscription.EventClassID = "{D5978650-5B9F-11D1-8DD2-00AA004ABD5E}";  //CLSID_SENSLogon2
				objSubscription.SubscriptionID = id;
				objSubscription.SubscriptionName = string.Format(CultureInfo.InvariantCulture, "Subscription to SENS {0} event", method);
				objSubscription.methodName = method;  // notify method on the subscriber
				objSubscription.SubscriberInterface = this;
					
				m_eventSystem.Store("EventSystem.EventSubscription", objSubscription);
			}
		}

		/// <summary>
		/// UnsubscribeFromLogonEvent - Helper function to unsubscribe to SensLogon2 Events.
		/// </summary> 
		public void UnsubscribeFromLogonEvent(string id)
		{
			int r = 0;
			// Removal is by query string on SubscriptionID, so the id must be the same text passed
			// to SubscribeToLogon2Event. The count of removed entries is written to r and not
			// used.
			m_eventSystem.Remove("EventSystem.EventSubscription", string.Format(CultureInfo.InvariantCulture, "SubscriptionID={0}", id), out r);
		}
		#endregion
		
		#region SensLogon2 Interface methods

		/// <summary>
		/// Logon - OnLogon method used by COM+ to raise OnLogon event.
		/// </summary> 
		public void Logon(string bstrUserName, uint dwSessionId)
		{
			// Raised asynchronously so the COM+ callback returns without waiting on handlers;
			// failures are reported through G.WerksEventLog.
			EventHelper.FireEventAsync(OnLogon, this, new SensLogon2EventArgs(bstrUserName, dwSessionId), G.WerksEventLog);
		}

		/// <summary>
		/// Logoff - OnLogoff method used by COM+ to raise OnLogoff event.
		/// </summary> 
		public void Logoff(string bstrUserName, uint dwSessionId)
		{
			EventHelper.FireEventAsync(OnLogoff, this, new SensLogon2EventArgs(bstrUserName, dwSessionId), G.WerksEventLog);
		}

		/// <summary>
		/// SessionDisconnect - OnSessionDisconnect method used by COM+ to raise OnSessionDisconnect event.
		/// </summary> 
		public void SessionDisconnect(string bstrUserName, uint dwSessionId)
		{
			EventHelper.FireEventAsync(OnSessionDisconnect, this, new SensLogon2EventArgs(bstrUserName, dwSessionId), G.WerksEventLog);
		}

		/// <summary>
		/// SessionReconnect - OnSessionReconnect method used by COM+ to raise OnSessionReconnect event.
		/// </summary> 
		public void SessionReconnect(string bstrUserName, uint dwSessionId)
		{
			EventHelper.FireEventAsync(OnSessionReconnect, this, new SensLogon2EventArgs(bstrUserName, dwSessionId), G.WerksEventLog);
		}

		/// <summary>
		/// PostShell - OnPostShell method used by COM+ to raise OnPostShell event.
		/// </summary> 
		public void PostShell(string bstrUserName, uint dwSessionId)
		{
			EventHelper.FireEventAsync(OnPostShell, this, new SensLogon2EventArgs(bstrUserName, dwSessionId), G.WerksEventLog);
		}
		#endregion

		#region SensLogon2EventArgs Class
		/// <summary>
		/// SensLogon2EventArgs.
		/// </summary> 
		public class SensLogon2EventArgs : EventArgs
		{
			protected string m_userName;
			protected uint m_sessionId;

			public SensLogon2EventArgs(string userName, uint sessionId)
			{
				m_userName = userName;
				m_sessionId = sessionId;
			}

			public string UserName
			{
				get {return m_userName;}
			}

			public uint SessionId
			{
				get {return m_sessionId;}
			}
		}
		#endregion
	}
	#endregion
}
