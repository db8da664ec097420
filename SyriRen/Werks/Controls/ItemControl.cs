/*
 * Defines a base view model that gives each instance a sequence number and a string ID, and
 * factories that turn a view model into a WinForms control. The ID is either the one supplied or a
 * new GUID string, and models compare equal purely by ID. The generic factory builds the view with
 * its parameterless constructor and hands it the model.
 */
using System;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

using SyriRen.Logging;

namespace SyriRen.Werks.Controls
{
	#region View Model

	public abstract class ItemViewModelBase :
		ObservableObject,  IItemViewModel
	{
		#region Private Statics

		private static long s_globalObjectCounter;

		#endregion // Private Statics


		#region Private Members

		private long    m_objectNumber;
		private string  m_uniqueId;

		#endregion // Private Members


		#region Constructor and startup

		protected ItemViewModelBase( string uid = null )
		{
			// Post-increment, so the first instance of any subclass gets 0. The counter is shared
			// by all subclasses.
			m_objectNumber = s_globalObjectCounter++;
			m_uniqueId = ( uid != null ) ? uid : Guid.NewGuid().ToString();
		}

		#endregion // Constructor and startup


		#region IItemViewModel

		public abstract IItemViewModel Clone();

		public virtual void Refresh( IItemViewModel other, bool fullRefresh = false )
		{
			// Adopting the other model's ID makes Equals(other) true afterwards.
			m_uniqueId = other.ID;
		}

		public virtual string ID
		{
			get { return m_uniqueId; }
			protected set { m_uniqueId = value; }
		}

		#endregion // IItemViewModel


		#region IEquatable<IItemViewModel>

		public virtual bool Equals( IItemViewModel other )
		{
			// Other state is ignored, so two models with the same ID are equal even if their data
			// differs.
			return m_uniqueId == other.ID;
		}

		#endregion // IEquatable<IItemViewModel>
	}

	#endregion // View Model


	#region View Creation

	public abstract class ItemViewFactory
	{
		#region API

		public abstract Control CreateItemView( IItemViewModel model );

		#endregion // API
	}


	public class ItemViewFactory<T> : ItemViewFactory
		where T : UserControl, IItemView, new()
	{
		#region API

		public override Control CreateItemView( IItemViewModel model )
		{
			T view = new T();
			// The model is set after construction, so T's constructor cannot rely on Model.
			view.Model = model;

			return view;
		}

		#endregion // API
	}

	#endregion // View Creation
}
