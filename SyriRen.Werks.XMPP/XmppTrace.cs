/*
 * Shows a single shared trace window for the XMPP library, held in a static field. The window is
 * created on the owner form's UI thread and the field is cleared when the window closes.
 */
using System;
using System.Windows.Forms;

using Coversant.Trace;

namespace SyriRen.Werks.XMPP
{
	/// <summary>
	/// This trace class allows the trace window to be initiated after the
	/// resources are available, using an Invoke in the calling thread so
	/// that it pops the window, rather than the thread that is loading.
	/// </summary>
	public class XmppTrace
	{
		protected static WTraceDisplay s_traceDisplay = null;

		public static bool TraceWindowInitialized
		{
			get { return s_traceDisplay != null; }
		}

		/// <summary>
		/// Does nothing when a window already exists, when the XmppTraceDisplayEnabled setting is
		/// false, or when the owner has no handle yet. Invoke needs that handle to reach the
		/// owner's thread.
		/// </summary>
		public static void InitializeTraceWindow( Form ownerWindow )
		{
			if ( s_traceDisplay == null )
			{
				bool enabled = Werks.XMPP.Properties.Settings.Default.XmppTraceDisplayEnabled;
				if ( ( enabled == true ) && ( ownerWindow != null ) && ( ownerWindow.IsHandleCreated ) )
				{
					ownerWindow.Invoke( new MethodInvoker( EnableXmppTraceDisplay ) );
				}
			}
		}

		public static void UninitializeTraceWindow()
		{
			if ( s_traceDisplay != null )
			{
				WTraceDisplay traceDisplay = s_traceDisplay;
				// The field is cleared before Close, so the FormClosed handler and any later check
				// both see no window.
				s_traceDisplay = null;
				if ( traceDisplay.IsHandleCreated )
				{
					traceDisplay.Close();
					traceDisplay.Dispose();
				}
			}
		}

		private static void EnableXmppTraceDisplay()
		{
			s_traceDisplay = new Coversant.Trace.WTraceDisplay();
			s_traceDisplay.Show();
			s_traceDisplay.FormClosed += new FormClosedEventHandler( TraceDisplay_FormClosed );
			s_traceDisplay.Listener.TraceableClassLoad += new DataGridTraceListener.TraceableClassLoadEventHandler( TraceDisplay_TraceableClassLoad );

			// Every class traces at Max except the cache class, which is held at Min.
			s_traceDisplay.Listener.TraceLevelSettings.SetGlobalLevel( TraceLevel.Max );
			s_traceDisplay.Listener.TraceLevelSettings.SetLevel( "Coversant.Caching.Cache", TraceLevel.Min );
		}

		private static void TraceDisplay_TraceableClassLoad( Type t, TraceLevel defaultLevel )
		{
			// Each class that loads after this point is forced to Max, ignoring defaultLevel.
			if ( s_traceDisplay != null )
			{
				TraceSetting setting = s_traceDisplay.Listener.TraceLevelSettings.GetSetting( t.FullName );
				setting.Level = TraceLevel.Max;
			}
		}

		/// <summary>
		/// When the user closes the window, clearing the field lets InitializeTraceWindow create a
		/// new one.
		/// </summary>
		private static void TraceDisplay_FormClosed( object sender, FormClosedEventArgs e )
		{
			s_traceDisplay = null;
		}
	}
}
