using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

// Disable XML doc warnings
#pragma warning disable 1591

namespace SyriRen.Werks.Utilities
{
	/// <summary>
	/// Useful Helper Methods for WinForms Controls
	/// </summary>
	public static class ControlHelpers
	{
		#region Instance Methods

		private static readonly ConditionalWeakTable<Control, Action> bindingUnhooks = new ConditionalWeakTable<Control, Action>();

		/// <summary>
		///   Creates a binding to a dataSource and dataMember
		/// </summary>
		/// <param name="control">The control to set up the binding for</param>
		/// <param name = "propertyName">The property name of the control that should be bound</param>
		/// <param name="dataSource">The data source object to bind</param>
		/// <param name="dataMember">The data source member to bind</param>
		public static void CreateBinding(this Control control, string propertyName, object dataSource, string dataMember)
		{
			// Passing OnValidation means the data source is written only when the control
			// validates, not on every keystroke.
			CreateBinding(control, propertyName, dataSource, dataMember, DataSourceUpdateMode.OnValidation);
		}

		/// <summary>
		///   Creates a binding to a dataSource and dataMember
		/// </summary>
		/// <param name="control">The control to set up the binding for</param>
		/// <param name = "propertyName">The property name of the control that should be bound</param>
		/// <param name="dataSource">The data source object to bind</param>
		/// <param name="dataMember">The data source member to bind</param>
		/// <param name="dataSourceUpdateMode">A <see cref="DataSourceUpdateMode"/> value</param>
		public static void CreateBinding(this Control control, string propertyName, object dataSource, string dataMember,
			DataSourceUpdateMode dataSourceUpdateMode)
		{
			// The binding is built before the "Visible" check, so a bad propertyName or dataMember
			// can throw here even on the Visible path. The true argument turns on formatting.
			// Mono's constructor drops the formattingEnabled argument, so it is set again.
			Binding controlBinding = new Binding(propertyName, dataSource, dataMember, true, dataSourceUpdateMode) { FormattingEnabled = true };
			// A "Visible" request never reaches DataBindings. It is served by a PropertyChanged
			// handler instead, so the link is one-way, from source to control.
			if (propertyName == "Visible")
			{
				// Control.Visible is "Browsable(false)"- Work around this
				SetUpVisibleWorkaround(control, dataSource, dataMember);
				return;
			}
			// Adding a second binding for the same propertyName on one control throws an
			// ArgumentException.
			control.DataBindings.Add(controlBinding);
			// Mono's Binding does not re-read its source on PropertyChanged, so the binding
			// follows the source's PropertyChanged for its member (an empty name: all members),
			// except the one its own write raises (between Parse and BindingComplete), as .NET's.
			INotifyPropertyChanged propertyChanged = dataSource as INotifyPropertyChanged;
			if (propertyChanged != null)
			{
				bool writing = false;
				controlBinding.Parse += (s, e) => writing = true;
				controlBinding.BindingComplete += (s, e) => writing = false;
				PropertyChangedEventHandler handler = (s, e) =>
				{
					if (!writing && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == dataMember))
					{
						controlBinding.ReadValue();
					}
				};
				propertyChanged.PropertyChanged += handler;
				// Removed with the other binding handlers, when the control is disposed or its bindings
				// are cleared.
				AddUnhook(control, () => propertyChanged.PropertyChanged -= handler);
			}
		}

		/// <summary>
		///   Clears all data bindings for a Form's controls
		/// </summary>
		/// <param name="control">The control to clear bindings for</param>
		public static void ClearDataBindings(this Control control)
		{
			if (control != null)
			{
				// Children are cleared before the parent, walking depth first through the whole
				// control tree. A null control is ignored.
				foreach (Control childControl in control.Controls)
				{
					ClearDataBindings(childControl);
				}

				control.DataBindings.Clear();
				RemoveBindingHandlers(control);
			}
		}

