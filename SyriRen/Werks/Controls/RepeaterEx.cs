using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using SyriRen.Logging;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls
{
	//
	// The repeater control is a UI control that can hold a list of item views, each representing a
	// specific data item (view model).
	// 
	// After it was constructed, it is expected to to be set with data (an ItemsViewFactory, and a list
	// of view models to be displayed). 
	// Later, the repeater control may be updated with data, and will react in an appropriate manner.
	//
	// Supported operations:
	//
	//	1. Setting data:
	//		When a data set (list of view models) is set, the control will cycle through all data items
	//		and create a view for each of them. If the control already holds items (if a data was set before), 
	//		their states will be updated according to the new data items - according to the object id of the item,
	//		to match between the current items and new ones. A new item will be created for items that are not in the
	//		current items list; items in the items list which are not in the new data list, will be removed.
	//
	//	2. Data Item Changed: 
	//		When the data set informs about a change in data - the repeater will get the list of current items
	//		and the list of new items, and will perform its soft update - the same process as for the data set.
	//
	//	3. Destructor
	//		When the control is being disposed of, it should remove all the UI elements it holds. If the control
	//		holds data, this data may be removed as well.
	//
	// Factories
	//
	//	The repeater control is agnostic to the view and view model concrete types, but it needs to know
	//  what to do with them.
	//

	public partial class RepeaterEx : UserControl
	{
		#region Constants

		private const int INITIAL_SIZE = 16;

		#endregion // Constants


		#region Private Members

		private ItemViewFactory	          m_itemsFactory;
		private IBindingList               m_dataList;
		private readonly UIItemsListUpdater<Control, IItemViewModel> m_itemsUpdater;
		private readonly List<Control>     m_tmpCreatedItems  = new List<Control>(INITIAL_SIZE);
		private bool                       m_addBtnShown;

		#endregion // Private Members


		#region Constructor and startup

		public RepeaterEx()
		{
			InitializeComponent();

			m_itemsUpdater = new UIItemsListUpdater<Control, IItemViewModel>(
				ExtractModel, UpdateControl, CreateControl, DeleteControls );

			m_addBtn.Visible = false;
			m_addBtn.Click += AddBtn_Click;
		}

		#endregion // Constructor and startup


		#region API
		#region Data

		public IBindingList DataSource
		{
			get { return m_dataList; }
			set
			{
				if( m_dataList != value )
				{
					// The null check runs only when the value differs from the current list, so
					// setting null while unset does nothing and setting null otherwise throws.
					if( value == null )
						throw new ArgumentNullException(
							"The Repeater control currently only supports a DataSource that is an IBindingList" );

					if( m_dataList != null )
						m_dataList.ListChanged -= DataListChanged;

					m_dataList = value;
					UpdateDataList( m_dataList );
				}
			}
		}

		public ItemViewFactory ItemsFactory
		{
			get { return m_itemsFactory; }
			set
			{
				m_itemsFactory = value;

				if( m_dataList != null)
					UpdateDataList( m_dataList );
			}
		}

		#endregion // Data

		#region View

		public FlowDirection FlowDirection
		{
			get { return m_itemsPanel.FlowDirection; }
			set { m_itemsPanel.FlowDirection = value; }
		}

		// AddButton visibility
		public bool AddButton
		{
			get { return m_addBtnShown; }
			set
			{
				if (m_addBtnShown != value)
				{
					m_addBtnShown = value;
					m_addBtn.Visible = value;
					if( value )
						m_itemsPanel.Controls.Add( m_addBtn );
					else
						m_itemsPanel.Controls.Remove( m_addBtn );
				}
			}
		}

		// AddButton Text
		[Localizable( true )]
		[Category( "Appearance" )]
		public string ButtonText
		{
			get { return m_addBtn.Text; }
			set
			{
				if (m_addBtn.Text != value)
					m_addBtn.Text = value;
			}
		}

		// AddButton Position
		public AnchorStyles ButtonPosition
		{
			get { return m_addBtn.Anchor; }
			set
			{
				if( m_addBtn.Anchor != value )
					m_addBtn.Anchor = value;
			}
		}

		#endregion // View

		#region Events

		public event EventHandler AddButtonClicked;

		public event EventHandler< RepeaterItemAddedEventArgs > ItemAdded;

		#endregion // Events

		#region Internal View

		protected internal FlowLayoutPanel ContentPanel
		{
			get { return m_itemsPanel; }
		}

		#endregion // Internal View

		#endregion // API


		#region Event Generators

		protected void OnAddButtonClicked()
		{
			var ev = AddButtonClicked;
			if( ev != null )
				ev( this, EventArgs.Empty );
		}

		protected void OnItemAdded(object item, Control template)
		{
			var ev = ItemAdded;
			if( ev != null )
				ev(this, new RepeaterItemAddedEventArgs( item, template ));
		}

		#endregion // Event Generators


		#region Presentation

		protected override void OnPaint(PaintEventArgs e)
		{
			// Display the border in design mode
			base.OnPaint( e );

			if( DesignMode )
			{
				using( var pen = new Pen( SystemColors.ButtonShadow ) )
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					e.Graphics.DrawRectangle( pen, 0, 0, Width - 1, Height - 1 );
				}
			}
		}

		#endregion // Presentation


		#region UpdateItems

		private void UpdateDataList( IBindingList list )
		{
			// Unsubscribing first keeps the handler attached once, even though the factory setter
			// calls this again for the same list.
			list.ListChanged -= DataListChanged;
			list.ListChanged += DataListChanged;

			UpdateItems();
		}

		private void DataListChanged(object sender, ListChangedEventArgs e)
		{
			// Changes inside an item are left to the item's own bindings. Only structural changes
			// such as add, delete, reset or move rebuild the views.
			if( e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null ) return;

			UpdateItems();
			// Adds or removes that follow the initial bind put the add link back at the end of the
			// panel. UpdateItems already removes and re-adds it while the link is shown, so this
			// only repeats that step.
			RepositionAddButton();
		}

		// Perform a soft update by removing items that no longer apply, and adding items that need to be added.
		private void UpdateItems()
		{
			if( m_itemsFactory == null )
				return;

			// m_dataList is non-null here because the setters call this only after a list is set.
			int numItems = m_dataList.Count;

			// Avoid the situation where the "Add" button gets listed as a content item
			bool hasBtn = AddButton;
			// The link is taken out of the panel first, so the snapshot below holds only item
			// views.
			if (hasBtn)
				AddButton = false;

			// Returns early when there is no data and no old view. Nothing is suspended, and the
			// link is restored.
			if( Math.Max(numItems, m_itemsPanel.Controls.Count) == 0 )
			{
				AddButton = hasBtn;
				return;
			}

			m_itemsPanel.SuspendLayout();

			try
			{
				// Get the views that describe the current state
				Control[] oldItems = new Control[m_itemsPanel.Controls.Count];
				m_itemsPanel.Controls.CopyTo( oldItems, 0 );
				// The panel is emptied before the updater runs. Old views it does not keep go to
				// DeleteControls, and the views it returns are added back in data order.
				m_itemsPanel.Controls.Clear();

				// Get the updates state's model
				IItemViewModel[] newData = new IItemViewModel[numItems];
				// CopyTo into an IItemViewModel array throws if any list element is not an
				// IItemViewModel.
				m_dataList.CopyTo( newData, 0 );

				// Perform a soft update - modify current views so that they match the model
				Control[] newViews = m_itemsUpdater.SoftUpdate( oldItems, newData );

				m_itemsPanel.Controls.AddRange( newViews );

				// Once the items panel is fully updated, raise the events for the new controls
				RaiseItemAddedEvents();
			}
			finally
			{
				// In finally, so the link is restored even if the updater or a handler throws.
				AddButton = hasBtn;
				m_itemsPanel.ResumeLayout( true );
			}
		}

		// Raise the Item Added event for the newly created controls
		private void RaiseItemAddedEvents()
		{
			var ev = ItemAdded;
			if( ev != null )
			{
				// Raise notification events on the newly created items
				foreach( var newControl in m_tmpCreatedItems )
					ev( this, new RepeaterItemAddedEventArgs( ExtractModel( newControl ), newControl ) );
			}
			// Cleared even when no one is subscribed, so views from this pass are never reported
			// in a later pass.
			m_tmpCreatedItems.Clear();
		}

		#endregion // UpdateItems


		#region Items Updater Handlers

		private static IItemViewModel ExtractModel( Control control )
		{
			var view = control as IItemView;
			if( view == null )
				return null;

			return view.Model;
		}

		private static void UpdateControl( Control control, IItemViewModel otherModel )
		{
			IItemViewModel model = ExtractModel( control );
			if( model != null )
				model.Refresh( otherModel, true );
		}

		private Control CreateControl( IItemViewModel model )
		{
			Control view = m_itemsFactory.CreateItemView( model );
			// Views are only collected here. ItemAdded is raised after the panel holds them all.
			m_tmpCreatedItems.Add( view );

			return view;
		}

		private static void DeleteControls( IList<Control> controls )
		{
			foreach( var control in controls )
			{
				if( control == null )
					continue;

				ControlHelpers.ClearDataBindings( control );
				// The model is read after the control is disposed. This works because ExtractModel
				// only reads the Model property.
				control.Dispose();

				// The repeater disposes models of removed views whenever they implement
				// IDisposable.
				var disposableModel = ExtractModel( control ) as IDisposable;
				if( disposableModel != null )
					disposableModel.Dispose();
			}
		}

		#endregion // Items Updater Handlers


		#region Events handlers

		private void AddBtn_Click( object sender, EventArgs e )
		{
			OnAddButtonClicked();
		}

		#endregion // Events handlers


		#region Misc

		private void RepositionAddButton()
		{
			if( AddButton )
			{
				// Removing and re-adding the link makes it the last child, so it appears after all
				// items in the flow.
				m_itemsPanel.Controls.Remove( m_addBtn );
				m_itemsPanel.Controls.Add( m_addBtn );
			}
		}

		#endregion // Misc


		#region IDispose

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}

			if (disposing && m_dataList != null )
			{
				m_dataList.ListChanged -= DataListChanged;
				// On dispose, the control empties the bound list itself, not just its own views.
				m_dataList.Clear();
			}
			base.Dispose( disposing );
		}
		#endregion // IDispose
	}
}
