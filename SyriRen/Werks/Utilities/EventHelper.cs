using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;

using SyriRen.Logging;

namespace SyriRen.Werks.Utilities
{
	/// <summary>
	/// These helpers invoke each handler separately, so one handler that throws does not stop the
	/// others.
	/// </summary>
	internal static class EventHelper
	{
		/// <summary>
		/// Safely fire an event synchronously
		/// </summary>
		/// <param name="eventDelegate">An event delegate reference</param>
		/// <param name="sender">The sender (object) firing the event</param>
		/// <param name="args">The event arguments to send</param>
		/// <param name="log">The caller's ILog instance ore null</param>
		public static void FireEventSync<TDelegate, TArgs>
			(this TDelegate eventDelegate, object sender, TArgs eventArgs, ILog log)
			where TDelegate : class
			where TArgs : EventArgs
		{
			Delegate handlerDelegate = eventDelegate as Delegate;

			// No handlers, nothing to do.
			if (handlerDelegate == null)
			{
				return;
			}

			// Handlers run one by one in invocation-list order. An exception is logged with the
			// method name and target type, and the loop continues.
			foreach (Delegate j in handlerDelegate.GetInvocationList())
			{
				try
				{
					InternalFireEvent(j, sender, eventArgs, log, "FireEventSync");
				}
				catch (Exception e)
				{
					FormatInvariantLogger.WriteInvariant(
						log, LogLevel.Error,
						"Unexpected exception in {0} with {1} targetting {2}: {3}",
						MethodBase.GetCurrentMethod().Name,
						j.Method.Name,
						(j.Target != null) ? j.Target.GetType().FullName : "null", e.ToString());
				}
			}
		}

		/// <summary>
		/// Safely fire an event synchronously
		/// </summary>
		/// <param name="eventDelegate">An event delegate reference</param>
		/// <param name="sender">The sender (object) firing the event</param>
		/// <param name="args">A CancelEventArgs object for the given event</param>
		/// <param name="log">The caller's ILog instance ore null</param>
		public static void FireCancelableEventSync<TDelegate, TArgs>
			(this TDelegate eventDelegate, object sender, TArgs eventArgs, ILog log)
			where TDelegate : class
			where TArgs : System.ComponentModel.CancelEventArgs
		{
			Delegate handlerDelegate = eventDelegate as Delegate;

			// No handlers, nothing to do.
			if (handlerDelegate == null)
			{
				return;
			}

			foreach (Delegate j in handlerDelegate.GetInvocationList())
			{
				try
				{
					Control control = j.Target as Control;

					// The handler must finish before Cancel is read, so a live control target is
					// invoked on its UI thread and waited for.
					if (control != null && control.IsHandleCreated && !control.IsDisposed)
					{
						control.Invoke(j, new object[] { sender, eventArgs });
					}
					else
					{
						InternalFireEvent(j, sender, eventArgs, log, "FireCancelableEventSync");
					}

					// Cancel is checked after each handler, and the first handler that sets it
					// stops the rest. A handler that throws does not end the loop.
					if (eventArgs.Cancel)
					{
						// One handler cancelled, so the event is considered cancelled
						break;
					}
				}
				catch (Exception e)
				{
					FormatInvariantLogger.WriteInvariant(
						log, LogLevel.Error,
						"Unexpected exception in {0} with {1} targetting {2}: {3}",
						MethodBase.GetCurrentMethod().Name,
						j.Method.Name,
						(j.Target != null) ? j.Target.GetType().FullName : "null", e.ToString());
				}
			}
		}

		/// <summary>
		/// Safely fire an event asynchronously
		/// </summary>
		/// <param name="eventDelegate">An event delegate reference</param>
		/// <param name="sender">The sender (object) firing the event</param>
		/// <param name="args">A CancelEventArgs object for the given event</param>
		/// <param name="log">The caller's ILog instance ore null</param>
		public static void FireEventAsync<TDelegate, TArgs>
			(this TDelegate eventDelegate, object sender, TArgs eventArgs, ILog log)
			where TDelegate : class
			where TArgs : EventArgs
		{
			Delegate handlerDelegate = eventDelegate as Delegate;

			if (handlerDelegate != null)
			{
				foreach (Delegate j in handlerDelegate.GetInvocationList())
				{
					// Each handler gets its own work item, so completion order across handlers is
					// not fixed. The tuple carries the handler, sender, args and log to the
					// callback.
					if (!ThreadPool.QueueUserWorkItem(
						new WaitCallback(FireEventAsyncCallback),
						new Tuple<Delegate, object, object, ILog>
							(j, sender, eventArgs, log)))
					{
						// Unexpected error
						FormatInvariantLogger.WriteInvariant(log, LogLevel.Error,
							"Failed to queue FireEventAsyncCallback on a thread pool thread in {0} with {1} targetting {2}.",
							MethodBase.GetCurrentMethod().Name,
							j.Method.Name,
							(j.Target != null) ? j.Target.GetType().FullName : "null");
					}
				}
			}
		}