		private static void AddUnhook(Control control, Action remove)
		{
			Action unhook;
			bindingUnhooks.TryGetValue(control, out unhook);
			bindingUnhooks.Remove(control);
			bindingUnhooks.Add(control, unhook + remove);
			if (unhook == null)
			{
				control.Disposed += (s, e) => RemoveBindingHandlers(control);
			}
		}

		private static void RemoveBindingHandlers(Control control)
		{
			Action unhook;
			if (bindingUnhooks.TryGetValue(control, out unhook))
			{
				bindingUnhooks.Remove(control);
				unhook();
			}
		}

		/// <summary>
		///   Sets up an example of monitoring an object for it's given property value change
		/// </summary>
		/// <param name="control">The control to set up the monitoring for</param>
		/// <param name="dataSource">The data source object to monitor</param>
		/// <param name="dataMember">The data source member to monitor</param>
		private static void SetUpVisibleWorkaround(Control control, object dataSource, string dataMember)
		{
			INotifyPropertyChanged propertyChanged = dataSource as INotifyPropertyChanged;
			if (propertyChanged != null)
			{
				// The lambda captures both control and dataSource. The handler is removed when the
				// control is disposed or its bindings are cleared.
				PropertyChangedEventHandler handler = (s, e) =>
				{
					// A PropertyChanged with a null or empty name means all properties.
					if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == dataMember)
					{
						// Control.Visible is "Browsable(false)"- Work around this
						bool visible = GetBoolPropertyValue(dataSource, dataMember);
						// The handler runs on whatever thread raised PropertyChanged. It sets
						// Visible directly, without marshalling to the UI thread.
						control.Visible = visible;
					}
				};
				propertyChanged.PropertyChanged += handler;
				AddUnhook(control, () => propertyChanged.PropertyChanged -= handler);
			}
			
