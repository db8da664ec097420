using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// Provides a menu that pops up over the application that is made up
    /// of arbitrary windowless controls, allowing for popup menus whose
    /// content can be complex (where this is not possible with a standard
    /// alert window).
    /// </summary>
    /// <typeparam name="T">
    /// The type of data that will be shown as menu items in this menu.
    /// </typeparam>
    public abstract class WindowlessHostMenu<T> : WindowlessHostLayered where T : class
    {
        #region Fields

        WindowlessMenu m_menu;
        BindingList<T> m_dataSource;
        /// <summary>
        /// -1 means no selection; RebuildMenu and the selection setter keep it either -1 or a valid
        /// index into the menu.
        /// </summary>
        int m_selectedItemIndex;
        Bitmap m_firstImageNormal;
        Bitmap m_firstImageHot;
        Bitmap m_lastImageNormal;
        Bitmap m_lastImageHot;

        #endregion // Fields

        public event EventHandler<PropertyValueChangedEventArgs<T>> ItemSelected;

        /// <summary>
        /// Creates a new <see cref="WindowlessHostMenu{T}"/> instance.
        /// </summary>
        /// <param name="opacity">
        /// The opacity level to apply to this menu.
        /// </param>
        public WindowlessHostMenu(byte opacity)
            : base(opacity)
        {
            // NOTE: all of these properties are specific to this class of windowless host menu:
            Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Name = String.Empty;
            ShowIcon = false;
            ShowInTaskbar = false;

            // Starts with no selection; the first rebuild that adds items selects index 0.
            m_selectedItemIndex = -1;
            m_menu = new WindowlessMenu( this );
            m_menu.TextNormalColor = Color.White;
            m_menu.TextHotColor = Color.White;
            m_menu.TextPressedColor = Color.White;
            m_menu.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource( "SyriRen.Werks.Images.Menu.Menu_Normal.png");
            m_menu.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource( "SyriRen.Werks.Images.Menu.Menu_Hot.png");

            m_firstImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Menu.MenuFirst_Normal.png");
            m_firstImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Menu.MenuFirst_Hot.png");
            m_lastImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Menu.MenuLast_Normal.png");
            m_lastImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Menu.MenuLast_Hot.png");

            // The window text is only the concrete type name, which helps tell menus apart when
            // debugging.
            Text = GetType().Name;
        }

        /// <summary>
        /// Gets/sets the source of the menu items.
        /// </summary>
        public BindingList<T> DataSource
        {
            get { return m_dataSource; }
            set
            {
                // Reassigning the same list does nothing; a different list moves the ListChanged
                // subscription across and rebuilds the menu, and null clears nothing but stops
                // listening.
                if( m_dataSource != value )
                {
                    if( m_dataSource != null )
                    {
                        m_dataSource.ListChanged -= OnDataChanged;
                    }

                    m_dataSource = value;
                    if( m_dataSource != null )
                    {
                        m_dataSource.ListChanged += OnDataChanged;
                    }

                    RebuildMenu();
                }
            }
        }

        /// <summary>
        /// Calculates the current menu size, based on the current set of menu items in the menu.
        /// </summary>
        /// <returns>
        /// A <see cref="Size"/> struct that can be used to resize the control parenting this menu
        /// to show the current menu contents.
        /// </returns>
        public Size CalculateMenuSize()
        {
            return new Size( m_menu.CalcMenuWidth(), m_menu.CalcMenuHeight() );
        }

        /// <summary>
        /// Gets the index of the current item selected in the displayed menu, or -1 if no item has been selected.
        /// </summary>
        public int SelectedItemIndex
        {
            get { return m_selectedItemIndex; }
            set
            {
                // Only a real change raises ItemSelected; setting the same index is silent.
                if( m_selectedItemIndex != value )
                {
                    int selectedItemIndex = m_selectedItemIndex;
                    m_selectedItemIndex = value;
                    RaiseSelectedItemChanged( selectedItemIndex, m_selectedItemIndex );
                }
            }
        }

        /// <summary>
        /// Gets the currently selected item on the drop-down menu, or null if no item has been selected on the
        /// drop-down menu.
        /// </summary>
        public T SelectedItem
        {
            get
            {
                var item = GetItemOrNull<WindowlessButton>( m_menu, m_selectedItemIndex );
                // Returns null when the index is -1 or past the end, as GetItemOrNull checks the
                // bounds.
                return (item != null ? (T)item.Tag : null);
            }
        }

        /// <summary>
        /// Provides a string version of this control for debugging purposes.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current window.
        /// </returns>
        public override string ToString()
        {
            return String.Format( "[WindowlessMenuHost: Vis:{0}, Bnds:{1}]", Visible, Bounds );
        }

        #region Private Members

        /// <summary>
        /// Occurs after the <see cref="Control"/> has completed its layout.
        /// </summary>
        /// <param name="levent">The layout event arguments with which to initialize the control.</param>
        protected override void OnLayout( LayoutEventArgs levent )
        {
            // NOTE: 'm_menu' may still be null here, because layout can occur during construction
            // before 'm_menu' has been initialized.

            base.OnLayout( levent );

            if( m_menu != null )
            {
                // The menu is always laid out from the host's top-left corner; the host window
                // itself is moved by the owner.
                m_menu.LayoutForTopLeft( Point.Empty, 0 );
            }
        }

        /// <summary>
        /// Simply make the 'Visible' property hold as true for the 'm_menu' once the menu is shown, because
        /// we kept the WindowlessMenu's own visible value false all of this time.
        /// </summary>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> that provides data for this event.
        /// </param>
        protected override void OnShown( System.EventArgs e )
        {
            base.OnShown( e );

            // The menu's own Visible flag stays false until the host is actually shown.
            m_menu.Visible = true;
        }

        /// <summary>
        /// Implements the Dispose pattern.
        /// </summary>
        /// <param name="disposing">
        /// True if the object is being disposed explicitly.  False if we're getting disposed by the finalizer thread.
        /// </param>
        /// <remarks>
        /// This method implements the Dispose Pattern described here:
        /// http://msdn.microsoft.com/en-us/library/fs2xkftw.aspx.
        /// When the Dispose() method of this object is invoked disposing is true.
        /// When we are invoked by the finalizer thread disposing is false.
        /// Your derived class should disposed any managed resources.  It should also
        /// unsubscribe itself from any resource to which it has previously subscribed for
        /// events.
        /// </remarks>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                m_menu.Clear();
                // The menu images were loaded by this class, so this class disposes them; buttons
                // only borrow these bitmaps.
                m_menu.ImageNormal.TryDispose();
                m_menu.ImageNormal = null;
                m_menu.ImageHot.TryDispose();
                m_menu.ImageHot = null;
                m_firstImageHot.TryDispose();
                m_firstImageHot = null;
                m_firstImageNormal.TryDispose();
                m_firstImageNormal = null;
                m_lastImageHot.TryDispose();
                m_lastImageHot = null;
                m_lastImageNormal.TryDispose();
                m_lastImageNormal = null;
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Invoked to initially create a <see cref="WindowlessButton"/> instance that will
        /// be used in the context of this menu.
        /// </summary>
        /// <returns>
        /// The new instance that was created.
        /// </returns>
        protected virtual WindowlessButton CreateButton()
        {
            // Derived menus override this to use a different button type; AddMenuButton configures
            // whatever is returned.
            return new WindowlessCheckButton(this);
        }

        private void OnMenuItemClick( object sender, EventArgs e )
        {
            // The clicked button's position in the menu becomes the selected index, raising
            // ItemSelected before the menu hides.
            SelectedItemIndex = m_menu.IndexOf( (WindowlessButton) sender );
            HideMenu();
        }

        protected override void OnActivated( System.EventArgs e )
        {
            base.OnActivated( e );

            // Unsubscribing first keeps exactly one handler attached even when the menu is
            // activated repeatedly.
            Owner.Activated -= OnOwnerActivated;
            Owner.Activated += OnOwnerActivated;
        }

        protected WindowlessButton InfoToButton( T info )
        {
            for( int i = 0; i < m_menu.Count; i++ )
            {
                // Matching is by reference, not by value equality.
                if( m_menu[i].Tag == info )
                {
                    return m_menu[i];
                }
            }

            return null;
        }

        void OnDataChanged( object sender, ListChangedEventArgs e )
        {
            // Only the list change kinds accepted by IsDefaultListChangedEvent trigger a rebuild.
            if( e.IsDefaultListChangedEvent() )
            {
                RebuildMenu();
            }
        }
        
        public void RebuildMenu()
        {
            // Rebuilding after disposal or without a data source is a no-op, so selection is left
            // untouched.
            if( m_dataSource == null || IsDisposed )
            {
                return;
            }

            // Walks the longer of the two lists: positions with data but no button get a new
            // button, positions with a button but no data lose it. Controls are paired with items
            // by index.
            int maxCount = Math.Max( WindowlessControls.Count, m_dataSource.Count );

            int menuChangedXCount = 0;
            bool wasSelectedItemRebuilt = false;
            for( int i = 0; i < maxCount; i++ )
            {
                T info = GetItemOrNull( m_dataSource, i );
                WindowlessControl control = GetItemOrNull( WindowlessControls, i );

                if( i == m_selectedItemIndex )
                {
                    wasSelectedItemRebuilt = true;
                }

                if( info != null )
                {
                    if( control != null )
                    {
                        // When a different object now sits at this position, the old Tag is
                        // disposed if it is IDisposable before the button is updated with the new
                        // item.
                        if( !Object.ReferenceEquals( info, control.Tag ) && !m_dataSource.Contains( control.Tag as T ) )
                        {
                            (control.Tag as IDisposable).TryDispose();
                        }

                        UpdateMenuControl( (WindowlessButton) control, info );
                    }
                    else
                    {
                        AddMenuButton( info );

                        menuChangedXCount++;
                    }
                }
                else if( control != null )
                {
                    // Removing at index i shifts the rest down, so i and maxCount step back to
                    // revisit this position.
                    RemoveMenuButton( control, i );
                    i--;
                    maxCount--;

                    menuChangedXCount++;
                }
                else if( i == m_selectedItemIndex )
                {
                    wasSelectedItemRebuilt = false;
                }
            }

            // Images and selection are only revisited when buttons were added or removed; pure
            // in-place updates skip this.
            if( menuChangedXCount > 0 )
            {
                UpdateButtonImages();

                if( WindowlessControls.Count > 0 )
                {
                    // A missing or out-of-range selection snaps to the first item, so a non-empty
                    // menu always ends with something selected.
                    if( m_selectedItemIndex < 0 || m_selectedItemIndex >= WindowlessControls.Count )
                    {
                        // kick off by selecting the first item in the menu:
                        SelectedItemIndex = 0;
                    }
                    else if( wasSelectedItemRebuilt )
                    {
                        // if the selected item still exists but has been changed, raise the 'SelectedItemChanged' event
                        // to simulate the 'changing' event
                        RaiseSelectedItemChanged( m_selectedItemIndex, m_selectedItemIndex );
                    }
                }
                else
                {
                    // if there are no items left in the menu anymore, make sure our selected item
                    // index is set back to being invalid
                    SelectedItemIndex = -1;
                }
            }
        }

        /// <summary>
        /// The first button gets the "first" images, the last gets the "last" images, and any
        /// middle buttons get the plain menu images. With a single item only the first images are
        /// used.
        /// </summary>
        void UpdateButtonImages() {
            int itemCount = WindowlessControls.Count;
            if( itemCount > 0 ) {
                WindowlessButton firstButton = (WindowlessButton)WindowlessControls[0];
                firstButton.ImageNormal = m_firstImageNormal;
                firstButton.ImageHot = m_firstImageHot;
            }

            if( itemCount > 1 ) {
                WindowlessButton lastButton = (WindowlessButton)WindowlessControls[itemCount-1];
                lastButton.ImageNormal = m_lastImageNormal;
                lastButton.ImageHot = m_lastImageHot;
            }

            if( itemCount > 2 ) {
                for( int i = 1; i < itemCount-1; i++ ) {
                    var button = (WindowlessButton)WindowlessControls[i];
                    button.ImageNormal = m_menu.ImageNormal;
                    button.ImageHot = m_menu.ImageHot;
                }
            }
        }

        void AddMenuButton( T info, bool addToMenu = true )
        {
            var newButton = CreateButton();

            newButton.AutoOutline = false;
            newButton.Click += OnMenuItemClick;
            newButton.TextAlign = ContentAlignment.MiddleLeft;
            // A fixed 34 pixel left margin leaves room before the text, which is left aligned.
            newButton.LeftMargin = 34;

            // The button is kept at the same index in both m_menu and WindowlessControls;
            // RebuildMenu and RemoveMenuButton depend on the two lists staying parallel.
            m_menu.Add( newButton );
            WindowlessControls.Add( newButton );

            AddMenuControl( newButton, info );
        }

        void RemoveMenuButton( WindowlessControl control, int index )
        {
            // The derived class gets the button and its item before the button is disposed and
            // removed, unless the item only moved to another button and is still in the data.
            if( !m_dataSource.Contains( control.Tag as T ) )
            {
                RemoveMenuControl( (WindowlessButton) control, (T) control.Tag );
            }
            control.Dispose();
            m_menu.RemoveAt( index );
            WindowlessControls.RemoveAt( index );
        }

        /// <summary>
        /// Invoked to handle equivalent functionality when an item is added to the menu, because
        /// not every implementation will use the same menu controls.
        /// </summary>
        /// <param name="item">
        /// The <see cref="WindowlessButton"/> that was added to the control hierarchy.
        /// </param>
        /// <param name="info">
        /// The info object that is found in the 'Tag' property of the <see cref="WindowlessButton"/>.
        /// </param>
        protected abstract void AddMenuControl( WindowlessButton item, T info );

        /// <summary>
        /// Invoked to handle equivalent functionality when an item, whose info is unchanged, should be update (refreshed).
        /// </summary>
        /// <param name="control">
        /// The <see cref="WindowlessButton"/> that was added to the control hierarchy.
        /// </param>
        /// <param name="data">
        /// The info object that is found in the 'Tag' property of the <see cref="WindowlessButton"/>.
        /// </param>
        protected abstract void UpdateMenuControl( WindowlessButton control, T data );

        /// <summary>
        /// Invoked when before an item is removed from the menu, to provide a chance for that
        /// item to be properly disposed.
        /// </summary>
        /// <param name="item">
        /// The <see cref="WindowlessButton"/> for the item that is being removed.
        /// </param>
        /// <param name="info">
        /// The info object that is found in the 'Tag' property of the <see cref="WindowlessButton"/>.
        /// </param>
        protected abstract void RemoveMenuControl( WindowlessButton item, T info );

        TControlType GetItemOrNull<TControlType>( IList<TControlType> itemsList, int index )
            where TControlType : class
        {
            // Any out-of-range index, including -1, yields null instead of throwing.
            if( index < 0 || index >= itemsList.Count )
            {
                return null;
            }

            return itemsList[index];
        }

        void OnOwnerActivated( object sender, EventArgs e )
        {
            HideMenu();
        }

        void HideMenu()
        {
            // Detaching first means activating the owner later does not try to hide an already
            // hidden menu.
            Owner.Activated -= OnOwnerActivated;
            Hide();
        }

        void RaiseSelectedItemChanged( int oldIndex, int newIndex )
        {
            var oldButton = GetItemOrNull<WindowlessButton>( m_menu, oldIndex );
            var newButton = GetItemOrNull<WindowlessButton>( m_menu, newIndex );

            // Old and new items are taken from the buttons' Tags; either is null when its index
            // has no button.
            ItemSelected.RaisePropertyChanged(
                this,
                "ItemSelected",
                (oldButton != null ? (T) oldButton.Tag : null),
                (newButton != null ? (T) newButton.Tag : null)
            );
        }

        #endregion // Private Members
    }
}