		/// <summary>
		/// Safely invoke an event's handler
		/// </summary>
		/// <param name="state">An object[] containing the info to fire the event</param>
		[OneWay]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static void FireEventAsyncCallback(object state)
		{
            // Pool threads do not inherit the caller's culture, so the culture is set before any
            // handler runs.
            SyriRenCultureManager.SetThreadCulture();

			Delegate handlerDelegate = null;
			Tuple<Delegate, object, object, ILog> args =
				(Tuple<Delegate, object, object, ILog>)state;

			try
			{
				handlerDelegate = args.Item1;
                const bool TestDelegate = true;
                // The null test is on because the delegate arrives through an untyped state
                // object.
                InternalFireEvent(args, "FireEventAsyncCallback", TestDelegate);
			}
			catch (Exception e)
			{
				FormatInvariantLogger.WriteInvariant(args.Item4,
					LogLevel.Error, "Unexpected exception in {0} with {1} targetting {2}: {3}",
					MethodBase.GetCurrentMethod().Name,
					handlerDelegate.Method.Name,
					(handlerDelegate.Target != null) ?
						handlerDelegate.Target.GetType().FullName : "null", e.ToString());
			}
		}

        /// <summary>
        /// Internally fires the event
        /// </summary>
        /// <param name="eventInfo">The event information</param>
        /// <param name="exceptionLocation">The method producing the exception</param>
        /// <param name="testDelegate">Whether or not to test for a null delegate</param>
        private static void InternalFireEvent(
            Tuple<Delegate, object, object, ILog> eventInfo, string exceptionLocation,
            bool testDelegate = false)
        {
            InternalFireEvent(
                eventInfo.Item1, eventInfo.Item2,
                eventInfo.Item3, eventInfo.Item4,
                exceptionLocation, testDelegate);
        }

		/// <summary>
		/// Internally fires the event
		/// </summary>
		/// <param name="handlerDelegate">The event's delegate</param>
		/// <param name="sender">The event's sender</param>
		/// <param name="eventArgs">The event arguments</param>
		/// <param name="log">The event's log object</param>
		/// <param name="exceptionLocation">The method producing the exception</param>
		/// <param name="testDelegate">Whether or not to test for a null delegate</param>
		private static void InternalFireEvent(
			Delegate handlerDelegate, object sender, object eventArgs,
			ILog log, string exceptionLocation, bool testDelegate = false)
		{
			// Only the async path asks for this test. The sync paths never pass a null here,
			// because GetInvocationList yields no null entries.
			if (testDelegate && handlerDelegate == null)
			{
				FormatInvariantLogger.WriteInvariant(log,
					LogLevel.Error,
					"{0} unexpectedly received a null handlerDelegate",
					exceptionLocation);

				return;
			}

			// Handlers whose target is a Control with a live handle are marshalled to that
			// control's UI thread. All others run on the current thread.
			Control control = handlerDelegate.Target as Control;

			// Is this delegate even for a Windows Forms Control Object?
			if (control != null && control.IsHandleCreated == true)
			{
				// A disposed control only produces a warning, and the handler is skipped.
				if (control.IsDisposed)
				{
					FormatInvariantLogger.WriteInvariant(log, LogLevel.Warning,
						"{0} Target Control already disposed!", exceptionLocation);
				}
				else
				{
					// This MUST be asynchronous--synchronous calls could deadlock
					control.BeginInvoke(handlerDelegate, new object[] { sender, eventArgs });
				}
			}
			else
			{
				// SAFE to call on any object because dynamic invocation always executes
				// on the target Object's thread.
				handlerDelegate.DynamicInvoke(sender, eventArgs);
			}
		}
	}
}