			// Control.Visible is "Browsable(false)"- Work around this
			control.Visible = GetBoolPropertyValue(dataSource, dataMember);
		}

		/// <summary>
		/// This only reads a public instance property. A missing property makes pi null and throws
		/// NullReferenceException, and a value that is not a bool throws InvalidCastException on
		/// the unbox.
		/// </summary>
		private static bool GetBoolPropertyValue(object obj, string propertyName)
		{
			Type type = obj.GetType();

			PropertyInfo pi = type.GetProperty(propertyName,
				BindingFlags.Public | BindingFlags.Instance);
			MethodInfo miGetMethod = pi.GetGetMethod();
			object result = miGetMethod.Invoke(obj, null);

			return (bool) result;
		}

		/// <summary>
		/// Because of Conditional("DEBUG"), every call to this method is dropped from the build
		/// unless DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void VerifyProperty(Type type, string propertyName)
		{
			// Insures "Visible" is a property on Control:
			PropertyInfo pi = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
		}

		/// <summary>
		/// Forces the given control, and all child controls to validate all data bindings.  I.e., make
		/// the controls change their data sources with the values stored in the controls.
		/// </summary>
		/// <param name="control">The control for which to validate the data bindings.</param>
		public static void ValidateControls(Control control)
		{
			// Each binding is pushed to its source first, then the control is validated, then the
			// children are visited. A parent therefore writes before its children do.
			foreach(object obj in control.DataBindings)
			{
				Binding binding = obj as Binding;
				if(binding != null)
				{
					binding.WriteValue();
				}
			}

			// Reflection reaches a non-public Windows Forms method here where the runtime has it.
			ValidateControl(control);

			foreach(object obj in control.Controls)
			{
				Control subControl = obj as Control;
				if (subControl != null)
				{
					ValidateControls(subControl);
				}
			}
		}

		/// <summary>
		/// InvokeMember searches the runtime type along with its inherited non-public instance
		/// members.
		/// </summary>
		private static void ValidateControl(Control control)
		{
			Type controlType = control.GetType();
			if (controlType.GetMethod("PerformControlValidation", BindingFlags.NonPublic | BindingFlags.Instance,
				null, new[] { typeof(bool) }, null) == null)
			{
				// Mono has no such method: raise Validating, then Validated unless cancelled,
				// through the control's own (protected) OnValidating and OnValidated.
				CancelEventArgs args = new CancelEventArgs();
				typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(control, new object[] { args });
				if (!args.Cancel)
				{
					typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(control, new object[] { EventArgs.Empty });
				}
				return;
			}
			controlType.InvokeMember("PerformControlValidation", BindingFlags.NonPublic | BindingFlags.InvokeMethod |
				BindingFlags.Instance, null, control, new object [] { true } );
		}

		/// <summary>
		/// An event handler for the text field's Validated event.  Re sets the control's
		/// DataUpdateMode to OnPropertyChanged after the the control has been validated.
		/// </summary>
		/// <param name="sender">The sending control</param>
		/// <param name="e">The event arguments (unused)</param>
		public static void TextFieldValidated(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control != null)
			{
				// This indexer returns null when the control has no "Text" binding, and the next
				// line would then throw NullReferenceException.
				Binding binding = control.DataBindings["Text"];
				binding.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
			}
		}

		/// <summary>
		/// Gets the size of a string in a given font
		/// </summary>
		/// <param name="text">The text to measure</param>
		/// <param name="font">The font to use</param>
		/// <param name="stringFormat">An optional StringFormat object</param>
		/// <param name="width">An optional width value</param>
		/// <returns>SizeF</returns>
		public static SizeF GetTextSize(string text, Font font, StringFormat stringFormat = null, int width = 2000)
		{
			// A throwaway Control exists only to supply a screen Graphics, and both objects are
			// disposed before the method returns.
			using (Control control = new Control())
			{
				using (Graphics graphics = control.CreateGraphics())
				{
					if (stringFormat != null)
					{
						// The width only limits wrapping when a StringFormat is given. Without
						// one, the text is measured on a single unbounded line and width is
						// ignored.
						return graphics.MeasureString(text, font, width, stringFormat);
					}

					// Just use default string format
					return graphics.MeasureString(text, font);
				}
			}
		}

		/// <summary>
		/// Registers an IComponent with the given IContainer. If the given IContainer is null, a new
		/// Container is allocated.  After the IComponent is added, the IContainer is returned.
		/// </summary>
		/// <param name="component">A valid IComponent</param>
		/// <param name="container">A reference to an IContainer, or NULL if none</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if the required IComponent reference is NULL
		/// </exception>
		public static void RegisterComponent(IComponent component, ref IContainer container)
		{
			// The null check comes first, so a null component never causes a new Container to be
			// allocated.
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}

			if (container == null)
			{
				// The new Container is handed back through the ref parameter, so the caller's
				// field now owns it and must dispose it.
				container = new Container();
			}
			
			container.Add(component);
		}

		/// <summary>
		/// Sets the enabled state of each of the given Controls to the given value
		/// </summary>
		/// <param name="value">The value to use</param>
		/// <param name="controls">The controls to modify</param>
		public static void SetEnabled(bool value, params Control[] controls)
		{
			// Null entries are skipped. A null array itself throws NullReferenceException.
			for(int i=0; i < controls.Length; i++)
			{
				if (controls[i] != null)
				{
					controls[i].Enabled = value;
				}
			}
		}

		public static bool IsListChangedEventTypeIn(ListChangedEventArgs args, params ListChangedType[] types)
		{
			ListChangedType eventType = args.ListChangedType;

			// With no types passed, the loop never runs and the method returns false.
			for(int i=0; i < types.Length; i++)
			{
				if (eventType == types[i])
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsDefaultListChangedEvent(this ListChangedEventArgs args)
		{
			// This counts as "default" only for Reset, ItemAdded and ItemDeleted. ItemChanged and
			// ItemMoved are not included.
			return IsListChangedEventTypeIn(args, ListChangedType.Reset,
				ListChangedType.ItemAdded, ListChangedType.ItemDeleted);
		}
		#endregion
	}
}
